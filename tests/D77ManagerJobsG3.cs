/*
 * Tests of the text and binary viewers, the external text, binary and sector editors, file and
 * disk properties, adding and formatting disks, write protection and reordering, all driven
 * through frmMain. Tests change global settings; their values are snapshotted when the instance is
 * built and restored in Dispose, which also disposes any form left open besides the main one. The
 * external editor is a generated shell script, so these tests need a POSIX shell with chmod, dd
 * and touch. Dialog answers go through a local Answer<T> that turns a dialog left open into a
 * recorded message instead of a hang.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D77Library;
using D77Manager;
using Xunit;

namespace D77Tests
{
    // Jobs 19-26 of D77Manager, driven through frmMain
    [Collection("D77Manager GUI")]
    public class D77ManagerJobsG3 : IDisposable
    {
        /// <summary>
        /// A new harness for each test, since xUnit builds a new class instance per test.
        /// </summary>
        readonly D77ManagerHarness h = new D77ManagerHarness();
        /// <summary>
        /// Settings that the tests change; saved keeps their values from construction in the same
        /// order, so saved[4] is SysFBASICv3.
        /// </summary>
        static readonly string[] keys = { "TextEditor", "TextEditorParameter", "BinaryEditor", "BinaryEditorParameter",
            "SysFBASICv3", "OverwriteEditor", "TextKanji" };
        readonly object[] saved = keys.Select(k => D77ManagerHarness.Settings[k]).ToArray();
        /// <summary>
        /// Only changes the in-memory setting; nothing is persisted here.
        /// </summary>
        static void Set(string key, object value) { D77ManagerHarness.Settings[key] = value; }

        public void Dispose()
        {
            // Viewers shown without a modal loop stay open, so every form except the main one is
            // disposed; ToArray copies the list first because disposing changes OpenForms.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != h.Main).ToArray()) f.Dispose();
            // Restores each setting from the snapshot, index by index.
            for (int i = 0; i < keys.Length; i++) Set(keys[i], saved[i]);
            h.Dispose();
        }

        // an "editor" that appends a line to the file it gets, or with "poke" overwrites its first two bytes with "ZZ"
        string Editor()
        {
            // The script gets the file as $1. With "poke" as $2 it writes "ZZ" over the first two
            // bytes, and conv=notrunc keeps the length; otherwise it appends the line ADDED. In
            // both cases it then sets the file's modification time five seconds after the current
            // time.
            string sh = h.InDir("editor.sh");
            File.WriteAllText(sh, "#!/bin/sh\nif [ \"$2\" = poke ]; then printf ZZ | dd of=\"$1\" conv=notrunc 2>/dev/null;"
                + " else echo ADDED >> \"$1\"; fi\ntouch -d \"@$(( $(date +%s) + 5 ))\" \"$1\"\n");
            // Waiting for chmod ensures the script is executable before it is set as an editor.
            System.Diagnostics.Process.Start("chmod", "+x \"" + sh + "\"").WaitForExit();
            return sh;
        }

        /// <summary>
        /// Calls a non-public instance handler by name with the form as sender and EventArgs.Empty;
        /// an unknown name makes GetMethod return null and the call throw.
        /// </summary>
        static void Invoke(Form f, string handler)
        {
            f.GetType().GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(f, new object[] { f, EventArgs.Empty });
        }

        /// <summary>
        /// Single throws unless exactly one form of that type is open.
        /// </summary>
        static T Shown<T>() where T : Form { return Application.OpenForms.OfType<T>().Single(); }

        [Fact]
        public void TextViewAndExternalEditorWriteBack()
        {
            D77Dos dos = new D77Dos((byte)0x11);
            dos.WriteText("\\HELLO.TXT", new[] { "HELLO" });
            h.Open(h.MakeD77("dos.d77", dos));
            h.Select(0, 0);
            h.SelectItems(h.Item("HELLO.TXT").Index);
            h.Click("mnuMainViewText");
            // The text viewer stays open, so its text box can be read after the click returns.
            Assert.Contains("HELLO", Shown<frmTextViewerDialog>().Controls.Find("txtText", true)[0].Text);

            Set("TextEditor", Editor());
            Set("TextEditorParameter", "");
            Set("OverwriteEditor", false);
            Set("TextKanji", false);
            // OverwriteEditor is false, so the program asks before writing back; Yes is the single
            // message expected below.
            h.AnswerBox(DialogResult.Yes);   // overwrite?
            h.Click("mnuMainToolTextEditor");
            // The script appended one line, so the file now reads HELLO then ADDED.
            Assert.Equal(new[] { "HELLO", "ADDED" }, ((D77Dos)h.Disk.D77).ReadText("\\HELLO.TXT", false));
            Assert.True(h.Disk.Update);
            Assert.Single(h.Messages);
        }

        [Fact]
        public void BinaryDumpFindAndExternalEditorOnHdd()
        {
            h.Open(h.MakeHdd("fm.h0"));
            h.Select(0, 0);
            h.Disk.DOS.WriteBinary("\\BIN.DAT", new byte[] { 1, 2, 3, 0x41, 0x42 });
            // The file was written through the DOS object, not the GUI, so the list is rebuilt by
            // calling the method directly.
            h.Call("AddHddFileToList");
            h.SelectItems(h.Item("BIN.DAT").Index);
            h.Click("mnuMainViewBinary");
            frmBinaryViewerDialog view = Shown<frmBinaryViewerDialog>();
            ((ToolStripItem)D77ManagerHarness.Field(view, "mnuBinaryFindFind")).PerformClick();
            frmFindDialog find = Shown<frmFindDialog>();
            // The search text is two hex bytes, which match the 0x41 and 0x42 at the end of the
            // file.
            D77ManagerHarness.Find<TextBox>(find, "txtFind").Text = "41 42";
            D77ManagerHarness.Press(D77ManagerHarness.Find<Button>(find, "btnFindNext"));
            Assert.Equal("41 42", D77ManagerHarness.Find<TextBox>(view, "txtBinary").SelectedText);

            Set("BinaryEditor", Editor());
            Set("BinaryEditorParameter", "");
            // With OverwriteEditor on, no question comes up, so the message list stays empty.
            Set("OverwriteEditor", true);
            h.Click("mnuMainToolBinaryEditor");
            // The five original bytes are followed by "ADDED" and a line feed (10) from the
            // script's echo.
            Assert.Equal(new byte[] { 1, 2, 3, 0x41, 0x42, (byte)'A', (byte)'D', (byte)'D', (byte)'E', (byte)'D', 10 },
                h.Disk.DOS.ReadBinary("\\BIN.DAT"));
            Assert.Empty(h.Messages);
            Assert.Equal("ListHddFile", h.Status);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SectorEditorWritesBack(bool hdd)
        {
            h.Open(hdd ? h.MakeHdd("fm.h0") : h.MakeD77("b.d77", new D77Basic((byte)0)));
            h.Select(0, 0);
            Set("BinaryEditor", Editor());
            // "poke" makes the script overwrite the first two bytes of the exported sector.
            Set("BinaryEditorParameter", "poke");
            Set("OverwriteEditor", true);
            Answer<frmSelectSectorDialog>(d => {
                ComboBox tss = D77ManagerHarness.Find<ComboBox>(d, "cmbSelectTSS");
                // Setting SelectedIndex from code does not raise SelectionChangeCommitted in
                // WinForms, so the handler is invoked by hand.
                tss.SelectedIndex = 1;
                Invoke(d, "cmbSelectTSS_SelectionChangeCommitted");
            }, "btnOK");
            h.Click("mnuMainToolDiskEditor");
            Assert.Empty(h.Messages);
            // The sector the test expects entry 1 to name is read back from the image; its first
            // two bytes must be 'Z'.
            byte[] b = hdd ? h.Disk.DOS.Diskin(2) : h.Disk.D77.Diskin(1, 0, 1);
            Assert.Equal((byte)'Z', b[0]);
            Assert.Equal((byte)'Z', b[1]);
            Assert.True(h.Disk.Update);
        }

        // a .d77 of F-BASIC disks with the given names (each holds a file DATA)
        string Disks(params string[] names)
        {
            D77Basic d77 = new D77Basic((byte)0);
            for (int i = 0; i < names.Length; i++)
            {
                // Disk 0 is the image that is finally written; every later disk is built on its
                // own and copied into slot i. For "A", "B", "C" that makes three disks, each with
                // a DATA file holding its own name.
                D77Basic one = i == 0 ? d77 : new D77Basic((byte)0);
                one.DiskName = names[i];
                one.Save("DATA", new[] { names[i] }, false);
                if (i > 0) d77.DiskCopy(one, 0, i);
            }
            return h.MakeD77("disks.d77", d77);
        }

        // fills a dialog and presses the button; a dialog that stays open (its own error box) is cancelled, not hung on
        void Answer<T>(Action<T> fill, string button) where T : Form
        {
            h.Answer(d => {
                fill((T)d);
                D77ManagerHarness.Press(D77ManagerHarness.Find<Button>(d, button));
                // A DialogResult still None means the dialog stayed open after its own error box;
                // a marker is added to Messages so Empty checks fail, and Cancel ends the modal
                // loop.
                if (d.DialogResult == DialogResult.None)
                {
                    h.Messages.Add("left open " + typeof(T).Name);
                    d.DialogResult = DialogResult.Cancel;
                }
            });
        }

        /// <summary>
        /// Texts of the child nodes under one root.
        /// </summary>
        string[] Nodes(int root) { return h.Tree.Nodes[root].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray(); }

        [Fact]
        public void PropertiesOfDisksAndFiles()
        {
            D77Basic d77 = new D77Basic((byte)0);
            d77.Save("DATA", new[] { "X" }, false);
            D77Dos dos = new D77Dos((byte)0x11);
            dos.WriteText("\\HELLO.TXT", new[] { "HELLO" });
            // Two disks in one file: F-BASIC at index 0 and MS-DOS at index 1.
            d77.DiskCopy(dos, 0, 1);
            h.Open(h.MakeD77("two.d77", d77));
            // F-BASIC file: rename
            h.Select(0, 0);
            h.SelectItems(h.Item("DATA").Index);
            Answer<frmFilePropertyDialog>(d => D77ManagerHarness.Find<TextBox>(d, "txtFileName").Text = "NEWNAME", "btnFilePropertyOK");
            h.Click("mnuMainViewProperty");
            Assert.Contains("NEWNAME", h.Items);
            // MS-DOS file: read-only attribute through the attribute dialog
            h.Select(0, 1);
            h.SelectItems(h.Item("HELLO.TXT").Index);
            // The Attr button opens the attribute dialog, answered next, before the property
            // dialog's OK is pressed.
            Answer<frmFilePropertyDialog>(d => D77ManagerHarness.Press(D77ManagerHarness.Find<Button>(d, "btnAttr")), "btnFilePropertyOK");
            Answer<frmFileAttrDialog>(d => D77ManagerHarness.Find<CheckBox>(d, "cbxAttr2").Checked = true, "btnOk");
            h.Click("mnuMainViewProperty");
            // Bit 0 of the MS-DOS attribute byte is the read-only flag.
            Assert.Equal(1, h.Disk.DosDir("\\HELLO.TXT", -1, false)[0].Attribute & 1);
            // disk: name and write protect
            h.Select(0, 1);
            Answer<frmDiskPropertyDialog>(d => {
                D77ManagerHarness.Find<TextBox>(d, "txtDiskName").Text = "DOSDISK";
                D77ManagerHarness.Find<CheckBox>(d, "chkProtect").Checked = true;
            }, "btnPropertyOk");
            h.Click("mnuMainViewProperty");
            Assert.Equal("DOSDISK", h.Tree.Nodes[0].Nodes[1].Text);
            Assert.True(h.Disk.D77.Protect);
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void PropertiesOfTapeFileInTreeAndPartition()
        {
            T77Basic tape = new T77Basic();
            tape.Save("ONE", new[] { "1" });
            tape.Save("TWO", new[] { "2" });
            h.Open(h.MakeT77("t.t77", tape));
            h.Open(h.MakeHdd("fm.h0"));
            // Select(0, 1) picks the tape's second file node in the tree.
            h.Select(0, 1);
            Answer<frmFilePropertyDialog>(d => D77ManagerHarness.Find<TextBox>(d, "txtFileName").Text = "DEUX", "btnFilePropertyOK");
            h.Click("mnuMainViewProperty");
            // Names are trimmed before comparing, since the stored field may carry padding.
            Assert.Equal(new[] { "ONE", "DEUX" }, h.Disk.T77.Files().Select(f => f.FileName.Trim()));
            Assert.Equal("DEUX", h.Tree.Nodes[0].Nodes[1].Text);
            h.Select(1, 1);
            // On an HDD, the disk property dialog renames the selected partition, both in its
            // table and in the tree.
            Answer<frmDiskPropertyDialog>(d => D77ManagerHarness.Find<TextBox>(d, "txtDiskName").Text = "DATA", "btnPropertyOk");
            h.Click("mnuMainViewProperty");
            Assert.Equal("DATA", h.Disk.DOS.PartitionTable[1].PartitionName.Trim());
            Assert.Equal("DATA", h.Tree.Nodes[1].Nodes[1].Text);
            Assert.Empty(h.Messages);
        }

        [Theory]
        [InlineData("rdbFbasic", OS.FBASIC)]
        [InlineData("rdbOs9", OS.OS9)]
        [InlineData("rdbCpm", OS.CPM)]
        [InlineData("rdbFlex", OS.FLEX)]
        [InlineData("rdbDos", OS.MSDOS)]
        [InlineData("rdbUnformat", OS.UNKNOWN)]
        public void AddDiskFormatsEachOs(string os, OS expected)
        {
            h.Open(Disks("A"));
            h.Select(0);
            Answer<frmFormatDialog>(d => {
                D77ManagerHarness.Find<TextBox>(d, "txtDiskName").Text = "NEW";
                D77ManagerHarness.Find<RadioButton>(d, os).Checked = true;
                D77ManagerHarness.Find<RadioButton>(d, "rdb2DD").Checked = true;
            }, "btnFormatOk");
            // The new disk is appended after A, and its OS follows the chosen radio button;
            // rdbUnformat leaves it UNKNOWN.
            h.Click("mnuMainDiskAdd");
            Assert.Equal(new[] { "A", "NEW" }, Nodes(0));
            Assert.Equal(expected, h.Disk.D77.OSType);
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void AddDiskCopiesTheFBasicSystem()
        {
            D77Basic sys = new D77Basic((byte)0);
            // A sector of 0x5a bytes marks the system disk, so the copy can be recognized on the
            // new disk.
            sys.Diskout(0, 1, 16, Enumerable.Repeat((byte)0x5a, 256).ToArray());
            string sysPath = h.MakeD77("sys.d77", sys);
            h.Open(Disks("A"));
            h.Select(0);
            Answer<frmFormatDialog>(d => {
                D77ManagerHarness.Find<TextBox>(d, "txtSysFile").Text = sysPath;
                D77ManagerHarness.Find<CheckBox>(d, "chkSysFBASICv3").Checked = true;
            }, "btnFormatOk");
            try { h.Click("mnuMainDiskAdd"); }
            finally { Set("SysFBASICv3", saved[4]); D77ManagerHarness.Settings.Save(); }
            Assert.Equal(2, h.Disk.D77.DiskInfo.Length);
            Assert.Equal(0x5a, h.Disk.D77.Diskin(0, 1, 16)[0]);
            Assert.Equal(OS.FBASIC, h.Disk.D77.OSType);
        }

        [Theory]
        [InlineData("rdbFbasic", OS.FBASIC)]
        [InlineData("rdbOs9", OS.OS9)]
        [InlineData("rdbCpm", OS.CPM)]
        [InlineData("rdbFlex", OS.FLEX)]
        [InlineData("rdbDos", OS.MSDOS)]
        public void FormatEachOs(string os, OS expected)
        {
            h.Open(h.MakeD77("dd.d77", new D77Basic((byte)0x10)));
            h.Select(0, 0);
            Answer<frmFormatDialog>(d => D77ManagerHarness.Find<RadioButton>(d, os).Checked = true, "btnFormatOk");
            h.AnswerBox(DialogResult.Yes);   // format?
            h.Click("mnuMainDiskFormat");
            Assert.Equal(expected, h.Disk.D77.OSType);
            // The disk node's icon must change with the new OS.
            Assert.Equal(h.Tree.Nodes[0].Nodes[0].ImageIndex, h.Disk.D77.OSType == OS.FBASIC ? 1 : os == "rdbOs9" ? 2 : os == "rdbCpm" ? 3 : os == "rdbFlex" ? 18 : 19);
            // The single message is the format confirmation.
            Assert.Single(h.Messages);
        }

        [Fact]
        public void WriteProtectOnAndOff()
        {
            h.Open(Disks("A"));
            h.Select(0, 0);
            h.Click("mnuMainDiskProtectOn");
            Assert.True(h.Disk.D77.Protect);
            Assert.True(h.Get<ToolStripMenuItem>("ctxMainDiskProtectOn").Checked);
            h.Select(0);
            h.SelectItems(0);
            // Column 3 of a disk row shows the protect state as ON or OFF.
            Assert.Equal("ON", h.List.Items[0].SubItems[3].Text);
            h.Click("mnuMainDiskProtectOff");
            Assert.False(h.Disk.D77.Protect);
            Assert.Equal("OFF", h.List.Items[0].SubItems[3].Text);
            Assert.True(h.Disk.Update);
        }

        [Fact]
        public void ReorderDisksAndTapeFiles()
        {
            h.Open(Disks("A", "B", "C"));
            T77Basic tape = new T77Basic();
            tape.Save("ONE", new[] { "1" });
            tape.Save("TWO", new[] { "2" });
            h.Open(h.MakeT77("t.t77", tape));
            // the last disk of the first file: its node goes before the tape's
            h.Select(0, 2);
            // Moving C up swaps it with B, both in the tree and in the image's disk table.
            h.Click("mnuMainDiskUp");
            Assert.Equal(new[] { "A", "C", "B" }, Nodes(0));
            Assert.Equal(new[] { "A", "C", "B" }, h.Disk.D77.DiskInfo.Select(i => i.DiskName));
            h.Click("mnuMainDiskDown");
            Assert.Equal(new[] { "A", "B", "C" }, h.Disk.D77.DiskInfo.Select(i => i.DiskName));
            h.Select(1, 0);
            // Down on the tape's first file swaps ONE and TWO on the tape and in the tree, and
            // leaves the disk nodes of root 0 unchanged.
            h.Click("mnuMainDiskDown");
            Assert.Equal(new[] { "TWO", "ONE" }, h.Disk.T77.Files().Select(f => f.FileName.Trim()));
            Assert.Equal(new[] { "TWO", "ONE" }, Nodes(1));
            Assert.Equal(new[] { "A", "B", "C" }, Nodes(0));
            Assert.Empty(h.Messages);
        }
    }
}
