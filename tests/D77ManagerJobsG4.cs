/*
 * Exercises D77Manager's import, export, settings, help and version commands by driving frmMain
 * through the shared harness h. Each test builds images or host files in the harness directory,
 * opens an image and selects a node. It then queues answers for the dialogs and file pickers the
 * command will show (Answer, AnswerFile) and clicks a menu item or calls a handler. Finally it
 * checks h.Messages, the tree, the list or the files written. Answers are queued before the click
 * that opens their dialog. The xUnit collection keeps these tests from running in parallel with
 * the other GUI tests.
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
    // Jobs 27-30, 33-35 of D77Manager (import, export, settings, help, version), driven through frmMain
    [Collection("D77Manager GUI")]
    public class D77ManagerJobsG4 : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets a fresh harness,
        /// which Dispose releases afterwards.
        /// </summary>
        readonly D77ManagerHarness h = new D77ManagerHarness();

        public void Dispose() { h.Dispose(); }

        // a 640 KB (media 0xFB) FAT12 floppy image with one file HELLO.TXT
        static byte[] SolidDosImage()
        {
            // 1280 sectors of 512 bytes is 655360 bytes, the 640 KB the comment names; every byte
            // not written below stays zero.
            byte[] img = new byte[1280 * 512];
            byte[] boot = { 0xEB, 0x3C, 0x90, (byte)'M', (byte)'S', (byte)'D', (byte)'O', (byte)'S', (byte)'5', (byte)'.', (byte)'0',
                0x00, 0x02, 2, 1, 0, 2, 112, 0, 0x00, 0x05, 0xFB, 2, 0, 8, 0, 2, 0 };
            boot.CopyTo(img, 0);
            // 0x55, 0xAA in the last two bytes of the first sector is the standard boot-sector
            // signature.
            img[510] = 0x55; img[511] = 0xAA;
            // The same five bytes go to sector 1 and sector 3 (offset fat * 512), so both copies
            // the loop names hold equal contents.
            foreach (int fat in new[] { 1, 3 })
                new byte[] { 0xFB, 0xFF, 0xFF, 0xFF, 0x0F }.CopyTo(img, fat * 512);
            int root = 5 * 512;
            System.Text.Encoding.ASCII.GetBytes("HELLO   TXT").CopyTo(img, root);
            // In the standard FAT directory-entry layout, byte 11 is the attribute (0x20,
            // archive), byte 26 the first cluster (2) and byte 28 the size (5, the length of
            // "HELLO").
            img[root + 11] = 0x20; img[root + 26] = 2; img[root + 28] = 5;
            System.Text.Encoding.ASCII.GetBytes("HELLO").CopyTo(img, 12 * 512);
            return img;
        }

        // a CoCo OS-9 disk (35 tracks x 18 sectors) with one file /HELLO, as CoCoOs9 reads it
        static byte[] CoCoOs9Image()
        {
            // 630 sectors of 256 bytes; 630 is the 35 x 18 of the comment.
            byte[] img = new byte[630 * 256];
            byte[] lsn0 = { 0x00, 0x02, 0x76, 0x12, 0x00, 0x4F, 0x00, 0x01, 0x00, 0x00, 0x03, 0, 0, 0xFF, 0x12, 0x34, 0x03, 0x00, 0x12 };
            lsn0.CopyTo(img, 0);
            new byte[] { 20, 1, 2, 3, 4 }.CopyTo(img, 26);
            // Names in this image end with bit 7 set on their last character, as the directory
            // entries below do too.
            new byte[] { (byte)'C', (byte)'O', (byte)'C', (byte)('O' | 0x80) }.CopyTo(img, 31);
            // root FD (LSN 3) -> directory LSN 4; file FD (LSN 5) -> data LSN 6
            new byte[] { 0xBF, 0, 0, 20, 1, 2, 3, 4, 1, 0, 0, 0, 0x60, 20, 1, 2, 0, 0, 4, 0, 1 }.CopyTo(img, 3 * 256);
            // The directory sector holds 32-byte entries at 0x00, 0x20 and 0x40: the name first,
            // and at byte 0x1F the LSN of its descriptor. "." and ".." point to 3, the root FD,
            // and HELLO to 5.
            img[4 * 256] = 0x2E | 0x80; img[4 * 256 + 0x1F] = 3;
            img[4 * 256 + 0x20] = 0x2E; img[4 * 256 + 0x21] = 0x2E | 0x80; img[4 * 256 + 0x3F] = 3;
            new byte[] { (byte)'H', (byte)'E', (byte)'L', (byte)'L', (byte)('O' | 0x80) }.CopyTo(img, 4 * 256 + 0x40);
            img[4 * 256 + 0x5F] = 5;
            new byte[] { 0x1B, 0, 0, 20, 1, 2, 3, 4, 1, 0, 0, 0, 5, 20, 1, 2, 0, 0, 6, 0, 1 }.CopyTo(img, 5 * 256);
            System.Text.Encoding.ASCII.GetBytes("HELLO").CopyTo(img, 6 * 256);
            return img;
        }

        // a CoCo FLEX disk (35 tracks x 18 sectors) with one file HELLO.TXT, as CoCoFlex reads it
        static byte[] CoCoFlexImage()
        {
            // Same 35 x 18 x 256 geometry as the OS-9 image.
            byte[] img = new byte[35 * 18 * 256];
            int sir = 2 * 256;
            System.Text.Encoding.ASCII.GetBytes("COCOFLEX").CopyTo(img, sir + 0x10);
            img[sir + 0x1C] = 7; img[sir + 0x26] = 35; img[sir + 0x27] = 18;
            // Byte 1 of each of the sectors at offsets 4 to 8 (times 256) gets the number one
            // above the loop value, 6 to 10.
            for (int sector = 5; sector < 10; sector++) img[(sector - 1) * 256 + 1] = (byte)(sector + 1);
            int dir = 4 * 256 + 0x10;
            // The name is padded with NUL bytes to eight characters, so the extension starts at
            // dir + 8.
            System.Text.Encoding.ASCII.GetBytes("HELLO\0\0\0TXT").CopyTo(img, dir);
            new byte[] { 0, 0, 1, 1, 1, 1, 0, 1, 0, 0, 12, 31, 20 }.CopyTo(img, dir + 0x0B);
            System.Text.Encoding.ASCII.GetBytes("HELLO").CopyTo(img, 18 * 256 + 4);
            return img;
        }

        // job 27: disks from a .d77, a 640 KB solid MS-DOS image and a CoCo OS-9 disk come in after the open disk
        [Fact]
        public void ImportDiskFromD77SolidAndCoCoImages()
        {
            // The open image starts with one BASIC disk; every import below appends to it, so the
            // node count grows from 1.
            h.Open(h.MakeD77("a.d77", new D77Basic((byte)0)));
            D77Base two = new D77Os9((byte)0);
            // src.d77 ends up with two disks: OS-9 at index 0 and the CP/M disk copied into index
            // 1.
            two.DiskCopy(new D77Cpm((byte)0), 0, 1);
            string src = h.MakeD77("src.d77", two);
            string bin = h.InDir("dos.bin");
            File.WriteAllBytes(bin, SolidDosImage());
            string dsk = h.InDir("coco.dsk");
            File.WriteAllBytes(dsk, CoCoOs9Image());
            string flex = h.InDir("flex.dsk");
            File.WriteAllBytes(flex, CoCoFlexImage());

            h.Select(0);
            h.AnswerFile(src);
            // Only a .d77 source gets the import dialog answered; the solid and CoCo imports below
            // queue just the file name.
            h.Answer<frmDiskImportDialog>(d => { }, "btnImportOk");
            h.Click("mnuMainImportDisk");
            // Both disks of src.d77 follow the BASIC one, so the CP/M disk lands at index 2.
            Assert.Equal(3, h.Tree.Nodes[0].Nodes.Count);
            h.Select(0, 2);
            Assert.Equal(OS.CPM, h.Disk.D77.OSType);

            h.Select(0);
            h.AnswerFile(bin);
            h.Click("mnuMainImportDisk");
            h.Select(0);
            h.AnswerFile(dsk);
            h.Click("mnuMainImportDisk");
            Assert.Empty(h.Messages);
            // dos.bin and coco.dsk add one disk each: 3 becomes 5.
            Assert.Equal(5, h.Tree.Nodes[0].Nodes.Count);
            h.Select(0);
            h.AnswerFile(flex);
            h.Click("mnuMainImportDisk");
            Assert.Empty(h.Messages);
            Assert.Equal(6, h.Tree.Nodes[0].Nodes.Count);
            h.Select(0, 5);
            Assert.Equal(OS.FLEX, h.Disk.D77.OSType);
            Assert.Equal("HELLO", string.Join("", ((D77Flex)h.Disk.D77).ReadBinary("HELLO.TXT").Take(5).Select(b => (char)b)));
            // a solid image too small for any media is refused with the library's message naming the file
            string bad = h.InDir("bad.hdm");
            // 4096 zero bytes, far too small to be a disk.
            File.WriteAllBytes(bad, new byte[4096]);
            h.Select(0);
            h.AnswerFile(bad);
            h.Click("mnuMainImportDisk");
            Assert.Equal(new[] { "Import disk: " + string.Format(D77Msg.BadFileFormat, bad) }, h.Messages);
            // The refused file adds no node, so the count stays at 6.
            Assert.Equal(6, h.Tree.Nodes[0].Nodes.Count);
            // Import order fixes the indices: 3 is dos.bin (MS-DOS), 4 is coco.dsk (OS-9), 5 is
            // flex.dsk.
            h.Select(0, 3);
            Assert.Equal(OS.MSDOS, h.Disk.D77.OSType);
            Assert.Contains("HELLO.TXT", h.Items);
            Assert.Equal("HELLO", string.Join("", h.Disk.DosReadBinary("\\HELLO.TXT").Select(b => (char)b)));
            h.Select(0, 4);
            Assert.Equal(OS.OS9, h.Disk.D77.OSType);
            Assert.Equal("HELLO", string.Join("", ((D77Os9)h.Disk.D77).ReadBinary("/HELLO").Select(b => (char)b)));
        }

        // host files of each kind: BASIC text, Motorola S, Intel HEX, binary
        string[] HostFiles()
        {
            // Every test that calls this writes the same four files into the "in" directory, and
            // the paths come back in the fixed order bas, mot, hex, bin that the tests index.
            string d = h.InDir("in");
            Directory.CreateDirectory(d);
            File.WriteAllText(Path.Combine(d, "PROG.bas"), "10 PRINT \"HI\"\r\n20 END\r\n");
            // One Motorola S data record then an S9 end record; the hex file likewise holds one
            // data record then an end-of-file record.
            File.WriteAllText(Path.Combine(d, "M.mot"), "S107100041424344DE\r\nS9030000FC\r\n");
            File.WriteAllText(Path.Combine(d, "X.hex"), ":0401000041424344F1\r\n:00000001FF\r\n");
            // Holds 0 and bytes above 0x7F; the expected types in ImportFilesFindTheirType class
            // it as Binary, Executable or Unknown, never as text.
            File.WriteAllBytes(Path.Combine(d, "B.bin"), new byte[] { 0, 1, 2, 0xFF, 0x80, 0x1A, 3 });
            return new[] { "PROG.bas", "M.mot", "X.hex", "B.bin" }.Select(n => Path.Combine(d, n)).ToArray();
        }

        void Drop(params string[] files)
        {
            // Calls the list's drop handler directly, with a FileDrop data object holding the
            // paths, instead of performing a real drag.
            h.Call("lstvMain_DragDrop", h.Main, new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0,
                DragDropEffects.Copy, DragDropEffects.Copy));
        }

        string OpenImage(string os)
        {
            // "T77" makes a tape, "HDD" a hard-disk image, and any other value a .d77 with one
            // disk of that OS from D77Console.New.
            string path = os == "T77" ? h.MakeT77("a.t77", new T77Basic()) : os == "HDD" ? h.MakeHdd("a.h0") : h.MakeD77("a.d77", D77Console.New(os));
            h.Open(path);
            // A tape lists its files at its own node; a .d77 or HDD needs its first disk, node (0,
            // 0), selected.
            if (os == "T77") h.Select(0); else h.Select(0, 0);
            return path;
        }

        // job 28: files dropped on the list and picked with Import>File come in with their type found from the contents
        [Theory]
        [InlineData("FBASIC", "PROG.bas/BASIC (ASCII),M.mot/Machine language,X.hex/BASIC (ASCII),B.bin/Unknown")]
        [InlineData("OS9", "PROG.bas/Text file,M.mot/Text file,X.hex/Text file,B.bin/Executable file")]
        [InlineData("CPM", "PROG.BAS/Text file,M.MOT/Text file,X.HEX/Binary file,B.BIN/Binary file")]
        [InlineData("FLEX", "PROG.BAS/Text file,M.MOT/Text file,X.HEX/Text file,B.BIN/Binary file")]
        [InlineData("MSDOS", "PROG.BAS/Text file,M.MOT/Text file,X.HEX/Text file,B.BIN/Binary file")]
        [InlineData("T77", "PROG.bas/BASIC (ASCII),M.mot/Machine language,X.hex/BASIC (ASCII)")]
        [InlineData("HDD", "PROG.BAS/Text file,M.MOT/Text file,X.HEX/Text file,B.BIN/Binary file")]
        public void ImportFilesFindTheirType(string os, string types)
        {
            string[] files = HostFiles();
            OpenImage(os);
            // One queued answer serves the whole drop of three files; with both boxes checked,
            // Motorola S and Intel HEX input is converted on import.
            h.Answer<frmFileImportDialog>(d => {
                D77ManagerHarness.Find<CheckBox>(d, "chkMotorolaS").Checked = true;
                D77ManagerHarness.Find<CheckBox>(d, "chkIntelHex").Checked = true;
            }, "btnImportOk");
            Drop(files.Take(3).ToArray());
            // The tape case skips the menu import, so B.bin never reaches the tape and its
            // expected list has three entries.
            if (os != "T77")
            {
                h.AnswerFile(files[3]);
                h.Answer<frmFileImportDialog>(d => { }, "btnImportOk");
                h.Click("mnuMainImportFile");
            }
            Assert.Empty(h.Messages);
            if (os != "T77")
            {
                // the same file again: the program asks before it overwrites (answered Cancel)
                h.Answer<frmFileImportDialog>(d => { }, "btnImportOk");
                Drop(files[0]);
                Assert.Single(h.Messages);
                // Both sides are upper-cased because some OSes store the name as PROG.BAS.
                Assert.Contains(Path.GetFileName(files[0]).ToUpper(), h.Messages[0].ToUpper());
            }
            // Each list row becomes "name/type", joined with commas; the name case differs per OS,
            // for example PROG.bas on OS-9 but PROG.BAS on CP/M.
            Assert.Equal(types, string.Join(",", h.List.Items.Cast<ListViewItem>().Select(i => i.Text + "/" + i.SubItems[1].Text)));
        }

        // job 30: files imported and exported again come back the same (auto type; text only where the OS keeps whole
        // sectors), OS-9 and MS-DOS trees too; a tape exports with its own V3.4 flag
        [Theory]
        [InlineData("FBASIC")]
        [InlineData("OS9")]
        [InlineData("CPM")]
        [InlineData("FLEX")]
        [InlineData("MSDOS")]
        [InlineData("T77")]
        [InlineData("HDD")]
        public void ExportFilesGivesBackTheImported(string os)
        {
            string[] files = HostFiles();
            // Only these three image kinds keep directories, so only they also get a subdirectory
            // with a file in it.
            bool tree = os == "OS9" || os == "MSDOS" || os == "HDD";
            if (tree)
            {
                string sub = h.InDir("in/SUB");
                Directory.CreateDirectory(sub);
                File.WriteAllText(Path.Combine(sub, "T.TXT"), "IN A TREE\r\n");
                // The directory path itself is dropped, so importing it must bring its contents
                // along.
                files = files.Concat(new[] { sub }).ToArray();
            }
            OpenImage(os);
            // The default answer leaves conversion off, so the S and HEX files go in as they are.
            h.Answer<frmFileImportDialog>(d => { }, "btnImportOk");
            // Other image kinds import only PROG.bas, the text file the comment says must come
            // back whole.
            Drop(tree ? files : files.Take(1).ToArray());
            string outDir = h.InDir("out");
            Directory.CreateDirectory(outDir);
            h.SelectItems(Enumerable.Range(0, h.List.Items.Count).ToArray());
            h.Answer<frmFileExportDialog>(d => {
                D77ManagerHarness.Find<TextBox>(d, "txtPath").Text = outDir;
                D77ManagerHarness.Find<CheckBox>(d, "chkEnableV34").Checked = true;
            }, "btnExportOk");
            h.Click("mnuMainExportFile");
            // Exactly one message comes out of the export.
            Assert.Single(h.Messages);
            foreach (string f in tree ? Directory.GetFiles(h.InDir("in"), "*", SearchOption.AllDirectories) : files.Take(1))
            {
                // The file's path relative to "in", re-rooted under out; for example in/SUB/T.TXT
                // becomes out/SUB/T.TXT.
                string o = Path.Combine(outDir, f.Substring(h.InDir("in").Length + 1));
                // For OSes that stored upper-case names, only the relative part is upper-cased and
                // the outDir prefix keeps its case: out/PROG.bas becomes out/PROG.BAS.
                if (!File.Exists(o)) o = o.ToUpper().Replace(outDir.ToUpper(), outDir);
                Assert.Equal(File.ReadAllBytes(f), File.ReadAllBytes(o));
            }
        }

        // job 29: the checked disks of the open .d77 go out to a new .d77 file
        [Fact]
        public void ExportDisksWritesTheCheckedOnes()
        {
            D77Base three = new D77Basic((byte)0);
            three.DiskCopy(new D77Os9((byte)0), 0, 1);
            three.DiskCopy(new D77Cpm((byte)0), 0, 2);
            h.Open(h.MakeD77("a.d77", three));
            h.Select(0);
            string outFile = h.InDir("out.d77");
            h.Answer<frmDiskExportDialog>(d => {
                CheckedListBox l = D77ManagerHarness.Find<CheckedListBox>(d, "clbDisk");
                // Every disk except index 0 is checked, so the BASIC disk is left out.
                for (int i = 0; i < l.Items.Count; i++) l.SetItemChecked(i, i != 0);
                D77ManagerHarness.Find<TextBox>(d, "txtFile").Text = outFile;
            }, "btnExportOk");
            h.Click("mnuMainExportDisk");
            Assert.Empty(h.Messages);
            D77Base back = new D77Base(outFile);
            // Only the two checked disks are written, in their original order, so OS-9 is at 0 and
            // CP/M at 1.
            Assert.Equal(2, back.DiskInfo.Length);
            Assert.Equal(OS.OS9, new D77Base(outFile, 0).OSType);
            Assert.Equal(OS.CPM, new D77Base(outFile, 1).OSType);
        }

        // job 33: OK in the settings dialog stores the settings (CreateBackUp under that very name)
        [Fact]
        public void SettingsOkStoresTheSettings()
        {
            // Settings.Default is fetched by reflection from the application assembly, the same
            // object the dialog writes to.
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(frmMain).Assembly
                .GetType("D77Manager.Properties.Settings").GetProperty("Default").GetValue(null);
            // The old values are kept so that the finally block can restore them and save, leaving
            // the stored user settings as they were before the test.
            object editor = settings["TextEditor"], backup = settings["CreateBackUp"];
            try
            {
                h.Answer<frmSettingDialog>(d => {
                    D77ManagerHarness.Find<TextBox>(d, "txtTextEditor").Text = "g4editor";
                    // The flag is set to the opposite of its current value, so the assertion sees
                    // a change whichever value it started with.
                    D77ManagerHarness.Find<CheckBox>(d, "cbxBackup").Checked = !(bool)backup;
                }, "btnSettingOK");
                h.Click("mnuMainOtherEnvironment");
                Assert.Empty(h.Messages);
                Assert.Equal("g4editor", settings["TextEditor"]);
                Assert.Equal(!(bool)backup, settings["CreateBackUp"]);
            }
            finally
            {
                settings["TextEditor"] = editor;
                settings["CreateBackUp"] = backup;
                settings.Save();
            }
        }

        // jobs 34, 35: help (D77Man.chm is not there: the error is ignored) and the version box
        [Fact]
        public void HelpAndVersion()
        {
            h.Click("mnuMainOtherHelp");
            // Assert.All also passes when there are no messages at all, so help may either stay
            // silent or show only the viewer notice.
            Assert.All(h.Messages, m => Assert.Contains("help viewer", m));  // Mono's own notice that it has no chm viewer
            // Cleared so that Assert.Empty below sees only what the version command produces.
            h.Messages.Clear();
            string version = null;
            h.Answer<frmVersionDialog>(d => version = D77ManagerHarness.Find<Label>(d, "lblVersion").Text, "btnVersionOk");
            h.Click("mnuMainOtherVersion");
            Assert.Empty(h.Messages);
            Assert.Matches(@"^Version \d+(\.\d+)*$", version);   // no "+<source revision>"
        }

        // job 28, its error path: a file bigger than the disk gives the library's own message, not a crash
        [Theory]
        [InlineData("FBASIC")]
        [InlineData("OS9")]
        [InlineData("MSDOS")]
        public void ImportIntoAFullDiskShowsTheMessage(string os)
        {
            h.Open(h.MakeD77("f.d77", D77Console.New(os)));
            string big = h.InDir("BIG.bin");
            // 1,300,000 bytes of the repeating sequence 0, 1, ... 255; the message must be the
            // library's DiskFull text and nothing else.
            File.WriteAllBytes(big, Enumerable.Range(0, 1300000).Select(i => (byte)i).ToArray());
            h.Select(0, 0);
            h.Answer<frmFileImportDialog>(x => { }, "btnImportOk");
            Drop(big);
            Assert.Equal(new[] { "Import files: " + D77Msg.DiskFull }, h.Messages);
        }
    }
}
