using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D77Library;
using D77Manager;
using Xunit;

namespace D77Tests
{
    // Jobs 9-15 of D77Manager (rename, copy, move, delete, make directory, convert, change address), driven through frmMain
    [Collection("D77Manager GUI")]
    public class D77ManagerJobsG2 : IDisposable
    {
        /// <summary>
        /// Each test gets its own harness, released in Dispose.
        /// </summary>
        readonly D77ManagerHarness h = new D77ManagerHarness();

        public void Dispose() { h.Dispose(); }

        // F-BASIC disk: an ASCII data file TEXT and a machine-code file PROG at $2000
        string Basic()
        {
            D77Basic b = new D77Basic();
            b.Save("TEXT", new[] { "HELLO" }, false);
            // PROG has 4 bytes loaded at $2000. The change-address test counts its end address
            // from that.
            b.Savem("PROG", new byte[] { 1, 2, 3, 4 }, 0x2000);
            return h.MakeD77("b.d77", b);
        }

        // a .d77 holding an OS-9 or MS-DOS disk with a DIR/SUB tree (D77Console.Make) and a second, empty disk of that OS
        string Two(string os, D77Base empty)
        {
            string d77 = h.InDir(os + ".d77");
            // D77Console.Make builds the OS disk with its DIR/SUB tree. Merging the empty disk
            // adds the target that tests reach at tree index 1.
            D77Console.Make(d77, os);
            empty.Merge(d77);
            return d77;
        }

        /// <summary>
        /// Queues the name the rename dialog will be given, and its OK press.
        /// </summary>
        void Ren(string name) { h.Answer<frmRenameDialog>(d => d.RenameText = name, "btnRenameOk"); }

        // answers frmCopyDialog with the node at the given indexes of its tree
        void CopyTo(params int[] path)
        {
            h.Answer<frmCopyDialog>(d => {
                // The first index picks a top node of the dialog's tree, and each further index
                // goes one level down.
                TreeNode n = D77ManagerHarness.Find<TreeView>(d, "treeFileCopy").Nodes[path[0]];
                foreach (int i in path.Skip(1)) n = n.Nodes[i];
                n.TreeView.SelectedNode = n;
            }, "btnFileCopyOK");
        }

        [Fact]
        public void RenameFileDiskAndTheErrors()
        {
            h.Open(Basic());
            h.Select(0, 0);
            h.SelectItems(0);
            // Renaming TEXT to the existing PROG gives FileAlreadyExists, the first message.
            Ren("PROG");
            h.Click("mnuMainEditRename");
            // An empty name gives BadFileDescriptor, the second message.
            Ren("");
            h.Click("mnuMainEditRename");
            // twice with the keyboard: the reused dialog takes the typing again
            h.Answer(f => D77ManagerHarness.Type(f, "FIRST\r"));
            h.Click("ctxMainFileRename");
            h.Answer(f => D77ManagerHarness.Type(f, "NEW\r"));
            h.Click("mnuMainEditRename");
            // TEXT went to FIRST and then to NEW, while PROG stayed unchanged.
            Assert.Equal(new[] { "NEW", "PROG" }, h.Items);
            Assert.Equal(2, h.Messages.Count);
            Assert.Contains(string.Format(D77Msg.FileAlreadyExists, "PROG"), h.Messages[0]);
            Assert.Contains(string.Format(D77Msg.BadFileDescriptor, ""), h.Messages[1]);

            // through Properties (the F-BASIC path has no directory)
            h.SelectItems(1);
            h.Answer(d => {
                D77ManagerHarness.Find<TextBox>(d, "txtFileName").Text = "PROP";
                D77ManagerHarness.Find<Button>(d, "btnFilePropertyOK").PerformClick();
                if (d.Visible) d.DialogResult = DialogResult.Cancel;   // it stays open after an error
            });
            h.Click("ctxMainFileProperty");
            Assert.Equal(new[] { "NEW", "PROP" }, h.Items);

            h.Select(0, 0);
            Ren("MYDISK");
            h.Click("ctxMainDiskRename");
            Assert.Equal("MYDISK", h.Tree.Nodes[0].Nodes[0].Text);
            Assert.Equal(2, h.Messages.Count);

            // an empty CP/M name is refused, not written over the directory entry
            string cpm = h.InDir("cpm.d77");
            // Make with CPM gives the files HELLO.TXT and BIN.DAT.
            D77Console.Make(cpm, "CPM");
            h.Open(cpm);
            h.Select(1, 0);
            h.SelectItems(0);
            Ren("");
            h.Click("mnuMainEditRename");
            Assert.Equal(new[] { "HELLO.TXT", "BIN.DAT" }, h.Items);
            Assert.Contains(string.Format(D77Msg.BadFileDescriptor, ""), h.Messages.Last());
        }

        [Fact]
        public void CopyDiskTapeFileAndOs9Tree()
        {
            // a disk to the end of its own .d77
            h.Open(Basic());
            h.Select(0, 0);
            CopyTo(0, 1);
            h.Click("mnuMainEditCopy");
            Assert.Equal(2, h.Tree.Nodes[0].Nodes.Count);
            h.Select(0, 1);
            Assert.Equal(new[] { "TEXT", "PROG" }, h.Items);

            // a tape file to another tape keeps its file mode
            T77Basic t = new T77Basic();
            // BinaryType 0xff and FileMode 0 are set here, so the copy can be checked for both.
            t.SaveBinary("DATA", new byte[] { 0x41, 0x0d }, 2, 0xff, 0);
            t.Save("TAPE", new[] { "A" }, false);
            h.Open(h.MakeT77("a.t77", t));
            h.Open(h.MakeT77("b.t77", new T77Basic()));
            h.Select(1);
            h.SelectItems(0);
            CopyTo(2);
            h.Click("tlsMainCopy");
            // A clone lets another image be read without moving the program's current image.
            Disk clone = h.Disk.Clone();
            clone.Current = 2;
            T77Basic.FileInfo copied = clone.T77.Files()[0];
            Assert.Equal(new object[] { "DATA", (byte)0xff, (byte)0 }, new object[] { copied.FileName, copied.BinaryType, copied.FileMode });

            // a tape file to an F-BASIC disk, converted to the disk's form
            h.Select(1);
            h.SelectItems(1);
            CopyTo(0, 0);
            h.Click("tlsMainCopy");
            clone = h.Disk.Clone();
            clone.Current = 0;
            clone.D77.CurrentImage = 0;
            // The tape's text file reads back from the disk as its lines.
            Assert.Equal(new[] { "A" }, clone.D77.Load("TAPE", false));

            // an OS-9 directory tree to the second disk
            h.Open(Two("OS9", new D77Os9((byte)0)));
            h.Select(3, 0);
            h.SelectItems(0);
            CopyTo(0, 1);
            h.Click("ctxMainFileCopy");
            h.Select(3, 1);
            Assert.Equal(new[] { "DIR" }, h.Items);
            D77Os9 os9 = h.Disk.D77;
            Assert.Equal(D77Console.Bin, os9.ReadBinary("/DIR/BIN"));
            Assert.Equal(D77Console.Text, os9.ReadText("/DIR/SUB/HELLO", false));
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void MoveDiskDosTreeAndHddFile()
        {
            // the first disk after the second
            string b = Basic();
            // A second, empty F-BASIC disk is appended to b.d77. Moving disk 0 to after it leaves
            // two disks, with the files now on the second.
            new D77Basic().Merge(b);
            h.Open(b);
            h.Select(0, 0);
            CopyTo(0, 2);
            h.Click("mnuMainEditMove");
            Assert.Equal(2, h.Tree.Nodes[0].Nodes.Count);
            h.Select(0, 1);
            Assert.Equal(new[] { "TEXT", "PROG" }, h.Items);

            // an MS-DOS tree to the second disk
            h.Open(Two("DOS", new D77Dos((byte)0x11)));
            h.Select(1, 0);
            h.SelectItems(0);
            CopyTo(0, 1);
            h.Click("ctxMainFileMove");
            // After a move the source disk lists nothing.
            Assert.Empty(h.Items);
            h.Select(1, 1);
            Assert.Equal(new[] { "DIR" }, h.Items);
            Assert.Equal(D77Console.Bin, ((D77Dos)h.Disk.D77).ReadBinary("\\DIR\\BIN.DAT"));

            // an HDD file to the other partition
            h.Open(h.MakeHdd("h.h0"));
            h.Select(2, 0);
            // The file is written straight into the partition. Selecting the other partition and
            // back rebuilds the list.
            h.Disk.DOS.WriteBinary("\\A.BIN", D77Console.Bin);
            h.Select(2, 1);
            h.Select(2, 0);
            h.SelectItems(0);
            CopyTo(1, 1);   // the MS-DOS .d77 comes first in the dialog
            h.Click("tlsMainMove");
            Assert.Empty(h.Items);
            h.Select(2, 1);
            Assert.Equal(new[] { "A.BIN" }, h.Items);
            Assert.Equal(D77Console.Bin, h.Disk.DOS.ReadBinary("\\A.BIN"));
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void DeleteDiskOs9TreeAndTapeFiles()
        {
            // a disk row stays when the user says No
            h.Open(Two("OS9", new D77Os9((byte)0)));
            h.Select(0);
            h.SelectItems(1);
            h.AnswerBox(DialogResult.No);
            h.Click("mnuMainEditDelete");
            // No keeps both disk rows.
            Assert.Equal(2, h.List.Items.Count);
            h.AnswerBox(DialogResult.Yes);
            h.Click("mnuMainEditDelete");
            Assert.Single(h.List.Items);
            Assert.Single(h.Tree.Nodes[0].Nodes);

            // an OS-9 directory tree
            h.Select(0, 0);
            h.SelectItems(0);
            h.AnswerBox(DialogResult.Yes);
            h.Click("ctxMainFileDelete");
            Assert.Empty(h.Items);
            // Only named entries count. Nothing named may remain after deleting the tree.
            Assert.Empty(((D77Os9)h.Disk.D77).Dir("/*").Where(f => f.FileName != ""));

            // two tape files
            T77Basic t = new T77Basic();
            foreach (string n in new[] { "ONE", "TWO", "THREE" }) t.Save(n, new[] { n });
            h.Open(h.MakeT77("t.t77", t));
            h.Select(1);
            // Items 0 and 2 are ONE and THREE, which leaves TWO.
            h.SelectItems(0, 2);
            h.AnswerBox(DialogResult.Yes);
            h.Click("tlsMainDelete");
            Assert.Equal(new[] { "TWO" }, h.Items);

            // the last file of the tape through the tree, with another image open after it
            h.Open(h.MakeHdd("h.h0"));
            // The tape node's child is its only file, TWO, deleted here through the tree.
            h.Select(1, 0);
            h.AnswerBox(DialogResult.Yes);
            h.Click("mnuMainEditDelete");
            Disk d = h.Disk.Clone();
            d.Current = 1;
            Assert.Empty(d.T77.Files());
            Assert.True(d.Update);
            // The confirm questions contain "?", so any other message fails the test.
            Assert.Empty(h.Messages.Where(m => !m.Contains("?")));

        }

        [Fact]
        public void MakeDirectoryOnOs9DosAndHdd()
        {
            D77Os9 os9 = new D77Os9((byte)0);
            h.Open(h.MakeD77("o.d77", os9));
            h.Open(h.MakeD77("d.d77", new D77Dos((byte)0x11)));
            h.Open(h.MakeHdd("h.h0"));
            foreach (int n in new[] { 0, 1, 2 })
            {
                h.Select(n, 0);
                // Make directory takes its name from the same rename dialog.
                Ren("new");
                h.Click("mnuMainEditMake");
                // OS-9 keeps the name as typed. The MS-DOS disk and the HDD partition store it
                // uppercased.
                Assert.Equal(n == 0 ? "new" : "NEW", h.Items.Single());
            }
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void ConvertAFileToMachineCode()
        {
            h.Open(Basic());
            h.Select(0, 0);
            h.SelectItems(0);
            h.AnswerBox(DialogResult.Yes);
            h.Click("mnuMainEditConvFile");
            // The converted file starts with the text and its CR, and loads at $1000.
            Assert.Equal("HELLO\r", System.Text.Encoding.ASCII.GetString(h.Disk.D77.Loadm("TEXT")).Substring(0, 6));
            Assert.Equal(0x1000, h.Disk.D77.StartAddr);
            // Column 2 now matches PROG's, the machine-code file.
            Assert.Equal(h.Item("PROG").SubItems[2].Text, h.Item("TEXT").SubItems[2].Text);
            // The first message is the conversion question, and nothing may follow it.
            Assert.Empty(h.Messages.Skip(1));
        }

        [Fact]
        public void ChangeLoadAndEntryAddress()
        {
            h.Open(Basic());
            h.Select(0, 0);
            h.SelectItems(1);
            h.Answer<frmChangeAddressDialog>(d => { d.Start = 0x3000; d.Entry = 0x3002; }, "btnAddressOk");
            h.Click("mnuMainEditChangeAddress");
            h.Disk.D77.Loadm("PROG");
            // The end address is start plus length minus 1: $3000 + 4 - 1 = $3003.
            Assert.Equal(new[] { 0x3000, 0x3003, 0x3002 }, new int[] { h.Disk.D77.StartAddr, h.Disk.D77.EndAddr, h.Disk.D77.EntryAddr });
            // Column 5 shows the start address as hex digits only.
            Assert.Equal("3000", h.Item("PROG").SubItems[5].Text);
            Assert.Empty(h.Messages);

            // a cleared start or a non-hex entry: OK cannot be pressed, so no parse error comes up and nothing changes
            foreach (string[] box in new[] { new[] { "txtStart", "" }, new[] { "txtEntry", "G" } })
            {
                h.Answer(f => {
                    D77ManagerHarness.Find<TextBox>(f, box[0]).Text = box[1];
                    Button ok = D77ManagerHarness.Find<Button>(f, "btnAddressOk");
                    // Cancel is pressed when OK is disabled, so the dialog always closes.
                    D77ManagerHarness.Press(ok.Enabled ? ok : D77ManagerHarness.Find<Button>(f, "btnAddressCancel"));
                });
                h.Click("mnuMainEditChangeAddress");
            }
            Assert.Empty(h.Messages);
            Assert.Equal("3000", h.Item("PROG").SubItems[5].Text);
        }
    }
}
