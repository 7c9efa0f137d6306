/*
 * Reads and writes files in a CP/M-formatted disk image held by D77Base, using 256-byte sectors
 * and a 16-sector directory on track 2, side 0. Every operation first reads the directory. Dir
 * groups its 32-byte entries by file name into FileInfo objects whose cluster lists OpenFile and
 * the sector callbacks then walk. Writing pads the data to 128-byte records, AllocateFile creates
 * the directory entries and reserves clusters, and then the bytes are streamed out sector by
 * sector. One shared DiskIO cursor and a few counter fields carry the position between the
 * helpers, so each read or write must start with OpenFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace D77Library
{
    //
    // ディスクフォーマット CP/M
    // セクタサイズ 256
    //
    public class D77Cpm : D77Base
    {
        /// <summary>
        /// Shared sector cursor and buffer; nearly every method repositions it, and the NextSector*
        /// callbacks move it across sector, side, track and cluster boundaries.
        /// </summary>
        DiskIO disk;
        /// <summary>
        /// Set by OpenFile; the read and write callbacks take their cluster sequence from its
        /// ClusterList.
        /// </summary>
        FileInfo fileInfo;
        /// <summary>
        /// Reset to 0 by OpenFile and incremented each time a callback moves on to the next
        /// cluster.
        /// </summary>
        int clstIdx;        // クラスタリストのインデックス
        /// <summary>
        /// Only the DiskType 0x20 branches of the callbacks use this; it is reset to 0 by OpenFile
        /// and after each cluster change.
        /// </summary>
        int sctCnt;         // 割り当てられた１６セクタ単位のカウンタ
        /// <summary>
        /// Starts at the file size from the directory, a whole number of 128-byte records, so
        /// trailing fill bytes are also read as text.
        /// </summary>
        int readCnt;        // 読み込んだバイト数

        // ディスクのフォーマットより総クラスタ数
        public int TotalClusters
        {
            get
            {
                // SearchCluster treats this as an exclusive upper bound, so the highest cluster it
                // can hand out is one less.
                switch(FormatType)
                {
                case 0x20: return 152;      // 2D 40Track 1DD   150 (156)
                case 0x22: return 243;      // 2DD 80Track 1DD  242 (244)
                default: return 0;
                }
            }
        }

        // ディスクのフォーマットによる１クラスタ当りのセクタ数
        public int SectorsPerCluster
        {
            get
            {
                // The read and write callbacks do not use this; they detect the end of a cluster
                // by their own sector arithmetic.
                switch(FormatType)
                {
                case 0x20: return 8;        // 2D 40Track 1DD   2048 / 256
                case 0x22: return 16;       // 2DD 80Track 1DD  4096 / 256
                default: return 0;
                }
            }
        }

        // 有効クラスタ位置
        int StartCluster
        {
            get
            {
                // Clusters below this number are always reported as in use by GetClusterMap, and
                // SearchCluster starts its search here, so they are never allocated.
                switch(FormatType)
                {
                case 0x20: return 2;        // 2D 40Track 1DD
                case 0x22: return 1;        // 2DD 80Track 1DD
                default: return 0;
                }
            }
        }

        // エクステントに対するセグメント数
        int SegmentsPerExtent
        {
            get
            {
                // Each extent holds up to 16 clusters and each segment is 16384 bytes: 16 × 4096 /
                // 16384 = 4 here, and 16 × 2048 / 16384 = 2 for the 40-track format.
                switch (FormatType)
                {
                case 0x20: return 2;       // 2D 40Track 1DD
                case 0x22: return 4;       // 2DD 80Track 1DD
                default: return 0;
                }
            }
        }

        // 簡易フォーマット(2DD 80Track 1DD)
        public D77Cpm()
        {
            // Format, from the base class, builds a blank image before any file operation; the
            // file-path constructors load an existing image instead.
            Format();

            disk = new DiskIO();
        }
        // フォーマットデータ
        public D77Cpm(byte diskType) : base(diskType)
        {
            Format();

            disk = new DiskIO();
        }
        // ファイルオープン
        public D77Cpm(string filePath) : base(filePath)
        {
            disk = new DiskIO();
        }
        public D77Cpm(string filePath, int imageNo) : base(filePath, imageNo)
        {
            disk = new DiskIO();
        }

        // インスタンス複製
        public override object Clone()
        {
            // The copy gets its own fresh DiskIO, so cursor state is never shared between clones.
            return new D77Cpm(this);
        }

        // インスタンス複製(protected)
        protected D77Cpm(D77Cpm other)
            : base(other)
        {
            disk = new DiskIO();
        }

        //
        // 暗黙の型変換
        //
        public static implicit operator D77Basic(D77Cpm cpm)
        {
            // Each conversion builds the other file-system class around this instance's FileBuf
            // and CurrentImage, so the same image can be read through a different format handler.
            return new D77Basic() { FileBuf = cpm.FileBuf, CurrentImage = cpm.CurrentImage };
        }
        public static implicit operator D77Os9(D77Cpm cpm)
        {
            return new D77Os9() { FileBuf = cpm.FileBuf, CurrentImage = cpm.CurrentImage };
        }
        public static implicit operator D77Flex(D77Cpm cpm)
        {
            return new D77Flex() { FileBuf = cpm.FileBuf, CurrentImage = cpm.CurrentImage };
        }
        public static implicit operator D77Dos(D77Cpm cpm)
        {
            return new D77Dos() { FileBuf = cpm.FileBuf, CurrentImage = cpm.CurrentImage };
        }

        //
        // テキストファイルのイメージを返す
        //      kanji   true:漢字コード(Shift_JIS) false:英字(Windows-1252)
        //
        public string[] ReadText(string fileName)
        {
            return ReadText(fileName, true);
        }
        public string[] ReadText(string fileName, bool kanji)
        {
            // Throws DeviceIOError unless the image is CP/M with a DiskType of 0x00, 0x10 or 0x20.
            CheckDisk();

            StringBuilder wBuf = new StringBuilder();
            // A file with no clusters returns an empty array; a name that is not found throws from
            // OpenFile.
            if(OpenFile(fileName) != 0)
                return new string[] {};

            // ファイルの改行コードについて
            // 0x0D,0x0A(CR+LF)    テキストファイル
            // 0x0D(CR)            ゴミ
            // 0x0A(LF)            CP/M標準テキストファイル
            // 0x1A(SUB)           EOF
            disk.CallBack = NextSectorForRead;
            // InputLineText returns the one-character string SUB when the end of the file or a
            // 0x1A byte is reached; any other line, even an empty one, is kept.
            while(true)
            {
                string buf = InputLineText(fileName, kanji);
                if(buf.Equals("\x1a"))    // SUB
                    break;
                    
                wBuf.Append(buf);
                wBuf.Append('\n');
            }

            // Each line was followed by a newline, so the last one is cut off before splitting;
            // e.g. lines "A" and "B" give "A\nB\n", then "A\nB", then {"A","B"}.
            return wBuf.Length == 0 ? new string[0] : wBuf.ToString(0, wBuf.Length - 1).Split(new char[]{'\n'});
        }

        // テキストファイルとして保存
        public void ReadText(string fileName, string textFile)
        {
            CheckDisk();

            // An empty file has no sectors to read; ReadBinary then writes a zero-length output
            // file.
            if(OpenFile(fileName) != 0)
            {
                ReadBinary(fileName, textFile);
                return;
            }

            // ファイルの改行コードについて
            // 0x0D,0x0A(CR+LF)    テキストファイル
            // 0x0D(CR)            ゴミ
            // 0x0A(LF)            CP/M標準テキストファイル
            // 0x1A(SUB)           EOF
            disk.CallBack = NextSectorForRead;
            // The buffer starts at the directory size and grows through BufferResize when CR+LF
            // endings make the output longer; the final Array.Resize trims it to the bytes
            // actually written.
            byte[] buf = new byte[fileInfo.Bytes];
            int p1 = 0;
            int p2 = 0;
            while(true)
            {
                byte[] line = InputLineBuffer(fileName);
                if(line.Length != 0 && line[0] == 0x1a)     // SUB
                    break;

                p1 = p2;
                // Every line is written with CR+LF whatever ending it had on the disk, so p2
                // advances by the line length plus 2.
                p2 += line.Length + 2;
                BufferResize(ref buf, p2);
                Buffer.BlockCopy(line, 0, buf, p1, line.Length);
                buf[p2 - 2] = 0x0d;     // CR
                buf[p2 - 1] = 0x0a;     // LF
            }

            Array.Resize<byte>(ref buf, p2);
            File.WriteAllBytes(textFile, buf);
        }

        // テキストファイル読込み時の初期化
        private int OpenFile(string fileName)
        {
            // Throws BadFileDescriptor if the name matches more than one entry; a wildcard name
            // gives null and so FileNotFound.
            fileInfo    = _Dir(fileName);
            clstIdx     = 0;
            sctCnt      = 0;
            readCnt     = fileInfo != null ? fileInfo.Bytes : 0;
            if(fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));

            if(fileInfo.ClusterList.Length == 0)     // 空ファイル
                return -1;

            // The first sector of the first cluster is loaded here, so callers can start reading
            // disk.Current without another DiskRead.
            disk.Cluster= fileInfo.ClusterList[0];
            setTSS(ref disk);
            disk.Position = 0;
            DiskRead(ref disk);
            return 0;
        }

        // テキスト１行を返す
        private string InputLineText(string fileName, bool kanji)
        {
            Encoding enc = Encoding.GetEncoding(kanji? "Shift_JIS":"Windows-1252");
            byte[] buf = InputLineBuffer(fileName);
            // TrimEnd(null) strips all trailing white space, so spaces at the end of a line are
            // lost.
            return enc.GetString(buf).TrimEnd(null);
        }

        // テキスト１行を返す(バイト型)
        private byte[] InputLineBuffer(string fileName)
        {
            byte data;
            byte[] buf = new byte[0];
            int p = 0;
            // Collects bytes until CR, LF, CR+LF, a SUB byte or the end of the file; NUL bytes are
            // dropped, and readCnt counts down the bytes that remain.
            while(true)
            {
                data = disk.Current;

                readCnt--;
                // Once the size is used up, a partly collected line is still returned; the next
                // call finds readCnt already negative and returns the SUB marker.
                if(readCnt < 0)
                {
                    if(buf.Length != 0)
                        return buf;
                    return new byte[] { 0x1a };     // SUB
                }
                // A SUB byte ends reading at once; bytes already collected on that line are not
                // returned.
                if(data == 0x1a)                    // SUB
                    return new byte[] { 0x1a };
                
                // Next may call the read callback, which loads the following sector when the
                // buffer is used up.
                disk.Next();
                if(data == 0x0d)    // CR
                {
                    data = disk.Current;
                    // A lone CR ends the line without consuming the byte after it, so that byte
                    // starts the next line.
                    if(data != 0x0a)
                        break;
                    
                    // The LF is counted here because the loop only decrements readCnt once per
                    // pass.
                    readCnt--;
                    disk.Next();      // LF
                    break;
                }
                if(data == 0x0a)    // LF
                    break;
                
                if(data != 0)
                {
                    Array.Resize<byte>(ref buf, ++p);
                    buf[p-1] = data;
                }
            }
            return buf;
        }

        //
        // バイナリファイルのイメージを返す
        //
        public byte[] ReadBinary(string fileName)
        {
            CheckDisk();

            if(OpenFile(fileName) != 0)
                return new byte[] {};

            byte[] wBuf = new byte[fileInfo.Bytes];
            disk.CallBack = NextSectorForRead;
            // Next is skipped after the last byte so the callback never reads past the final
            // sector of the file.
            for(int r = 0; r < fileInfo.Bytes; r++)
            {
                wBuf[r] = disk.Current;
                if(r < fileInfo.Bytes - 1)
                    disk.Next();
            }
            return wBuf;
        }

        // バイナリファイルを指定したファイルに保存
        public void ReadBinary(string fileName, string binaryFile)
        {
            byte[] data = ReadBinary(fileName);
            File.WriteAllBytes(binaryFile, data);
        }

        // 第３引数 0:Binary, 1:Intel Hex
        public void ReadBinary(string fileName, string binaryFile, int format)
        {
            // Files with a .COM extension get an offset of 0x100, which is passed as both offset
            // arguments of the Intel HEX writer; any other file uses 0.
            int offset = Path.GetExtension(fileName.ToUpper()).Equals(".COM") ? 0x100 : 0;

            if(format == 1)
            { 
                byte[] data = ReadBinary(fileName);
                Common.FileUtility.WriteIntelHex(binaryFile, data, offset, offset);
            }
            else
                ReadBinary(fileName, binaryFile);
        }

        //
        // テキストデータを保存
        // 改行コードは CR + LF で固定
        //
        public void WriteText(string fileName, string[] text)
        {
            CheckDisk();

            int p = 0;
            // Initial size is the text size plus 2 bytes per line for CR+LF; BufferResize grows it
            // if the ASCII encoding needs more.
            byte[] buf = new byte[GetTextSize(text) + (text.Length * 2)];
            foreach(string str in text)
            {
                // A line holding only SUB ends the text, and the lines after it are not saved.
                if(str.Equals("\x1a"))    // SUB
                    break;

                byte[] bytes = Common.Encode.Str2Bin(str, Common.Encode.Encoding.ASCII);
                int index = p;
                int length = bytes.Length + 2;
                BufferResize(ref buf, index + length);
                Buffer.BlockCopy(bytes, 0, buf, index, length - 2);
                p += bytes.Length + 2;
                buf[p-2] = 0x0d;
                buf[p-1] = 0x0a;
            }
            Array.Resize<byte>(ref buf, p);

            // Padding with 0x1A makes any partial last record end in the CP/M text EOF marker.
            _WriteBinary(fileName, buf, 0x1a);
        }

        // テキストファイルを保存
        public void WriteText(string fileName, string textFile)
        {
            string[] buf = Common.FileUtility.ReadText(textFile, Common.Encode.Encoding.ASCII);
            WriteText(fileName, buf);
        }

        // バイナリデータを保存
        private void _WriteBinary(string fileName, byte[] binary, byte eof)
        {
            CheckDisk();

            int fileSize = binary.Length;
            // Sizes are rounded up to whole 128-byte records; e.g. 300 bytes become 384, with
            // bytes 300 to 383 set to the eof value.
            if(fileSize % 128 != 0)
            {
                Array.Resize<byte>(ref binary, ((fileSize + 127) / 128) * 128);
                for(int r = fileSize; r < binary.Length; r++)
                    binary[r] = eof;
            }

            // AllocateFile throws if the name already exists; after it runs, OpenFile rereads the
            // directory to get the cluster list it just reserved.
            AllocateFile(fileName, binary.Length);
            if(OpenFile(fileName) != 0)     // 空ファイルは書き込むセクタが無い
                return;

            // 第２引数のバッファを書き込む
            // 書き込み区間がファイルサイズだけなら割り当てたファイルが壊れる
            disk.CallBack = NextSectorForWrite;
            // The buffer is cleared so that bytes after the end of the data in the last sector are
            // written as zeros.
            disk.Clear();
            for(int r = 0; r < binary.Length; r++)
            {
                disk.SetVal(binary[r]);
                if(r < binary.Length - 1)
                    disk.Next();
            }
            // The callback only writes a sector when moving past it, so this final write flushes
            // the last sector, partial or full.
            DiskWrite(disk);
        }

        // バイナリデータのバッファを書き込む
        public void WriteBinary(string fileName, byte[] buf)
        {
            // Binary data is padded with 0x00 rather than the text EOF byte.
            _WriteBinary(fileName, buf, 0x00);
        }

        // バイナリデータを保存
        public void WriteBinary(string fileName, string binaryFile)
        {
            byte[] wBuf = File.ReadAllBytes(binaryFile);
            _WriteBinary(fileName, wBuf, 0x00);
        }

        // 第３引数 0:Binary, 1:Intel Hex
        public void WriteBinary(string fileName, string binaryFile, int format)
        {
            if(format == 1)
            {
                int offset = 0;
                int header = 0;
                // Only the decoded data is written; the offset and header values read from the HEX
                // file are not stored on the disk.
                byte[] data = Common.FileUtility.ReadIntelHex(binaryFile, ref offset, ref header);
                _WriteBinary(fileName, data, 0x00);
            }
            else
                WriteBinary(fileName, binaryFile);
        }

        // ファイル一覧を返す
        public FileInfo[] Dir(string fileName)
        {
            FileInfo[] file = new FileInfo[0];
            // RegexCnv from the base class turns the name into a pattern; it is matched against
            // FileName, which has no dot when the extension is empty.
            string pattern = RegexCnv(fileName.ToUpper());

            foreach(FileInfo info in Dir())
            {
                if(Regex.IsMatch(info.FileName, pattern))
                {
                    Array.Resize<FileInfo>(ref file, file.Length + 1);
                    file[file.Length-1] = info;
                }
            }

            return file;
        }


        // ディレクトリを返す
        public FileInfo[] Dir()
        {
            CheckDisk();

            FileInfo[] fileInfo = new FileInfo[0];

            // Sorting by name and then by segment number puts all extents of one file next to each
            // other in segment order, so their cluster lists can be joined in file order.
            dirInfo[] dirInfo = GetDirInfo().OrderBy(n => n.fileName + "." + n.extention).ThenBy(n => n.segment).ToArray();

            string currentFile = "";
            int cnt = 0;
            for(int r = 0; r < dirInfo.Length; r++)
            {
                // Grouping is by name and extension only; the user ID of later entries with the
                // same name is not compared.
                if(!currentFile.Equals(dirInfo[r].fileName + "." + dirInfo[r].extention))
                {
                    currentFile = dirInfo[r].fileName + "." + dirInfo[r].extention;
                    cnt = 0;
                    Array.Resize<FileInfo>(ref fileInfo, fileInfo.Length + 1);
                    fileInfo[fileInfo.Length - 1] = new FileInfo();
                    fileInfo[fileInfo.Length-1].FileName   = dirInfo[r].extention.Equals("") ? dirInfo[r].fileName : dirInfo[r].fileName + "." + dirInfo[r].extention;
                    fileInfo[fileInfo.Length-1].UserId     = dirInfo[r].userId;
                    fileInfo[fileInfo.Length-1].IsReadOnly = dirInfo[r].isReadOnly;
                    fileInfo[fileInfo.Length-1].IsSys      = dirInfo[r].isSys;
                    fileInfo[fileInfo.Length-1].DirNumber  = dirInfo[r].dirNumber;
                }

                int idx = fileInfo[fileInfo.Length-1].ClusterList.Length;
                // Only the used cluster slots of each entry are appended, so ClusterList is the
                // file's full cluster chain.
                Array.Resize<int>(ref fileInfo[fileInfo.Length-1].ClusterList, idx + dirInfo[r].clusters);
                for(int c = 0; c < dirInfo[r].clusters; c++)
                    fileInfo[fileInfo.Length-1].ClusterList[idx + c] = dirInfo[r].cluster[c];

                // The group keeps the lowest directory slot of its extents, and the final ordering
                // sorts on it.
                if(fileInfo[fileInfo.Length-1].DirNumber > dirInfo[r].dirNumber)
                    fileInfo[fileInfo.Length-1].DirNumber = dirInfo[r].dirNumber;

                cnt++;

                // The size comes from the last, highest-segment entry: e.g. segment 1 with 5
                // records gives Records = 133 and Bytes = 16384 + 640 = 17024.
                if(r == dirInfo.Length-1 || !currentFile.Equals(dirInfo[r + 1].fileName + "." + dirInfo[r + 1].extention))
                {
                    fileInfo[fileInfo.Length - 1].Extents = cnt;
                    fileInfo[fileInfo.Length - 1].Records = (dirInfo[r].segment * 128) + dirInfo[r].records;
                    fileInfo[fileInfo.Length - 1].Bytes   = (dirInfo[r].segment * 16384) + dirInfo[r].records * 128;
                }
            }

            return fileInfo.OrderBy(n => n.DirNumber).ToArray();
        }

        // ファイル名でディレクトリを返す(ワイルドカード未対応)
        private FileInfo _Dir(string fileName)
        {
            // Wildcards are refused here because callers of _Dir need exactly one file.
            if(fileName.Contains("*") || fileName.Contains("?"))
                return null;

            FileInfo[] wFile = Dir(fileName);
            if(wFile.Length == 0)
                return null;
            if(wFile.Length > 1)
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));

            return wFile[0];
        }

        // ファイルの削除
        public void Era(string fileName)
        {
            CheckDisk();

            if(_Dir(fileName) == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));

            // Every directory entry of the file, one per extent, is marked free by writing 0xE5
            // into its user ID byte; the data clusters are not touched.
            foreach(dirInfo info in GetDirInfo(fileName))
            {
                disk.Track = 2;
                disk.Side = 0;
                // Eight 32-byte entries fit in a 256-byte sector; e.g. entry 11 is sector 2,
                // offset 96.
                disk.Sector = info.dirNumber / 8 + 1;
                disk.Position = info.dirNumber % 8 * 32;
                DiskRead(ref disk);
                disk.SetVal((byte)0xe5);
                DiskWrite(disk);
            }
        }

        // ファイル名をリネーム
        public void Ren(string oldName, string newName)
        {
            CheckDisk();

            if(_Dir(oldName) == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, oldName));

            if(_Dir(newName) != null)
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, newName));

            FileInfo[] wFile = Dir(oldName);
            // Checked before any entry is changed, so an invalid new name throws without leaving
            // the file half renamed.
            byte[] wName = CheckFileName(newName.ToUpper());
            
            foreach(dirInfo info in GetDirInfo(oldName))
            {
                disk.Track = 2;
                disk.Side = 0;
                disk.Sector = info.dirNumber / 8 + 1;
                disk.Position = info.dirNumber % 8 * 32;
                DiskRead(ref disk);
                // The 11 name bytes replace bytes 1 to 11, which also overwrites the attribute
                // bits, so they are set again from the old FileInfo.
                Buffer.BlockCopy(wName, 0, disk.Buffer, disk.Position + 1, 11);
                if(wFile[0].IsReadOnly)
                    disk.Buffer[disk.Position + 9] |= 0x80;
                if(wFile[0].IsSys)
                    disk.Buffer[disk.Position + 10] |= 0x80;
                DiskWrite(disk);
            }
        }

        // ディレクトリにファイルを割り当てる
        // fileSize は CP/M ディレクトリに登録するファイルサイズ
        // DiskWrite は別に行うこと
        private void AllocateFile(string fileName, int fileSize)
        {
            // For example, 5120 bytes with 16 sectors per cluster need ceil(5120 / 4096) = 2
            // clusters and ceil(5120 / 65536) = 1 extent.
            int clusters = (int)Math.Ceiling((double)fileSize / (SectorsPerCluster * 256));
            int extents = (int)Math.Ceiling((double)fileSize / (SectorsPerCluster * 256 * 16));
            List<int> clusterMap = GetClusterMap();

            // A zero-length file still gets one directory entry, with no clusters.
            if(extents == 0)
                extents = 1;

            if(_Dir(fileName) != null)
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, fileName));

            for(int e = 0; e < extents; e++)
            {
                // Leaves disk positioned at a free entry; it rereads the directory every time, so
                // the DiskWrite at the end of each pass must happen first or the same slot would
                // be found again.
                SearchEmptyDir();

                int cluster;

                // ディレクトリ領域の初期化
                for(int c = 0; c < 32; c++)  disk.SetVal(c, (byte)0);     // CP/M規約からはダミーでもいい
                disk.SetVal((byte)0);     // ユーザID

                Buffer.BlockCopy(CheckFileName(fileName.ToUpper()), 0, disk.Buffer, disk.Position + 1, 11);

                if(e < extents - 1)
                {
                    // A full extent records its last segment number and 128 records; e.g. with 4
                    // segments per extent, extent 0 stores 3 and extent 1 stores 7.
                    disk.SetVal(12, (byte)(SegmentsPerExtent * (e+1) - 1));     // 先頭は０なので -1
                    disk.SetVal(15, (byte)128);
                }else{
                    // ファイルサイズより各要素を計算
                    int recordsPerFile = (fileSize + 127) / 128;
                    // For 70016 bytes: 547 records, excess = 546 / 128 = 4 and recNo = 546 % 128 +
                    // 1 = 35, which Dir turns back into 65536 + 4480 = 70016 bytes.
                    int excess   = (recordsPerFile - 1) / 128;                      // 先頭は０なので -1
                    int recNo    =  (recordsPerFile - 1) % 128 + 1;
                    disk.SetVal(12, (byte)excess);
                    disk.SetVal(15, (byte)recNo);
                }

                // Moving the position to byte 16 makes the SetVal indices below address the 16
                // cluster slots of the entry.
                disk.Position += 16;
                for(cluster=0; clusters > 0 && cluster < 16; clusters--, cluster++)     // 最大16クラスタ
                {
                    // Each cluster found is added to clusterMap, so later extents and later slots
                    // never get the same cluster; a return of 0 means no free cluster.
                    int wCluster = SearchCluster(ref clusterMap);
                    if(wCluster == 0)
                        throw new D77Exception(D77Msg.DiskFull);
                    
                    disk.SetVal(cluster, (byte)wCluster);
                }

                DiskWrite(disk);
            }
        }

        // 空きディレクトリを検索
        private void SearchEmptyDir()
        {
            disk.Track = 2;
            disk.Side = 0;
            disk.Sector = 1;
            disk.Position = 0;
            DiskRead(ref disk);
            disk.CallBack = NextSector;
            while(true)
            {
                // The directory covers sectors 1 to 16 on track 2, side 0, that is 128 entries;
                // passing sector 16 means none is free.
                if(disk.Sector > 16)
                    throw new D77Exception(D77Msg.DirectoryFull);
                
                if(disk.Current.Equals((byte)0xe5))
                    break;

                disk.Foward(32);
            }
        }

        // 空きクラスタを検索
        private int SearchCluster(ref List<int> map)
        {
            // A linear search for the lowest cluster not in the map, from StartCluster up to but
            // not including TotalClusters; for an unknown format the range is empty and 0 is
            // returned.
            for(int r = StartCluster; r < TotalClusters; r++)
            {
                if(!map.Contains(r))
                {
                    map.Add(r);
                    return r;
                }
            }
            return 0;
        }

        // ファイルネームの長さチェック
        private byte[] CheckFileName(string fileName)
        {
            byte[] binary = new byte[11];
            string fname = fileName;
            string extension = "";

            // Unused positions keep ASCII spaces, which is how CP/M pads names; GetFileName and
            // GetExtension trim them off again.
            for(int r = 0; r < 11; r++)
                binary[r] = 0x20;

            // The extension is split at the last dot, so "A.B.C" gives "A.B" and "C", and the dot
            // left in the name is then rejected by the regex check.
            if(fileName.Contains("."))
            {
                fname = fileName.Substring(0, fileName.LastIndexOf('.'));
                extension = fileName.Substring(fileName.LastIndexOf('.') + 1);
            }

            if(fileName.EndsWith(".") || fname.Length == 0)
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));

            if(Regex.IsMatch(fname + extension, @"[_<>.,;:=?*\[\]]"))
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            
            byte[] nameBytes = Encoding.GetEncoding("shift_jis").GetBytes(fname); 
            if(nameBytes.Length > 8)
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));

            for(int r = 0; r < nameBytes.Length; r++)
            {
                // Only 7-bit bytes are allowed, so any byte above 0x7F in the name or the
                // extension is rejected.
                if(nameBytes[r] > 0x7f)
                    throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));

                binary[r] = nameBytes[r];
            }

            if(!extension.Equals(""))
            {
                byte[] extBytes = Encoding.GetEncoding("shift_jis").GetBytes(extension); 

                if(extBytes.Length > 3)
                    throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
                
                for(int r = 0; r < extBytes.Length; r++)
                {
                    if(extBytes[r] > 0x7f)
                        throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));

                    // The extension occupies bytes 8 to 10 of the 11-byte field.
                    binary[r + 8] = extBytes[r];
                }
            }

            return binary;
        }

        // クラスタ絞込み
        // ワイルドカードも対応
        private dirInfo[] GetDirInfo(string fileName)
        {
            dirInfo[] wDir = new dirInfo[0];
            string pattern = RegexCnv(fileName.ToUpper());

            foreach(dirInfo dir in GetDirInfo())
            {
                // Names are built the same way as FileInfo.FileName, so the same patterns match
                // both.
                string str = dir.extention.Equals("") ? dir.fileName : dir.fileName + "." + dir.extention;

                if(Regex.IsMatch(str, pattern))
                {
                    Array.Resize<dirInfo>(ref wDir, wDir.Length + 1);
                    wDir[wDir.Length-1] = dir;
                }
            }

            return wDir;
        }

        // ディレクトリの取得
        // 未使用は、userId = 0xe5, clusters = 0
        // ファイルサイズは records + clusters より算出
        private dirInfo[] GetDirInfo()
        {
            dirInfo[] wDir = new dirInfo[0];
            int cnt = 0;

            disk.Track = 2;
            disk.Side = 0;
            disk.Sector = 1;
            disk.Position = 0;
            DiskRead(ref disk);
            disk.CallBack = NextSector;
            // Loops over 32-byte entries; when an entry crosses a sector boundary the NextSector
            // callback loads the next directory sector, and the loop stops after sector 16.
            while(disk.Sector <= 16)
            {
                if(!disk.Current.Equals((byte)0xe5))      // 削除領域スキップ
                {
                    Array.Resize<dirInfo>(ref wDir, ++cnt);
                    wDir[cnt-1] = new dirInfo();

                    wDir[cnt-1].userId      = disk.GetVal(0);
                    wDir[cnt-1].fileName    = GetFileName(disk);
                    wDir[cnt-1].extention   = GetExtension(disk);
                    wDir[cnt-1].segment     = disk.GetVal(12);
                    wDir[cnt-1].records     = disk.GetVal(15);
                    // The slot index: 8 entries per sector, so sector 3, offset 64 gives 16 + 2 =
                    // 18.
                    wDir[cnt-1].dirNumber   = ((disk.Sector - 1) * 8) + disk.Position / 32;

                    if((disk.GetVal(9) & 0x80) != 0)
                        wDir[cnt-1].isReadOnly = true;
                    if((disk.GetVal(10) & 0x80) != 0)
                        wDir[cnt-1].isSys = true;

                    for(int c = 0; c < 16; c++)
                    {
                        wDir[cnt-1].cluster[c] = disk.GetVal(16 + c);
                        // clusters ends as the index of the last non-zero slot plus 1, so zero
                        // slots before it are still counted.
                        if(disk.GetVal(16 + c) != 0)
                            wDir[cnt-1].clusters = c + 1;
                    }
                }

                disk.Foward(32);
            }

            return wDir;
        }

        // ファイルネームを返す
        private string GetFileName(DiskIO d)
        {
            byte[] buf = new byte[8];
            Buffer.BlockCopy(d.Buffer, d.Position + 1, buf, 0, 8);
            return Encoding.GetEncoding("shift_jis").GetString(buf).TrimEnd(new char[]{'\0', ' '});
        }

        // 拡張子を返す
        private string GetExtension(DiskIO d)
        {
            byte[] buf = new byte[3];
            Buffer.BlockCopy(d.Buffer, d.Position + 9, buf, 0, 3);
            // Bit 7 of the first two extension bytes holds the read-only and system flags, so it
            // is removed before decoding.
            buf[0] &= 0x7f;
            buf[1] &= 0x7f;
            return Encoding.GetEncoding("shift_jis").GetString(buf).TrimEnd(new char[]{'\0', ' '});
        }

        // クラスタマップ取得
        private List<int> GetClusterMap()
        {
            List<int> clusterMap = new List<int>();
            // Uses its own DiskIO so the shared disk cursor is left where it was.
            DiskIO d = new DiskIO();

            for(int r = 0; r < StartCluster; r++)
                clusterMap.Add(r);

            d.Track = 2;
            d.Side = 0;
            d.Sector = 1;
            d.Position = 0;
            DiskRead(ref d);
            d.CallBack = NextSector;
            while(d.Sector <= 16)
            {
                if(!d.Current.Equals((byte)0xe5))     // 削除クラスタスキップ
                {
                    // All 16 slots of every entry in use are added, zeros included, and duplicates
                    // do no harm because SearchCluster only uses Contains.
                    for(int c = 0; c < 16; c++)
                        clusterMap.Add(d.GetVal(16 + c));
                }
                d.Foward(32);
            }

            return clusterMap;
        }


        // 次のセクタを読み込む コールバック
        private void NextSector(DiskIO d)
        {
            // The read stops after sector 16, so the directory loops end when they see Sector
            // above 16.
            d.Position = 0;
            d.Sector++;
            if(d.Sector <= 16)
                DiskRead(ref d);
        }

        private void NextSectorForRead(DiskIO d)
        {
            d.Position = 0;
            d.Sector++;
            // On this format a cluster is 16 sectors that can run past sector 26 onto the other
            // side or the next track, so the side and track are carried over before the cluster
            // check.
            if(DiskType == 0x20)
            {
                if(d.Sector > 26)
                {
                    d.Sector = 1;
                    if(++d.Side > 1)
                    {
                        d.Side = 0;
                        d.Track++;
                    }
                }

                // On the last cluster the cursor is not moved to another cluster; reading simply
                // continues with the next physical sector.
                if(++sctCnt >= 16 && clstIdx < fileInfo.ClusterList.Length-1)
                {
                    d.Cluster = fileInfo.ClusterList[++clstIdx];
                    setTSS(ref d);
                    sctCnt = 0;
                }
            }
            else
            {
                // On the other formats a cluster is 8 sectors starting at sector 1 or 9, so
                // reaching sector 9 or 17 means the cluster has been used up.
                if(d.Sector == 9 || d.Sector == 17)
                {
                    if(clstIdx >= fileInfo.ClusterList.Length-1)
                        return;     // 最終クラスタの次は読まない
                    d.Cluster = fileInfo.ClusterList[++clstIdx];
                    setTSS(ref d);
                }
            }

            DiskRead(ref d);
        }

        // 次のセクタを読み込む コールバック
        private void NextSectorForWrite(DiskIO d)
        {
            // The filled sector is written before moving on, so the write loop only has to flush
            // the last sector itself.
            DiskWrite(d);
            d.Sector++;
            if(DiskType == 0x20)
            {
                if(d.Sector > 26)
                {
                    d.Sector = 1;
                    if(++d.Side > 1)
                    {
                        d.Side = 0;
                        d.Track++;
                    }
                }

                // This branch takes the next cluster without checking that one is left;
                // AllocateFile reserves enough clusters to cover the padded file size.
                if(++sctCnt >= 16)
                {
                    d.Cluster = fileInfo.ClusterList[++clstIdx];
                    setTSS(ref d);
                    sctCnt = 0;
                }
            }

            if(DiskType != 0x20)
            {
                if(d.Sector == 9 || d.Sector == 17)
                {
                    d.Cluster = fileInfo.ClusterList[++clstIdx];
                    setTSS(ref d);
                }
            }

            d.Position = 0;
            // Clearing makes unused bytes at the end of the last sector zero.
            d.Clear();
        }

        // 1DD の TSSCal (DiskIO の場所を変えれば共用可能)
        private void setTSS(ref DiskIO d)
        {
            if(DiskType != 0x20)
            {
                // Four 8-sector clusters per track, two on each side, starting at track 2; e.g.
                // cluster 5 maps to track 3, side 0, sector 9.
                d.Track = d.Cluster / 4 + 2;
                d.Side = (d.Cluster & 2) / 2;
                d.Sector = (d.Cluster & 1) * 8 + 1;
            }
            else
            {
                // Clusters of 16 sectors on tracks of 2 × 26 sectors from track 2; e.g. cluster 3
                // is absolute sector 48, giving track 2, side 1, sector 23.
                d.Track = (d.Cluster * 16) / 52 + 2;
                d.Side = ((d.Cluster * 16) % 52 < 26) ? 0 : 1;
                d.Sector = (d.Cluster * 16) % 26 + 1;
            }
        }

        // ディスク種別のチェック
        private void CheckDisk()
        {
            if(OSType != OS.CPM || (DiskType != 0x00 && DiskType != 0x10 && DiskType != 0x20))
                throw new D77Exception(D77Msg.DeviceIOError);
        }

        // ファイル情報クラス
        public class FileInfo
        {
            public string FileName;                                 // ファイル名を完全名で返す
            public int UserId;                                      // ユーザID
            public int Records;                                     // レコード(レコード=128バイト)
            public int Bytes;                                       // ファイルサイズ
            public int Extents;                                     // エクステントを返す
            public bool IsReadOnly;
            public bool IsSys;
            public int DirNumber;                                   // ディレクトリ位置
            public int[] ClusterList = new int[0];                  // クラスタリスト

            public override bool Equals(object obj)
            {
                // Two FileInfo objects are equal when their FileName values match; GetHashCode
                // uses the same field, so the two agree.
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

        /// <summary>
        /// One raw 32-byte directory entry: segment is byte 12, records is byte 15, and cluster
        /// holds the 16 allocation bytes from offset 16.
        /// </summary>
        private class dirInfo
        {
            public int userId;
            public string fileName;
            public string extention;
            public int segment;
            public int records;
            public int clusters;
            public bool isReadOnly;
            public bool isSys;
            public int dirNumber;
            public int[] cluster = new int[16];
        }
    }
}
