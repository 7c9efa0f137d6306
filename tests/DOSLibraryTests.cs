/*
 * Exercises the DOSLibrary disk-image classes end to end. It builds tiny FAT12 volumes in memory,
 * wraps them in each container format, saves them to a per-test temporary directory and opens them
 * through the library. Each test writes through one instance, then opens a fresh instance on the
 * same path, so the asserts pass only if the changes reached the file. Volume produces the bare
 * volume, while FmHddImage, D88, Nfd and the header code inside the theories place it where each
 * reader looks. The last test checks the Encode helpers' detection and round trips.
 */
using System;
using System.IO;
using System.Linq;
using Common;
using DOSLibrary;
using Xunit;

namespace D77Tests
{
    public class DOSLibraryTests : IDisposable
    {
        /// <summary>
        /// xUnit constructs the class once per test, so each test gets its own GUID-named
        /// directory, which the constructor creates and Dispose deletes recursively with its
        /// contents.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "DOSLibraryTests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// 3000 bytes of i*7 truncated to a byte span 6 one-sector clusters on the hard-disk volume
        /// and 3 two-sector clusters on the floppy, so every write and read follows a FAT chain.
        /// </summary>
        private static readonly byte[] Data = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();

        public DOSLibraryTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        // 空のFAT12ボリューム (ブートセクタのBPB、FAT 2つ、空のルートディレクトリ)
        private static byte[] Volume(int bps, int spc, int root, int total, int spf, int spt, int heads, byte media)
        {
            // The volume starts zero-filled and is total*bps bytes long, e.g. 256*512 = 131072 for
            // HdVolume.
            byte[] v = new byte[total * bps];
            // Offset/value pairs: each value is stored little-endian as 16 bits at its BPB offset,
            // with reserved sectors fixed at 1.
            int[] bpb = { 0x0b, bps, 0x0e, 1, 0x11, root, 0x13, total, 0x16, spf, 0x18, spt, 0x1a, heads };
            for (int i = 0; i < bpb.Length; i += 2)
                BitConverter.GetBytes((ushort)bpb[i + 1]).CopyTo(v, bpb[i]);
            // The single-byte fields are sectors per cluster, two FATs and the media byte.
            v[0x0d] = (byte)spc;
            v[0x10] = 2;
            v[0x15] = media;
            // The FATs follow the one reserved sector at sectors 1 and 1+spf; writing the media
            // byte and 0xff 0xff fills the two reserved FAT12 entries and leaves every later
            // cluster free and the root empty.
            for (int f = 0; f < 2; f++)
                new byte[] { media, 0xff, 0xff }.CopyTo(v, (1 + f * spf) * bps);
            return v;
        }

        /// <summary>
        /// 256 sectors of 512 bytes is exactly the 128KB cylinder FmHddImage gives each partition;
        /// FATs occupy sectors 1–2, the root 3–6 (64*32 = 2048 bytes) and data starts at 7.
        /// </summary>
        private static byte[] HdVolume() { return Volume(512, 1, 64, 256, 1, 17, 8, 0xf8); }

        /// <summary>
        /// 1280 sectors = 80 cylinders * 2 heads * 8 sectors, matching the 160 tracks of 8 sectors
        /// that D88 and Nfd lay out; clusters are 1024 bytes.
        /// </summary>
        private static byte[] FdVolume() { return Volume(512, 2, 112, 1280, 2, 8, 2, 0xfb); }

        private string Save(string name, byte[] image)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, image);
            return path;
        }

        // FM HDD: "IPL4"、512バイト目から「富士通」と10スロットのパーティションテーブル、
        // パーティションはシリンダ(128KB)単位で先頭に1536バイト。スロット0は空き。
        private string FmHdd() { return Save("fm.hdd", FmHddImage()); }

        /// <summary>
        /// The volumes for slots 1 and 2 fill cylinders 1 and 2 after the 1536-byte prefix, so the
        /// image ends at the second volume's last byte and cylinder 0 stays zero.
        /// </summary>
        internal static byte[] FmHddImage()
        {
            const int cylinder = 131072;
            byte[] img = new byte[1536 + 3 * cylinder];
            Encode.Str2Bin("IPL4", Encode.Encoding.SJIS).CopyTo(img, 0);
            Encode.Str2Bin("富士通", Encode.Encoding.SJIS).CopyTo(img, 512);
            for (int slot = 1; slot <= 2; slot++)
            {
                // Entries are 48 bytes from offset 544, so slot 1 sits at 592 and slot 2 at 640,
                // leaving slot 0 zero; e+3 gets the same number used as the cylinder multiple for
                // the volume's position.
                int e = 512 + slot * 48 + 32;
                img[e + 1] = 1;
                img[e + 3] = (byte)slot;
                img[e + 7] = 1;
                // Both names are space-padded to 16 bytes, and the asserts expect them back
                // trimmed.
                Encode.Str2Bin("MS-DOS".PadRight(16), Encode.Encoding.SJIS).CopyTo(img, e + 16);
                Encode.Str2Bin(("PART" + slot).PadRight(16), Encode.Encoding.SJIS).CopyTo(img, e + 32);
                HdVolume().CopyTo(img, slot * cylinder + 1536);
            }
            return img;
        }

        [Fact]
        public void FmHddJobs()
        {
            string path = FmHdd();
            HDFM hd = new HDFM(path);

            Assert.Equal(new[] { "PART1", "PART2" }, hd.PartitionTable.Select(p => p.PartitionName));
            Assert.Equal("MS-DOS", hd.FormatName);
            // Current indexes PartitionTable, so 1 selects PART2; the rename and all writes below
            // apply to it.
            hd.Current = 1;
            hd.PartitionName = "DATA";

            hd.WriteText(@"\A.TXT", new[] { "HELLO", "WORLD" });
            hd.MkDir(@"\SUB");
            hd.WriteBinary(@"\SUB\B.BIN", Data);
            hd.Ren(@"\SUB\B.BIN", "C.BIN");
            hd.Attr(@"\SUB\C.BIN", 0x21);

            // Reopening proves the rename and the files reached the image file, and the empty root
            // seen before setting Current shows the writes stayed in PART2.
            hd = new HDFM(path);
            Assert.Equal(new[] { "PART1", "DATA" }, hd.PartitionTable.Select(p => p.PartitionName));
            Assert.Empty(hd.Dir(@"\*.*"));
            hd.Current = 1;
            Assert.Equal(new[] { "A.TXT", "SUB" }, hd.Dir(@"\*.*").Select(f => f.FullFileName));
            var c = hd.Dir(@"\SUB\*.BIN").Single();
            // Path is the containing directory with a trailing backslash, and the attribute set
            // after the rename survives.
            Assert.Equal(new object[] { "C.BIN", @"\SUB\", (byte)0x21, Data.Length },
                new object[] { c.FullFileName, c.Path, c.Attribute, c.FileSize });
            Assert.Equal(Data, hd.ReadBinary(@"\SUB\C.BIN"));
            Assert.Equal(new[] { "HELLO", "WORLD" }, hd.ReadText(@"\A.TXT"));

            hd.Del(@"\A.TXT");
            // C.BIN is still inside SUB here, and RmDir is expected to succeed anyway.
            hd.RmDir(@"\SUB");
            Assert.Empty(hd.Dir(@"\*.*"));
            // Writing after Del and RmDir checks that freed entries and clusters are reused.
            hd.WriteBinary(@"\D.BIN", Data);
            Assert.Equal(Data, hd.ReadBinary(@"\D.BIN"));

            // 空ファイルはディレクトリを壊さない
            for (int i = 0; i < 40; i++)
                hd.WriteBinary(@"\E" + i + ".BIN", new byte[0]);
            // 40 empty files plus D.BIN give 41 entries, 1312 bytes across three root sectors but
            // under the 64-entry limit; an empty file reads back as zero bytes.
            Assert.Equal(41, hd.Dir(@"\*.*").Length);
            Assert.Empty(hd.ReadBinary(@"\E39.BIN"));
        }

        [Fact]
        public void ReadTextDecodesKanjiOnlyWhenAsked()
        {
            HDFM hd = new HDFM(FmHdd());
            // 0x82 0xA0 is one Shift-JIS character; CR LF ends the first line.
            hd.WriteBinary(@"\K.TXT", new byte[] { 0x82, 0xa0, 0x0d, 0x0a });

            Assert.Equal("あ", hd.ReadText(@"\K.TXT", true)[0]);
            // Without kanji decoding each byte maps on its own: 0x82 to U+201A, 0xA0 to U+00A0.
            Assert.Equal("\u201a\u00a0", hd.ReadText(@"\K.TXT", false)[0]);
        }

        [Fact]
        public void ErrorsAreDosExceptionsWithTheirMessage()
        {
            HDFM hd = new HDFM(FmHdd());
            hd.WriteBinary(@"\A.TXT", Data);
            hd.MkDir(@"\SUB");

            // Every failure is a DOSException whose message names the path involved.
            Assert.Contains(@"\NONE.TXT", Assert.Throws<DOSException>(() => hd.ReadBinary(@"\NONE.TXT")).Message);
            // A path without the leading backslash fails even though \A.TXT exists.
            Assert.Contains("A.TXT", Assert.Throws<DOSException>(() => hd.ReadBinary("A.TXT")).Message);
            Assert.Contains(@"\A.TXT", Assert.Throws<DOSException>(() => hd.WriteBinary(@"\A.TXT", Data)).Message);
            Assert.Contains(@"\SUB\B.TXT", Assert.Throws<DOSException>(() => hd.Ren(@"\A.TXT", @"\SUB\B.TXT")).Message);
            Assert.Contains(@"\SUB", Assert.Throws<DOSException>(() => hd.Del(@"\SUB")).Message);
            // 200000 bytes exceeds the whole 131072-byte partition.
            Assert.Throws<DOSException>(() => hd.WriteBinary(@"\BIG.BIN", new byte[200000]));
        }

        private static byte[] D88(byte[] vol)
        {
            // A 0x2b0 header with 160 four-byte track offsets from 0x20, then 16+512 bytes per
            // sector: 688 + 1280*528 = 676528.
            byte[] img = new byte[0x2b0 + 160 * 8 * (16 + 512)];
            int p = 0x2b0;
            for (int t = 0; t < 160; t++)
            {
                BitConverter.GetBytes(p).CopyTo(img, 0x20 + t * 4);
                for (int r = 1; r <= 8; r++, p += 16 + 512)
                {
                    // Track t is cylinder t/2, head t%2; only byte 15 is set, so the little-endian
                    // 16-bit length at 14 is 0x0200 = 512.
                    img[p] = (byte)(t / 2); img[p + 1] = (byte)(t % 2); img[p + 2] = (byte)r; img[p + 3] = 2; img[p + 4] = 8;
                    img[p + 15] = 2;
                    // Sector r of track t holds logical sector t*8+r-1, e.g. t=3, r=1 copies
                    // volume bytes from 24*512.
                    Buffer.BlockCopy(vol, ((t * 8) + r - 1) * 512, img, p + 16, 512);
                }
            }
            BitConverter.GetBytes(img.Length).CopyTo(img, 0x1c);
            return img;
        }

        private static byte[] Nfd(byte[] vol)
        {
            // A 288-byte fixed part plus 1281 entries of 16 bytes gives 20784, stored at 272 as
            // the data start.
            int header = 288 + (1280 + 1) * 16;
            byte[] img = new byte[header + vol.Length];
            BitConverter.GetBytes(header).CopyTo(img, 272);
            for (int i = 0; i < 1280; i++)
            {
                int e = 288 + i * 16;
                // Entry i is cylinder i/16, head i/8%2, sector i%8+1, e.g. i=20 gives cylinder 1,
                // head 0, sector 5.
                img[e] = (byte)(i / 16); img[e + 1] = (byte)(i / 8 % 2); img[e + 2] = (byte)(i % 8 + 1); img[e + 3] = 2;
            }
            // The one extra entry is zero except for a leading 0xff.
            img[header - 16] = 0xff;
            vol.CopyTo(img, header);
            return img;
        }

        [Theory]
        [InlineData("BIN")]
        [InlineData("FDI")]
        [InlineData("D88")]
        [InlineData("NFD")]
        [InlineData("XDF")]
        [InlineData("BIN1S")]
        public void FloppyJobs(string type)
        {
            // BIN1S: 片面 (1ヘッド) の160KBディスク
            byte[] vol = type == "BIN1S" ? Volume(512, 1, 64, 320, 1, 8, 1, 0xfe) : FdVolume();
            byte[] img = type == "D88" ? D88(vol) : type == "NFD" ? Nfd(vol) : vol;
            if (type == "FDI")
            {
                img = new byte[0x1000 + vol.Length];
                vol.CopyTo(img, 0x1000);
            }
            string path = Save("fd." + type, img);
            // Both BIN variants use FDBIN; each call builds a new reader, so the second open reads
            // from the file.
            Func<DOSBase> open = () => type.StartsWith("BIN") ? new FDBIN(path) : type == "FDI" ? new FDFDI(path) :
                type == "D88" ? new FDD88(path) : type == "NFD" ? (DOSBase)new FDNFD(path) : new FDXDF(path);

            DOSBase fd = open();
            fd.WriteText(@"\A.TXT", new[] { "HELLO" });
            fd.MkDir(@"\SUB");
            fd.WriteBinary(@"\SUB\B.BIN", Data);

            fd = open();
            // Passing -1 and true lists recursively, with SUB's entries after the root's.
            Assert.Equal(new[] { "A.TXT", "SUB", "B.BIN" }, fd.Dir(@"\*.*", -1, true).Select(f => f.FullFileName));
            Assert.Equal(Data, fd.ReadBinary(@"\SUB\B.BIN"));
            Assert.Equal(new[] { "HELLO" }, fd.ReadText(@"\A.TXT"));
            // The clone must still read the same file contents.
            Assert.Equal(Data, ((DOSBase)((FDBase)fd).Clone()).ReadBinary(@"\SUB\B.BIN"));
        }

        [Theory]
        [InlineData("HDI")]
        [InlineData("NHD")]
        [InlineData("HDS")]
        [InlineData("HDF")]
        public void HardDiskContainerJobs(string type)
        {
            byte[] vol = HdVolume();
            byte[] img;
            int offset;
            if (type == "HDI" || type == "NHD")
            {
                // PC-98: ヘッダ、セクタ1にパーティションテーブル。NHDは256バイトセクタ。
                int header = type == "HDI" ? 4096 : 512, bps = type == "HDI" ? 512 : 256, cylinder = 2 * 8 * bps;
                // Data starts one cylinder after the header: HDI 4096+8192 = 12288, NHD 512+4096 =
                // 4608.
                offset = header + cylinder;
                img = new byte[offset + vol.Length];
                // At h the first 32-bit value is the sector size for HDI but the header size for
                // NHD, both 512; the 8 and 2 match the factors of the cylinder size.
                int h = type == "HDI" ? 0x10 : 0x110;
                BitConverter.GetBytes(type == "HDI" ? bps : header).CopyTo(img, h);
                img[h + (type == "HDI" ? 4 : 0x0a)] = 8;
                img[h + 8] = 2;
                if (type == "NHD")
                    BitConverter.GetBytes(bps).CopyTo(img, h + 0x0c);
                int e = header + bps;
                img[e + 6] = 1;
                img[e + 14] = 20;
                Encode.Str2Bin("MS-DOS", Encode.Encoding.SJIS).CopyTo(img, e + 16);
            }
            else
            {
                // X68000: パーティションテーブルとHuman68kのBPB (ビッグエンディアン)
                int table = type == "HDS" ? 0x800 : 0x400, unit = type == "HDS" ? 0x400 : 0x100;
                // The volume begins 8 units in, HDS 8192 and HDF 2048, and byte 27 of the entry
                // holds that 8.
                offset = 8 * unit;
                img = new byte[offset + vol.Length];
                Encode.Str2Bin("Human68k", Encode.Encoding.SJIS).CopyTo(img, table + 16);
                img[table + 27] = 8;
                // For HDF 131072/256/256 = 2.
                img[table + 30] = (byte)(vol.Length / unit / 256);
                // The copy is taken first because the rewritten offsets overlap the original
                // fields, e.g. 0x12 is the high byte of the root-entry count.
                byte[] b = vol.Take(0x20).ToArray();
                // 16-bit fields move with their bytes swapped, so bytes per sector 00 02 at 0x0b
                // becomes 02 00 at 0x12; one-byte counts keep only their low byte.
                vol[0x12] = b[0x0c]; vol[0x13] = b[0x0b]; vol[0x14] = b[0x0d]; vol[0x15] = b[0x10];
                vol[0x16] = b[0x0f]; vol[0x17] = b[0x0e]; vol[0x18] = b[0x12]; vol[0x19] = b[0x11];
                vol[0x1c] = b[0x15]; vol[0x1d] = b[0x16]; vol[0x1e] = b[0x18]; vol[0x1f] = b[0x1a];
                vol[type == "HDS" ? 0x20 : 0x1a] = b[0x14]; vol[type == "HDS" ? 0x21 : 0x1b] = b[0x13];
            }
            // vol is a fresh array from HdVolume, so the in-place rewrite affects no other test.
            vol.CopyTo(img, offset);
            string path = Save("hd." + type, img);
            Func<HDBase> open = () => type == "HDI" ? new HDHDI(path) : type == "NHD" ? new HDNHD(path) :
                type == "HDS" ? (HDBase)new HDHDS(path) : new HDHDF(path);

            HDBase hd = open();
            hd.MkDir(@"\SUB");
            hd.WriteBinary(@"\SUB\B.BIN", Data);

            hd = open();
            Assert.Equal(new[] { "SUB", "B.BIN" }, hd.Dir(@"\*.*", -1, true).Select(f => f.FullFileName));
            Assert.Equal(Data, hd.ReadBinary(@"\SUB\B.BIN"));
            Assert.Equal(Data, ((HDBase)hd.Clone()).ReadBinary(@"\SUB\B.BIN"));
        }

        [Fact]
        public void EncodeKeepsTheText()
        {
            byte[] bom = new byte[] { 0xef, 0xbb, 0xbf }.Concat(Encode.Str2Bin("日本語", Encode.Encoding.UTF8)).ToArray();
            Encode.Encoding e = Encode.DetectEncoding(bom);
            Assert.Equal(Encode.Encoding.UTF8BOM, e);
            // Decoding with the detected encoding and encoding back reproduces the BOM bytes too.
            Assert.Equal(bom, Encode.Str2Bin(Encode.Bin2Str(bom, e), e));

            // Shift-JISとしては途中までしか読めないUTF-8
            Assert.Equal(Encode.Encoding.UTF8, Encode.DetectEncoding(Encode.Str2Bin("あAあAム", Encode.Encoding.UTF8)));

            // Backslash-newline, two backslashes then a tab, and a literal backslash-n that must
            // stay distinct from a real newline.
            foreach (string s in new[] { "a\\\nb", "a\\\\\tb", "a\\nb" })
                Assert.Equal(s, Encode.UnEscape(Encode.Escape(s)));
        }
    }
}
