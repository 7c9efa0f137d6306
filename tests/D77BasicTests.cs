/*
 * Exercises D77Basic and T77Basic in memory. New F-BASIC disks of three types are filled with
 * files of each form, written to a file, reopened, read back, renamed and deleted, while helpers
 * make random data and count used FAT clusters. Other tests cover a full disk, name errors, a
 * broken FAT chain, listing a tokenised program from disk and tape, tape text, and refusal of a
 * non-F-BASIC disk. The temporary directory is removed in finally, so a failed assertion still
 * cleans up.
 */
using System;
using System.IO;
using System.Linq;
using D77Library;
using Xunit;

namespace D77Tests
{
    public class D77BasicTests
    {
        /// <summary>
        /// Fixed seeds make the random contents repeatable, so a failure comes back with the same
        /// bytes.
        /// </summary>
        static byte[] Bytes(int n, int seed)
        {
            byte[] b = new byte[n];
            new Random(seed).NextBytes(b);
            return b;
        }

        static string TempDir()
        {
            // The GUID in the name keeps repeated or parallel runs from sharing a directory.
            string dir = Path.Combine(Path.GetTempPath(), "D77BasicTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static int UsedClusters(D77Basic bsc)
        {
            // Reads the FAT sector, whose place depends on whether FormatType is 2. It then counts
            // the one-byte entries from offset 5 onward that are not 0xff, since this helper
            // treats 0xff as free.
            byte[] fat = bsc.Diskin(bsc.FormatType == 2 ? 0 : 1, bsc.FormatType == 2 ? 1 : 0, 1);
            return Enumerable.Range(0, bsc.TotalClusters).Count(i => fat[i + 5] != 0xff);
        }

        // 新しいディスクが F-BASIC と判定され、各形式のファイルが一覧・読込み・改名・削除できる
        [Theory]
        [InlineData(0x00, 152, 8)]
        [InlineData(0x10, 156, 16)]
        [InlineData(0x20, 152, 26)]
        public void FilesOfEachFormRoundTrip(byte diskType, int clusters, int sectors)
        {
            string dir = TempDir();
            try
            {
                D77Basic bsc = new D77Basic(diskType);
                Assert.Equal(OS.FBASIC, bsc.OSType);
                Assert.Equal(clusters, bsc.TotalClusters);
                Assert.Equal(sectors, bsc.SectorsPerCluster);
                Assert.Empty(bsc.Files());

                // A cluster holds sectors * 256 bytes, so the extra 512 spill into a second
                // cluster. With 8 sectors that is 2560 bytes over two 2048-byte clusters.
                byte[] raw = Bytes(sectors * 256 + 512, diskType);     // 2 クラスタ
                byte[] code = Bytes(300, 1);
                bsc.SaveBinary("RAW", raw, "1BS");
                bsc.Save("PROG", new[] { "10 PRINT \"HELLO\"", "20 END" }, true);
                bsc.Save("DATA", new[] { "ABC,1", "", "XYZ" }, false);
                bsc.Savem("CODE", code, 0x9000);

                string path = Path.Combine(dir, "disk.d77");
                bsc.Write(path);
                // Reopening from the written file checks that the directory and FAT survive a
                // write and a load, not only the in-memory state.
                bsc = new D77Basic(path, 0);

                D77Basic.FileInfo[] files = bsc.Files();
                Assert.Equal(new[] { "RAW", "PROG", "DATA", "CODE" }, files.Select(f => f.FileName));
                // Each code is FileType, then A when BinaryType is 0xff and B otherwise, then S
                // when SeqType is 0 and R otherwise. A text saved with true becomes type 0.
                Assert.Equal(new[] { "1BS", "0AS", "1AS", "2BS" },
                    files.Select(f => f.FileType.ToString() + (f.BinaryType == 0xff ? "A" : "B") + (f.SeqType == 0 ? "S" : "R")));
                Assert.Equal(2, files[0].ClusterList.Length);
                // RAW takes two clusters and the other three files one each.
                Assert.Equal(5, UsedClusters(bsc));

                Assert.Equal(raw, bsc.LoadBinary("RAW"));
                Assert.Equal(new[] { "10 PRINT \"HELLO\"", "20 END" }, bsc.Load("PROG", true));
                // The lower-case name still finds DATA, so names are matched without regard to
                // case.
                Assert.Equal(new[] { "ABC,1", "", "XYZ" }, bsc.Load("data", false));
                string txt = Path.Combine(dir, "data.txt");
                bsc.Load("DATA", txt);
                // Writing to a host file ends every line with CR LF, the empty line included.
                Assert.Equal("ABC,1\r\n\r\nXYZ\r\n", File.ReadAllText(txt));

                Assert.Equal(code, bsc.Loadm("CODE"));
                Assert.Equal(0x9000, bsc.StartAddr);
                // EndAddr is the last byte, not one past it: 0x9000 + 300 - 1.
                Assert.Equal(0x9000 + 299, bsc.EndAddr);
                Assert.Equal(0x9000, bsc.EntryAddr);
                bsc.Change("CODE", 0x1000, 0x1010);
                Assert.Equal(code, bsc.Loadm("CODE"));
                // Change moves only the addresses, and the bytes read back are unchanged. With a
                // start of 0x1000, the end becomes 0x1000 + 299 = 0x112B and the entry is 0x1010.
                Assert.Equal("1000 112B 1010", bsc.StartAddr.ToString("X4") + " " + bsc.EndAddr.ToString("X4") + " " + bsc.EntryAddr.ToString("X4"));

                bsc.Name("RAW", "RAW2");
                Assert.Equal(raw, bsc.LoadBinary("RAW2"));
                bsc.Kill("RAW2");
                bsc.Kill("PROG");
                Assert.Equal(new[] { "DATA", "CODE" }, bsc.Files().Select(f => f.FileName));
                // Deleting RAW and PROG frees their three clusters, leaving one each for DATA and
                // CODE.
                Assert.Equal(2, UsedClusters(bsc));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // ディスクに入らないファイルは DiskFull、FAT は変わらない
        [Fact]
        public void DiskFullLeavesFatUnchanged()
        {
            D77Basic bsc = new D77Basic();
            // The first file fills 150 of the 152 clusters, at 8 sectors of 256 bytes per cluster.
            // The second file asks for 3 and fails.
            bsc.SaveBinary("A", Bytes(150 * 8 * 256, 2), "2BS");
            var ex = Assert.Throws<D77Exception>(() => bsc.SaveBinary("B", Bytes(3 * 8 * 256, 3), "2BS"));
            Assert.Equal(D77Msg.DiskFull, ex.Message);
            // The failed save leaves the count at 150 and adds no directory entry, so a save that
            // fits afterwards still gets the last two clusters.
            Assert.Equal(150, UsedClusters(bsc));
            Assert.Single(bsc.Files());
            bsc.SaveBinary("B", Bytes(2 * 8 * 256, 3), "2BS");
            Assert.Equal(152, UsedClusters(bsc));
        }

        // 見つからない、既にある、ワイルドカード
        [Fact]
        public void NameErrorsAndWildcards()
        {
            D77Basic bsc = new D77Basic();
            bsc.Save("AB1", new[] { "X" }, false);
            bsc.Save("AB2", new[] { "Y" }, false);
            bsc.Save("C", new[] { "Z" }, false);

            Assert.Equal(new[] { "AB1", "AB2" }, bsc.Files("ab*").Select(f => f.FileName));
            Assert.Equal(new[] { "AB2" }, bsc.Files("A?2").Select(f => f.FileName));
            // Kill takes the name literally, so "AB*" is reported as not found even though Files
            // matched two names with it.
            Assert.Equal(string.Format(D77Msg.FileNotFound, "AB*"), Assert.Throws<D77Exception>(() => bsc.Kill("AB*")).Message);
            Assert.Equal(string.Format(D77Msg.FileNotFound, "D"), Assert.Throws<D77Exception>(() => bsc.LoadBinary("D")).Message);
            Assert.Equal(string.Format(D77Msg.FileAlreadyExists, "C"), Assert.Throws<D77Exception>(() => bsc.Save("C", new[] { "W" }, false)).Message);
            Assert.Equal(string.Format(D77Msg.FileAlreadyExists, "AB2"), Assert.Throws<D77Exception>(() => bsc.Name("AB1", "AB2")).Message);
            // An 11-character name is refused as a bad file descriptor.
            Assert.Equal(string.Format(D77Msg.BadFileDescriptor, "TOOLONGNAME"), Assert.Throws<D77Exception>(() => bsc.Name("AB1", "TOOLONGNAME")).Message);
            Assert.Equal(3, bsc.Files().Length);
        }

        // FAT の鎖が壊れたファイルは一覧に出るが、読込みは IllegalFat
        [Fact]
        public void BrokenFatChainIsReported()
        {
            D77Basic bsc = new D77Basic();
            bsc.SaveBinary("A", Bytes(300, 4), "2BS");
            byte[] fat = bsc.Diskin(1, 0, 1);
            // Overwrites the FAT entry of the file's first cluster with 0xfe. The directory still
            // lists the file, but following its chain fails.
            fat[bsc.Files()[0].ClusterList[0] + 5] = 0xfe;
            bsc.Diskout(1, 0, 1, fat);
            Assert.Single(bsc.Files("A"));
            Assert.Equal(D77Msg.IllegalFat, Assert.Throws<D77Exception>(() => bsc.LoadBinary("A")).Message);
        }

        // 中間コードの BASIC プログラム (0BS) をテキストで読む (F-BASIC V3.0 の実際のコード)
        //      先頭 FF xx xx、定数 FE 型 値、語の無いコードはそのまま、V3.4 の中間コードは指定時のみ
        //      テープ (T77Basic) も同じ表で読む
        [Fact]
        public void TokenisedProgramIsListed()
        {
            byte[] prog = {
                0xff, 0x00, 0x00,
                0x06, 0x0a, 0x00, 10, 0xb9, 0x20, 0xfe, 0x01, 0x05, 0x00,
                0x06, 0x14, 0x00, 20, 0x87, 0xce, 0x20, 0xfe, 0xf2, 0x00, 0x0a, 0x00,
                0x12, 0x34, 0x00, 30, 0xb9, 0x20, 0x22, 0xb1, 0x3a, 0x22, 0x3b, 0xff, 0x9c, 0x28, 0x41, 0x24, 0x2c, 0xfe, 0x01, 0x02, 0x29, 0x00,
                0x12, 0x50, 0x00, 40, 0x81, 0x20, 0x49, 0xe6, 0xfe, 0x01, 0x01, 0x20, 0xcd, 0x20, 0xfe, 0x01, 0x0a, 0x3a, 0x82, 0x00,
                0x12, 0x60, 0x00, 50, 0x89, 0x20, 0x41, 0x20, 0xd6, 0x20, 0xfe, 0xf2, 0x00, 0x0a, 0x20, 0x3a, 0x8f, 0x20, 0xfe, 0xf2, 0x00, 0x14, 0x00,
                0x12, 0x70, 0x00, 60, 0x83, 0x20, 0xc3, 0x2c, 0x42, 0x3a, 0x8c, 0x20, 0xc3, 0xbd, 0xc4, 0xa3, 0x00,
                0x12, 0x80, 0x00, 70, 0x58, 0xe6, 0xff, 0x85, 0x28, 0xfe, 0x02, 0x03, 0xe8, 0x29, 0xdb, 0xfe, 0x04, 0x81, 0x40, 0x00, 0x00,
                0xd9, 0xfe, 0x04, 0x82, 0x00, 0x00, 0x00, 0xdc, 0xfe, 0x04, 0xff, 0x40, 0x00, 0x00,
                0xdb, 0xfe, 0x08, 0x82, 0x40, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x3a, 0x8d, 0x20, 0x4f, 0x4b, 0x00,
                0x12, 0x90, 0x01, 0x00, 0xf4, 0x20, 0xff, 0x99, 0xff, 0xb5, 0x00,
                0x00, 0x00, 0x1a,
            };
            string[] list = {
                "10 PRINT 5",
                "20 GOSUB 10",
                "30 PRINT \"ｱ:\";LEFT$(A$,2)",
                "40 FOR I=1 TO 10:NEXT",
                "50 IF A THEN 10 ELSE 20",
                "60 DATA ﾃ,B:REM ﾃｽﾄ｣",
                "70 X=SQR(1000)*1.5+2!/0.375*3#' OK",
            };
            System.Text.Encoding cp1252 = System.Text.Encoding.GetEncoding(1252);
            D77Basic bsc = new D77Basic();
            bsc.SaveBinary("PROG", prog, "0BS");

            string[] v30 = bsc.Load("PROG", true);
            // Only the first seven lines are compared as text. The eighth is compared as code page
            // 1252 bytes, which keeps each byte value exactly as the listing gives it.
            Assert.Equal(list, v30.Take(7));
            Assert.Equal(new byte[] { 0x32, 0x35, 0x36, 0x20, 0xf4, 0x20, 0xff, 0x99, 0xff, 0xb5 }, cp1252.GetBytes(bsc.Load("PROG", false)[7]));

            // With EnableV34Code set, the first seven lines list the same. The eighth line comes
            // out longer, with other bytes in place of some codes that were kept unchanged before.
            bsc.EnableV34Code = true;
            Assert.Equal(list, bsc.Load("PROG", true).Take(7));
            Assert.Equal(new byte[] { 0x32, 0x35, 0x36, 0x20, 0x50, 0x41, 0x4c, 0x45, 0x54, 0x54, 0x45, 0x20, 0xff, 0x99, 0x41, 0x54, 0x54, 0x52, 0x24 }, cp1252.GetBytes(bsc.Load("PROG", false)[7]));

            T77Basic tape = new T77Basic();
            // The tape copy leaves out the last byte of the disk data and passes zeros for the
            // other arguments, yet Load(0) must list exactly the same lines.
            tape.SaveBinary("PROG", prog.Take(prog.Length - 1).ToArray(), 0, 0, 0);
            Assert.Equal(v30, tape.Load(0));
        }

        // テープ: テキストを保存して読み戻す (T77Basic.Load は D77Basic を通る)、漢字も
        [Fact]
        public void TapeTextRoundTrip()
        {
            T77Basic tape = new T77Basic();
            tape.Save("TEXT", new[] { "10 PRINT 1", "20 END" });
            // Load takes the file's position on the tape: 0 for the first file saved, 1 for the
            // second.
            Assert.Equal(new[] { "10 PRINT 1", "20 END" }, tape.Load(0));
            tape.Save("KANJI", new[] { "10 REM テスト ｱ" });
            // Full-width and half-width Japanese characters must both survive the round trip.
            Assert.Equal(new[] { "10 REM テスト ｱ" }, tape.Load(1));
        }

        // F-BASIC でないディスクは DeviceIOError
        [Fact]
        public void OtherDiskIsRefused()
        {
            // D77Flex can be held as a D77Basic, but Files on this disk fails with DeviceIOError.
            D77Basic bsc = new D77Flex();
            Assert.Equal(D77Msg.DeviceIOError, Assert.Throws<D77Exception>(() => bsc.Files()).Message);
        }
    }
}
