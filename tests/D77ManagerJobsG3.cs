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
        readonly D77ManagerHarness h = new D77ManagerHarness();
        static readonly string[] keys = { "TextEditor", "TextEditorParameter", "BinaryEditor", "BinaryEditorParameter",
            "SysFBASICv3", "OverwriteEditor", "TextKanji" };
        readonly object[] saved = keys.Select(k => D77ManagerHarness.Settings[k]).ToArray();
        static void Set(string key, object value) { D77ManagerHarness.Settings[key] = value; }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != h.Main).ToArray()) f.Dispose();
            for (int i = 0; i < keys.Length; i++) Set(keys[i], saved[i]);
            h.Dispose();
        }

        // an "editor" that appends a line to the file it gets, or with "poke" overwrites its first two bytes with "ZZ"
        string Editor()
        {
            string sh = h.InDir("editor.sh");
            File.WriteAllText(sh, "#!/bin/sh\nif [ \"$2\" = poke ]; then printf ZZ | dd of=\"$1\" conv=notrunc 2>/dev/null;"
                + " else echo ADDED >> \"$1\"; fi\ntouch -d \"@$(( $(date +%s) + 5 ))\" \"$1\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + sh + "\"").WaitForExit();
            return sh;
        }

        static void Invoke(Form f, string handler)
        {
            f.GetType().GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(f, new object[] { f, EventArgs.Empty });
        }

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
            Assert.Contains("HELLO", Shown<frmTextViewerDialog>().Controls.Find("txtText", true)[0].Text);

            Set("TextEditor", Editor());
            Set("TextEditorParameter", "");
            Set("OverwriteEditor", false);
            Set("TextKanji", false);
            h.AnswerBox(DialogResult.Yes);   // overwrite?
            h.Click("mnuMainToolTextEditor");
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
            h.Call("AddHddFileToList");
            h.SelectItems(h.Item("BIN.DAT").Index);
            h.Click("mnuMainViewBinary");
            frmBinaryViewerDialog view = Shown<frmBinaryViewerDialog>();

            Set("BinaryEditor", Editor());
            Set("BinaryEditorParameter", "");
            Set("OverwriteEditor", true);
            h.Click("mnuMainToolBinaryEditor");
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
            Set("BinaryEditorParameter", "poke");
            Set("OverwriteEditor", true);
            h.Answer<frmSelectSectorDialog>(d => {
                ComboBox tss = D77ManagerHarness.Find<ComboBox>(d, "cmbSelectTSS");
                tss.SelectedIndex = 1;
                Invoke(d, "cmbSelectTSS_SelectionChangeCommitted");
            }, "btnOK");
            h.Click("mnuMainToolDiskEditor");
            Assert.Empty(h.Messages);
            byte[] b = hdd ? h.Disk.DOS.Diskin(2) : h.Disk.D77.Diskin(1, 0, 1);
            Assert.Equal((byte)'Z', b[0]);
            Assert.Equal((byte)'Z', b[1]);
            Assert.True(h.Disk.Update);
        }
    }
}
