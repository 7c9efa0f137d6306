/*
 * Reads and writes files in an F-BASIC disk image held by D77Base: a FAT sector, ID sector and
 * directory on the system track, and data stored in clusters of 8, 16 or 26 sectors depending on
 * FormatType. Directory traversal and cluster I/O share one DiskIO cursor (disk). Files decodes
 * directory entries and follows FAT chains into FileInfo records. LoadBinary and SaveBinary move
 * raw cluster data, and the text, machine-code, Kill and Name operations build on them. The text
 * readers at the end turn ASCII or tokenized BASIC into lines and are shared with the tape class,
 * so they work on a byte buffer rather than the disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using Common;

namespace D77Library
{
    //
    // ディスクフォーマット F-BASIC
    // セクタサイズ 256
    //
    public class D77Basic : D77Base
    {
        /// <summary>
        /// Shared cursor reused by Format, Files, SearchEmptyDir, LoadBinary and WriteClusters, so
        /// each of them repositions it before use and none may rely on where a previous call left
        /// it.
        /// </summary>
        DiskIO disk;
        /// <summary>
        /// Last file found by LoadBinary, Kill or Name; Load, Loadm and Change read its type, name
        /// and clusters right after calling LoadBinary, so that call must come first.
        /// </summary>
        FileInfo fileInfo;
        /// <summary>
        /// These three are filled only by Loadm and Change and keep their last values until one of
        /// those runs again.
        /// </summary>
        int startAddr;          // 機械語ファイルの開始アドレス
        int endAddr;            // 機械語ファイルの終了アドレス
        int entryAddr;          // 機械語ファイルの実行アドレス
        bool enableV34Code;     // F-BASIC V3.4 の中間コードを使う
        /// <summary>
        /// Indexed by token minus 0x80, so 0x7F slots cover tokens 0x80 to 0xFE; slots not filled
        /// by SetIntermediateCode stay null and the token is kept as a raw byte.
        /// </summary>
        string[] statementCode; // 中間コード (0x80-0xFE)
        /// <summary>
        /// Indexed by the byte after 0xFF minus 0x80, covering 0xFF 0x80 to 0xFF 0xFF; unfilled
        /// slots are null.
        /// </summary>
        string[] functionCode;  // 中間コード (0xFF 0x80-0xFF)

        public int StartAddr
        {
            get { return startAddr; }
        }

        public int EndAddr
        {
            get { return endAddr; }
        }

        public int EntryAddr
        {
            get { return entryAddr; }
        }

        public bool EnableV34Code
        {
            get { return enableV34Code; }
            // Rebuilds both token tables at once, so text read after setting the flag decodes with
            // or without the V3.4 additions.
            set { enableV34Code = value; SetIntermediateCode(); }
        }

        // ディスクのフォーマットより総クラスタ数
        public int TotalClusters
        {
            get
            {
                // 2D gives 38 tracks (2 to 39) times 4 clusters = 152, 2DD 78 tracks times 2 =
                // 156, 2HD 76 tracks times 2 = 152; zero for any other format, which makes cluster
                // loops do nothing.
                switch(FormatType)
                {
                case 0x00: return 152;      // 2D  track 2-39
                case 0x01: return 156;      // 2DD track 2-79
                case 0x02: return 152;      // 2HD track 1-76
                default: return 0;
                }
            }
        }

        // ディスクのフォーマットによる１クラスタ当りのセクタ数
        public int SectorsPerCluster
        {
            get
            {
                // Matches setTSS, which splits a 2D track into four 8-sector clusters (two per
                // side) and a 2DD or 2HD track into one cluster per side.
                switch(FormatType)
                {
                case 0x00: return 8;        // 2D  1/4 track
                case 0x01: return 16;       // 2DD 1/2 track
                case 0x02: return 26;       // 2HD 1/2 track
                default: return 0;
                }
            }
        }

        // FAT, ID, ディレクトリの位置 (2HD はトラック0 サイド1)
        int SystemTrack
        {
            // 2HD keeps the FAT and directory on track 0 side 1; the other types use track 1 side
            // 0.
            get { return (DiskType == 0x20) ? 0 : 1; }
        }
        int SystemSide
        {
            get { return (DiskType == 0x20) ? 1 : 0; }
        }

        // 新規ディスク(2D)
        public D77Basic() : base()
        {
            // Constructors for a new image format it immediately; the file-path constructors leave
            // the loaded image as it is.
            disk = new DiskIO();
            Format();
            SetIntermediateCode();
        }
        // 新規ディスク(ディスクタイプ指定)
        public D77Basic(byte diskType) : base(diskType)
        {
            disk = new DiskIO();
            Format();
            SetIntermediateCode();
        }
        // ファイルオープン
        public D77Basic(string filePath) : base(filePath)
        {
            disk = new DiskIO();
            SetIntermediateCode();
        }
        public D77Basic(string filePath, int imageNo) : base(filePath, imageNo)
        {
            disk = new DiskIO();
            SetIntermediateCode();
        }

        // インスタンス複製
        public override object Clone()
        {
            // The copy keeps only enableV34Code from this class's own fields; addresses and
            // fileInfo start empty and the cursor is new.
            return new D77Basic(this);
        }

        // インスタンス複製(protected)
        protected D77Basic(D77Basic other)
            : base(other)
        {
            disk = new DiskIO();
            enableV34Code = other.enableV34Code;
            SetIntermediateCode();
        }

        //
        // 暗黙の型変換
        //
        public static implicit operator D77Os9(D77Basic basic)
        {
            // Each conversion builds a new instance of the other OS class and assigns it this
            // image's FileBuf and CurrentImage, so the same disk data can be read with another
            // file system's layout.
            return new D77Os9() { FileBuf = basic.FileBuf, CurrentImage = basic.CurrentImage };
        }
        public static implicit operator D77Cpm(D77Basic basic)
        {
            return new D77Cpm() { FileBuf = basic.FileBuf, CurrentImage = basic.CurrentImage };
        }
        public static implicit operator D77Flex(D77Basic basic)
        {
            return new D77Flex() { FileBuf = basic.FileBuf, CurrentImage = basic.CurrentImage };
        }
        public static implicit operator D77Dos(D77Basic basic)
        {
            return new D77Dos() { FileBuf = basic.FileBuf, CurrentImage = basic.CurrentImage };
        }

        //
        // フォーマット (ID, FAT, ディレクトリ)
        //
        public override void Format()
        {
            // The base class prepares the image first; the FAT, ID and directory sectors written
            // below go on top of it.
            base.Format();

            byte[] buf = new byte[256];

            // FAT 0:0x00 1-4:0xFF 各クラスタ:0xFF(未使用) 範囲外:0xFE
            for(int r = 0; r < 256; r++)
                buf[r] = 0xff;
            // Byte 0 of the FAT is 0x00 and bytes 1 to 4 stay 0xFF; cluster c's entry sits at
            // offset c + 5, with 0xFF marking it free.
            buf[0] = 0x00;
            Diskout(SystemTrack, SystemSide, 1, buf);

            // ID 'S':2D,2HD 'E':2DD
            byte[] id = new byte[256];
            // The ID letter depends on DiskType while the sector number depends on whether the
            // disk is 2HD (sector 2) or not (sector 3); the ID is always on track 0.
            id[0] = (byte)((DiskType == 0x10) ? 'E' : 'S');
            Diskout(0, SystemSide, (DiskType == 0x20) ? 2 : 3, id);

            // Marks FAT entries past the last cluster as 0xFE so they are never taken as free; for
            // 2D this is offsets 157 to 255.
            for(int r = 5 + TotalClusters; r < 256; r++)
                buf[r] = 0xfe;
            Diskout(SystemTrack, SystemSide, 1, buf);

            // ディレクトリ
            for(int r = 0; r < 256; r++)
                buf[r] = 0xff;
            // Fills every directory sector from sector 4 with 0xFF, the marker that ends a
            // directory scan; NextDirPosition sets Eof only after the final sector has been
            // written.
            disk.Track = SystemTrack;
            disk.Side = SystemSide;
            disk.Sector = 4;
            disk.Eof = false;
            while(!disk.Eof)
            {
                Diskout(disk.Track, disk.Side, disk.Sector, buf);
                NextDirPosition(disk);
            }
        }

        //
        // ファイル一覧を返す
        //
        public FileInfo[] Files()
        {
            // Throws unless the image is an F-BASIC 2D, 2DD or 2HD disk; the FAT is read once and
            // used for every entry.
            CheckDisk();

            FileInfo[] info = new FileInfo[0];
            byte[] fat = ReadFat();

            OpenDir();
            // Entries are 32 bytes each; the first 0xFF entry ends the list even if more sectors
            // follow, while 0x00 entries are deleted and skipped but do not stop the scan.
            while(!disk.Eof && disk.Current != 0xff)    // 0xFF:未使用(以降なし)
            {
                if(disk.Current != 0x00)                // 0x00:削除
                {
                    FileInfo f = new FileInfo();
                    byte[] name = new byte[8];
                    // The name is the first 8 bytes, decoded as Shift_JIS with trailing NULs and
                    // spaces removed.
                    Buffer.BlockCopy(disk.Buffer, disk.Position, name, 0, 8);
                    f.FileName    = Encoding.GetEncoding("shift_jis").GetString(name).TrimEnd(new char[]{'\0', ' '});
                    // Offsets 11, 12, 13 and 14 hold file type, binary or ASCII flag, sequential
                    // or random flag and the first cluster.
                    f.FileType    = disk.GetVal(11);
                    f.BinaryType  = disk.GetVal(12);
                    f.SeqType     = disk.GetVal(13);
                    f.ClusterList = GetClusterList(fat, disk.GetVal(14), out f.LastSectors);
                    // The entry's sector and offset are recorded so Kill and Name can rewrite this
                    // exact entry later without scanning again.
                    f.dirTrack    = disk.Track;
                    f.dirSide     = disk.Side;
                    f.dirSector   = disk.Sector;
                    f.dirPosition = disk.Position;

                    // The array grows by one per file, keeping directory order.
                    Array.Resize<FileInfo>(ref info, info.Length + 1);
                    info[info.Length - 1] = f;
                }
                disk.Foward(32);
            }

            return info;
        }

        // ワイルドカード対応
        public FileInfo[] Files(string fileName)
        {
            FileInfo[] info = new FileInfo[0];
            // Name and pattern are both upper-cased, so matching ignores case.
            string pattern = RegexCnv(fileName.ToUpper());

            foreach(FileInfo f in Files())
            {
                if(Regex.IsMatch(f.FileName.ToUpper(), pattern))
                {
                    Array.Resize<FileInfo>(ref info, info.Length + 1);
                    info[info.Length - 1] = f;
                }
            }

            return info;
        }

        // ファイル名でディレクトリを返す(ワイルドカード未対応)
        private FileInfo _Files(string fileName)
        {
            // Wildcard names give null here, which callers report as not found, or treat as free
            // in the exists checks.
            if(fileName.Contains("*") || fileName.Contains("?"))
                return null;

            FileInfo[] info = Files(fileName);
            if(info.Length == 0)
                return null;
            // More than one match for a plain name is reported as a bad file descriptor rather
            // than picking one.
            if(info.Length > 1)
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));

            return info[0];
        }

        //
        // テキストファイルのイメージを返す
        //      kanji   true:漢字コード(Shift_JIS) false:英字(Windows-1252)
        //
        public string[] Load(string fileName, bool kanji)
        {
            // LoadBinary sets fileInfo, whose types decide below whether the buffer is read as
            // tokenized BASIC or plain text.
            byte[] buf = LoadBinary(fileName);
            string[] text = new string[0];
            int point = 0;

            OpenText(fileName, buf, ref point, fileInfo.FileType, fileInfo.BinaryType);
            while(true)
            {
                string line = InputLineText(fileName, buf, ref point, fileInfo.FileType, fileInfo.BinaryType, kanji);
                // The readers return a line starting with 0x1A to mark the end, so the loop stops
                // there and that line is not included.
                if(line.Length != 0 && line[0] == (char)0x1a)     // SUB
                    break;

                Array.Resize<string>(ref text, text.Length + 1);
                text[text.Length - 1] = line;
            }

            return text;
        }

        // テキストファイルとして保存 (改行コードは CR + LF)
        public void Load(string fileName, string textFile)
        {
            byte[] buf = LoadBinary(fileName);
            byte[] text = new byte[buf.Length];
            int point = 0;
            int p = 0;

            OpenText(fileName, buf, ref point, fileInfo.FileType, fileInfo.BinaryType);
            while(true)
            {
                byte[] line = InputLineBuffer(fileName, buf, ref point, fileInfo.FileType, fileInfo.BinaryType);
                if(line.Length != 0 && line[0] == 0x1a)     // SUB
                    break;

                // BufferResize grows the output when tokenized lines expand beyond the source
                // size; each line gets CR and LF appended.
                BufferResize(ref text, p + line.Length + 2);
                Buffer.BlockCopy(line, 0, text, p, line.Length);
                p += line.Length + 2;
                text[p - 2] = 0x0d;     // CR
                text[p - 1] = 0x0a;     // LF
            }

            Array.Resize<byte>(ref text, p);
            File.WriteAllBytes(textFile, text);
        }

        //
        // テキストデータを保存 (アスキー形式 改行コードは CR + LF)
        //      isBasic true:BASICプログラム(0AS) false:データ(1AS)
        //
        public void Save(string fileName, string[] text, bool isBasic)
        {
            // The starting size reserves two bytes per line for CR LF plus three bytes for the
            // leading empty line and the final 0x1A.
            CheckDisk();

            int p = 0;
            byte[] buf = new byte[GetTextSize(text) + (text.Length * 2) + 3];

            // BASICプログラムは空行から始まる (テープと同じ)
            if(isBasic)
            {
                // A BASIC program starts with an empty CR LF line, which OpenText skips on
                // reading.
                buf[p++] = 0x0d;
                buf[p++] = 0x0a;
            }

            foreach(string str in text)
            {
                // A line that is exactly 0x1A ends the text early, matching what the readers
                // return at end of file.
                if(str.Equals("\x1a"))    // SUB
                    break;

                byte[] line = Encode.Str2Bin(str, Encode.Encoding.ASCII);
                // Three extra bytes leave room for this line's CR LF and the closing 0x1A.
                BufferResize(ref buf, p + line.Length + 3);
                Buffer.BlockCopy(line, 0, buf, p, line.Length);
                p += line.Length + 2;
                buf[p - 2] = 0x0d;
                buf[p - 1] = 0x0a;
            }
            // 0x1A ends the stored text, then the buffer is trimmed to the bytes used.
            buf[p++] = 0x1a;
            Array.Resize<byte>(ref buf, p);

            // Attribute digits and letters follow the layout that SaveBinary unpacks into
            // directory offsets 11 to 13.
            SaveBinary(fileName, buf, isBasic ? "0AS" : "1AS");
        }

        // テキストファイルを保存
        public void Save(string fileName, string textFile, bool isBasic)
        {
            string[] text = FileUtility.ReadText(textFile, Encode.Encoding.ASCII);
            Save(fileName, text, isBasic);
        }

        //
        // 機械語ファイル(2BS)を読み込む
        //      00 長さ(2) 開始アドレス(2) データ.. FF 00 00 実行アドレス(2)
        //
        public byte[] Loadm(string fileName)
        {
            byte[] buf = LoadBinary(fileName);

            // Only type BIN with binary type NOR is accepted, and at least 10 bytes are needed for
            // the 5-byte header and 5-byte trailer.
            if(fileInfo.FileType != (byte)FileType.BIN || fileInfo.BinaryType != (byte)BinaryType.NOR || buf.Length < 10)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));

            // The length is big-endian; the data plus both 5-byte parts must fit in the loaded
            // sectors, which may carry padding after the trailer.
            int l = buf[1] * 256 + buf[2];
            if(l + 10 > buf.Length)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));

            startAddr = buf[3] * 256 + buf[4];
            endAddr = startAddr + l - 1;
            // The entry address sits 3 bytes after the data's end; for a length of 0x100 it is
            // read from bytes 264 and 265, and a start of 0x6000 gives endAddr 0x60FF.
            entryAddr = buf[l + 5 + 3] * 256 + buf[l + 5 + 4];

            byte[] data = new byte[l];
            Buffer.BlockCopy(buf, 5, data, 0, l);
            return data;
        }

        // Motorola S 形式で保存
        public void Loadm(string fileName, string motFile)
        {
            byte[] data = Loadm(fileName);
            FileUtility.WriteMotorolaS(motFile, data, startAddr, entryAddr, fileInfo.FileName);
        }

        //
        // 機械語ファイル(2BS)を保存
        //
        public void Savem(string fileName, byte[] binary, int start)
        {
            Savem(fileName, binary, start, start);
        }
        private void Savem(string fileName, byte[] binary, int start, int entry)
        {
            // 11 bytes of overhead: 5 header bytes, the 5-byte trailer FF 00 00 plus entry
            // address, and a closing 0x1A; both addresses are stored high byte first.
            byte[] buf = new byte[binary.Length + 11];

            buf[0] = 0x00;
            buf[1] = (byte)(binary.Length / 256);
            buf[2] = (byte)(binary.Length & 0xff);
            buf[3] = (byte)(start / 256);
            buf[4] = (byte)(start & 0xff);
            Buffer.BlockCopy(binary, 0, buf, 5, binary.Length);
            buf[5 + binary.Length + 0] = 0xff;
            buf[5 + binary.Length + 1] = 0x00;
            buf[5 + binary.Length + 2] = 0x00;
            buf[5 + binary.Length + 3] = (byte)(entry / 256);
            buf[5 + binary.Length + 4] = (byte)(entry & 0xff);
            buf[5 + binary.Length + 5] = 0x1a;

            SaveBinary(fileName, buf, "2BS");
        }

        // Motorola S 形式のファイルを保存
        public void Savem(string fileName, string motFile)
        {
            int start = 0, entry = 0;
            string title = "";
            // The title read from the file is not used; only the data and the two addresses are
            // stored.
            byte[] buf = FileUtility.ReadMotorolaS(motFile, ref start, ref entry, ref title);

            Savem(fileName, buf, start, entry);
        }

        // 機械語ファイルの開始アドレスと実行アドレスを変更
        public void Change(string fileName, int start, int entry)
        {
            // Loadm validates the file and gives the data length; the raw sector image is then
            // reloaded so the header and trailer can be patched in place.
            byte[] data = Loadm(fileName);
            byte[] buf = LoadBinary(fileName);

            // Only the low 16 bits of each address are stored, high byte first, at the same
            // offsets Loadm reads.
            buf[3] = (byte)((start >> 8) & 0xff);
            buf[4] = (byte)(start & 0xff);
            buf[data.Length + 5 + 3] = (byte)((entry >> 8) & 0xff);
            buf[data.Length + 5 + 4] = (byte)(entry & 0xff);
            // The patched buffer goes back to the same clusters, so neither the FAT nor the
            // directory changes.
            WriteClusters(fileInfo, buf);

            startAddr = start & 0xffff;
            endAddr = startAddr + data.Length - 1;
            entryAddr = entry & 0xffff;
        }

        //
        // バイナリファイルのイメージを返す (使用セクタ全体)
        //
        public byte[] LoadBinary(string fileName)
        {
            // Reads whole sectors, so the result ends with whatever padding fills the last sector
            // after the file's data.
            CheckDisk();

            fileInfo = _Files(fileName);
            if(fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            // A LastSectors of 0 means the chain had no valid end marker, for example it ran out
            // of range or looped.
            if(fileInfo.LastSectors == 0)
                throw new D77Exception(D77Msg.IllegalFat);

            // For 2D with three clusters and the last FAT entry 0xC2, LastSectors is 3, giving 2 *
            // 8 + 3 = 19 sectors or 4864 bytes.
            int sectors = (fileInfo.ClusterList.Length - 1) * SectorsPerCluster + fileInfo.LastSectors;
            byte[] buf = new byte[sectors * 256];
            int p = 0;

            for(int c = 0; c < fileInfo.ClusterList.Length; c++)
            {
                // setTSS turns the cluster into a track, side and first sector, and the cluster's
                // sectors follow on from that first sector.
                disk.Cluster = fileInfo.ClusterList[c];
                setTSS(ref disk);
                // Every cluster but the last is read in full; the last supplies only the sectors
                // its FAT end marker reports.
                int n = (c < fileInfo.ClusterList.Length - 1) ? SectorsPerCluster : fileInfo.LastSectors;
                for(int s = 0; s < n; s++, p += 256)
                    Buffer.BlockCopy(Diskin(disk.Track, disk.Side, disk.Sector + s), 0, buf, p, 256);
            }

            return buf;
        }

        // バイナリファイルを指定したファイルに保存
        public void LoadBinary(string fileName, string binaryFile)
        {
            File.WriteAllBytes(binaryFile, LoadBinary(fileName));
        }

        //
        // バイナリデータを保存
        //      attr    "0BS" "0AS" "1AS" "2BS" "1AR" ...
        //              (ファイルタイプ, A:アスキー B:バイナリ, S:シーケンシャル R:ランダム)
        //
        public void SaveBinary(string fileName, byte[] data, string attr)
        {
            // Checks run before anything is written: valid name, no existing file and a free
            // directory slot, so a full directory throws before any cluster is claimed.
            CheckDisk();

            if(!CheckFileName(fileName))
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            if(_Files(fileName) != null)
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, fileName));

            // The slot comes back as its own DiskIO because WriteClusters moves the shared cursor
            // before the entry is written.
            DiskIO dir = SearchEmptyDir();

            // 空きクラスタの割り当て
            int sectors = Math.Max(1, (data.Length + 255) / 256);
            // At least one sector is used even for empty data; for 2DD with 5000 bytes this gives
            // 20 sectors and 2 clusters.
            int clusters = (sectors + SectorsPerCluster - 1) / SectorsPerCluster;
            byte[] fat = ReadFat();
            int[] list = new int[clusters];
            int total = TotalClusters;
            int n = 0;
            // Free clusters are taken first-fit in ascending order and need not be adjacent.
            for(int c = 0; c < total && n < clusters; c++)
            {
                if(fat[c + 5] == 0xff)
                    list[n++] = c;
            }
            // Nothing has been written when the disk is full, so the image stays unchanged.
            if(n < clusters)
                throw new D77Exception(D77Msg.DiskFull);

            // Each allocated cluster's entry points to the next; the last gets 0xC0 plus used
            // sectors minus one, which is 0xC3 for 20 sectors in 2DD (4 in the last cluster).
            for(int c = 0; c < clusters - 1; c++)
                fat[list[c] + 5] = (byte)list[c + 1];
            fat[list[clusters - 1] + 5] = (byte)(0xc0 + (sectors - (clusters - 1) * SectorsPerCluster) - 1);

            FileInfo info = new FileInfo();
            info.ClusterList = list;
            // Data is written before the FAT and directory entry, so a failure during data writes
            // leaves the file unlisted.
            WriteClusters(info, data);
            Diskout(SystemTrack, SystemSide, 1, fat);

            // ディレクトリ
            byte[] name = Encoding.GetEncoding("shift_jis").GetBytes(fileName.PadRight(8));
            // The name is space-padded to 8 characters and its first 8 bytes are kept; offsets 8
            // to 31 are cleared before the attribute bytes are set.
            for(int r = 0; r < 32; r++)
                dir.SetVal(r, (byte)((r < 8) ? name[r] : 0x00));
            // The first character of attr is a digit giving the file type; 'A' sets the ASCII flag
            // to 0xFF and 'R' sets the random flag to 0xFF.
            dir.SetVal(11, (byte)(attr[0] - '0'));
            dir.SetVal(12, (byte)((attr[1] == 'A') ? 0xff : 0x00));
            dir.SetVal(13, (byte)((attr[2] == 'R') ? 0xff : 0x00));
            dir.SetVal(14, (byte)list[0]);
            DiskWrite(dir);
        }

        // バイナリファイルを保存 (機械語ファイルとして登録)
        public void SaveBinary(string fileName, string binaryFile)
        {
            // 中間コード(先頭0xFF)、機械語(00 len start ... FF 00 00 entry)、それ以外はバイナリデータ
            byte[] data = File.ReadAllBytes(binaryFile);
            // A file is called machine code when its first byte is 0x00 and the trailer's 0xFF
            // sits where the length says; 00 00 03 60 00 AA BB CC FF 00 00 60 00 has length 3 and
            // 0xFF at offset 8, so it is saved as 2BS.
            int len = data.Length > 5 ? data[1] * 0x100 + data[2] : -1;
            bool machine = data.Length > 5 && data[0] == 0x00 && len + 10 <= data.Length && data[len + 5] == 0xff;
            // A leading 0xFF is taken as tokenized BASIC (0BS) before the machine check; anything
            // else becomes plain binary data (1BS).
            SaveBinary(fileName, data, data.Length > 0 && data[0] == 0xff ? "0BS" : machine ? "2BS" : "1BS");
        }

        //
        // ファイルの削除 (KILL)
        //
        public void Kill(string fileName)
        {
            CheckDisk();

            fileInfo = _Files(fileName);
            if(fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));

            // Every cluster of the file is set back to free (0xFF) before the entry is cleared.
            byte[] fat = ReadFat();
            foreach(int c in fileInfo.ClusterList)
                fat[c + 5] = 0xff;
            Diskout(SystemTrack, SystemSide, 1, fat);

            byte[] buf = Diskin(fileInfo.dirTrack, fileInfo.dirSide, fileInfo.dirSector);
            // Setting the first byte to 0x00 marks the entry deleted, so Files skips it and
            // SearchEmptyDir can reuse it.
            buf[fileInfo.dirPosition] = 0x00;
            Diskout(fileInfo.dirTrack, fileInfo.dirSide, fileInfo.dirSector, buf);
        }

        //
        // ファイル名の変更 (NAME)
        //
        public void Name(string oldName, string newName)
        {
            CheckDisk();

            fileInfo = _Files(oldName);
            if(fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, oldName));
            if(!CheckFileName(newName))
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, newName));
            if(_Files(newName) != null)
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, newName));

            // Only the 8 name bytes of the existing entry change; type, flags and clusters stay as
            // they were.
            byte[] name = Encoding.GetEncoding("shift_jis").GetBytes(newName.PadRight(8));
            byte[] buf = Diskin(fileInfo.dirTrack, fileInfo.dirSide, fileInfo.dirSector);
            Buffer.BlockCopy(name, 0, buf, fileInfo.dirPosition, 8);
            Diskout(fileInfo.dirTrack, fileInfo.dirSide, fileInfo.dirSector, buf);
        }

        // ファイル名のチェック (Shift_JIS で 1-8 バイト)
        internal bool CheckFileName(string fileName)
        {
            // The limit is in Shift_JIS bytes, so four double-byte characters already reach it.
            int n = Encoding.GetEncoding("shift_jis").GetByteCount(fileName);
            return n > 0 && n <= 8 && !fileName.Contains("*") && !fileName.Contains("?");
        }

        // クラスタリストにデータを書き込む (セクタの残りは 0x00)
        private void WriteClusters(FileInfo info, byte[] data)
        {
            int p = 0;
            foreach(int c in info.ClusterList)
            {
                disk.Cluster = c;
                setTSS(ref disk);
                // Writes at most SectorsPerCluster sectors per cluster and stops once the data
                // runs out; the p == 0 test still writes one zeroed sector for empty data.
                for(int s = 0; s < SectorsPerCluster && (p < data.Length || p == 0); s++, p += 256)
                {
                    byte[] buf = new byte[256];
                    // A short final sector is copied into a fresh zeroed buffer, so its tail is
                    // written as 0x00.
                    Buffer.BlockCopy(data, p, buf, 0, Math.Min(256, data.Length - p));
                    Diskout(disk.Track, disk.Side, disk.Sector + s, buf);
                }
            }
        }

        // FAT の取得
        private byte[] ReadFat()
        {
            return Diskin(SystemTrack, SystemSide, 1);
        }

        // FAT からクラスタリストを作る
        //      lastSectors 最終クラスタの使用セクタ数 (0:FAT異常)
        private int[] GetClusterList(byte[] fat, int cluster, out int lastSectors)
        {
            // Follows the chain from the first cluster; any value not below TotalClusters, such as
            // 0xFE or 0xFF, ends the walk without setting lastSectors.
            int[] list = new int[0];
            int total = TotalClusters;
            int spc = SectorsPerCluster;
            lastSectors = 0;

            // Stopping after TotalClusters entries keeps a looping chain from running forever.
            while(cluster < total && list.Length < total)
            {
                Array.Resize<int>(ref list, list.Length + 1);
                list[list.Length - 1] = cluster;

                int next = fat[cluster + 5];
                // End markers are 0xC0 up to 0xC0 + spc - 1; for 2HD that is 0xC0 to 0xD9, and
                // 0xC5 means 6 sectors are used.
                if(next >= 0xc0 && next < 0xc0 + spc)    // 最終クラスタ
                {
                    lastSectors = next - 0xc0 + 1;
                    break;
                }
                cluster = next;
            }

            return list;
        }

        // ディレクトリの先頭を読み込む
        private void OpenDir()
        {
            disk.Track = SystemTrack;
            disk.Side = SystemSide;
            disk.Sector = 4;
            disk.Position = 0;
            disk.Eof = false;
            // NextDirSector becomes the cursor's callback; it resets Position to 0, advances the
            // sector and reads it unless the directory has ended.
            disk.CallBack = NextDirSector;
            DiskRead(ref disk);
        }

        // 空きディレクトリを検索
        private DiskIO SearchEmptyDir()
        {
            // Returns the first entry that is deleted (0x00) or unused (0xFF), with that entry's
            // sector already read so the caller can set values and write it back.
            OpenDir();
            while(!disk.Eof)
            {
                if(disk.Current == 0x00 || disk.Current == 0xff)
                {
                    DiskIO d = new DiskIO();
                    d.Track = disk.Track;
                    d.Side = disk.Side;
                    d.Sector = disk.Sector;
                    d.Position = disk.Position;
                    DiskRead(ref d);
                    return d;
                }
                disk.Foward(32);
            }
            throw new D77Exception(D77Msg.DirectoryFull);
        }

        // 次のディレクトリセクタを読み込む コールバック
        private void NextDirSector(DiskIO d)
        {
            d.Position = 0;
            NextDirPosition(d);
            if(!d.Eof)
                DiskRead(ref d);
        }

        // ディレクトリは セクタ4 からトラックの終わりまで (2D/2DD はサイド1 も)
        private void NextDirPosition(DiskIO d)
        {
            // The directory runs from sector 4 to the end of the system side; 2D and 2DD then
            // continue on side 1 from sector 1 of the same track, and 2HD stops.
            if(++d.Sector > SectorsPerSide)
            {
                if(DiskType == 0x20 || d.Side == 1)
                {
                    // Stepping back leaves the cursor on the last valid sector, so Format does not
                    // write past it.
                    d.Sector--;
                    d.Eof = true;
                    return;
                }
                d.Side = 1;
                d.Sector = 1;
            }
        }

        // クラスタからトラック、サイド、先頭セクタ
        private void setTSS(ref DiskIO d)
        {
            switch(FormatType)
            {
            case 0x00:      // 2D
                // For 2D, cluster 5 gives track 3, side 0, sector 9: four clusters per track, two
                // per side, each starting at sector 1 or 9.
                d.Track = d.Cluster / 4 + 2;
                d.Side = (d.Cluster & 2) / 2;
                d.Sector = (d.Cluster & 1) * 8 + 1;
                break;
            case 0x01:      // 2DD
                // For 2DD, cluster 5 gives track 4, side 1, sector 1, since each side of a track
                // is one cluster starting at track 2.
                d.Track = d.Cluster / 2 + 2;
                d.Side = d.Cluster & 1;
                d.Sector = 1;
                break;
            default:        // 2HD
                // 2HD clusters start at track 1 because track 0 holds the system sectors.
                d.Track = d.Cluster / 2 + 1;
                d.Side = d.Cluster & 1;
                d.Sector = 1;
                break;
            }
        }

        // ディスク種別のチェック
        private void CheckDisk()
        {
            // Checked at the start of every public disk operation, so a non-F-BASIC image or
            // unknown type fails before anything is read or written.
            if(OSType != OS.FBASIC || (DiskType != 0x00 && DiskType != 0x10 && DiskType != 0x20))
                throw new D77Exception(D77Msg.DeviceIOError);
        }

        // =================================================================
        // テキストの読み込み (テープ T77Basic と共用)
        //

        // 中間コードの表を作る
        //      V3.0 の表に、EnableV34Code なら V3.4 の追加分を加える
        internal void SetIntermediateCode()
        {
            // V3.0 fills tokens 0x80 to 0xF3 and function codes 0x80 to 0xB4; V3.4 adds 0xF4 to
            // 0xF6 and 0xB5 to 0xB6, and without it those slots stay null.
            statementCode = new string[0x7f];
            functionCode = new string[0x80];
            Array.Copy(statementV30, statementCode, statementV30.Length);
            Array.Copy(functionV30, functionCode, functionV30.Length);
            if(enableV34Code)
            {
                Array.Copy(statementV34, 0, statementCode, statementV30.Length, statementV34.Length);
                Array.Copy(functionV34, 0, functionCode, functionV30.Length, functionV34.Length);
            }
        }

        // F-BASIC V3.0 中間コード 0x80-
        static readonly string[] statementV30 = {
            "END",      "FOR",      "NEXT",     "DATA",     "DIM",      "READ",     "LET",      "GO",       // 80
            "RUN",      "IF",       "RESTORE",  "RETURN",   "REM",      "'",        "STOP",     "ELSE",     // 88
            "TRON",     "TROFF",    "SWAP",     "DEFSTR",   "DEFINT",   "DEFSNG",   "DEFDBL",   "ON",       // 90
            "HARDC",    "RENUM",    "EDIT",     "ERROR",    "RESUME",   "AUTO",     "DELETE",   "TERM",     // 98
            "WIDTH",    "UNLIST",   "MON",      "LOCATE",   "CLS",      "CONSOLE",  "PSET",     "PRESET",   // A0
            "MOTOR",    "SKIPF",    "SAVE",     "LOAD",     "MERGE",    "EXEC",     "OPEN",     "CLOSE",    // A8
            "FILES",    "COM",      "KEY",      "PAINT",    "BEEP",     "COLOR",    "LINE",     "DEF",      // B0
            "POKE",     "PRINT",    "CONT",     "LIST",     "CLEAR",    "RANDOMIZE","WHILE",    "WEND",     // B8
            "NEW",      "GET",      "PUT",      "CIRCLE",   "CONNECT",  "SYMBOL",   "GCURSOR",  "BUBINI",   // C0
            "BUBW",     "BUBR",     "KILL",     "INTERVAL", "TAB(",     "TO",       "SUB",      "FN",       // C8
            "SPC(",     "USING",    "USR",      "ERL",      "ERR",      "OFF",      "THEN",     "NOT",      // D0
            "STEP",     "+",        "-",        "*",        "/",        "^",        "AND",      "OR",       // D8
            "XOR",      "EQV",      "IMP",      "MOD",      "\\",       ">",        "=",        "<",        // E0
            "DSKINI",   "DSKO$",    "NAME",     "FIELD",    "LSET",     "RSET",     "CHAIN",    "ERASE",    // E8
            "LLIST",    "LPRINT",   "SOUND",    "PLAY",                                                     // F0
        };

        // F-BASIC V3.4 の追加 (0xF4-)
        static readonly string[] statementV34 = {
            "PALETTE",  "ROLL",     "HARDCOPY",
        };

        // F-BASIC V3.0 中間コード 0xFF 0x80- (0xFF 0x99 は無い)
        static readonly string[] functionV30 = {
            "SGN",      "INT",      "ABS",      "FRE",      "POS",      "SQR",      "LOG",      "EXP",      // 80
            "COS",      "SIN",      "TAN",      "ATN",      "PEEK",     "LEN",      "STR$",     "VAL",      // 88
            "ASC",      "CHR$",     "CINT",     "CSNG",     "CDBL",     "FIX",      "SPACE$",   "HEX$",     // 90
            "OCT$",     null,       "EOF",      "PEN",      "LEFT$",    "RIGHT$",   "MID$",     "INSTR",    // 98
            "SCREEN",   "ANPORT",   "VARPTR",   "STRING$",  "RND",      "INKEY$",   "INPUT",    "CSRLIN",   // A0
            "POINT",    "TIME",     "DATE",     "DSKF",     "CVI",      "CVS",      "CVD",      "MKI$",     // A8
            "MKS$",     "MKD$",     "LOC",      "DSKI$",    "LPOS",                                         // B0
        };

        // F-BASIC V3.4 の追加 (0xFF 0xB5-)
        static readonly string[] functionV34 = {
            "ATTR$",    "KANJI$",
        };

        // 読み込みの初期化
        //      中間コード: 先頭の 0xFF と 2 バイト (UNLIST) を飛ばす
        //      アスキー:   BASIC の先頭の空行 (CR, CR+LF) を飛ばす
        internal void OpenText(string fileName, byte[] buf, ref int point, byte fileType, byte binaryType)
        {
            // Leaves point unchanged at or past the end of the buffer.
            if(point >= buf.Length)
                return;

            // Tokenized BASIC (type BSC, binary type 0x00) skips 3 bytes only when the first byte
            // is 0xFF.
            if(fileType == (byte)FileType.BSC && binaryType == 0x00)
            {
                if(buf[point] == 0xff)
                    point += 3;
            }
            else if(fileType == (byte)FileType.BSC && buf[point] == 0x0d)
            {
                // An ASCII BASIC file skips one leading CR and the LF after it, the empty line
                // Save writes.
                point++;
                if(point < buf.Length && buf[point] == 0x0a)
                    point++;
            }
        }

        // テキスト１行を返す (EOF は 0x1A)
        internal string InputLineText(string fileName, byte[] buf, ref int point, byte fileType, byte binaryType, bool kanji)
        {
            // The choice of encoding only affects bytes 0x80 and above; control bytes such as 0x1A
            // decode to the same character in both.
            Encoding enc = Encoding.GetEncoding(kanji ? "Shift_JIS" : "Windows-1252");
            return enc.GetString(InputLineBuffer(fileName, buf, ref point, fileType, binaryType));
        }

        // テキスト１行を返す(バイト型)
        internal byte[] InputLineBuffer(string fileName, byte[] buf, ref int point, byte fileType, byte binaryType)
        {
            // Tokenized BASIC is detokenized one line at a time; everything else is split on CR,
            // LF or CR LF.
            if(fileType == (byte)FileType.BSC && binaryType == 0x00)
                return InputLineCode(buf, ref point);

            byte[] line = new byte[0];
            while(true)
            {
                // Text before SUB or the buffer's end is returned first and point stays at the
                // SUB, so the next call returns the single 0x1A end marker.
                if(point >= buf.Length || buf[point] == 0x1a)     // SUB
                {
                    if(line.Length != 0)
                        return line;
                    return new byte[] { 0x1a };
                }

                byte data = buf[point++];
                if(data == 0x0d)    // CR
                {
                    if(point < buf.Length && buf[point] == 0x0a)
                        point++;    // LF
                    break;
                }
                if(data == 0x0a)    // LF
                    break;

                // NUL bytes are dropped from text lines.
                if(data != 0)
                {
                    Array.Resize<byte>(ref line, line.Length + 1);
                    line[line.Length - 1] = data;
                }
            }
            return line;
        }

        // 中間コードの１行をテキストにする
        //      リンク(2) 行番号(2) 中間コード.. 00   (リンク 00 00 で終わり)
        //      文字列, REM, ' の後, DATA の後 (: まで) は中間コードにしない
        //      FE 型(1) 値: 定数 (01:0-255 02:整数 F2:行番号 04:単精度 08:倍精度)
        private byte[] InputLineCode(byte[] buf, ref int point)
        {
            // The walk ends at a 00 00 link or when fewer than 4 bytes remain for the link and
            // line number.
            if(point + 4 > buf.Length || (buf[point] == 0x00 && buf[point + 1] == 0x00))
                return new byte[] { 0x1a };

            List<byte> line = new List<byte>();
            // The line number is big-endian and followed by one space; bytes 0x00 0x0A give "10 ".
            line.AddRange(Encoding.ASCII.GetBytes((buf[point + 2] * 256 + buf[point + 3]).ToString() + " "));
            point += 4;

            bool quote = false;     // 文字列中
            bool remark = false;    // REM, ' の後
            bool data = false;      // DATA の後
            while(point < buf.Length && buf[point] != 0x00)
            {
                byte c = buf[point++];
                // Bytes below 0x80, anything after REM or ', anything inside quotes, and anything
                // after DATA up to a colon are copied unchanged.
                if(remark || c == '"' || quote || (data && c != ':') || c < 0x80)
                {
                    if(!remark && c == '"')
                        quote = !quote;
                    // ELSE と ' の前の : は表示しない
                    if(c == ':' && !quote && !remark && point < buf.Length && buf[point] >= 0x80 && buf[point] < 0xff &&
                        (statementCode[buf[point] - 0x80] == "ELSE" || statementCode[buf[point] - 0x80] == "'"))
                    {
                        data = false;
                        continue;
                    }
                    // A colon outside quotes ends a DATA statement, so tokens after it are
                    // expanded again.
                    if(c == ':' && !quote)
                        data = false;
                    line.Add(c);
                    continue;
                }

                string word = null;
                // An unknown constant type gives null, so 0xFE is kept raw and the type byte is
                // handled as the next byte.
                if(c == 0xfe && point < buf.Length)
                    word = InputConstant(buf, ref point);
                else if(c != 0xff)
                    word = statementCode[c - 0x80];
                else if(point < buf.Length && buf[point] >= 0x80)
                {
                    // A function code without a name keeps 0xFF and its second byte as raw bytes;
                    // an 0xFF at the end or before a byte below 0x80 keeps only the 0xFF.
                    word = functionCode[buf[point] - 0x80];
                    if(word == null)
                        line.Add(c);    // 語の無いコードは 0xFF と次のバイトを残す
                    c = buf[point++];
                }

                if(word == null)
                {
                    line.Add(c);
                    continue;
                }
                line.AddRange(Encoding.ASCII.GetBytes(word));
                // Remark and DATA state are set by the word just written, so any other token
                // clears them.
                remark = word == "REM" || word == "'";
                data = word == "DATA";
            }
            // Steps past the 00 that ends the line, so point lands on the next line's link.
            point++;    // 00

            return line.ToArray();
        }

        // 定数をテキストにする (型の分の値を読み進める、不明な型は null)
        private string InputConstant(byte[] buf, ref int point)
        {
            byte type = buf[point];
            // Type 0xF2 (line number) reads 2 bytes; types 1, 2, 4 and 8 read that many bytes, and
            // the type byte plus all value bytes must be in the buffer.
            int n = type == 0xf2 ? 2 : type;
            if((n != 1 && n != 2 && n != 4 && n != 8) || point + n >= buf.Length)
                return null;
            // point moves past the type and the value, and p points back to the value's first
            // byte.
            point += n + 1;
            int p = point - n;
            if(type == 0x01)
                return buf[p].ToString();
            if(type == 0x02)
                return ((short)(buf[p] * 256 + buf[p + 1])).ToString();
            if(type == 0xf2)
                return (buf[p] * 256 + buf[p + 1]).ToString();

            // 浮動小数点: 指数(7ビット符号付き) 仮数(上位ビットは指数の bit7)
            double m = buf[p + 1] | (buf[p] & 0x80);
            for(int i = 2; i < n; i++)
                m = m * 256 + buf[p + i];
            // The exponent is the low 7 bits read as signed, subtracting 0x80 when bit 6 is set,
            // while bit 7 of that byte goes into the top mantissa bit.
            int e = (buf[p] & 0x7f) - ((buf[p] & 0x40) != 0 ? 0x80 : 0);
            // For a 4-byte value 81 00 00 00, m is 128 * 65536, divided by 2^24 gives 0.5, and e =
            // 1 gives 1, printed as "1!".
            double v = m / Math.Pow(2, (n - 1) * 8) * Math.Pow(2, e);
            string str = v.ToString(n == 4 ? "G7" : "G16", System.Globalization.CultureInfo.InvariantCulture);
            // Whole numbers get ! for 4-byte or # for 8-byte constants; others print as formatted
            // with up to 7 or 16 significant digits.
            return v == Math.Floor(v) ? str + (n == 4 ? "!" : "#") : str;
        }

        // ファイル情報クラス
        public class FileInfo
        {
            public string FileName;                                 // ファイル名
            public byte FileType;                                   // 0:BASIC 1:データ 2:機械語
            public byte BinaryType;                                 // 0x00:バイナリ 0xFF:アスキー
            public byte SeqType;                                    // 0x00:シーケンシャル 0xFF:ランダム
            public int[] ClusterList = new int[0];                  // クラスタリスト
            /// <summary>
            /// Zero when the FAT chain has no valid end marker; LoadBinary rejects such files.
            /// </summary>
            internal int LastSectors;                               // 最終クラスタの使用セクタ数
            /// <summary>
            /// Sector and byte offset of the directory entry, filled by Files and used by Kill and
            /// Name.
            /// </summary>
            internal int dirTrack;
            internal int dirSide;
            internal int dirSector;
            internal int dirPosition;

            /// <summary>
            /// Two entries are equal when their names match exactly; clusters and types are not
            /// compared, and the hash code follows the same rule.
            /// </summary>
            public override bool Equals(object obj)
            {
                if(obj == null || GetType() != obj.GetType())
                    return false;

                FileInfo other = (FileInfo)obj;
                return FileName.Equals(other.FileName);
            }

            public override int GetHashCode()
            {
                return FileName.GetHashCode();
            }
        }
    }
}
