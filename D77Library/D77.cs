/*
 * Holds a whole D77 container file, one or more floppy-disk images laid end to end, in the single
 * byte array fileBuf, and reads, writes, creates, formats, copies, inserts and removes images
 * inside it. Each image begins with a 0x2b0-byte header: name at 0, protect flag at 0x1a, disk
 * type at 0x1b, a little-endian image size at 0x1c, and a table of 4-byte track pointers from
 * 0x20. Each pointer leads to a run of sector records, each a 16-byte ID header followed by data.
 * currentImage and imgPos select one image, and MakeSctTable indexes that image's sectors into
 * sctTable and sctTable2; Diskin, Diskout and GetFormatType read through these tables, so they
 * must be rebuilt whenever imgPos moves. Every method that reshapes fileBuf ends with GetInfo,
 * which walks all images to refresh diskInfo, moving imgPos as it goes, and then restores the
 * current image and its tables.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Common;

namespace D77Library
{
    public class D77Base : ICloneable {

        /// <summary>
        /// Called by DiskIO.Next with the DiskIO itself once Position reaches the end of Buffer.
        /// </summary>
        protected delegate void BufferOverFlow(DiskIO d);

        /// <summary>
        /// Byte cursor over one sector's data: Track, Side and Sector name the sector held in
        /// Buffer, and Position indexes into it. Advancing past the end hands control to CallBack.
        /// </summary>
        protected class DiskIO {
            public int Track;               // トラック位置
            public int Side;                // サイド位置
            public int Sector;              // セクタ位置
            public int Cluster;             // クラスタ位置
            public int Position;            // バッファ位置
            public int Sectors;             // ディスクのセクタ数
            public byte[] Buffer;           // 転送バッファ
            public BufferOverFlow CallBack; // バッファ中のセクタ破棄→次のセクタ読込み
            public bool Eof = false;        // 最終セクタ読み込み完了フラグ
            /// <summary>
            /// Reads and writes Buffer at Position with no bounds check, so Position must be below
            /// Buffer.Length.
            /// </summary>
            public byte Current {           // バッファポインタの現在位置の値
                get { return Buffer[Position]; }
                set { Buffer[Position] = value; }
            }

            // バッファ初期化
            public void Clear() {
                // Zeroes Buffer in place without changing its length or Position.
                for (int i = 0; i < Buffer.Length; i++)
                    Buffer[i] = 0;
            }
            // バッファポインタからpos分進んだ位置の値を取得
            public byte GetVal(int pos) {
                // Peeks pos bytes ahead without moving Position. The sum must stay inside Buffer;
                // there is no wrap into the next sector.
                return Buffer[Position + pos];
            }
            // バッファポインタの現在位置の値にvalを設定
            public void SetVal(byte val) {
                Buffer[Position] = val;
            }
            // バッファポインタからpos分進んだ位置の値にvalを設定
            public void SetVal(int pos, byte val) {
                Buffer[Position + pos] = val;
            }
            // バッファポインタの前置インクリメント
            public void Next() {
                // Position is incremented first, so stepping onto Buffer.Length fires CallBack.
                // CallBack must be set, and it is responsible for any reset of Position, because
                // Next does not touch Position afterwards.
                if (++Position >= Buffer.Length) {
                    CallBack(this);
                }
            }
            // バッファポインタをn進める
            public void Foward(int n) {
                // Calls Next n times, so a span that crosses a sector boundary fires CallBack once
                // per boundary. An n of zero or less does nothing.
                for (int i = 0; i < n; i++)
                    Next();
            }
        }

        /// <summary>
        /// Snapshot of one image's header fields, built by GetInfo. Changing these fields does not
        /// touch fileBuf.
        /// </summary>
        public class D77Info {
            public string DiskName = "";/* ディスク名 */
            public bool Protect;	    /* write protect */
            public byte DiskType;	    /* DiskType 2D=00 2DD=10 2HD=20 */
            public int DiskSize;	    /* DiskSize      */
            public byte FormatType;	    /* FormatType    */
            public OS OSType;	        /* OSType        */
        }

        /// <summary>
        /// Fixed geometry for each disk-type byte, used to size new images, lay out their sectors
        /// and check capacity before a format.
        /// </summary>
        internal class DiskSpec {
            public int TotalTracks;     // 総トラック数
            public int SectorsPerSide;  // 1サイド当たりのセクタ数
            public int BytesPerSector;  // セクタ当たりのバイト数
            public int MinSize;         // 最小ディスクサイズ

            /// <summary>
            /// A type byte not listed here hits default and leaves every field at 0.
            /// </summary>
            public DiskSpec(byte diskType) {
                switch (diskType) {
                    case 0x00:
                        // 2D
                        TotalTracks = 40;
                        SectorsPerSide = 16;
                        BytesPerSector = 256;
                        // MinSize is the header plus every sector record: 0x2b0 + 40 tracks * 2
                        // sides * 16 sectors * (16 + 256) = 688 + 348160 = 0x552b0.
                        MinSize = 0x000552b0;
                        break;
                    case 0x10:
                        // 2DD
                        TotalTracks = 80;
                        SectorsPerSide = 16;
                        BytesPerSector = 256;
                        MinSize = 0x000aa2b0;
                        break;
                    case 0x11:
                        // 2DD
                        TotalTracks = 80;
                        SectorsPerSide = 8;
                        BytesPerSector = 512;
                        MinSize = 0x000aa2b0;
                        break;
                    case 0x12:
                        // 2DD
                        TotalTracks = 80;
                        SectorsPerSide = 9;
                        BytesPerSector = 512;
                        MinSize = 0x000b9cb0;
                        break;
                    case 0x20:
                        // 2HD
                        TotalTracks = 77;
                        SectorsPerSide = 26;
                        BytesPerSector = 256;
                        MinSize = 0x0010a0f0;
                        break;
                    case 0x21:
                        // 2HDa
                        TotalTracks = 77;
                        SectorsPerSide = 8;
                        BytesPerSector = 1024;
                        MinSize = 0x00138fb0;
                        break;
                    case 0x22:
                        // 2HD
                        TotalTracks = 80;
                        SectorsPerSide = 18;
                        BytesPerSector = 512;
                        MinSize = 0x001736b0;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Maps [track, side, sector - 1] to the fileBuf offset of that sector's data, with 0
        /// meaning absent. MakeSctTable fills it for the image at imgPos.
        /// </summary>
        int[,,] sctTable = new int[MaxTrack, 2, MaxSector];      // セクタテーブル
        /// <summary>
        /// Same mapping, but filled only from track-pointer entries whose index mod 4 is 0 or 1. It
        /// is used instead of sctTable for disk type 0x10 with format 0x00 or 0x10.
        /// </summary>
        int[,,] sctTable2 = new int[MaxTrack, 2, MaxSector];     // セクタテーブル（標準L0セクタ用）

        protected const byte TWOD = 0x00, TWOD16 = 0x10, TWOHD = 0x20;    // 2D, 2DD, 2HD
        /// <summary>
        /// Upper bounds for the lookup tables and for the track and sector checks in the sector
        /// accessors. They do not depend on the current image's real geometry.
        /// </summary>
        static int MaxTrack = 80;
        static int MaxSector = 52;

        internal byte[] fileBuf;    // D77イメージバッファ
        int fileSize;               // 保持しているバッファサイズ
        /// <summary>
        /// currentImage and imgPos must agree, since every header property reads relative to
        /// imgPos.
        /// </summary>
        internal int currentImage;  // 現在のディスクイメージ番号
        internal int imgPos;        // 現在のディスクイメージ先頭位置
        /// <summary>
        /// Cached by GetInfo after each reshaping operation. DiskCopy, AddDisk and DelDisk use its
        /// Length as the image count.
        /// </summary>
        D77Info[] diskInfo;         // D77格納ディスクイメージ情報

        internal byte[] FileBuf {
            get { return fileBuf; }
            set { fileBuf = value; }
        }

        public string DiskName {
            get {
                byte[] buf = new byte[18];
                // Reads 17 name bytes into an 18-byte buffer, so the decoded string always ends in
                // a zero; TrimEnd removes it together with any padding NULs.
                Buffer.BlockCopy(fileBuf, imgPos, buf, 0, 17);
                return Encoding.GetEncoding("shift_jis").GetString(buf).TrimEnd('\0');
            }
            set {
                byte[] buf = Encoding.GetEncoding("shift_jis").GetBytes(value);
                // Clears the first 16 name bytes. An encoding of up to 16 bytes is copied whole,
                // and anything longer is cut to 16.
                for (int i = 0; i < 16; i++) fileBuf[i + imgPos] = 0;
                Buffer.BlockCopy(buf, 0, fileBuf, imgPos, (buf.Length < 17 ? buf.Length : 16));
            }
        }

        public bool Protect {
            get {
                // Only bit 0x10 of the header's protect byte is tested; the setter overwrites the
                // whole byte with 0x10 or 0x00.
                if ((fileBuf[0x1a + imgPos] & 0x10) == 0)
                    return false;
                return true;
            }
            set {
                if(value)
                    fileBuf[0x1a + imgPos] = 0x10;
                else
                    fileBuf[0x1a + imgPos] = 0x00;
                return;
            }
        }

        public virtual byte DiskType {
            // Raw header byte. Images built by CreateDisk store only the high nibble, so 0x11 or
            // 0x21 read back here as 0x10 or 0x20.
            get { return fileBuf[0x1b + imgPos]; }
        }

        public virtual int SectorsPerSide {
            // A type byte that DiskSpec does not know yields 0.
            get { return new DiskSpec(DiskType).SectorsPerSide; }
        }

        public int DiskSize {
            // Taken from the current header's little-endian size field, not from the sectors
            // actually present.
            get { return GetImageSize(imgPos); }
        }

        public byte FormatType {
            // Runs full detection in GetFormatType on every access, reading several sectors each
            // time.
            get { return GetFormatType(); }
        }

        public OS OSType {
            get {
                // Groups format codes by family. 0xff is GetFormatType's unformatted result, and
                // any other value, including its 0x80 result, maps to UNKNOWN.
                switch (GetFormatType()) {
                    case 0x00:
                    case 0x01:
                    case 0x02:
                        return OS.FBASIC;
                    case 0x10:
                    case 0x11:
                    case 0x12:
                        return OS.OS9;
                    case 0x20:
                    case 0x22:
                        return OS.CPM;
                    case 0x30:
                    case 0x31:
                    case 0x32:
                        return OS.FLEX;
                    case 0x40:
                    case 0x41:
                    case 0x42:
                    case 0x43:
                        return OS.MSDOS;
                    case 0xff:
                        return OS.UNFORMAT;
                    default:
                        return OS.UNKNOWN;
                }
            }
        }

        public int[,,] SectorTable {
            get {
                // Uses the same selection rule as GetSectorAddr, Diskin and Diskout, so all four
                // must change together.
                if ((DiskType == 0x10) &&
                    ((FormatType == 0x00) || (FormatType == 0x10))) {
                    return sctTable2;   // 標準L0セクタ時
                }
                else {
                    return sctTable;
                }
            }
        }

        public virtual int CurrentImage {
            get { return currentImage; }
            // currentImage is stored before GetImagePosition validates it. An out-of-range value
            // throws but leaves currentImage changed; a valid one moves imgPos and rebuilds the
            // sector tables.
            set {
                currentImage = value;
                imgPos = GetImagePosition(currentImage);
                MakeSctTable();
            }
        }

        public D77Info[] DiskInfo {
            // Builds a fresh array on each read (which also rebuilds the sector tables) instead of
            // returning the cached diskInfo.
            get { return GetInfo(); }
        }


        // コンストラクタ
        public D77Base() {
            // Creates a blank single-image 2D container; GetInfo sets imgPos to 0 and builds the
            // tables.
            fileBuf = CreateDisk("New Disk", 0);
            fileSize = fileBuf.Length;
            currentImage = 0;
            diskInfo = GetInfo();
        }

        public D77Base(byte diskType) {
            fileBuf = CreateDisk("New Disk", diskType);
            fileSize = fileBuf.Length;
            currentImage = 0;
            diskInfo = GetInfo();
        }

        /// <summary>
        /// Read sets every field, including currentImage, which it sets to 0 here.
        /// </summary>
        public D77Base(string filePath) {
            Read(filePath);
        }

        public D77Base(string filePath, int imageNo) {
            Read(filePath, imageNo);
        }

        /// <summary>
        /// Deep copy: the new instance gets its own byte array and its own sector tables.
        /// </summary>
        public virtual object Clone() {
            return new D77Base(this);
        }

        protected D77Base(D77Base other) {
            // fileBuf is still null here, and Array.Resize turns that into a new array of the
            // requested length.
            Array.Resize(ref fileBuf, other.fileBuf.Length);
            Buffer.BlockCopy(other.fileBuf, 0, fileBuf, 0, other.fileBuf.Length);
            fileSize = fileBuf.Length;
            currentImage = other.currentImage;
            // imgPos starts at 0 in the copy; GetInfo moves it and rebuilds the tables for the
            // copied currentImage.
            diskInfo = GetInfo();
        }

        // ディスク初期化
        public virtual void Format() {
            int formatType;

            // ディスクタイプからフォーマットタイプに変換
            switch (DiskType) {
                // Turns the header disk type into a format code that FormatTypeToDiskType maps
                // back: 0x11→0x40, 0x12→0x41, 0x21→0x42, 0x22→0x43. Otherwise the high nibble
                // gives the F-BASIC codes 0x00, 0x01 and 0x02 for types 0x00, 0x10 and 0x20.
                case 0x11:
                case 0x12:
                    formatType = 0x40 + DiskType - 0x11;
                    break;
                case 0x21:
                case 0x22:
                    formatType = 0x42 + DiskType - 0x21;
                    break;
                default:
                    formatType = DiskType >> 4;
                    break;
            }
            Format((byte)formatType);
        }

        /// <summary>
        /// Rewrites the track index and every sector record of the current image in place, using
        /// the layout implied by formatType. The header's name, protect, disk-type and size fields
        /// are left as they are.
        /// </summary>
        internal void Format(byte formatType) {
            byte diskType = FormatTypeToDiskType(formatType);
            // The high nibble of formatType is read as an OS value; only the FLEX case changes the
            // layout.
            OS os = (OS)(formatType & 0xf0);
            DiskSpec ds = new DiskSpec(diskType);
            int i;
            // pTop walks the track-pointer table and sTop the sector records. Both are absolute
            // fileBuf offsets, while the stored pointers are relative to imgPos.
            int pTop = imgPos + 0x20;
            int sTop = imgPos + 0x02b0;
            int totalTracks = ds.TotalTracks;
            int sectorsPerSide = ds.SectorsPerSide;
            int bytesPerSector = ds.BytesPerSector;
            // Bytes the layout needs. On a non-FLEX 2HD disk (0x20), track 0 side 0 uses 128-byte
            // sectors, saving 26 * 128 = 13 * 256 bytes: 688 + 77*2*26*272 - 3328 = 0x1093f0.
            int min = 0x02b0 + totalTracks * 2 * sectorsPerSide * (16 + bytesPerSector)
                - ((os != OS.FLEX && diskType == 0x20) ? 13 * 256 : 0);
            // Checked against the header's size field, so the writes below stay inside this image.
            // A smaller image throws before anything is changed.
            if (DiskSize < min)
                throw new D77Exception(D77Msg.DeviceIOError);

            // 先頭セクタのインデックを初期化（ディスクラベル以外をゼロクリア）
            for (i = 0x20; i < 0x2b0; ++i) {
                // Zeroes the whole pointer table, so entries past totalTracks * 2 read as absent
                // in MakeSctTable.
                fileBuf[imgPos + i] = 0x00;
            }
            // トラック、サイド、セクタのフォーマット
            for (int track = 0; track < totalTracks; track++) {
                for (int side = 0; side < 2; side++) {
                    // トラックポインタ作成
                    fileBuf[pTop] = (byte)(sTop - imgPos);
                    fileBuf[pTop + 1] = (byte)((sTop - imgPos) / 0x100);
                    fileBuf[pTop + 2] = (byte)((sTop - imgPos) / 0x10000);
                    fileBuf[pTop + 3] = (byte)((sTop - imgPos) / 0x1000000);
                    for (int sector = 1; sector <= sectorsPerSide; sector++) {
                        int fillSize;
                        for (int i2 = 0; i2 < 16; i2++) {
                            fileBuf[sTop + i2] = 0x00;
                        }
                        // Sector IDs run from 1 to sectorsPerSide on each side, except under FLEX,
                        // where side 1 continues the count: with 16 sectors per side, side 1 holds
                        // 17 to 32.
                        fileBuf[sTop] = (byte)track;        // トラック
                        fileBuf[sTop + 1] = (byte)side;     // サイド
                        // セクタ
                        fileBuf[sTop + 2] = (os != OS.FLEX) ?
                            (byte)sector : (byte)(sector + side * sectorsPerSide);
                        fileBuf[sTop + 4] = (byte)sectorsPerSide;   // サイド内セクタ数
                        // セクタサイズ
                        if ((os != OS.FLEX) &&
                            (diskType == 0x20) && (track == 0 && side == 0)) {
                            // Size code 0 (128 bytes) for the first track of a non-FLEX 2HD disk,
                            // matching the reduction in min above.
                            fileBuf[sTop + 3] = 0x00;   // 標準L0セクタ
                            fileBuf[sTop + 6] = 0x40;   // 先頭付近にデータなしのセクタがある
                            fillSize = 0x80;
                        }
                        else if ((diskType == 0x11) || (diskType == 0x12) ||
                                    (diskType == 0x22)) {
                            fileBuf[sTop + 3] = 0x02;   // Default 512 byte/sec
                            fileBuf[sTop + 6] = 0x00;
                            fillSize = bytesPerSector;
                        }
                        else if (diskType == 0x21) {
                            fileBuf[sTop + 3] = 0x03;   // 1024 byte/sec
                            fileBuf[sTop + 6] = 0x00;
                            fillSize = bytesPerSector;
                        }
                        else {
                            fileBuf[sTop + 3] = 0x01;   // Default 256 byte/sec
                            fileBuf[sTop + 6] = 0x00;
                            fillSize = bytesPerSector;
                        }
                        // The data length goes little-endian into ID bytes 14-15, where _Diskin
                        // and MakeSctTable read it back.
                        fileBuf[sTop + 14] = (byte)(fillSize % 0x100);
                        fileBuf[sTop + 15] = (byte)(fillSize / 0x100);
                        for (int j = 0; j < fillSize; j++) {
                            fileBuf[sTop + 16 + j] = 0xe5;
                        }
                        // Each record is 16 ID bytes plus its data, so sTop lands on the next
                        // record header.
                        sTop += 16 + fillSize;
                    }
                    pTop += 4; // トラックインデックの更新
                }
            }
            // Refreshes diskInfo and, through GetInfo, the sector tables of the current image.
            diskInfo = GetInfo();
        }

        public virtual void DiskCopy(D77Base d77, int source) {
            DiskCopy(d77, source, currentImage);
        }

        /// <summary>
        /// Inserts image source of d77 at index destination in this container and shifts later
        /// images up; a destination at or past the image count appends. currentImage keeps its
        /// index, so after an insert before it, that index names a different image.
        /// </summary>
        public virtual void DiskCopy(D77Base d77, int source, int destination) {
            // ディスクのコピー
            int iImageNum = diskInfo.Length;
            int iSrcTop = 0, iCopyBytes = 0, iDstTop = 0;
            byte[] buf = d77.fileBuf;

            // runtime check
            if (source < 0)
                throw new D77Exception(string.Format(D77Msg.IllegalImageNum, source));
            if (source >= d77.diskInfo.Length)
                throw new D77Exception(string.Format(D77Msg.ImageNumTooLarge, source));

            // get source position
            for (int i = 0; i < source; i++) {
                // Each DiskInfo access runs GetInfo on d77 and rebuilds its tables. The sum of the
                // sizes before source is the source's start offset.
                iSrcTop += d77.DiskInfo[i].DiskSize;
            }
            iCopyBytes = d77.DiskInfo[source].DiskSize;
            // get destination position
            if (destination > iImageNum)
                destination = iImageNum;
            // Example: with 3 images and destination 1, iDstTop is the start of image 1, and
            // images 1 and 2 move up by iCopyBytes.
            if (destination < iImageNum) {
                iDstTop = GetImagePosition(destination);
            }
            else {
                iDstTop = fileBuf.Length;
            }
            Array.Resize(ref fileBuf, fileBuf.Length + iCopyBytes);
            // コピーするイメージサイズ分、後ろのイメージを下げる
            if (destination < iImageNum) {
                // iRangeBytes is the old tail from iDstTop. It is staged in tmp and written back
                // iCopyBytes higher, leaving the gap for the copy below.
                int iRangeBytes = fileBuf.Length - iCopyBytes - iDstTop;
                byte[] tmp = new byte[iRangeBytes];
                Buffer.BlockCopy(fileBuf, iDstTop, tmp, 0, iRangeBytes);
                Buffer.BlockCopy(tmp, 0, fileBuf, iDstTop + iCopyBytes, iRangeBytes);
            }
            // イメージのコピー
            Buffer.BlockCopy(buf, iSrcTop, fileBuf, iDstTop, iCopyBytes);
            fileSize = fileBuf.Length;
            diskInfo = GetInfo();

        }

        // ディスク追加
        public virtual void AddDisk(string diskName, byte diskType) {
            // The default insertion point is the current index, so the new disk goes in front of
            // the current one.
            AddDisk(diskName, diskType, currentImage);
        }

        /// <summary>
        /// Inserts a blank image of DiskSpec.MinSize bytes at imageNo and shifts later images up,
        /// or appends when imageNo is at least the image count. A negative imageNo throws from
        /// GetImagePosition before anything changes.
        /// </summary>
        public virtual void AddDisk(string diskName, byte diskType, int imageNo) {
            DiskSpec ds = new DiskSpec(diskType);
            int imageNumber = diskInfo.Length;
            int iStart;
            int minDiskSize = ds.MinSize;    // 最小ディスクサイズ

            if (imageNo >= imageNumber) {
                iStart = fileBuf.Length;
            }
            else {
                iStart = GetImagePosition(imageNo);
            }
            // CreateDisk returns exactly MinSize bytes, so the gap opened here matches the block
            // copied in below.
            Array.Resize(ref fileBuf, fileBuf.Length + minDiskSize);
            // 追加したイメージサイズ分、後ろのイメージを下げる
            if (imageNo < imageNumber) {
                int iRangeBytes = fileBuf.Length - minDiskSize - iStart;
                byte[] tmp = new byte[iRangeBytes];
                Buffer.BlockCopy(fileBuf, iStart, tmp, 0, iRangeBytes);
                Buffer.BlockCopy(tmp, 0, fileBuf, iStart + minDiskSize, iRangeBytes);
            }
            // 指定位置にイメージを追加
            Buffer.BlockCopy(CreateDisk(diskName, diskType), 0, fileBuf, iStart, minDiskSize);
            fileSize = fileBuf.Length;
            diskInfo = GetInfo();
        }

        // ディスク削除
        public virtual void DelDisk() {
            DelDisk(currentImage);
        }

        /// <summary>
        /// Removes image imageNo by moving all later images down over it and shrinking fileBuf by
        /// its size. A container with only one image throws.
        /// </summary>
        public virtual void DelDisk(int imageNo) {
            // イメージの数が1しかない時は削除不可
            if (diskInfo.Length == 1)
                throw new D77Exception(D77Msg.NotDelOnlyOneImage);

            // 現在のイメージが最後のイメージの場合はイメージ番号を1減らす
            if (currentImage >= diskInfo.Length - 1) {
                // When the current image is the last one, selection moves to the one before it;
                // GetInfo at the end recomputes imgPos from currentImage.
                currentImage = diskInfo.Length - 2;
                imgPos = GetImagePosition(currentImage);
            }
            // 現在のイメージより前を削除する場合も同じイメージを指すよう1減らす
            else if (imageNo < currentImage) {
                // Removing an image before the current one lowers the index, so the same image
                // stays selected.
                currentImage--;
            }

            GetImagePosition(imageNo);

            // Removing the last image needs no move, only the truncation below.
            if (imageNo < diskInfo.Length - 1) {
                int iDst = GetImagePosition(imageNo);
                int iStart = GetImagePosition(imageNo + 1);
                int iRangeBytes = fileBuf.Length - iStart;
                byte[] tmp = new byte[iRangeBytes];
                Buffer.BlockCopy(fileBuf, iStart, tmp, 0, iRangeBytes);
                Buffer.BlockCopy(tmp, 0, fileBuf, iDst, iRangeBytes);
            }
            // The size comes from diskInfo, which still describes the layout before the removal.
            Array.Resize(ref fileBuf, fileBuf.Length - diskInfo[imageNo].DiskSize);
            fileSize = fileBuf.Length;
            diskInfo = GetInfo();
        }

        public virtual void Read(string filePath) {
            Read(filePath, 0);
        }

        public virtual void Read(string filePath, int imageNo) {
            // fileBuf is replaced before validation, so a bad file throws after the old contents
            // are already gone.
            fileBuf = File.ReadAllBytes(filePath);
            fileSize = fileBuf.Length;
            imgPos = 0;
            // Only the first image's header is checked here; GetImageNumber rejects bad sizes
            // later when it walks them.
            if (!IsD77Format(fileBuf))
                throw new D77Exception(string.Format(D77Msg.BadFileFormat, filePath));
            // Runs with imgPos at 0, so it inspects the first image only.
            SetDiskType4FM11();

            // An out-of-range imageNo makes GetInfo throw.
            currentImage = imageNo;
            diskInfo = GetInfo();
        }

        public void Write(string filePath) {
            File.WriteAllBytes(filePath, fileBuf);
        }

        // 指定したファイルに現在のイメージを追加する
        public void Merge(string filePath) {
            // filePathに指定したファイルが存在する場合
            if (File.Exists(filePath)) {
                // For an existing file: reads it whole, checks its first header, and writes it
                // back with the current image's bytes appended. A missing file is created holding
                // the current image alone.
                int iSize;
                FileStream fs = File.OpenRead(filePath);
                iSize = (int)fs.Length;
                // Sized for the file plus the current image, so one write emits both.
                byte[] temp = new byte[iSize + GetImageSize(imgPos)];
                fs.Read(temp, 0, iSize);
                fs.Close();
                if (!IsD77Format(temp))
                    throw new D77Exception(string.Format(D77Msg.BadFileFormat, filePath));
                Buffer.BlockCopy(fileBuf, imgPos,
                    temp, iSize, GetImageSize(imgPos));
                File.WriteAllBytes(filePath, temp);
            }
            // filePathに指定したファイルが存在しない場合
            else {
                int iSize = GetImageSize(imgPos);
                FileStream fs = File.OpenWrite(filePath);
                fs.Write(fileBuf, imgPos, iSize);
                fs.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Returns the fileBuf offset of a sector's data, or 0 when the sector is absent. The range
        /// check uses MaxTrack and MaxSector, not the disk's own geometry.
        /// </summary>
        public int GetSectorAddr(int track, int side, int sector) {
            if (track < 0 || track >= MaxTrack ||
                side < 0 || side > 1 || sector < 1 || sector > MaxSector)
                throw new D77Exception(
                    string.Format(D77Msg.IllegalTrackOrSector, track, side, sector));

            if ((DiskType == 0x10) &&
                ((FormatType == 0x00) || (FormatType == 0x10))) {
                return sctTable2[track, side, sector - 1];   // 標準L0セクタ時
            }
            else {
                return sctTable[track, side, sector - 1];
            }
        }

        /// <summary>
        /// Returns a copy of the sector data, its length taken from the record header. An absent
        /// sector throws DeviceIOError.
        /// </summary>
        public byte[] Diskin(int track, int side, int sector) {
            if (track < 0 || track >= MaxTrack ||
                side < 0 || side > 1 || sector < 1 || sector > MaxSector)
                throw new D77Exception(
                    string.Format(D77Msg.IllegalTrackOrSector, track, side, sector));

            if ((DiskType == 0x10) &&
                ((FormatType == 0x00) || (FormatType == 0x10))) {
                return _Diskin2(track, side, sector);   // 標準L0セクタ時
            }
            else {
                return _Diskin(track, side, sector);
            }
        }

        // セクタから読み込み
        protected byte[] _Diskin(int track, int side, int sector) {
            if (sctTable[track, side, sector - 1] == 0) {
                throw new D77Exception(D77Msg.DeviceIOError);
            }
            else {
                int sctPoint = sctTable[track, side, sector - 1];
                // The length is in the little-endian bytes 14-15 of the record's ID header, which
                // sit just before the data offset held in the table.
                int length = fileBuf[sctPoint - 1] * 256 + fileBuf[sctPoint - 2];
                // Example: bytes 00 00 read as 0 and become 256.
                if (length == 0) length = 256;  // 0指定は256bytes
                byte[] buf = new byte[length];
                Buffer.BlockCopy(fileBuf, sctPoint, buf, 0, length);
                return buf;
            }
        }

        // セクタから読み込み（標準L0セクタ用テーブル）
        protected byte[] _Diskin2(int track, int side, int sector) {
            // Same as _Diskin, but looked up in sctTable2.
            if (sctTable2[track, side, sector - 1] == 0) {
                throw new D77Exception(D77Msg.DeviceIOError);
            }
            else {
                int sctPoint = sctTable2[track, side, sector - 1];
                int length = fileBuf[sctPoint - 1] * 256 + fileBuf[sctPoint - 2];
                if (length == 0) length = 256;  // 0指定は256bytes
                byte[] buf = new byte[length];
                Buffer.BlockCopy(fileBuf, sctPoint, buf, 0, length);
                return buf;
            }
        }

        // D77Base.Diskinを利用した関数を使いやすくするラッパー
        protected void DiskRead(ref DiskIO d) {
            // Replaces d.Buffer with a new array sized to the sector; Position is not reset.
            d.Buffer = Diskin(d.Track, d.Side, d.Sector);
        }

        /// <summary>
        /// Writes the first length bytes of buf over the sector data in place, where length is the
        /// record's stored size. buf must be at least that long, and a stored size of 0 copies
        /// nothing, since the 256 rule applies only on reads.
        /// </summary>
        public void Diskout(int track, int side, int sector, byte[] buf) {
            if (track < 0 || track >= MaxTrack ||
                side < 0 || side > 1 || sector < 1 || sector > MaxSector)
                throw new D77Exception(
                    string.Format(D77Msg.IllegalTrackOrSector, track, side, sector));

            if ((DiskType == 0x10) &&
                ((FormatType == 0x00) || (FormatType == 0x10))) {
                if (sctTable2[track, side, sector - 1] == 0) {   // 標準L0セクタ時
                    throw new D77Exception(D77Msg.DeviceIOError);
                }
                int sctPoint = sctTable2[track, side, sector - 1];
                int length = fileBuf[sctPoint - 1] * 256 + fileBuf[sctPoint - 2];
                Buffer.BlockCopy(buf, 0, fileBuf, sctPoint, length);
            }
            else {
                if (sctTable[track, side, sector - 1] == 0) {
                    throw new D77Exception(D77Msg.DeviceIOError);
                }
                int sctPoint = sctTable[track, side, sector - 1];
                int length = fileBuf[sctPoint - 1] * 256 + fileBuf[sctPoint - 2];
                Buffer.BlockCopy(buf, 0, fileBuf, sctPoint, length);
            }
        }

        /// <summary>
        /// Writes d.Buffer back to the sector named by d.
        /// </summary>
        protected void DiskWrite(DiskIO d) {
            Diskout(d.Track, d.Side, d.Sector, d.Buffer);
        }

        // 全イメージの情報を取得
        private D77Info[] GetInfo() {
            // Visits every image in order, pointing imgPos at it and rebuilding the tables so that
            // the header properties and GetFormatType read that image.
            int imageNumber = GetImageNumber();
            D77Info[] info = new D77Info[imageNumber];
            for (int i = 0; i < imageNumber; i++) {
                imgPos = GetImagePosition(i);
                MakeSctTable();
                info[i] = new D77Info();
                info[i].DiskName = DiskName;
                info[i].Protect = Protect;
                info[i].DiskType = DiskType;
                info[i].DiskSize = DiskSize;
                info[i].FormatType = FormatType;
                info[i].OSType = OSType;
            }
            // Restores the selected image; a currentImage beyond the new image count throws here.
            imgPos = GetImagePosition(currentImage);
            MakeSctTable();
            return info;
        }

        // 2Dと設定された80トラックのイメージのディスクタイプを補正
        private void SetDiskType4FM11() {
            // Only single-image files are corrected.
            if (GetImageNumber() != 1)
                return;

            int p = 0x20 + imgPos;
            int iPointer = 0;
            int tracks = 0;
            // Counts pointer-table entries that are non-zero and fall inside the file. The table
            // holds (0x2b0 - 0x20) / 4 = 164 entries.
            for (; p < 0x02b0 + imgPos; p += 4) {
                iPointer = fileBuf[p + 3] * 0x1000000 + fileBuf[p + 2] * 0x10000
                    + fileBuf[p + 1] * 0x100 + fileBuf[p];
                if ((iPointer != 0) && (iPointer + imgPos < fileBuf.Length)) {
                    tracks++;
                }
            }
            // A header that claims 2D (40 tracks, 80 entries) but has more than 84 entries is
            // retyped. It becomes 2HD when the file is at least 0x1093f0 bytes, the size Format
            // requires for a non-FLEX 2HD image, and 2DD otherwise.
            if ((fileBuf[0x1b] == 0x00) && (tracks > 84)) {
                fileBuf[0x1b] = (byte)((fileBuf.Length >= 0x001093f0) ? 0x20 : 0x10);
            }
        }

        // トラック0、サイド0のフォーマットを確認して、フォーマットタイプを返す
        private byte GetFormatType() {
            // Tests run in this order and the first match wins: unformatted, OS-9, FLEX, F-BASIC,
            // MS-DOS, then CP/M, whose directory check returns 0x80 on failure. All reads go
            // through sctTable, whatever the L0 table choice.
            byte[] buf;

            try {
                // トラック1が無ければ未フォーマット
                if (sctTable[1, 0, 0] == 0) {
                    // An image with no sector 1 on track 1 side 0 reports 0xff.
                    return 0xff;
                }
                // トラック1、サイド0、セクタ1をDISKINで取り出し
                buf = _Diskin(1, 0, 1);

                // OS-9 フォーマットチェック
                if ((buf[0x03] == 0x10) || (buf[0x03] == 0x1a)) {
                    // Checks fixed bytes of track 1 side 0 sector 1. Once they pass, 0x1a at
                    // offset 3 gives 0x12; otherwise offset 0x10 picks 0x10 or 0x11.
                    if ((buf[0x06] == 0x00) && (buf[0x07] == 0x01) &&
                        (buf[0x0d] == 0xff) && (buf[0x11] == 0x00)) {
                        if ((buf[0x12] == 0x10) || (buf[0x12] == 0x1a)) {
                            if (buf[0x03] == 0x1a) {
                                return 0x12;
                            }
                            if (buf[0x10] == 0x03)
                                return 0x10;
                            else
                                return 0x11;
                        }
                    }
                }

                // トラック0、サイド0のセクタ4-15のFLEXファイルシステム判定
                bool isFlex = true;
                // FLEX test: sectors 4-15 of track 0 side 0 must each hold the next sector number
                // in byte 1, and sector 3 must start with 16 zero bytes. Byte 0x27 of sector 3
                // then selects 0x30, 0x31 or 0x32; any other value falls through.
                for (int i = 4; i < 16; i++) {
                    buf = _Diskin(0, 0, i);
                    if (buf[1] != (i + 1)) {
                        isFlex = false; // セクタのリンクが連続していなければ別形式
                        break;
                    }
                }
                // トラック0、サイド0、セクタ3をDISKINで取り出し
                if (isFlex) {
                    buf = _Diskin(0, 0, 3);
                    for (int i = 0; i < 16; i++) {
                        if (buf[i] != 0) {
                            isFlex = false; // 0でなければ別形式
                            break;
                        }
                    }
                }
                if (isFlex) {
                    switch (buf[0x27]) {
                        case 0x20:
                            return 0x30;
                        case 0x10:
                            return 0x31;
                        case 0x1a:
                        case 0x34:
                            return 0x32;
                    }
                }
                // FLEXファイルシステム判定 終了

                // F-BASIC の判定
                if (DiskType != 0x20) {
                    // F-BASIC test: bytes 1-4 must be 0xff in track 1 side 0 sector 1 (on 2HD,
                    // track 0 side 1 sector 1). Then byte 0 of track 0 side 0 sector 3 (2HD: track
                    // 0 side 1 sector 2) decides: 'S' gives 0x00, or 0x02 on 2HD, and 'E' gives
                    // 0x01.
                    buf = _Diskin(1, 0, 1);
                }
                else {
                    buf = _Diskin(0, 1, 1);
                }
                if ((buf[1] == 0xff) && (buf[2] == 0xff) &&
                    (buf[3] == 0xff) && (buf[4] == 0xff)) {
                    if (DiskType != 0x20) {
                        buf = _Diskin(0, 0, 3);
                    }
                    else {
                        buf = _Diskin(0, 1, 2);
                    }
                    if (buf[0] == 'S') {
                        return (byte)((DiskType != 0x20) ? 0x00 : 0x02);
                    }
                    if (buf[0] == 'E') {
                        return 0x01;
                    }
                }
                // トラック0、サイド0のセクタ１の判定
                buf = _Diskin(0, 0, 1);

                // 2DDのセクタ１判定
                if ((DiskType & 0xf0) == 0x10) {
                    // MS-DOS test on the first sector's BPB region: two fixed byte patterns select
                    // 0x40 or 0x41 on 2DD types, which FormatTypeToDiskType maps to 0x11 and 0x12.
                    if (buf[0x0b] == 0x00 &&
                        buf[0x0c] == 0x02 &&
                        buf[0x0d] == 0x02 &&
                        buf[0x0e] == 0x01 &&
                        buf[0x0f] == 0x00 &&
                        buf[0x10] == 0x02 &&
                        buf[0x11] == 0x70 &&
                        buf[0x12] == 0x00 &&
                        buf[0x17] == 0x00 &&
                        buf[0x1a] == 0x02 &&
                        buf[0x1b] == 0x00) {
                        if (buf[0x13] == 0x00 &&
                            buf[0x14] == 0x05 &&
                            buf[0x15] == 0xfb &&
                            buf[0x16] == 0x02 &&
                            buf[0x17] == 0x00 &&
                            buf[0x18] == 0x08) {
                            return 0x40;
                        }
                        if (buf[0x13] == 0xa0 &&
                            buf[0x14] == 0x05 &&
                            buf[0x15] == 0xf9 &&
                            buf[0x16] == 0x03 &&
                            buf[0x17] == 0x00 &&
                            buf[0x18] == 0x09) {
                            return 0x41;
                        }
                    }
                }
                // 2HDのセクタ１判定
                if ((DiskType & 0xf0) == 0x20) {
                    // Same test for 2HD types: the patterns select 0x42 or 0x43, which map to 0x21
                    // and 0x22.
                    if (buf[0x0d] == 0x01 &&
                        buf[0x0e] == 0x01 &&
                        buf[0x0f] == 0x00 &&
                        buf[0x10] == 0x02 &&
                        buf[0x1a] == 0x02 &&
                        buf[0x1b] == 0x00) {
                        if (buf[0x0b] == 0x00 &&
                            buf[0x0c] == 0x04 &&
                            buf[0x11] == 0xc0 &&
                            buf[0x12] == 0x00 &&
                            buf[0x13] == 0xd0 &&
                            buf[0x14] == 0x04 &&
                            buf[0x15] == 0xfe &&
                            buf[0x16] == 0x02 &&
                            buf[0x17] == 0x00 &&
                            buf[0x18] == 0x08 &&
                            buf[0x19] == 0x00) {
                            return 0x42;
                        }
                        if (buf[0x0b] == 0x00 &&
                            buf[0x0c] == 0x02 &&
                            buf[0x11] == 0xe0 &&
                            buf[0x12] == 0x00 &&
                            buf[0x13] == 0x40 &&
                            buf[0x14] == 0x0b &&
                            buf[0x15] == 0xf0 &&
                            buf[0x16] == 0x09 &&
                            buf[0x17] == 0x00 &&
                            buf[0x18] == 0x12 &&
                            buf[0x19] == 0x00) {
                            return 0x43;
                        }
                    }
                }
                // トラック0、サイド0のセクタ１の判定 終了

                // CP/M ディレクトリの判定
                for (int track = 1; track <= 16; track++) {
                    // Reads sectors 1-16 of track 2 side 0 (the loop variable track is the sector
                    // number) and checks eight 32-byte directory entries in each. A sector shorter
                    // than 256 bytes throws and ends as 0x80.
                    buf = _Diskin(2, 0, track);
                    for (int sector = 0; sector < 8; sector++) {
                        // 0xe5 marks an unused entry. A used one needs a first byte of at most
                        // 0x0f and 8 printable name bytes, or the disk reports 0x80.
                        if (buf[sector * 32] != 0xe5) {
                            if (buf[sector * 32] > 0x0f) {
                                return 0x80;
                            }
                            if (!IsCpmFileName(buf, sector * 32 + 1, track)) {
                                return 0x80;
                            }
                        }
                    }
                }
                // A directory that passes every check means CP/M: 0x20 in general, 0x22 for disk
                // type 0x20.
                return (byte)((DiskType != 0x20) ? 0x20 : 0x22);
            }
            catch {
                // Any exception, such as an absent sector from _Diskin or an index past the end of
                // a short sector, reports 0x80.
                return 0x80;
            }
        }

        // ファイル名として正当な文字列かチェックする
        private bool IsCpmFileName(byte[] buf, int p, int sct) {
            // Accepts only bytes from space through 0x7f.
            for (int i = 0; i < 8; i++) {
                if (buf[p + i] < ' ' || buf[p + i] > 0x7f)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Minimal check: at least 0x22 bytes, a disk type of 0x00, 0x10 or 0x20, and a non-zero
        /// size field.
        /// </summary>
        private bool IsD77Format(byte[] buf) {
            // ディスクタイプとイメージサイズでD77フォーマットか判定する
            if (buf.Length < 0x22
                || (buf[0x1b] != 0x00 && buf[0x1b] != 0x10 && buf[0x1b] != 0x20)
                || (buf[0x1c] == 0x00 && buf[0x1d] == 0x00 &&
                buf[0x1e] == 0x00 && buf[0x1f] == 0x00))
                return false;
            return true;
        }

        // ディスクイメージ生成
        byte[] CreateDisk(string diskName, byte diskType) {
            // 固定情報の設定
            DiskSpec ds = new DiskSpec(diskType);
            // Builds a blank image of exactly MinSize bytes with a header, track pointers and
            // sector ID headers. Data bytes stay 0, whereas Format fills them with 0xe5.
            int totalTracks = ds.TotalTracks;
            int sectorsPerSide = ds.SectorsPerSide;
            int bytesPerSector = ds.BytesPerSector;
            int minDiskSize = ds.MinSize;   // 最小ディスクサイズ

            // ディスクサイズを常に固定長(ヘッダ+全内部データ)とする
            byte[] img = new byte[minDiskSize];
            // The name copy follows the same 16-byte limit as the DiskName setter.
            byte[] name = Encoding.GetEncoding("shift_jis").GetBytes(diskName);
            Buffer.BlockCopy(name, 0, img, 0, (name.Length < 17 ? name.Length : 16));

            // ディスクタイプを設定(2D, 2DD, 2HD)
            img[0x1b] = (byte)(diskType & 0xf0);

            // ディスクイメージサイズを固定値で設定
            img[0x1c] = (byte)minDiskSize;
            // The size is written little-endian at 0x1c.
            img[0x1d] = (byte)(minDiskSize / 0x100);
            img[0x1e] = (byte)(minDiskSize / 0x10000);
            img[0x1f] = (byte)(minDiskSize / 0x1000000);

            // 先頭セクターのインデックを作成
            int p = 32;
            // p walks the pointer table from 0x20 (32) and s the records from 0x2b0 (688).
            int s = 688;
            for (int t = 0; t < totalTracks; t++) {
                for (int sd = 0; sd < 2; sd++) {
                    // トラックポインタ作成
                    img[p] = (byte)s;
                    img[p + 1] = (byte)(s / 256);
                    img[p + 2] = (byte)(s / 0x10000);
                    img[p + 3] = (byte)(s / 0x1000000);
                    for (int sc = 0; sc < sectorsPerSide; sc++) {
                        // セクターIDを設定
                        img[s] = (byte)t;       // トラック
                        img[s + 1] = (byte)sd;  // サイド
                        img[s + 2] = (byte)(sc + 1);    // セクタ
                        img[s + 4] = (byte)sectorsPerSide;  // サイド内セクタ数
                        int fillSize;
                        // 2HD track 0 side 0 gets 128-byte sectors (code 0) with ID byte 6 set to
                        // 0x40, as in Format, so for type 0x20 the records end 26 * 128 bytes
                        // before MinSize.
                        if ((diskType == 0x20) &&
                            ((t == 0) && (sd == 0))) {  // トラック0、サイド0
                            img[s + 3] = 0x00;  // L0セクタ
                            img[s + 6] = 0x40;  // 先頭付近にデータなしのセクタがある
                            fillSize = 128;
                        }
                        else {
                            // Size code from the byte count: 256 → 1 - 0 = 1, 512 → 2 - 0 = 2,
                            // 1024 → 4 - 1 = 3.
                            img[s + 3] = (byte)(bytesPerSector / 256 - bytesPerSector / 1024);
                            img[s + 6] = 0x00;
                            fillSize = bytesPerSector;
                        }
                        img[s + 14] = (byte)(fillSize % 256);
                        img[s + 15] = (byte)(fillSize / 256);
                        s += 16 + fillSize;
                    }
                    p += 4; // トラックインデックの更新
                }
            }
            return img;
        }

        // 現在のイメージ数を返す
        private int GetImageNumber() {
            // Counts images by adding size fields from offset 0 until they cover the buffer.
            // Example: a 0xaa560-byte file holding two 2D images of 0x552b0 each starts at a sum
            // of 0x552b0; the second size brings it to 0xaa560, and the loop stops at 2.
            int imageNumber = 1;
            int pos = 0;
            int imgSize = GetImageSize(pos);
            if (imgSize <= 0)
                throw new D77Exception(D77Msg.DeviceIOError);
            while (fileBuf.Length > imgSize) {
                imageNumber++;
                pos = imgSize;
                int size = GetImageSize(pos);
                // A zero size would never advance and an oversize one would run past the buffer,
                // so both throw DeviceIOError.
                if (size <= 0 || size > fileBuf.Length - pos)
                    throw new D77Exception(D77Msg.DeviceIOError);
                imgSize += size;
            }
            return imageNumber;
        }

        private int GetImageSize(int pos) {
            // The header bytes up to and including the size field must fit in the buffer.
            if (pos < 0 || pos > fileBuf.Length - 32)
                throw new D77Exception(D77Msg.DeviceIOError);
            return fileBuf[31 + pos] * 0x1000000 + fileBuf[30 + pos] * 0x10000
                + fileBuf[29 + pos] * 0x100 + fileBuf[28 + pos];
        }

        // 配列のインデックスに当たるイメージを見つける
        private int GetImagePosition(int imageNo) {
            // This local imgPos shadows the field; the method only computes an offset and does not
            // select an image.
            int imgPos = 0;
            if (imageNo < 0) {
                throw new D77Exception(string.Format(D77Msg.IllegalImageNum, imageNo));
            }
            // Validates against a freshly counted image number, which re-walks all sizes.
            if (GetImageNumber() <= imageNo) {
                throw new D77Exception(
                    string.Format(D77Msg.ImageNumTooLarge, imageNo));
            }
            for (int i = 0; i < imageNo; i++) {
                imgPos += GetImageSize(imgPos);
            }
            return imgPos;
        }

        /// <summary>
        /// Rebuilds both tables for the image at imgPos from its track pointers, recording the data
        /// offset (record start + 16) of each sector ID found. IDs out of range are skipped, and
        /// the first record with a given ID wins.
        /// </summary>
        private void MakeSctTable() {
            int iPointer;
            int iTrack;
            int iSideNum;
            int iSectorNum;
            int iSectors;
            int iSectorSize;
            int t = 0;
            int p = imgPos + 0x20;

            for (int i = 0; i < MaxTrack; i++) {
                for (int j = 0; j < 2; j++) {
                    for (int k = 0; k < MaxSector; k++) {
                        sctTable[i, j, k] = 0;
                        sctTable2[i, j, k] = 0;
                    }
                }
            }
            // t tracks the entry index mod 4 and is advanced on every path, including skipped
            // entries, so it stays aligned with p.
            while (p < imgPos + 0x02b0 && p + 4 <= fileBuf.Length) {
                iPointer = fileBuf[p + 3] * 0x1000000 + fileBuf[p + 2] * 0x10000
                    + fileBuf[p + 1] * 0x100 + fileBuf[p];
                if ((iPointer > 0) && (iPointer + imgPos < fileBuf.Length)) {
                    iPointer += imgPos;
                    // An entry pointing into the last 16 bytes cannot hold a record header and is
                    // skipped.
                    if (iPointer > fileBuf.Length - 16) {
                        p += 4;
                        if (++t >= 4) t = 0;
                        continue;
                    }
                    // The track number, record count and data size come from the first record of
                    // the run and are applied to all of its records; side and sector are read per
                    // record.
                    iTrack = fileBuf[iPointer];
                    iSectors = fileBuf[iPointer + 4];
                    iSectorSize = fileBuf[iPointer + 15] * 256 + fileBuf[iPointer + 14];
                    for (int i = 0; i < iSectors; i++) {
                        // Stops when the next record would extend past the end of fileBuf.
                        if (iPointer < 0 || iPointer > fileBuf.Length - 16 - iSectorSize)
                            break;
                        iSideNum = fileBuf[iPointer + 1];
                        iSectorNum = fileBuf[iPointer + 2];
                        // An ID outside the table bounds is stepped over with the same stride.
                        if (iTrack < 0 || iTrack >= MaxTrack || iSideNum < 0 || iSideNum > 1
                            || iSectorNum < 1 || iSectorNum > MaxSector) {
                            iPointer += iSectorSize + 16;
                            continue;
                        }
                        if (sctTable[iTrack, iSideNum, iSectorNum - 1] == 0) {
                            sctTable[iTrack, iSideNum, iSectorNum - 1] = iPointer + 16;
                        }
                        // sctTable2 accepts records only from entries 0, 1, 4, 5, 8, 9 and so on.
                        if ((sctTable2[iTrack, iSideNum, iSectorNum - 1] == 0) && (t < 2)) {
                            sctTable2[iTrack, iSideNum, iSectorNum - 1] = iPointer + 16;
                        }
                        iPointer += iSectorSize + 16;
                    }
                }
                p += 4;
                if (++t >= 4) t = 0;
            }
        }

        /// <summary>
        /// Converts a file wildcard to an anchored regex and escapes every other character. '?'
        /// becomes '.?', which matches zero or one character. Example: A*.TXT becomes ^A.*\.TXT$.
        /// </summary>
        internal string RegexCnv(string wildcard) {
            string s = "^";
            for (int i = 0; i < wildcard.Length; i++) {
                if (wildcard[i].Equals('*')) {
                    s += ".*";
                }
                else if (wildcard[i].Equals('?')) {
                    s += ".?";
                }
                else {
                    s += System.Text.RegularExpressions.Regex.Escape(wildcard[i].ToString());
                }
            }
            return s + "$";
        }

        internal int GetTextSize(string[] text) {
            // Byte count of all lines joined without separators, as Encode measures it in SJIS.
            return Encode.GetByteCount(
                  string.Join("", text), Encode.Encoding.SJIS);
        }

        internal void BufferResize(ref byte[] buf, int size) {
            // Only grows buf; a buffer that is already large enough is left unchanged.
            if (buf.Length < size) {
                Array.Resize(ref buf, size);
            }
        }

        private byte FormatTypeToDiskType(byte formatType) {
            // Reverses the code mapping in Format(). Low nibble 0, 1 or 2 selects 2D, 2DD or 2HD
            // for the four families, and the MS-DOS codes pick specific 2DD or 2HD variants. Any
            // other code, including 0xff and 0x80, throws.
            switch (formatType) {
                case 0x00: // F-BASIC
                case 0x10: // OS-9
                case 0x20: // CP/M
                case 0x30: // FLEX
                    return 0x00;// 2D
                case 0x01:
                case 0x11:
                case 0x21:
                case 0x31:
                    return 0x10;// 2DD
                case 0x02:
                case 0x12:
                case 0x22:
                case 0x32:
                    return 0x20;// 2HD
                case 0x40: // MSDOS
                    return 0x11;// 2DD
                case 0x41:
                    return 0x12;// 2DD
                case 0x42:
                    return 0x21;// 2HDa
                case 0x43:
                    return 0x22;// 2HD
                default:
                    throw new D77Exception(
                        string.Format(D77Msg.IllegalDiskType, formatType));
            }
        }
    }
}
