/*
 * Tests of D77Manager's main window run through a shared harness. Each test builds disk, tape or
 * HDD image files, opens them, then clicks menu and toolbar items by name or calls event handlers
 * directly, and checks the tree roots, list rows, status strings and the message list. Answers to
 * dialogs and message boxes are registered before the click that opens them, in the order the
 * program asks. An empty message list means no message box came up. The Collection attribute puts
 * the class with the other "D77Manager GUI" classes, so xUnit does not run them in parallel.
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
    // Jobs 1-8, 16-18, 31, 32 of D77Manager, driven through frmMain
    [Collection("D77Manager GUI")]
    public class D77ManagerJobsG1 : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own harness, and
        /// Dispose releases it afterwards.
        /// </summary>
        readonly D77ManagerHarness h = new D77ManagerHarness();

        public void Dispose() { h.Dispose(); }

        // an F-BASIC disk with the named text files
        string FBasic(string file, params string[] names)
        {
            // Each name becomes a one-line BASIC program "10 REM name". Calling this again with
            // the same file name rewrites that file, which the reload test relies on.
            D77Basic d77 = new D77Basic();
            foreach (string n in names)
                d77.Save(n, new[] { "10 REM " + n }, false);
            return h.MakeD77(file, d77);
        }

        [Fact]
        public void NewDiskAddsAnUntitledFBasicDisk()
        {
            // The toolbar button and the menu item each add one untitled disk, so two roots are
            // expected.
            h.Click("tlsMainNewDisk");
            h.Click("mnuMainFileNewDisk");
            Assert.Equal(2, h.Tree.Nodes.Count);
            // Select(1, 0) picks the first disk node under the second root.
            h.Select(1, 0);
            Assert.Equal("TreeDisk", h.Status);
            Assert.StartsWith(D77Man.Untitled, h.Disk.FilePath);
            Assert.Contains("[FBASIC]", h.StatusBar);
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void NewTapeAddsAnEmptyTape()
        {
            h.Click("mnuMainFileNewTape");
            h.Select(0);
            Assert.Equal(1, h.Disk.Type);
            Assert.Equal("TreeT77", h.Status);
            Assert.Empty(h.Items);
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void OpenByDialogDropAndCommandLineRoute()
        {
            // The HDD image from MakeHdd has two partitions, PART1 and PART2, as asserted below.
            string d77 = FBasic("a.d77", "ONE", "TWO");
            T77Basic t = new T77Basic();
            t.Save("TAPE1", new[] { "10 PRINT" }, false);
            string t77 = h.MakeT77("b.t77", t);
            string hdd = h.MakeHdd("c.h0");

            // The path is set before the click because the Open dialog is modal and would
            // otherwise wait for input.
            h.AnswerFile(d77);
            h.Click("mnuMainFileOpen");
            Assert.Equal(d77 + " - D77Man", h.Main.Text);
            // A drop is simulated by calling the handler with a DataObject that carries a FileDrop
            // list of one path.
            h.Handler("treeMain_DragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { t77 }),
                0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            h.Open(hdd);    // what frmMain_Load does with each argument
            // Roots appear in the order the images were opened.
            Assert.Equal(new[] { "a.d77", "b.t77", "c.h0" }, h.Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            h.Select(0, 0);
            // The names are sorted before comparing, so only the set of files is checked, not the
            // list order.
            Assert.Equal(new[] { "ONE", "TWO" }, h.Items.OrderBy(x => x));
            h.Select(1);
            Assert.Equal(new[] { "TAPE1" }, h.Items);
            h.Select(2);
            Assert.Equal(new[] { "PART1", "PART2" }, h.Items);
            Assert.Empty(h.Messages);
            // Appending "x" names a file that does not exist.
            h.Handler("treeMain_DragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { t77 + "x" }),
                0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            Assert.Single(h.Messages);     // a missing file: the program's message, no crash
        }

        [Fact]
        public void ReloadReadsTheFileAgain()
        {
            string path = FBasic("r.d77", "OLD");
            h.Open(path);
            // The file on disk changes after it was opened, so only a real reload can show NEW.
            FBasic("r.d77", "OLD", "NEW");
            h.Select(0, 0);
            h.Click("mnuMainFileReload");
            // Still one root: the reload replaces the image instead of adding a second one.
            Assert.Equal(1, h.Tree.Nodes.Count);
            h.Select(0, 0);
            Assert.Contains("NEW", h.Items);
            h.Open(h.MakeHdd("r.h0"));
            h.Click("tlsMainReload");
            h.Select(1);
            Assert.Equal(new[] { "PART1", "PART2" }, h.Items);
            // Saving an unedited image adds or removes no roots.
            h.Click("tlsMainSave");
            Assert.Equal(2, h.Tree.Nodes.Count);
            Assert.Empty(h.Messages);
            // the same file again while it is edited: asks first, Cancel keeps the edits
            h.Select(0, 0);
            // The edited flag is set directly, so opening the same path must ask first, and that
            // question is the single message.
            h.Disk.Update = true;
            h.AnswerBox(DialogResult.Cancel);
            h.Open(path);
            Assert.True(h.Disk.Update);
            Assert.Single(h.Messages);
        }

        [Fact]
        public void SaveAsThenSaveAndTapeBackups()
        {
            h.Click("mnuMainFileNewDisk");
            h.Select(0, 0);
            string path = h.InDir("saved.d77");
            h.AnswerFile(path);
            // The disk is untitled, so saving goes through the file dialog answered above.
            h.Click("mnuMainFileSave");     // untitled: asks for the name
            Assert.Equal("saved.d77", h.Tree.Nodes[0].Text);
            // Reading the saved file back through the library confirms that an F-BASIC disk was
            // written.
            Assert.Equal(OS.FBASIC, new D77Basic(path).OSType);

            string tape = h.MakeT77("t.t77", new T77Basic());
            h.Open(tape);
            // The tape is edited through the library object, bypassing the GUI, so the save below
            // has content to write.
            h.Disk.T77.Save("X", new[] { "10 END" }, false);
            // The global backup setting is switched on only for the two saves, and restored in
            // finally so later tests see the old value even if a save throws.
            object backup = D77ManagerHarness.Settings["CreateBackUp"];
            D77ManagerHarness.Settings["CreateBackUp"] = true;
            try
            {
                h.Click("tlsMainSave");
                h.Click("tlsMainSave");
            }
            finally { D77ManagerHarness.Settings["CreateBackUp"] = backup; }
            // Two saves leave two numbered backups: the second save does not overwrite the first
            // backup.
            Assert.True(File.Exists(tape + ".bak000") && File.Exists(tape + ".bak001"));
            // The tape started empty, so X is its only file.
            Assert.Single(new T77Basic(tape).Files());

            string copy = h.InDir("copy.t77");
            h.AnswerFile(copy);
            h.Click("mnuMainFileSaveAs");
            // After Save As, the image's path is the new file.
            Assert.Equal(copy, h.Disk.FilePath);
            Assert.Single(new T77Basic(copy).Files());
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void CloseKeepsTheRemainingImageCurrent()
        {
            h.Open(FBasic("1.d77", "A"));
            h.Open(FBasic("2.d77", "B"));
            h.Open(h.MakeT77("3.t77", new T77Basic()));
            h.Select(0, 0);
            h.Disk.Update = true;
            h.AnswerBox(DialogResult.Cancel);   // edited: save? Cancel keeps it open
            // Cancel on the save question leaves all three roots open.
            h.Click("mnuMainFileClose");
            Assert.Equal(3, h.Tree.Nodes.Count);
            h.AnswerBox(DialogResult.No);
            // No closes the first root without saving.
            h.Click("ctxMainDiskClose");
            Assert.Equal(new[] { "2.d77", "3.t77" }, h.Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // the current image is the one whose node is selected
            TreeNode sel = h.Tree.SelectedNode;
            // A disk node's root is its parent, and a root node is its own root.
            Assert.Equal((sel.Parent ?? sel).Index, h.Disk.Current);
            h.Tree.SelectedNode = h.Tree.Nodes[1];
            // The remaining two images are unedited, so closing them asks nothing; the two
            // messages are the Cancel and No questions from earlier.
            h.Click("mnuMainFileClose");
            h.Click("mnuMainFileClose");
            Assert.Equal(0, h.Tree.Nodes.Count);
            Assert.Equal("D77Man", h.Main.Text);
            Assert.Equal(2, h.Messages.Count);  // the two save questions
        }

        [Fact]
        public void RecentFilesReopenEvenTheTenth()
        {
            // Ten F-BASIC disks, f0.d77 to f9.d77, opened in that order.
            string[] paths = Enumerable.Range(0, 10).Select(i => FBasic("f" + i + ".d77", "F" + i)).ToArray();
            foreach (string p in paths)
                h.Open(p);
            ToolStripMenuItem[] recent = h.Get<ToolStripMenuItem[]>("mnuMainFileRecentFilesFile");
            // Entries are numbered from 1 with the newest first, so the tenth entry, "10 …", holds
            // f0.d77, the first one opened.
            Assert.Equal("10 " + paths[0], recent[9].Text);
            h.Tree.SelectedNode = h.Tree.Nodes[0];
            h.Click("mnuMainFileClose");
            // Closing f0 and reopening it from the tenth entry appends it as the last root, index
            // 9. DoEvents processes pending window messages before the checks.
            recent[9].PerformClick();
            Application.DoEvents();
            Assert.Empty(h.Messages);
            Assert.Equal("f0.d77", h.Tree.Nodes[9].Text);

            // closing the program stores the list without the numbers
            string saved = (string)D77ManagerHarness.Settings["RecentFiles"];
            try
            {
                h.Call("frmMain_FormClosing", h.Main, new FormClosingEventArgs(CloseReason.ApplicationExitCall, false));
                // The reopened f0 comes first, then f9 down to f1, each path followed by "|"; with
                // three files f0, f1, f2 and f0 reopened, the string would be "f0|f2|f1|".
                Assert.Equal(paths[0] + "|" + string.Join("|", paths.Skip(1).Reverse()) + "|", D77ManagerHarness.Settings["RecentFiles"]);
            }
            finally
            {
                D77ManagerHarness.Settings["RecentFiles"] = saved;
                D77ManagerHarness.Settings.Save();
            }
        }

        [Fact]
        public void ExitAsksToSaveEditedImages()
        {
            h.Click("mnuMainFileNewDisk");
            // Root 0 is an untitled disk and root 1 is e.d77; the edited flag goes on e.d77, the
            // current image after the open.
            h.Open(FBasic("e.d77", "E"));
            h.Disk.Update = true;
            h.Answer<frmConfirmSaveDialog>(d => { }, "btnCancel");
            h.Click("mnuMainFileExit");
            Assert.True(h.Main.Visible && !h.Main.IsDisposed);
            var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);   // the window's close box
            h.Answer<frmConfirmSaveDialog>(d => { }, "btnCancel");
            h.Call("frmMain_FormClosing", h.Main, closing);
            // Cancel in the confirm dialog sets Cancel on the closing event, so the window stays
            // open.
            Assert.True(closing.Cancel);

            // Yes saves the untitled disk through the Save dialog, No leaves the edited file as it is
            string path = h.InDir("exit.d77");
            // Current is switched to mark the untitled disk as edited too, then switched back.
            h.Disk.Current = 0;
            h.Disk.Update = true;
            h.Disk.Current = 1;
            // The answers follow the order of the questions: Yes for the untitled disk, then its
            // Save dialog gets the path, then No for e.d77.
            h.Answer<frmConfirmSaveDialog>(d => { }, "btnYes");
            h.AnswerFile(path);
            h.Answer<frmConfirmSaveDialog>(d => { }, "btnNo");
            // True means closing may go on; on failure the messages are shown as the assertion
            // text.
            Assert.True((bool)h.Call("CheckAllEdited"), string.Join("\n", h.Messages));
            Assert.True(File.Exists(path));
            Assert.Empty(h.Messages);
        }

        [Fact]
        public void SelectAllSelectsEveryFile()
        {
            h.Open(FBasic("s.d77", "A", "B", "C"));
            h.Select(0, 0);
            h.Click("mnuMainEditSelectAll");
            Assert.Equal(3, h.List.SelectedItems.Count);
            // The handler is called by hand so the status reflects the selection made by Select
            // All.
            h.Handler("lstvMain_SelectedIndexChanged");
            Assert.Equal("ListFiles", h.Status);
            h.SelectItems(1);
            Assert.Equal("ListFile", h.Status);
            // With one file selected, the file-info label in the status strip is filled.
            Assert.NotEqual("", h.Get<ToolStripStatusLabel>("stsMainFileInfo").Text);
        }

        [Fact]
        public void ViewModesSwitchTheListAndTheChecks()
        {
            // Each view menu item is paired with the list view mode it should set; its check mark
            // must follow.
            foreach (var m in new[] { Tuple.Create("mnuMainViewChangeLarge", View.LargeIcon),
                Tuple.Create("mnuMainViewChangeSmall", View.SmallIcon), Tuple.Create("mnuMainViewChangeDetail", View.Details) })
            {
                h.Click(m.Item1);
                Assert.Equal(m.Item2, h.List.View);
                Assert.True(h.Get<ToolStripMenuItem>(m.Item1).Checked);
            }
        }

        [Fact]
        public void SortByMenuAndColumnClick()
        {
            // BB is one line, AA two lines and CC a hundred lines, so by size the order is CC, AA,
            // BB, while by name it is AA, BB, CC.
            D77Basic d77 = new D77Basic();
            d77.Save("BB", new[] { "1" }, false);
            d77.Save("CC", Enumerable.Repeat("12345678901234567890", 100).ToArray(), false);
            d77.Save("AA", new[] { "12345678901234567890", "12345678901234567890" }, false);
            h.Open(h.MakeD77("sort.d77", d77));
            h.Select(0, 0);
            h.Click("mnuMainViewSortName");
            h.Click("mnuMainViewSortAscending");
            Assert.Equal(new[] { "AA", "BB", "CC" }, h.Items);
            h.Click("mnuMainViewSortDesending");
            Assert.Equal(new[] { "CC", "BB", "AA" }, h.Items);
            // Switching to size sort keeps the descending direction set just before.
            h.Click("mnuMainViewSortSize");
            Assert.Equal(new[] { "CC", "AA", "BB" }, h.Items);
            // A click on column 0 after a size sort switches to name order, ascending.
            h.Handler("lstvMain_ColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "AA", "BB", "CC" }, h.Items);
            // A second click on the same column flips the direction, and the descending menu item
            // is checked to match.
            h.Handler("lstvMain_ColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "CC", "BB", "AA" }, h.Items);
            Assert.True(h.Get<ToolStripMenuItem>("mnuMainViewSortDesending").Checked);
            h.Open(h.MakeHdd("sort.h0"));
            h.Select(1);     // the partition list has no 5th (size) column
            h.Click("mnuMainViewSortSize");
            h.Click("mnuMainViewSortUnsort");
            // Unsort restores the partitions' own order after a size sort on a list without a size
            // column.
            Assert.Equal(new[] { "PART1", "PART2" }, h.Items);
        }

        [Fact]
        public void NavigateDisksAndDirectories()
        {
            // An OS-9 disk with /SUB and an MS-DOS disk with \DIR; only the MS-DOS image is
            // formatted explicitly before making its directory.
            D77Os9 os9 = new D77Os9();
            os9.MakDir("/SUB");
            D77Dos dos = new D77Dos();
            dos.Format();
            dos.MkDir("\\DIR");
            h.Open(h.MakeD77("n.d77", os9));
            h.Open(h.MakeD77("m.d77", dos));
            // The same steps run for both roots.
            foreach (int root in new[] { 0, 1 })
            {
                h.Select(root);
                // In a root's list the first row is the disk, so a double click enters it and
                // selects its tree node.
                h.SelectItems(0);
                Assert.Equal("ListDisk", h.Status);
                h.Handler("lstvMain_MouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));  // into the disk
                Assert.Equal(h.Tree.Nodes[root].Nodes[0], h.Tree.SelectedNode);
                // The directory row is found by name, because its position in the list is not
                // fixed.
                h.SelectItems(Array.IndexOf(h.Items, root == 0 ? "SUB" : "DIR"));
                h.Handler("lstvMain_KeyDown", new KeyEventArgs(Keys.Return));   // into the directory
                // A ".." row is shown only inside a directory.
                Assert.Contains("..", h.Items);
                h.SelectItems(Array.IndexOf(h.Items, ".."));
                h.Handler("ctxMainFileOpen_Click");    // back up
                Assert.DoesNotContain("..", h.Items);
                h.SelectItems(Array.IndexOf(h.Items, root == 0 ? "SUB" : "DIR"));
                h.Handler("lstvMain_KeyDown", new KeyEventArgs(Keys.Return));
                h.Handler("lstvMain_KeyDown", new KeyEventArgs(Keys.OemPipe));   // to the root
                Assert.DoesNotContain("..", h.Items);
            }
            h.Open(h.MakeHdd("n.h0"));
            h.Select(2);
            // In an HDD root the rows are partitions; Return on the second row selects that
            // partition's tree node.
            h.SelectItems(1);
            Assert.Equal("ListPartition", h.Status);
            h.Handler("lstvMain_KeyDown", new KeyEventArgs(Keys.Return));
            Assert.Equal(h.Tree.Nodes[2].Nodes[1], h.Tree.SelectedNode);
            Assert.Empty(h.Messages);
        }

        [Theory]
        [InlineData("FBASIC")]
        [InlineData("OS-9")]
        [InlineData("CP/M")]
        [InlineData("FLEX")]
        [InlineData("MS-DOS")]
        public void StatusBarNamesTheDiskOs(string os)
        {
            // The library class is picked by the OS name; the cast gives the conditional chain a
            // common type.
            D77Base d77 = os == "FBASIC" ? new D77Basic() : os == "OS-9" ? new D77Os9() : os == "CP/M" ? new D77Cpm()
                : os == "FLEX" ? (D77Base)new D77Flex() : new D77Dos();
            if (d77 is D77Dos) ((D77Dos)d77).Format();
            h.Open(h.MakeD77("os.d77", d77));
            h.Select(0);
            // The bracketed OS name must appear both for a disk row in the root list and for a
            // disk node in the tree.
            h.SelectItems(0);
            Assert.Equal("ListDisk", h.Status);
            Assert.Contains("[" + os + "]", h.StatusBar);
            h.Select(0, 0);
            Assert.Equal("TreeDisk", h.Status);
            Assert.Contains("[" + os + "]", h.StatusBar);
            Assert.True(h.Enabled("mnuMainFileSave"));
            Assert.Empty(h.Messages);
        }
    }
}
