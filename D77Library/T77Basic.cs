/*
 * Reads and writes named files on the tape image held by T77Base, using its cursor, CTRead/CTWrite
 * and Search. Files scans the whole tape and builds one FileInfo per file from its header block
 * (head 01 3C 00, name, three type bytes) and the 01 3C data blocks that follow, up to an end
 * block of type 0xFF. LoadBinary, Name, Kill and the move methods all start from that list.
 * SaveBinary writes a complete file at the cursor, and the text and m-code loaders and savers wrap
 * it and LoadBinary, relying on D77Basic for name checks and text conversion. Each directory scan
 * rewinds and leaves Current at the end of the tape.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Common;

namespace D77Library
{

    public class T77Basic : T77Base
    {
        /// <summary>
        /// D77Basic helper used for file-name checks, pattern conversion and text conversion.
        /// </summary>
        private D77Basic bsc;

        #region ファイルの属性

        /// <summary>
        /// One file found by GetFileInfo. Start is the index of its head pattern and End the index
        /// of its last cell, inclusive. End + 1 is where the next file's lead-in marker and gap
        /// begin, as SaveBinary lays them out.
        /// </summary>
        public class FileInfo
        {
            public string FileName;     // ファイル名
            public int FileNo;          // ファイル番号
            public byte FileType;       // ファイル タイプ
            public byte BinaryType;     // バイナリ タイプ
            public byte FileMode;       // ファイル モード
            public int Size;            // バイナリ データのサイズ

            internal int Start;         // ファイルの開始位置
            internal int End;           // ファイルの終了位置

            // Collectionsのインスタンス比較で必要となったらしい
            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }
                else
                {
                    var s = (FileInfo)obj;
                    // Two entries are equal when their name and number concatenate to the same
                    // text. GetHashCode hashes that same text, so the two agree.
                    return (FileName + FileNo.ToString()).Equals(s.FileName + s.FileNo.ToString());
                }
            }
            // Equals と同じ値から
            public override int GetHashCode()
            {
                return (FileName + FileNo.ToString()).GetHashCode();
            }
        }

        // -----------------------------------------------------------------
        // m コード ローダー用

        private FileInfo fileInfo;

        /// <summary>
        /// Addresses set by the last Loadm call. The properties cast them to short, so addresses
        /// from 0x8000 up appear negative.
        /// </summary>
        private int startAddr;
        private int endAddr;
        private int entryAddr;

        public short StartAddr
        {
            get { return (short)startAddr; }
        }

        public short EndAddr
        {
            get { return (short)endAddr; }
        }

        public short EntryAddr
        {
            get { return (short)entryAddr; }
        }

        public bool EnableV34Code 
        {
            get { return bsc.EnableV34Code; } 
            // Forwards the flag to bsc and then calls bsc.SetIntermediateCode.
            set { bsc.EnableV34Code = value; bsc.SetIntermediateCode(); }
        }

        // ヘッド
        private byte[] HEAD = new byte[] { 0x01, 0x3c, 0x00 };

        // ブロック
        private byte[] BLOCK = new byte[] { 0x01, 0x3c };

        #endregion

        // -----------------------------------------------------------------
        // コンストラクタ&デストラクタ

        public T77Basic()
        {
            bsc = new D77Basic();
        }

        public T77Basic(string filePath)
            : base(filePath)
        {
            bsc = new D77Basic();
        }

        // -----------------------------------------------------------------
        // クローン

        public override object Clone()
        {
            return new T77Basic(this);
        }

        protected T77Basic(T77Basic other)
            : base(other)
        {
            // bsc is cloned rather than shared. The cell array and cursor are copied by the base
            // constructor.
            bsc = (D77Basic)other.bsc.Clone();

            startAddr = other.startAddr;
            endAddr = other.endAddr;
            entryAddr = other.entryAddr;
        }

        // =================================================================
        #region ファイル入出力

        // -----------------------------------------------------------------
        // バイナリの読み込み

        // バイナリ読み込み
        public byte[] LoadBinary(int fileNo)
        {
            // Files rescans the tape to find the numbered file. The chosen entry is kept in
            // fileInfo, which Load and Loadm read afterwards.
            FileInfo[] fi = Files();
            if (fileNo < 0 || fileNo > fi.Length - 1)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, "File No." + fileNo));
            fileInfo = fi[fileNo];

            // バイナリファイルを取得
            byte[] buf = new byte[fileInfo.Size];
            int p, n = 0, index = 0;

            // Searches for the head from the file's Start, then jumps 28 cells ahead, past the
            // header block, before looking for the first data block.
            p = Search(HEAD, fileInfo.Start);
            Current = p + 28;
            p = Search(BLOCK, Current);
            // p + 3 skips 01 3C and the block type byte, so the next read is the block's length.
            Current = p + 3;
            n = CTRead();
            // The checksum is the sum, modulo 256, of the type byte 0x01, the length and every
            // data byte, so it starts at n + 1. For length 2 with data 10 and 20 hex, the sum is
            // 01 + 02 + 10 + 20 = 33 hex.
            byte d, l = (byte)(n + 1);

            while (n-- != 0)
            {
                d = CTRead();
                buf[index++] = d;
                l += d;
            }

            // On a mismatch, throws with the cursor position and both checksum values in hex.
            if ((d = CTRead()) != l)
                throw new D77Exception(string.Format(D77Msg.BadCheckSum, (Current - 1).ToString("X") + " " + d.ToString("X2") + ":" + l.ToString("X2")));

            // Skips 4 cells after the checksum before searching for the next block.
            Current += 4;

            while (true)
            {
                p = Search(BLOCK, Current);
                Current = p + 2;
                // Blocks continue while their type is 0x01. The end block, of type 0xFF, stops the
                // loop.
                if (CTRead() != 0x01) break;

                n = CTRead();
                l = (byte)(n + 1);

                while (n-- != 0)
                {
                    d = CTRead();
                    buf[index++] = d;
                    l += d;
                }

                if ((d = CTRead()) != l)
                    throw new D77Exception(string.Format(D77Msg.BadCheckSum, (Current - 1).ToString("X") + " " + d.ToString("X2") + ":" + l.ToString("X2")));

                Current += 4;
            }

            return buf;
        }

        #endregion
        // -----------------------------------------------------------------
        // バイナリの書き込み

        public void SaveBinary(string fname, byte[] buf, byte fileType, byte binaryType, byte fileMode)
        {
            // Writes a complete file at the cursor, in this order: a marker, a 255-byte gap of
            // 0xFF, the header block, a 259-byte gap, data blocks of up to 255 bytes each followed
            // by a gap, then the end block 01 3C FF 00 FF and a 4-byte gap.
            int l = buf.Length, d, j = 0;

            if (!bsc.CheckFileName(fname))
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fname));

            byte n, m;

            T77Data[] a = DataBuf;
            int old = a.Length;
            int size = GetBinarySize(buf, fileType);

            // The tape is first extended with 0x00 data cells up to Current + size, and CTWrite
            // then overwrites those cells. Any existing cells after the cursor are overwritten in
            // place.
            if (Current + size > a.Length)
            {
                Array.Resize(ref a, Current + size);
                for (int i = old; i < a.Length; i++)
                    a[i] = new T77Data(0x00);
                DataBuf = a;
            }

            Mark();
            WriteGap(255);

            foreach (byte x in HEAD)
                CTWrite(x);

            // Header block: the length 0x14 (20 bytes = 8 name + 3 type + 9 zero), then a checksum
            // of the length plus those 20 bytes, modulo 256. The 00 type byte in HEAD adds nothing
            // to the sum.
            n = 0x14;
            CTWrite(n);
            m = n;

            // The name is padded with spaces to 8 characters and then encoded as Shift_JIS.
            foreach (byte x in Encoding.GetEncoding("shift_jis").GetBytes(fname.PadRight(8)))
            {
                CTWrite(x);
                m += x;
            }

            CTWrite(fileType);
            m += fileType;

            CTWrite(binaryType);
            m += binaryType;

            CTWrite(fileMode);
            m += fileMode;

            for (int x = 0; x < 9; x++)
                CTWrite(0x00);

            CTWrite(m);
            WriteGap(259);

            while (l > 0)
            {
                foreach (byte x in BLOCK)
                    CTWrite(x);

                n = 0x01;
                CTWrite(n);
                m = n;

                // Each block holds at most 255 bytes, so 300 bytes become blocks of 255 and 45.
                d = l > 255 ? 255 : l;
                l -= d;
                CTWrite((byte)d);
                m += (byte)d;

                while (d-- != 0)
                {
                    CTWrite(buf[j]);
                    m += buf[j++];
                }

                CTWrite(m);
                // Gap after each data block: 14 bytes for BIN files, 259 for other types.
                WriteGap(4 + (fileType == (byte)FileType.BIN ? 10 : 255));
            }

            foreach (byte x in BLOCK)
                CTWrite(x);

            // End block: type 0xFF, length 0, and a checksum of 0xFF (FF + 00).
            CTWrite(0xff);
            CTWrite(0x00);
            CTWrite(0xff);

            WriteGap(4);
        }

        // バイナリのサイズ チェック

        private int GetBinarySize(byte[] buf, byte fileType)
        {
            // Counts the same cells SaveBinary writes, so the pre-extension covers the whole file.
            // For 300 bytes of BIN: 256 + 284 + (4 + 255 + 5 + 10) + (4 + 45 + 5 + 10) + 9 = 887
            // cells.
            int l = buf.Length, d;
            int size = 0;

            size = 1 + 255;
            size += 3 + 1 + 21 + 259;

            while (l > 0)
            {
                size += 2 + 1 + 1;
                d = l > 255 ? 255 : l;
                l -= d;
                size += d;
                size += 1 + 4;
                size += fileType == (byte)FileType.BIN ? 10 : 255;
            }

            size += 2 + 3 + 4;

            return size;
        }

        // ギャップ
        private void WriteGap(int number)
        {
            // A gap is a run of 0xFF data bytes.
            for (int i = 0; i < number; i++)
                CTWrite(0xff);
        }

        // -----------------------------------------------------------------
        // ロード

        #region ローダー

        public string[] Load(int fileNo)
        {
            return Load(fileNo, true);
        }

        public string[] Load(int fileNo, bool kanji)
        {
            // バイナリファイルを取得
            byte[] r = LoadBinary(fileNo);
            string[] buf = new string[0];
            string text;

            int point = 0;

            // OpenText and InputLineText advance point through the loaded bytes. Lines are
            // collected until a returned line begins with 0x1A.
            bsc.OpenText(fileInfo.FileName, r, ref point, fileInfo.FileType, fileInfo.BinaryType);

            while (true)
            {
                text = bsc.InputLineText(fileInfo.FileName, r, ref point, fileInfo.FileType, fileInfo.BinaryType, kanji);
                if (text.Length != 0 && text[0].Equals((char)0x1A))
                    break;

                Array.Resize(ref buf, buf.Length + 1);
                buf[buf.Length - 1] = text;
            }

            return buf;
        }

        public void Load(int fileNo, string textFile)
        {
            // バイナリファイルを取得
            byte[] r = LoadBinary(fileNo);
            byte[] buf = new byte[0];
            byte[] text = new byte[0];

            int point = 0, length;

            bsc.OpenText(fileInfo.FileName, r, ref point, fileInfo.FileType, fileInfo.BinaryType);

            while (true)
            {
                text = bsc.InputLineBuffer(fileInfo.FileName, r, ref point, fileInfo.FileType, fileInfo.BinaryType);
                if (text.Length != 0 && text[0] == 0x1A)
                    break;
                // Each line is appended followed by CR LF (0D 0A).
                Array.Resize(ref buf, (length = buf.Length) + text.Length + 2);
                Buffer.BlockCopy(text, 0, buf, length, text.Length);
                buf[buf.Length - 2] = 0x0D;
                buf[buf.Length - 1] = 0x0A;
            }

            // テキストファイル  書き込み
            System.IO.File.WriteAllBytes(textFile, buf);
        }

        #endregion

        // -----------------------------------------------------------------
        // セーブ

        #region セーバー

        public void Save(string fileName, string[] text)
        {
            Save(fileName, text, true);
        }

        public void Save(string fileName, string[] text, bool isBasic)
        {
            byte[] buf = new byte[0];

            // バイナリパターンを作成

            if (isBasic)
            {
                // A BASIC save starts the buffer with a single 0x0D.
                Array.Resize(ref buf, 1);
                buf[0] = 0x0D;
            }

            // Each line becomes its Shift_JIS bytes followed by 0x0D, so the lines A and B saved
            // as BASIC give 0D 41 0D 42 0D. The file is saved as BSC when isBasic is set and as
            // ASC otherwise, with binary type and mode 0xFF.
            foreach (string linetext in text)
            {
                byte[] line = Encoding.GetEncoding("shift_jis").GetBytes(linetext);

                for (int i = 0; i < line.Length; i++)
                {
                    Array.Resize(ref buf, buf.Length + 1);
                    buf[buf.Length - 1] = line[i];
                }

                Array.Resize(ref buf, buf.Length + 1);
                buf[buf.Length - 1] = 0x0D;
            }

            // テープ イメージに書き込む
            SaveBinary(fileName, buf, (byte)(isBasic ? FileType.BSC : FileType.ASC), 0xff, 0xff);
        }

        public void Save(string fileName, string textFile)
        {
            Save(fileName, textFile, true);
        }

        public void Save(string fileName, string textFile, bool isBasic)
        {
            int length = 0;
            // buf starts at the text file's size and grows only when the BASIC prefix makes it too
            // small. length counts the bytes actually used, and the final Resize trims buf to that
            // count.
            byte[] buf = new byte[System.IO.File.ReadAllBytes(textFile).Length];

            if (isBasic)
            {
                BufferResize(ref buf, length = 1);
                buf[0] = 0x0D;
            }

            byte b;

            foreach (byte x in System.IO.File.ReadAllBytes(textFile))
            {
                b = x;

                // Line ends become a single 0x0D. An LF right after a CR is dropped, and a lone LF
                // is turned into CR, so 41 0D 0A 42 0A becomes 41 0D 42 0D.
                if (b == 0x0A)
                {
                    if (length != 0 && buf[length - 1] == 0x0D)
                        continue;
                    else
                        b = 0x0D;
                }

                BufferResize(ref buf, ++length);
                buf[length - 1] = b;
            }

            Array.Resize(ref buf, length);

            SaveBinary(fileName, buf, (byte)(isBasic ? FileType.BSC : FileType.ASC), 0xff, 0xff);
        }

        /// <summary>
        /// Only grows the buffer, never shrinks it.
        /// </summary>
        private void BufferResize(ref byte[] buf, int size)
        {
            if (buf.Length < size)
                Array.Resize(ref buf, size);
        }

        #endregion

        // =================================================================
        // M コード (エクスパンド バイナリ) ローダー

        #region m コード ローダー

        public byte[] Loadm(int fileNo)
        {
            byte[] buf = LoadBinary(fileNo);

            // ファイルモードチェック
            if (fileInfo.FileType != (byte)FileType.BIN ||
                fileInfo.BinaryType != (byte)BinaryType.NOR ||
                fileInfo.FileMode != (byte)FileMode.NOR)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileInfo.FileName));

            // The file must be BIN with the normal binary type and mode. Savem lays it out as 00,
            // the length (2 bytes, high first), the load address, the data, then FF 00 00 and the
            // entry address. A length of 0010 hex loaded at 2000 hex gives an end address of 200F,
            // with the entry read from buf[24] and buf[25].
            int l = buf[1] * 256 + buf[2];
            startAddr = buf[3] * 256 + buf[4];
            endAddr = startAddr + l - 1;
            entryAddr = buf[l + 5 + 3] * 256 + buf[l + 5 + 4];

            byte[] a = new byte[l];
            // Returns only the data between the 5-byte prefix and the 5-byte trailer.
            Buffer.BlockCopy(buf, 5, a, 0, l);
            return a;
        }

        public void Loadm(int fileNo, string motFile)
        {
            byte[] buf = Loadm(fileNo);
            // Writes the loaded data through FileUtility.WriteMotorolaS, along with the load and
            // entry addresses and the tape file name.
            FileUtility.WriteMotorolaS(motFile, buf, startAddr, entryAddr, fileInfo.FileName);
        }

        #endregion

        // -----------------------------------------------------------------
        // m コード (エクスパンド バイナリ) セーバー

        #region m コード セーバー

        public void Savem(string fileName, byte[] binary, int start, int entry)
        {
            // The total size is the data plus a 5-byte prefix and a 5-byte trailer. The length and
            // both addresses are stored high byte first.
            byte[] buf = new byte[binary.Length + 10];

            buf[0] = 0x00;
            buf[1] = (byte)(binary.Length / 256);
            buf[2] = (byte)(binary.Length & 0xff);
            buf[3] = (byte)(start / 256);
            buf[4] = (byte)(start & 0xff);
            buf[5 + binary.Length + 0] = 0xff;
            buf[5 + binary.Length + 1] = 0x00;
            buf[5 + binary.Length + 2] = 0x00;
            buf[5 + binary.Length + 3] = (byte)(entry / 256);
            buf[5 + binary.Length + 4] = (byte)(entry & 0xff);

            Buffer.BlockCopy(binary, 0, buf, 5, binary.Length);

            SaveBinary(fileName, buf, (byte)FileType.BIN, (byte)BinaryType.NOR, (byte)FileMode.NOR);
        }

        public void Savem(string fileName, byte[] binary, int start)
        {
            // The entry address defaults to the load address.
            Savem(fileName, binary, start, start);
        }

        public void Savem(string fileName, string motFile)
        {
            int start = 0, entry = 0;
            string title = "";
            // The load and entry addresses come from the file read by FileUtility.ReadMotorolaS.
            byte[] buf = FileUtility.ReadMotorolaS(motFile, ref start, ref entry, ref title);

            Savem(fileName, buf, start, entry);
        }

        public void Savem(string fileName, string motFile, int start)
        {
            int s = 0, e = 0;
            string title = "";
            byte[] buf = FileUtility.ReadMotorolaS(motFile, ref s, ref e, ref title);

            // The addresses read from the file are ignored, and start serves as both the load and
            // the entry address.
            Savem(fileName, buf, start, start);
        }

        public void Savem(string fileName, string motFile, int start, int entry)
        {
            int s = 0, e = 0;
            string title = "";
            byte[] buf = FileUtility.ReadMotorolaS(motFile, ref s, ref e, ref title);

            // The given start and entry replace the addresses read from the file.
            Savem(fileName, buf, start, entry);
        }

        #endregion

        // =================================================================
        // ファイル操作

        // ファイルにNameをつける
        public void Name(int fileNo, string fileName)
        {
            FileInfo[] fi = Files();

            // The header checksum is recomputed from the length byte 0x14.
            byte m = 0x14;

            if (fileNo < 0 || fileNo > fi.Length - 1)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, "File No." + fileNo));
            fileInfo = fi[fileNo];

            // Start + 4 skips the 3 head bytes and the length byte, landing on the 8-byte name.
            Current = fileInfo.Start + 4;

            if (!bsc.CheckFileName(fileName))
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));

            foreach (byte x in Encoding.GetEncoding("shift_jis").GetBytes(fileName.PadRight(8)))
            {
                CTWrite(x);
                m += x;
            }

            // The 12 bytes after the name (3 type bytes and 9 zeros) are read back into the
            // checksum, which then overwrites the old checksum byte.
            for (int i = 0; i < 12; i++)
                m += CTRead();

            CTWrite(m);
        }

        public void Kill(int fileNo)
        {
            FileInfo[] fi = Files();
            T77Data[] dat = DataBuf;

            if (fileNo < 0 || fileNo > fi.Length - 1)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, "File No." + fileNo));

            // Deleting the last file truncates the tape right after the previous file's End,
            // dropping the last file's lead-in too. If the tape held only one file, it is emptied.
            if (fileNo == fi.Length - 1)
            {
                if (fi.Length > 1)
                    Array.Resize(ref dat, fi[fileNo - 1].End + 1);
                else
                    Array.Resize(ref dat, 0);
            }
            else
            {
                int dst, src;

                // Otherwise, cells from the next file's head onward slide down to this file's
                // head. The killed file's lead-in stays and now leads into the next file, while
                // the next file's own lead-in is removed along with the killed file.
                dst = fi[fileNo].Start;
                src = fi[fileNo + 1].Start;

                while (src < dat.Length)
                {
                    dat[dst++] = dat[src++];
                }

                Array.Resize(ref dat, dst);
            }

            // DataBuf is reassigned because Array.Resize produced a new array.
            DataBuf = dat;
        }

        // -----------------------------------------------------------------
        // ディレクトリ

        public FileInfo[] Files(string fileName)
        {
            FileInfo[] buf = new FileInfo[0];

            // The pattern is upper-cased and turned into a regular expression by bsc.RegexCnv.
            // Names are upper-cased too before matching.
            string p = bsc.RegexCnv(fileName.ToUpper());

            foreach (FileInfo f in Files())
            {
                if (Regex.IsMatch(f.FileName.ToUpper(), p))
                {
                    Array.Resize(ref buf, buf.Length + 1);
                    buf[buf.Length - 1] = f;
                }
            }

            return buf;
        }

        public FileInfo[] Files()
        {
            FileInfo[] buf = new FileInfo[0];

            // Rewinds, then calls GetFileInfo until EOT, each call moving Current further along. A
            // damaged file returns null and gets no number, so numbers count only readable files.
            Rewind();

            while (!EOT)
            {
                FileInfo info;

                if ((info = GetFileInfo(Current)) != null)
                {
                    Array.Resize(ref buf, buf.Length + 1);
                    buf[buf.Length - 1] = info;
                    buf[buf.Length - 1].FileNo = buf.Length - 1;
                }
            }

            return buf;
        }

        // ファイル情報を取得 (現在位置から)

        private FileInfo GetFileInfo(int start)
        {
            // Reads the header at the first head pattern from start, then walks the data blocks to
            // add up Size. Returns null when a step runs past the tape or finds an unexpected
            // block type.
            FileInfo fi = new FileInfo();

            int p, blk;

            // ヘッドを検索
            if ((p = Search(HEAD, start)) < 0)
            {
                FastFoward();
                return null;
            }

            // ファイル ネーム
            fi.Start = p;
            // p + 4 skips the head and the length byte. CTRead skips any marker cells along the
            // way.
            Current = p + 4;

            byte[] buf = new byte[8];
            for (int n = 0; n < 8; n++)
                buf[n] = CTRead();

            fi.FileName = Encoding.GetEncoding("shift_jis").GetString(buf).TrimEnd('\0', ' ');

            // ファイルタイプとモード
            fi.FileType = CTRead();
            fi.BinaryType = CTRead();
            fi.FileMode = CTRead();

            // Skips the 9 zero bytes, the checksum and 4 more cells before searching for the first
            // block.
            Current += 14;
            if (EOT)
                return null;

            // ブロック検索
            if ((p = Search(BLOCK, Current)) < 0)
                return null;

            Current = p + 2;
            // The first block after the header must be a data block, of type 0x01.
            if (CTRead() != 0x01)
                return null;

            // 最初のバイナリ サイズ
            fi.Size = p = CTRead();
            // p + 5 skips the data, its checksum and the 4 cells that follow.
            Current += p + 5;
            if (EOT)
                return null;

            do
            {
                // 次にブロック
                if ((blk = Search(BLOCK, Current)) < 0)
                    return null;

                Current = blk + 2;

                // ブロックが続く限り
                if ((p = CTRead()) == 0x01)
                {
                    // バイナリサイズ
                    p = CTRead();
                    fi.Size += p;
                    Current += p + 5;
                    continue;
                }
                else
                    break;

            } while (!EOT);

            // p holds the last byte read, and the file is accepted only when that byte is 0xFF,
            // the end block type.
            if (p != 0xff)
                return null;

            // blk + 8 is the last of the 9 end cells (01 3C FF 00 FF plus a 4-byte gap), recorded
            // as the inclusive End. The file is rejected if that cell lies past the tape.
            Current = blk + 8;
            fi.End = Current;

            if (EOT)
                return null;

            return fi;
        }

        // ファイル移動

        public void MoveUp(int fileNo)
        {
            FileInfo[] file = Files();
            // File 0 cannot move up, and numbers out of range are ignored without an error.
            if (fileNo <= 0 || fileNo > file.Length - 1)
                return;

            T77Data[] buf = DataBuf;
            T77Data[] temp;

            int n, t;

            // Each file's region runs from the previous file's End + 1 to its own End, so its
            // lead-in marker and gap move with it. The region of fileNo is copied aside first.
            n = file[fileNo - 1].End + 1;
            t = file[fileNo].End - n + 1;
            temp = new T77Data[t];

            for (int i = 0; i < temp.Length; i++)
                temp[i] = new T77Data(buf[n + i].Data, buf[n + i].Marker);

            n = ((fileNo - 1) == 0 ? 0 : file[fileNo - 2].End + 1);

            // The preceding region shifts up by the copied length. The loop walks downward so that
            // no cell is overwritten before it has moved. The copy then fills the freed space at
            // the start, and the array length stays unchanged.
            for (int i = file[fileNo - 1].End; i >= n; i--)
                buf[i + temp.Length] = buf[i];

            for (int i = 0; i < temp.Length; i++)
                buf[n++] = temp[i];
        }

        public void MoveDown(int fileNo)
        {
            FileInfo[] file = Files();
            // The last file cannot move down, and numbers out of range are ignored.
            if (fileNo < 0 || fileNo >= file.Length - 1)
                return;

            T77Data[] buf = DataBuf;
            T77Data[] temp;

            int n, m, t;

            // This file's region is copied aside, the next region moves down to where it began,
            // and the copy follows it. Ascending order works here because each moved cell goes to
            // a lower index.
            n = fileNo == 0 ? 0 : file[fileNo - 1].End + 1;
            m = file[fileNo].End;
            t = m - n + 1;
            temp = new T77Data[t];

            for (int i = 0; i < temp.Length; i++)
                temp[i] = new T77Data(buf[n + i].Data, buf[n + i].Marker);

            for (int i = m + 1; i <= file[fileNo + 1].End; i++)
                buf[n++] = buf[i];

            for (int i = 0; i < temp.Length; i++)
                buf[n++] = temp[i];
        }
    }
}
