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
        readonly D77ManagerHarness h = new D77ManagerHarness();

        public void Dispose() { h.Dispose(); }

        static D77Base New(string os)
        {
            switch (os)
            {
                case "OS9": return new D77Os9((byte)0);
                case "CPM": return new D77Cpm((byte)0);
                case "FLEX": return new D77Flex((byte)0);
                case "FBASIC": return new D77Basic((byte)0);
                default: return new D77Dos((byte)0x11);
            }
        }

        // a 640 KB (media 0xFB) FAT12 floppy image with one file HELLO.TXT
        static byte[] SolidDosImage()
        {
            byte[] img = new byte[1280 * 512];
            byte[] boot = { 0xEB, 0x3C, 0x90, (byte)'M', (byte)'S', (byte)'D', (byte)'O', (byte)'S', (byte)'5', (byte)'.', (byte)'0',
                0x00, 0x02, 2, 1, 0, 2, 112, 0, 0x00, 0x05, 0xFB, 2, 0, 8, 0, 2, 0 };
            boot.CopyTo(img, 0);
            img[510] = 0x55; img[511] = 0xAA;
            foreach (int fat in new[] { 1, 3 })
                new byte[] { 0xFB, 0xFF, 0xFF, 0xFF, 0x0F }.CopyTo(img, fat * 512);
            int root = 5 * 512;
            System.Text.Encoding.ASCII.GetBytes("HELLO   TXT").CopyTo(img, root);
            img[root + 11] = 0x20; img[root + 26] = 2; img[root + 28] = 5;
            System.Text.Encoding.ASCII.GetBytes("HELLO").CopyTo(img, 12 * 512);
            return img;
        }

        // a CoCo OS-9 disk (35 tracks x 18 sectors) with one file /HELLO, as CoCoOs9 reads it
        static byte[] CoCoOs9Image()
        {
            byte[] img = new byte[630 * 256];
            byte[] lsn0 = { 0x00, 0x02, 0x76, 0x12, 0x00, 0x4F, 0x00, 0x01, 0x00, 0x00, 0x03, 0, 0, 0xFF, 0x12, 0x34, 0x03, 0x00, 0x12 };
            lsn0.CopyTo(img, 0);
            new byte[] { 20, 1, 2, 3, 4 }.CopyTo(img, 26);
            new byte[] { (byte)'C', (byte)'O', (byte)'C', (byte)('O' | 0x80) }.CopyTo(img, 31);
            // root FD (LSN 3) -> directory LSN 4; file FD (LSN 5) -> data LSN 6
            new byte[] { 0xBF, 0, 0, 20, 1, 2, 3, 4, 1, 0, 0, 0, 0x60, 20, 1, 2, 0, 0, 4, 0, 1 }.CopyTo(img, 3 * 256);
            img[4 * 256] = 0x2E | 0x80; img[4 * 256 + 0x1F] = 3;
            img[4 * 256 + 0x20] = 0x2E; img[4 * 256 + 0x21] = 0x2E | 0x80; img[4 * 256 + 0x3F] = 3;
            new byte[] { (byte)'H', (byte)'E', (byte)'L', (byte)'L', (byte)('O' | 0x80) }.CopyTo(img, 4 * 256 + 0x40);
            img[4 * 256 + 0x5F] = 5;
            new byte[] { 0x1B, 0, 0, 20, 1, 2, 3, 4, 1, 0, 0, 0, 5, 20, 1, 2, 0, 0, 6, 0, 1 }.CopyTo(img, 5 * 256);
            System.Text.Encoding.ASCII.GetBytes("HELLO").CopyTo(img, 6 * 256);
            return img;
        }

        // job 27: disks from a .d77, a 640 KB solid MS-DOS image and a CoCo OS-9 disk come in after the open disk
        [Fact]
        public void ImportDiskFromD77SolidAndCoCoImages()
        {
            h.Open(h.MakeD77("a.d77", new D77Basic((byte)0)));
            D77Base two = new D77Os9((byte)0);
            two.DiskCopy(new D77Cpm((byte)0), 0, 1);
            string src = h.MakeD77("src.d77", two);
            string bin = h.InDir("dos.bin");
            File.WriteAllBytes(bin, SolidDosImage());
            string dsk = h.InDir("coco.dsk");
            File.WriteAllBytes(dsk, CoCoOs9Image());

            h.Select(0);
            h.AnswerFile(src);
            h.Answer<frmDiskImportDialog>(d => { }, "btnImportOk");
            h.Click("mnuMainImportDisk");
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
            Assert.Equal(5, h.Tree.Nodes[0].Nodes.Count);
            h.Select(0, 3);
            Assert.Equal(OS.MSDOS, h.Disk.D77.OSType);
            Assert.Contains("HELLO.TXT", h.Items);
            Assert.Equal("HELLO", string.Join("", h.Disk.DosReadBinary("\\HELLO.TXT").Select(b => (char)b)));
            h.Select(0, 4);
            Assert.Equal(OS.OS9, h.Disk.D77.OSType);
            Assert.Equal("HELLO", string.Join("", ((D77Os9)h.Disk.D77).ReadBinary("/HELLO").Select(b => (char)b)));
        }
    }
}
