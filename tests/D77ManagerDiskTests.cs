/*
 * Tests Disk, the wrapper frmMain keeps over several opened images. It uses a D77 with two MS-DOS
 * disks and an FM HDD image with two empty FAT12 partitions built byte by byte. One test moves a
 * file from the D77 to the HDD through named commit positions and checks that RollBack returns to
 * the committed position. The other loads frmCopyDialog's tree through reflection and checks both
 * its nodes and that the Disk position is left as it was.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common;
using D77Library;
using D77Manager;
using DOSLibrary;
using Xunit;

namespace D77Tests
{
    [Collection("D77Manager GUI")]
    public class D77ManagerDiskTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "D77ManagerDiskTests." + Guid.NewGuid().ToString("N"));
        private static readonly byte[] Data = Enumerable.Range(0, 1500).Select(i => (byte)(i * 3)).ToArray();

        public D77ManagerDiskTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        // MS-DOS (2D) のディスクを2枚持つD77ファイル
        private D77Basic DosD77()
        {
            D77Dos dos = new D77Dos();
            dos.AddDisk("DISK2", 0x21, 1);
            // The new second image is selected and then formatted, so it holds an MS-DOS file
            // system.
            dos.CurrentImage = 1;
            dos.Format();
            string path = Path.Combine(dir, "dos.d77");
            dos.Write(path);
            return new D77Basic(path);
        }

        // パーティションを2つ持つFM HDDイメージ (空のFAT12ボリューム)
        private HDFM FmHdd()
        {
            // 1536 header bytes plus three 131072-byte cylinders. Slot s's volume starts at s *
            // 131072 + 1536, so slot 2 ends exactly at the array's end (263680 + 131072 = 394752).
            const int cylinder = 131072;
            byte[] img = new byte[1536 + 3 * cylinder];
            Encode.Str2Bin("IPL4", Encode.Encoding.SJIS).CopyTo(img, 0);
            Encode.Str2Bin("富士通", Encode.Encoding.SJIS).CopyTo(img, 512);
            for (int slot = 1; slot <= 2; slot++)
            {
                // e is the partition entry (592 for slot 1, 640 for slot 2), whose 16-character
                // name sits at e + 32; v is the volume start.
                int e = 512 + slot * 48 + 32, v = slot * cylinder + 1536;
                img[e + 1] = 1;
                img[e + 3] = (byte)slot;
                img[e + 7] = 1;
                Encode.Str2Bin(("PART" + slot).PadRight(16), Encode.Encoding.SJIS).CopyTo(img, e + 32);
                // Offset and value pairs of the FAT boot parameter block, each written as two
                // bytes: 512-byte sectors, 1 reserved sector, 64 root entries, 256 sectors (256 *
                // 512 = one cylinder), 1 sector per FAT, then geometry.
                int[] bpb = { 0x0b, 512, 0x0e, 1, 0x11, 64, 0x13, 256, 0x16, 1, 0x18, 17, 0x1a, 8 };
                for (int i = 0; i < bpb.Length; i += 2)
                    BitConverter.GetBytes((ushort)bpb[i + 1]).CopyTo(img, v + bpb[i]);
                img[v + 0x0d] = 1;
                img[v + 0x10] = 2;
                img[v + 0x15] = 0xf8;
                // With 1 reserved sector, the two FAT copies start at sectors 1 and 2, and each
                // begins with the media byte followed by 0xff 0xff.
                for (int f = 0; f < 2; f++)
                    new byte[] { 0xf8, 0xff, 0xff }.CopyTo(img, v + (1 + f) * 512);
            }
            string path = Path.Combine(dir, "fm.h0");
            File.WriteAllBytes(path, img);
            return new HDFM(path);
        }

        // frmMain.CopyHddFile / DosCopy の順: 移動元のD77(2枚目)から移動先のHDD(2つ目のパーティション)へ移動し、
        // 最後に Commit した位置へ戻る
        [Fact]
        public void MoveBetweenD77AndHddGoesThroughNamedPositionsAndRollsBack()
        {
            Disk disk = new Disk();
            disk.Add(DosD77(), "dos.d77");
            disk.Add(FmHdd(), "fm.h0", "");
            disk.Current = 0;
            disk.D77.CurrentImage = 1;
            disk.DosWriteBinary(@"\A.BIN", Data);

            // Commit saves the current position (file 0, image 1), and ClearCommits then empties
            // the named positions before "source" and "dest" are set.
            disk.Commit();
            disk.ClearCommits();
            disk.CreateCommit("source");
            disk.CreateCommit("dest", 1, 1);
            Disk source = disk.RollBack("source");
            byte[] data = source.DosReadBinary(@"\A.BIN");
            Disk.DosFileInfo info = source.DosDir(@"\A.BIN", -1, false)[0];
            // RollBack with a name moves this same Disk to that position, as the asserts on
            // disk.Current show, and returns the Disk to use there.
            Disk dest = disk.RollBack("dest");
            Assert.Equal(new[] { 1, 1 }, new[] { disk.Current, disk.DOS.Current });
            dest.DosWriteBinary(@"\A.BIN", data);
            dest.DosAttr(@"\A.BIN", info);
            disk.RollBack("source").DosDel(@"\A.BIN");
            // RollBack with no name goes back to the last Commit.
            disk.RollBack();

            Assert.Equal(new[] { 0, 1 }, new[] { disk.Current, disk.DosCurrent });
            Assert.Empty(disk.DosDir(@"\*.*", -1, false));
            disk.Current = 1;
            // Switching to the HDD starts at partition 0, which stays empty; the moved file is on
            // partition 1.
            Assert.Equal(0, disk.DosCurrent);
            Assert.Empty(disk.DosDir(@"\*.*", -1, false));
            disk.DosCurrent = 1;
            Assert.Equal(Data, disk.DosReadBinary(@"\A.BIN"));
        }

        // コピー先ダイアログはすべてのファイルのMS-DOSディスク・パーティションを並べ、位置を元に戻す
        [Fact]
        public void CopyDialogListsDosDestinationsAndKeepsThePosition()
        {
            Disk disk = new Disk();
            disk.Add(DosD77(), "dos.d77");
            disk.Add(FmHdd(), "fm.h0", "");
            disk.DosCurrent = 1;
            disk.DosMkDir(@"\SUB");
            disk.Current = 0;
            disk.D77.CurrentImage = 1;

            using (frmCopyDialog dlg = new frmCopyDialog() { Mode = 0, Disk = disk })
            {
                // The Load handler is invoked directly, so the tree is built without showing the
                // form.
                typeof(frmCopyDialog).GetMethod("frmFileCopyDialog_Load", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(dlg, new object[] { dlg, EventArgs.Empty });
                TreeView tree = (TreeView)dlg.Controls.Find("treeFileCopy", false)[0];

                Assert.Equal(new[] { "dos.d77", "fm.h0" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "New Disk", "DISK2" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "PART1", "PART2" }, tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // The SUB directory made on partition 1 appears under PART2.
                Assert.Equal("SUB", tree.Nodes[1].Nodes[1].Nodes[0].Text);
            }
            // After the dialog, the D77 position is unchanged, and the HDD keeps partition 1 as
            // set before.
            Assert.Equal(new[] { 0, 1 }, new[] { disk.Current, disk.D77.CurrentImage });
            disk.Current = 1;
            Assert.Equal(1, disk.DOS.Current);
        }
    }
}
