/*
 * Exercises D77Library end to end. For the OS-9, CP/M, FLEX and MS-DOS classes, each test builds a
 * blank image, writes, renames and deletes files, and saves a .d77 in a per-test temp folder. It
 * then reopens the file and checks OS detection, listings and contents, and probes edge cases on
 * the reopened object. Further tests cover a file holding several images, a hand-shortened image,
 * exception messages, kanji decoding and the T77 tape class, whose outputs are compared byte for
 * byte.
 */
using System;
using System.IO;
using System.Linq;
using D77Library;
using Xunit;

namespace D77Tests
{
    public class D77LibraryTests : IDisposable
    {
        /// <summary>
        /// A GUID makes the folder unique, and xUnit makes a new instance for each test, so tests
        /// never share files; Dispose deletes the folder with all its contents.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "D77LibraryTests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// 3000 bytes of varying values (i * 7 + 1, truncated to a byte; i = 37 gives 260, stored
        /// as 4), long enough to span several sectors or clusters on every format.
        /// </summary>
        private static readonly byte[] Data = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7 + 1)).ToArray();
        /// <summary>
        /// The empty middle line checks that blank lines survive a write and read round trip.
        /// </summary>
        private static readonly string[] Text = { "HELLO", "", "WORLD" };

        public D77LibraryTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private string PathOf(string name) { return Path.Combine(dir, name); }

        [Fact]
        public void Os9Jobs()
        {
            D77Os9 os9 = new D77Os9(0x00);
            os9.WriteText("/A.TXT", Text);
            os9.MakDir("/CMDS");
            os9.WriteBinary("/CMDS/B.BIN", Data);
            os9.WriteBinary("/DEL.BIN", Data);
            os9.Rename("/CMDS/B.BIN", "C.BIN");
            os9.Del("/DEL.BIN");
            os9.Write(PathOf("os9.d77"));

            // Reopening from the saved file makes every later assert check what was written to
            // disk, not the in-memory object.
            os9 = new D77Os9(PathOf("os9.d77"));
            Assert.Equal(OS.OS9, os9.OSType);
            // The listing has no /DEL.BIN, and the renamed file keeps its /CMDS parent, since
            // Rename gets only the new name.
            Assert.Equal(new[] { "/", "/A.TXT", "/CMDS", "/CMDS/C.BIN" }, os9.Dir("/*", -1, true).Select(f => f.Path + f.FileName));
            Assert.Equal(Data, os9.ReadBinary("/CMDS/C.BIN"));
            Assert.Equal(Text, os9.ReadText("/A.TXT"));

            // 無い親ディレクトリ、数字で始まる名前: 割り当てたセクタは残らない
            byte[] map = os9.Diskin(1, 0, 2);
            Assert.Throws<D77Exception>(() => os9.WriteBinary("/NONE/D.BIN", Data));
            Assert.Throws<D77Exception>(() => os9.WriteBinary("/CMDS/1.BIN", Data));
            // The same Diskin read taken before and after the two failed writes must match byte
            // for byte.
            Assert.Equal(map, os9.Diskin(1, 0, 2));
            // CR LF がちょうど最終セクタの終わりにあるテキスト
            os9.WriteBinary("/CRLF.TXT", Enumerable.Repeat((byte)'X', 254).Concat(new byte[] { 0x0d, 0x0a }).ToArray());
            // 254 bytes plus CR LF make 256 bytes; exactly one line is expected, with no extra
            // empty line after the final CR LF.
            Assert.Equal(new[] { new string('X', 254) }, os9.ReadText("/CRLF.TXT"));
        }

        [Fact]
        public void CpmJobs()
        {
            D77Cpm cpm = new D77Cpm(0x00);
            cpm.WriteText("A.TXT", Text);
            cpm.WriteBinary("B.COM", Data);
            cpm.WriteBinary("DEL.COM", Data);
            cpm.Ren("B.COM", "C.COM");
            cpm.Era("DEL.COM");
            cpm.Write(PathOf("cpm.d77"));

            cpm = new D77Cpm(PathOf("cpm.d77"));
            Assert.Equal(OS.CPM, cpm.OSType);
            Assert.Equal(new[] { "A.TXT", "C.COM" }, cpm.Dir().Select(f => f.FileName));
            // Only the first Data.Length bytes are compared, since ReadBinary may return more than
            // was written.
            Assert.Equal(Data, cpm.ReadBinary("C.COM").Take(Data.Length));
            Assert.Equal(Text, cpm.ReadText("A.TXT"));

            // 空ファイル、名前+拡張子が同じ文字列になる2つのファイル、EOF無しで奇数クラスタの終わりまでのテキスト
            cpm.WriteBinary("E.COM", new byte[0]);
            cpm.WriteBinary("AB.C", Data);
            cpm.WriteBinary("F.TXT", Enumerable.Repeat((byte)'A', 2048).ToArray());
            cpm.WriteText("A.BC", Text);
            // New entries follow the existing ones in listing order, and AB.C and A.BC both appear
            // as separate files.
            Assert.Equal(new[] { "A.TXT", "C.COM", "E.COM", "AB.C", "F.TXT", "A.BC" }, cpm.Dir().Select(f => f.FileName));
            // An empty file reads back as zero bytes, unlike the longer reads above that are
            // trimmed with Take.
            Assert.Empty(cpm.ReadBinary("E.COM"));
            Assert.Equal(Text, cpm.ReadText("A.BC"));
            // 2048 'A' bytes with no end marker read back as one 2048-character line.
            Assert.Equal(new[] { new string('A', 2048) }, cpm.ReadText("F.TXT"));
        }

        [Fact]
        public void FlexJobs()
        {
            D77Flex flex = new D77Flex(0x00);
            flex.WriteText("A.TXT", Text);
            flex.WriteBinary("B.BIN", Data);
            flex.WriteBinary("DEL.BIN", Data);
            flex.Rename("B.BIN", "C.BIN");
            flex.Delete("DEL.BIN");
            flex.Write(PathOf("flex.d77"));

            flex = new D77Flex(PathOf("flex.d77"));
            Assert.Equal(OS.FLEX, flex.OSType);
            Assert.Equal(new[] { "A.TXT", "C.BIN" }, flex.Cat().Select(f => f.FileName));
            Assert.Equal(Data, flex.ReadBinary("C.BIN").Take(Data.Length));
            Assert.Equal(Text, flex.ReadText("A.TXT"));

            // テキストファイルへ: 空行も残る
            flex.ReadText("A.TXT", PathOf("a.txt"));
            // Writing to a file ends every line with CR LF, the last included: three lines give
            // "HELLO\r\n", "\r\n" and "WORLD\r\n".
            Assert.Equal("HELLO\r\n\r\nWORLD\r\n", File.ReadAllText(PathOf("a.txt")));
            // ディスクを使い切ってから削除すると、そのファイルが空きになる
            flex.WriteBinary("FULL.BIN", new byte[flex.VolumeInfo.EmptySectors * 252]);
            flex.Delete("C.BIN");
            // D.BIN fits only if deleting C.BIN returned its sectors to the free list.
            flex.WriteBinary("D.BIN", Data);
            Assert.Equal(Data, flex.ReadBinary("D.BIN").Take(Data.Length));
        }

        /// <summary>
        /// The same steps run for two disk type codes.
        /// </summary>
        [Theory]
        [InlineData((byte)0x12)]
        [InlineData((byte)0x21)]
        public void DosJobs(byte diskType)
        {
            D77Dos dos = new D77Dos(diskType);
            dos.WriteText(@"\A.TXT", Text);
            dos.MkDir(@"\SUB");
            dos.WriteBinary(@"\SUB\B.BIN", Data);
            dos.WriteBinary(@"\DEL.BIN", Data);
            dos.Ren(@"\SUB\B.BIN", "C.BIN");
            dos.Del(@"\DEL.BIN");
            dos.Write(PathOf("dos.d77"));

            dos = new D77Dos(PathOf("dos.d77"));
            Assert.Equal(OS.MSDOS, dos.OSType);
            // A root listing shows only root entries, not the contents of SUB.
            Assert.Equal(new[] { "A.TXT", "SUB" }, dos.Dir(@"\*.*").Select(f => f.FullFileName));
            Assert.Equal(new[] { @"\SUB\C.BIN" }, dos.Dir(@"\SUB\*.*").Select(f => f.Path + f.FullFileName));
            Assert.Equal(Data, dos.ReadBinary(@"\SUB\C.BIN"));
            Assert.Equal(Text, dos.ReadText(@"\A.TXT"));
            dos.RmDir(@"\SUB");
            // After RmDir, the root lists only A.TXT.
            Assert.Equal(new[] { "A.TXT" }, dos.Dir(@"\*.*").Select(f => f.FullFileName));

            // 空ファイル: 一杯のサブディレクトリに作るとディレクトリのクラスタが増える
            dos.WriteBinary(@"\E.BIN", new byte[0]);
            Assert.Empty(dos.ReadBinary(@"\E.BIN"));
            dos.MkDir(@"\SUB");
            for (int i = 0; i < 30; i++)
                dos.WriteBinary(@"\SUB\F" + i, Data.Take(1).ToArray());
            dos.WriteBinary(@"\SUB\E.BIN", new byte[0]);
            // Thirty one-byte files plus E.BIN give 31 entries, so the empty file got its entry
            // after the directory was full.
            Assert.Equal(31, dos.Dir(@"\SUB\*.*").Length);
            // 無いディレクトリへの書き込みはクラスタを使わない
            byte[] fat = dos.Diskin(0, 0, 2);
            Assert.Throws<D77Exception>(() => dos.WriteBinary(@"\NONE\B.BIN", Data));
            // Equal bytes from Diskin(0, 0, 2) before and after show the failed write changed
            // nothing there.
            Assert.Equal(fat, dos.Diskin(0, 0, 2));
        }

        [Fact]
        public void DiskInfoListsEachImageAndItsOS()
        {
            // Image 0 is OS-9. Each DiskCopy places image 0 of a fresh object at the next index,
            // and AddDisk adds a fifth, blank image, giving one file with five images.
            D77Base d77 = new D77Os9(0x00);
            d77.DiskCopy(new D77Cpm(0x00), 0, 1);
            d77.DiskCopy(new D77Flex(0x00), 0, 2);
            d77.DiskCopy(new D77Dos(0x12), 0, 3);
            d77.AddDisk("BLANK", 0x21, 4);
            d77.Write(PathOf("all.d77"));

            // Reopening through the base class shows that DiskInfo detects the OS of each image on
            // its own.
            var info = new D77Base(PathOf("all.d77")).DiskInfo;
            Assert.Equal(new[] { OS.OS9, OS.CPM, OS.FLEX, OS.MSDOS }, info.Take(4).Select(i => i.OSType).ToArray());
            // The blank image keeps its name, and its type reads back as 0x20, not the 0x21 passed
            // to AddDisk.
            Assert.Equal(new object[] { "BLANK", (byte)0x20 }, new object[] { info[4].DiskName, info[4].DiskType });
            // 新しい1024バイトセクタのIDのN (セクタ長) は3
            Assert.Equal(3, File.ReadAllBytes(PathOf("all.d77"))[info.Take(4).Sum(i => i.DiskSize) + 0x2b0 + 3]);
        }

        [Fact]
        public void FormatsA2hdImageThatHasAnL0Track()
        {
            // 2HDのトラック0サイド0は128バイトのL0セクタ: その分だけ短いイメージ
            new D77Os9(0x20).Write(PathOf("l0.d77"));
            byte[] image = File.ReadAllBytes(PathOf("l0.d77"));
            // 26 sectors of 128 bytes are cut from the end, and the new length is written as four
            // bytes at 0x1c so the header matches the shorter file.
            Array.Resize(ref image, image.Length - 26 * 128);
            BitConverter.GetBytes(image.Length).CopyTo(image, 0x1c);
            File.WriteAllBytes(PathOf("l0.d77"), image);

            D77Os9 os9 = new D77Os9(PathOf("l0.d77"));
            // Format followed by a write and read shows that OS-9 accepts the shortened layout.
            os9.Format();
            os9.WriteBinary("/A.BIN", Data);
            Assert.Equal(Data, os9.ReadBinary("/A.BIN"));
            // FLEXはトラック0も256バイトセクタなので収まらない
            Assert.Throws<D77Exception>(() => new D77Flex(PathOf("l0.d77")).Format());
        }

        [Fact]
        public void ErrorsAreD77ExceptionsWithTheirMessage()
        {
            D77Os9 os9 = new D77Os9(0x00);
            // The same object, seen as a CP/M disk: its Dir on an OS-9 image fails with the device
            // I/O message.
            D77Cpm cpm = os9;

            Assert.Contains("/NONE", Assert.Throws<D77Exception>(() => os9.ReadBinary("/NONE")).Message);
            Assert.Contains("NONE", Assert.Throws<D77Exception>(() => os9.ReadBinary("NONE")).Message);
            // The message quotes the requested position as 80/0/1.
            Assert.Contains("80/0/1", Assert.Throws<D77Exception>(() => os9.Diskin(80, 0, 1)).Message);
            Assert.Equal(D77Msg.DeviceIOError, Assert.Throws<D77Exception>(() => cpm.Dir()).Message);
            // DelDisk refuses when the file holds only one image.
            Assert.Equal(D77Msg.NotDelOnlyOneImage, Assert.Throws<D77Exception>(() => os9.DelDisk()).Message);
        }

        [Fact]
        public void DosReadTextDecodesKanjiOnlyWhenAsked()
        {
            D77Dos dos = new D77Dos(0x12);
            dos.WriteBinary(@"\K.TXT", new byte[] { 0x82, 0xa0, 0x0d, 0x0a });

            // With kanji decoding, the pair 0x82 0xa0 becomes one character. Without it, each byte
            // maps to its own character, U+201A and U+00A0.
            Assert.Equal("あ", dos.ReadText(@"\K.TXT", true)[0]);
            Assert.Equal("\u201a\u00a0", dos.ReadText(@"\K.TXT", false)[0]);
        }

        /// <summary>
        /// Codes 1, 2 and 3 always save the same three files with the same content, so two tapes
        /// saved in the same order are byte-identical.
        /// </summary>
        private string SaveTape(string name, params int[] order)
        {
            T77Basic tape = new T77Basic();
            foreach (int n in order)
                if (n == 1)
                    tape.Savem("PROG1", Data.Take(100).ToArray(), 0x1000, 0x1010);
                else if (n == 2)
                    tape.SaveBinary("DATA2", Data, 1, 0x00, 0x00);
                else
                    tape.Savem("PROG3", Data.Take(600).ToArray(), 0x2000);
            tape.Write(PathOf(name));
            return PathOf(name);
        }

        [Fact]
        public void TapeJobs()
        {
            T77Basic tape = new T77Basic(SaveTape("a.t77", 1, 2, 3));

            T77Basic copy = (T77Basic)tape.Clone();
            Assert.Equal(new[] { "PROG1", "DATA2", "PROG3" }, tape.Files().Select(f => f.FileName));
            Assert.Equal(Data.Take(100), tape.Loadm(0));
            // EndAddr is 0x1000 + 100 - 1 = 0x1063 for the 100 bytes saved, and EntryAddr is the
            // fourth Savem argument, 0x1010.
            Assert.Equal(new[] { 0x1000, 0x1063, 0x1010 }, new int[] { tape.StartAddr, tape.EndAddr, tape.EntryAddr });
            Assert.Equal(Data, tape.LoadBinary(1));

            // MoveUp(2) puts the third file above the second. The result must equal a tape saved
            // fresh in order 1, 3, 2, and MoveDown(1) must give back the first tape exactly.
            tape.MoveUp(2);
            Assert.Equal(new[] { "PROG1", "PROG3", "DATA2" }, tape.Files().Select(f => f.FileName));
            tape.Write(PathOf("b.t77"));
            Assert.Equal(File.ReadAllBytes(SaveTape("c.t77", 1, 3, 2)), File.ReadAllBytes(PathOf("b.t77")));
            tape.MoveDown(1);
            tape.Write(PathOf("b.t77"));
            Assert.Equal(File.ReadAllBytes(PathOf("a.t77")), File.ReadAllBytes(PathOf("b.t77")));

            tape.Name(0, "NEW");
            tape.Kill(1);
            Assert.Equal(new[] { "NEW", "PROG3" }, tape.Files().Select(f => f.FileName));
            Assert.Equal(new[] { "PROG1", "DATA2", "PROG3" }, copy.Files().Select(f => f.FileName));

            // 2400ボーで、パルスの組が Low から始まるテープ
            T77Basic fast = new T77Basic { Clock = 1 };
            fast.SaveBinary("DATA2", Data, 1, 0x00, 0x00);
            fast.Write(PathOf("fast.t77"));
            byte[] image = File.ReadAllBytes(PathOf("fast.t77"));
            // After the first 16 bytes, each 4-byte group whose first byte is 0x80 has that byte
            // cleared and 0x80 moved to its third byte. The bound i + 3 keeps every group inside
            // the array, and the load must still return Data.
            for (int i = 16; i + 3 < image.Length; i += 4)
                if (image[i] == 0x80)
                {
                    image[i] = 0x00;
                    image[i + 2] = 0x80;
                }
            File.WriteAllBytes(PathOf("fast.t77"), image);
            Assert.Equal(Data, new T77Basic(PathOf("fast.t77")).LoadBinary(0));
        }
    }
}
