/*
 * Reads and writes OS-9 style file systems inside D77 disk images, using the sector I/O inherited
 * from D77Base (DiskRead, DiskWrite, Diskin, Diskout) and setTSS to turn logical sector numbers
 * into track, side and sector. Disk parameters come from logical sector 0 (VolumeInfo) and the
 * free-space bitmap from the next one or two sectors. Files are found by walking the tree from the
 * root file descriptor (Dir, then GetFdSector and GetDir recursively) into one flat FileInfo list
 * that Dir filters and _Dir narrows to a single match. Reading and writing share the disk buffer
 * and the fileInfo, segment, sector and count fields: OpenFile resets them, and NextSectorForRead
 * or NextSectorForWrite, set as the buffer's callback, moves through fileInfo's segments, so one
 * instance should run one file operation at a time. New files go through AllocateFile, which
 * writes the descriptor first, then the bitmap, then the parent directory entry.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace D77Library
{
    /// --------------------------------------------------------------------
    /// <summary>
    ///   OS-9形式ディスクファイルを扱う機能を提供します。
    /// </summary>
    /// --------------------------------------------------------------------
    public class D77Os9 : D77Base
    {
        /// --------------------------------------------------------------------
        /// <summary>
        ///   OS-9ディスク管理情報を保持するクラス。
        /// </summary>
        /// --------------------------------------------------------------------
        public class Os9Info
        {
            /// <summary>
            /// Every field is filled only by the VolumeInfo getter, which decodes big-endian values
            /// from the identification sector into the one shared instance, so each read of
            /// VolumeInfo overwrites the values from the previous read.
            /// </summary>
            public int    Sectors;               // ディスクサイズ（セクタ数）
            public int    SectorsPerTrack;       // トラック当たりセクタ数
            /// <summary>
            /// Map size in bytes, one bit per sector: readAllocationMap and writeAllocationMap use
            /// a second map sector only when this exceeds 256, and AllocateSectors scans this value
            /// times 8 sectors.
            /// </summary>
            public int    AllocationMapBytes;    // アロケーションマップサイズ（バイト数）
            public int    SectorsPerCluster;     // 1アロケーション単位当たりセクタ数
            /// <summary>
            /// Logical sector of the root directory's descriptor, where Dir starts its walk of the
            /// tree.
            /// </summary>
            public int    RootFdSector;          // ルートディレクトリのヘッダセクタ
            public int    OwnerId;               // ディスク所有者ID
            public int    DiskAttribute;         // ディスク属性
            public int    DiskId;                // ディスクID
            public int    DiskFormat;            // ディスクフォーマット情報
            public int    BootStartSector;       // ブートファイル開始セクタ番号
            public int    BootFileSize;          // ブートファイルサイズ（セクタ数）
            /// <summary>
            /// Text made by GetFileDate from five bytes at offset 26, not raw disk bytes.
            /// </summary>
            public string FormatDate;            // フォーマット日付
            public string VolumeName;            // ボリューム名
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイル情報を保持するクラス。
        /// </summary>
        /// --------------------------------------------------------------------
        public class FileInfo
        {
            /// <summary>
            /// Bit 0x80 marks a directory; every method here tests that bit to tell directories
            /// from plain files.
            /// </summary>
            public byte   Attribute;             // ファイル属性
            public int    OwnerId;               // ファイル所有者ID
            public string FileName;              // ファイル名(テキスト)
            /// <summary>
            /// Always ends with "/", for example "/" for root entries and "/SUB/" for entries
            /// inside SUB, so Path + FileName is the full name that Dir matches against.
            /// </summary>
            public string Path;                  // 親ディレクトリへのパス
            public int    Segments;              // セグメント数
            /// <summary>
            /// Taken as a 32-bit big-endian value from descriptor bytes 9-12; AllocateFileSize is
            /// the sum of the segment sector counts times 256, so it is at least FileSize on a
            /// consistent disk.
            /// </summary>
            public int    FileSize;              // ファイル実サイズ
            public int    AllocateFileSize;      // 実割当サイズ
            public string CreateDate;            // ファイル作成日付
            public string UpdateDate;            // ファイル更新日付
            /// <summary>
            /// Logical sector holding the file descriptor; _Del frees it and AllocateFile writes it
            /// into the parent entry's bytes 29-31.
            /// </summary>
            public int    FdSector;              // ヘッダーセクタ番号
            /// <summary>
            /// DirSector and DirPosition locate this entry's 32-byte record in the parent directory
            /// so that _Del and Rename can edit it in place; the root entry made by Dir has 0 for
            /// both.
            /// </summary>
            public int    DirSector;             // ディレクトリセクタ番号
            public int    DirPosition;           // ディレクトリバッファ位置
            /// <summary>
            /// Parallel arrays with one element per segment; GetDir always adds the first
            /// descriptor segment, even one with a zero count, while the root entry built in Dir
            /// stays null when its first segment count is zero.
            /// </summary>
            public int[]  StartSector;           // セグメント開始セクタ番号リスト
            public int[]  Sectors;               // セグメントセクタ数リスト

            /// --------------------------------------------------------------------
            /// <summary>
            ///   比較メソッド
            /// </summary>
            /// <param name="obj">比較対象オブジェクト</param>
            /// <returns>比較結果を示すブール値</returns>
            /// --------------------------------------------------------------------
            public override bool Equals(object obj)
            {
                // Equality uses only Path and FileName, with case; Dir relies on it through
                // Contains to drop entries it meets twice.
                if (obj == null || GetType() != obj.GetType())
                    return false;

                FileInfo info = (FileInfo)obj;
                // A null Path or FileName on this instance throws, while a null on the other
                // instance just gives false.
                return (Path.Equals(info.Path) && FileName.Equals(info.FileName));
            }

            /// --------------------------------------------------------------------
            /// <summary>
            ///   Equals()オーバーライド時の警告対応のために実装。
            /// </summary>
            /// <returns>ハッシュコード</returns>
            /// --------------------------------------------------------------------
            public override int GetHashCode()
            {
                // Hashing FileName alone agrees with Equals because equal entries share FileName;
                // same-named files in different directories share a hash but still compare
                // unequal.
                return FileName.GetHashCode();
            }
        }
        // --------------------------------------------------------------------
        // 定数定義
        // --------------------------------------------------------------------

        /// <summary>ディレクトリ区切り文字</summary>
        private static string DirSeparator = "/";

        // --------------------------------------------------------------------
        // メンバ変数
        // --------------------------------------------------------------------

        /// <summary>ディスクバッファ</summary>
        private DiskIO disk;

        /// <summary>処理中のファイル情報</summary>
        private FileInfo fileInfo;

        /// <summary>OS-9ディスク情報</summary>
        private Os9Info volumeInfo;

        /// <summary>現在のセグメント番号</summary>
        private int segment;

        /// <summary>セグメント内のセクタ番号</summary>
        private int sector;

        /// <summary>残り読み込みバイト数</summary>
        private int count;

        /// --------------------------------------------------------------------
        /// <summary>
        ///   OS-9形式ディスク情報を取得するプロパティ。
        /// </summary>
        /// 
        /// <returns>
        ///   ディスク情報を格納したOS9Infoクラス
        /// </returns>
        /// --------------------------------------------------------------------
        public Os9Info VolumeInfo
        {
            // Re-reads the identification sector on every access and writes into the shared
            // volumeInfo object, so readAllocationMap, AllocateSectors and Dir each cost a disk
            // read when they read it.
            get
            {
                // OS-9ディスクでなければ例外とする
                CheckDisk();

                // ディスク情報格納先
                Os9Info info = volumeInfo;

                // アロケーションマップ取得
                DiskIO disk = new DiskIO();
                // A local DiskIO is used so reading here leaves the shared disk buffer's cursor,
                // which may be inside a file, untouched.
                disk.Track = 1;
                disk.Side = 0;
                disk.Sector = 1;
                disk.Position = 0;
                DiskRead(ref disk);

                // ディスク情報の解析
                byte[] buf = disk.Buffer;
                // Three bytes form a big-endian number: bytes 0x01 0x02 0x03 give 1*65536 + 2*256
                // + 3 = 66051.
                info.Sectors = buf[0] * 65536 + buf[1] * 256 + buf[2];
                info.SectorsPerTrack = buf[3];
                info.AllocationMapBytes = buf[4] * 256 + buf[5];
                info.SectorsPerCluster = buf[6] * 256 + buf[7];
                info.RootFdSector = buf[8] * 65536 + buf[9] * 256 + buf[10];
                info.OwnerId = buf[11] * 256 + buf[12];
                info.DiskAttribute = buf[13];
                info.DiskId = buf[14] * 256 + buf[15];
                info.DiskFormat = buf[16];
                // Bytes 17-20 are skipped; the boot fields start at byte 21.
                info.BootStartSector = buf[21] * 65536 + buf[22] * 256 + buf[23];
                info.BootFileSize = buf[24] * 256 + buf[25];
                // GetFileDate with an offset other than 13 reads five bytes, year to minute, so
                // the date uses bytes 26-30 and the name starts right after it.
                info.FormatDate = GetFileDate(disk, 26);
                // The volume name has no length byte; it ends at the first byte with bit 7 set.
                int pos = 31;
                string name = "";
                do
                {
                    // Each character is masked with 0x7F, so the terminator byte still adds its
                    // character: 'O','S','-' and '9'|0x80 give "OS-9".
                    name += ((char)(buf[pos] & 0x7F)).ToString();
                }
                while ((buf[pos++] & 0x80) == 0);
                info.VolumeName = name;
                return info;
            }
        }


		/// <summary>
        /// ボリューム名
		/// </summary>
        public string VolumeName
		{
            // Goes through VolumeInfo, so the name is always read fresh from disk.
            get
			{
				return VolumeInfo.VolumeName;
            }
            // Writes only the name bytes of sector 0; all other identification fields keep the
            // values read back at 195.
            set
			{
				// OS-9ディスクでなければ例外とする
				CheckDisk();

				// The value is turned into ASCII bytes before the terminator bit is set on its
				// last byte.
				byte[] buf = Common.Encode.Str2Bin(value, Common.Encode.Encoding.ASCII);
				// Marks the last byte, or byte 28 when the name is longer than 28 bytes, so at
				// most 29 bytes are stored: "DATA" sets bit 7 on buf[3], while a 40-byte name is
				// cut after buf[28].
				buf[(buf.Length) < 29 ? buf.Length - 1 : 28] |= 0x80;

				// アロケーションマップ取得
				DiskIO d = new DiskIO();
				d.Track = 1;
				d.Side = 0;
				d.Sector = 1;
				d.Position = 0;
				DiskRead(ref d);

				// Copies into offsets 31 onward and stops right after the flagged byte, so old
				// name bytes past the new terminator stay on disk but are ignored by the getter's
				// loop.
				for (int i = 0; i < 29; i++)
				{
					d.Buffer[i + 31] = buf[i];
					if ((buf[i] & 0x80) != 0)
						break;
				}

				// The whole sector read at 195 is written back with only the name changed.
				DiskWrite(d);
			}
		}

        /// --------------------------------------------------------------------
        /// <summary>
        ///   作成
        /// 
        ///   未フォーマットのディスクで作成されます。
        /// </summary>
        /// --------------------------------------------------------------------
        public D77Os9()
        {
            // ディスクバッファ作成
            disk = new DiskIO();

            // ディスクフォーマット
            Format();

            // OS9情報初期化
            volumeInfo = new Os9Info();
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   作成
        /// 
        ///   未フォーマットのディスクで作成されます。
        /// </summary>
        /// 
        /// <param name="diskType">ディスク種別</param>
        /// --------------------------------------------------------------------
        public D77Os9(byte diskType) : base(diskType)
        {
            // ディスクバッファ作成
            disk = new DiskIO();

            // ディスクフォーマット
            Format();

            // OS9情報初期化
            volumeInfo = new Os9Info();
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイルからディスクイメージを作成
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// --------------------------------------------------------------------
        public D77Os9(string filePath) : base(filePath)
        {
            // ディスクバッファ作成
            disk = new DiskIO();

            // OS9情報初期化
            volumeInfo = new Os9Info();
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイルからディスクイメージを作成
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="imageNo">ディスクイメージ番号</param>
        /// --------------------------------------------------------------------
        public D77Os9(string filePath, int imageNo) : base(filePath, imageNo)
        {
            // ディスクバッファ作成
            disk = new DiskIO();

            // OS9情報初期化
            volumeInfo = new Os9Info();
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   クローン作成
        /// </summary>
        /// 
        /// <returns>クローンインスタンス</returns>
        /// --------------------------------------------------------------------
        override public object Clone()
        {
            // The copy constructor runs base(other) and then gives the clone its own disk buffer
            // and Os9Info, so clone and original never share a cursor or cached volume data.
            return (new D77Os9(this));
        }


        /// <summary>
        /// Protected so that only Clone and subclasses use it; it copies nothing beyond what the
        /// base copy constructor copies.
        /// </summary>
        protected
        D77Os9(D77Os9 other) : base(other)
        {
            // ディスクバッファ作成
            disk = new DiskIO();

            // OS9情報初期化
            volumeInfo = new Os9Info();
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   D77Basicクラスへの暗黙のキャスト
        /// 
        ///   実際にはメンバを全てコピーしたクラスを返すため、
        ///   処理負荷が高いので注意すること。
        /// </summary>
        /// --------------------------------------------------------------------
        public static implicit operator D77Basic(D77Os9 os9)
        {
            // Only FileBuf and CurrentImage are handed over, so the same image can be opened by
            // the BASIC-format handler.
            return new D77Basic(){FileBuf = os9.FileBuf, CurrentImage = os9.CurrentImage};
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   D77Cpmクラスへの暗黙のキャスト
        /// 
        ///   実際にはメンバを全てコピーしたクラスを返すため、
        ///   処理負荷が高いので注意すること。
        /// </summary>
        /// --------------------------------------------------------------------
        public static implicit operator D77Cpm(D77Os9 os9)
        {
            // Same hand-over as the D77Basic conversion, for the CP/M-format handler.
            return new D77Cpm(){FileBuf = os9.FileBuf, CurrentImage = os9.CurrentImage};
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   D77Flexクラスへの暗黙のキャスト
        /// 
        ///   実際にはメンバを全てコピーしたクラスを返すため、
        ///   処理負荷が高いので注意すること。
        /// </summary>
        /// --------------------------------------------------------------------
        public static implicit operator D77Flex(D77Os9 os9)
        {
            // Same hand-over as the D77Basic conversion, for the FLEX-format handler.
            return new D77Flex(){FileBuf = os9.FileBuf, CurrentImage = os9.CurrentImage};
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   フォーマット
        /// </summary>
        /// --------------------------------------------------------------------
        override public void Format()
        {
            // Every parameterless format uses the volume name "New Disk".
            Format("New Disk");
        }


        // --------------------------------------------------------------------
        /// <summary>
		///   フォーマット
		///		単密度、倍密度対応
		///		全セクタトラック／サイドのデータはすべて初期化
		///		ボリューム名をつけて保存
        /// </summary>
        /// 
		/// <param name="diskName">ボリューム名</param>
		/// --------------------------------------------------------------------
        public void Format(string diskName)
        {
			// DiskType is read before base.Format and picks fixed layouts for 2D, 2DD and 2HD; any
			// other type still gets sector 1 of track 1 written with the common fields but no
			// bitmap, root descriptor or root directory.
			byte dt = DiskType;

			// ワークバッファ領域
			byte[] buf = new Byte[256];
			// The disk ID is a random value from 0 to 0xFFFE, as Next's upper bound is exclusive,
			// stored in bytes 14-15 where VolumeInfo reads DiskId.
			Random rnd  = new Random();
			int rand = rnd.Next(0xFFFF);
			// One timestamp is taken so the volume and the root directory carry the same date.
			DateTime dDateTime = DateTime.Now;

            // ベースクラスのフォーマット呼び出し
            base.Format();

			// The buffer starts all zero, so every identification byte not set below, including
			// the high byte of Sectors and the boot fields, reads back as 0.
			for (int i=0;i<256;i++){
        		buf[i] = 0x00;
			}
			// Offsets match the fields VolumeInfo decodes: bytes 1-2 the low part of Sectors, 3
			// SectorsPerTrack, 4-5 AllocationMapBytes, 10 the low byte of RootFdSector and 16
			// DiskFormat; byte 0x12 lies outside what VolumeInfo reads.
			switch(dt){
			case TWOD: 	//2D
       			// With byte 4 zero the 2D map size stays under 256 bytes, so one map sector is
       			// used; 2DD and 2HD set byte 4 to 1 and use two.
       			buf[0x01] = 0x04;
				buf[0x02] = 0xE0;
				buf[0x03] = 0x10;
				buf[0x04] = 0x00;
				buf[0x05] = 0x9c;
				// Root descriptor sector 2 for 2D (3 for 2DD and 2HD) is the cluster the
				// descriptor is written to below, since setTSS maps cluster n on track 1 side 0 to
				// sector n+1.
				buf[0x0a] = 0x02;
				buf[0x10] = 0x03;
				buf[0x12] = 0x10;
				break;
			case TWOD16:	//2DD
        		buf[0x01] = 0x09;
				buf[0x02] = 0xE0;
				buf[0x03] = 0x10;
				buf[0x04] = 0x01;
				buf[0x05] = 0x3C;
				buf[0x0a] = 0x03;
				buf[0x10] = 0x07;
				buf[0x12] = 0x10;
				break;
			case TWOHD:	//2HD
        		buf[0x01] = 0x0F;
				buf[0x02] = 0x70;
				buf[0x03] = 0x1a;
				buf[0x04] = 0x01;
				buf[0x05] = 0xEE;
				buf[0x0a] = 0x03;
				buf[0x10] = 0x03;
				buf[0x12] = 0x1a;
				break;
			}
    		// Byte 7 is the low byte of SectorsPerCluster, and byte 13 is DiskAttribute.
    		buf[0x07] = 0x01;
			buf[0x0d] = 0xFF;
			// rand splits into high and low bytes, matching how VolumeInfo rebuilds DiskId as
			// buf[14]*256 + buf[15].
			buf[0x0e] = (byte)(rand/256);
			buf[0x0f] = (byte)(rand%256);
			//時間
			buf[0x1A] = (byte)(dDateTime.Year - 2000);
			// With the year byte set just above, bytes 26-30 form the five-byte date GetFileDate
			// reads back; a year byte under 80 comes back as 20xx.
			buf[0x1B] = (byte)(dDateTime.Month);
			buf[0x1C] = (byte)dDateTime.Day;
			buf[0x1D] = (byte)dDateTime.Hour;
			buf[0x1E] = (byte)(dDateTime.Minute);
			//Volume Name
			byte[] name = Encoding.GetEncoding("shift_jis").GetBytes(diskName.Equals("")?"OS-9":diskName);
			// An empty diskName becomes "OS-9"; bit 7 is added to the last name byte, or to byte
			// 31 when the encoded name is longer than 32 bytes.
			name[(name.Length) < 32 ? name.Length - 1 : 31] += (byte)0x80;
			// At most 32 bytes go in at 0x1F, ending at byte 62, inside the 256-byte sector.
			Buffer.BlockCopy(name, 0, buf, 0x1F, name.Length<=32?name.Length:32);

			//セクタ更新
    		Diskout(1, 0, 1, buf);

			//アロケーションマップ1
			//使用済みセクタを設定
    		for(int i=0;i<256;i++){
    			// One bit per sector with the most significant bit first, as IsUsedSector reads
    			// it, so 0xFF then 0xC0 marks sectors 0-9 used on 2D and 0xFF then 0xE0 marks
    			// sectors 0-10 on 2DD and 2HD.
    			buf[i] = 0x00;
			}
			switch(dt){
			case TWOD: 	//2D
				// On 2D those ten sectors are the identification sector, one map sector, the root
				// descriptor and seven root directory sectors (clusters 3-9).
				buf[0x00] = 0xFF;
				buf[0x01] = 0xC0;
				// Filling from 0x9C, the same value written to map size bytes 4-5, marks every bit
				// past the end of the map as used.
				for(int i=0x9C;i<256;i++){
       				buf[i] = 0xFF;
				}
        		Diskout(1, 0, 2, buf);
				break;
			case TWOD16:	//2DD
				// On 2DD and 2HD the eleven used sectors are identification, two map sectors, the
				// descriptor at cluster 3 and directory clusters 4-10.
				buf[0x00] = 0xFF;
				buf[0x01] = 0xE0;
				Diskout(1, 0, 2, buf);
				// The same buffer becomes the second map sector, so its leading bytes are cleared
				// before the tail fill.
				buf[0x00] = 0x00;
				buf[0x01] = 0x00;
				// 0x3C is the map size less the 256 bytes held by the first map sector, so bits
				// past the end of the map are marked used.
				for(int i=0x3C;i<256;i++){
	       			buf[i] = 0xff;
				}
				Diskout(1, 0, 3, buf);
				break;
			case TWOHD:	//2HD
				buf[0x00] = 0xFF;
				buf[0x01] = 0xE0;
				Diskout(1, 0, 2, buf);
				buf[0x00] = 0x00;
				buf[0x01] = 0x00;
				// As with 2DD, filling starts at the map size less 256 so only bits outside the
				// map are set.
				for(int i=0xEE;i<256;i++){
	       			buf[i] = 0xff;
				}
				Diskout(1, 0, 3, buf);
				break;
			}

			//アロケーションマップ2を初期化
   			for(int i=0;i<256;i++){
       			// The buffer is cleared again so the root descriptor starts from zeros.
       			buf[i] = 0x00;
			}

			//ディレクトリファイル作成
			//ヘッダ設定

    		buf[0x00] = 0xBF;
			// Bytes 3-7 are the update date Dir reads through GetFileDate(disk, 3); creation bytes
			// 13-15 stay zero, which does not parse and so falls back to GetFileDate's fixed date.
			buf[0x03] = (byte)(dDateTime.Year - 2000);
			buf[0x04] = (byte)(dDateTime.Month);
			buf[0x05] = (byte)(dDateTime.Day);
			buf[0x06] = (byte)(dDateTime.Hour);
			buf[0x07] = (byte)(dDateTime.Minute);
        	// Byte 0x0C is the low byte of the 32-bit size at bytes 9-12, giving a 64-byte
        	// directory, room for the two entries GetDir skips at the start of a directory.
        	buf[0x08] = 0x02;
       		buf[0x0C] = 0x40;
     		// The first segment entry is bytes 16-20: byte 0x12 is the low byte of the start
     		// sector and 0x14 the low byte of the count, so the root spans 7 sectors from cluster
     		// 3 (2D) or 4.
     		buf[0x14] = 0x07;
			switch(dt){
			case TWOD: 	//2D
				// Start cluster 3 on 2D is written to Diskout sector 4, the first of the seven
				// sectors zeroed below.
				buf[0x12] = 0x03;
				Diskout(1, 0, 3, buf);
				break;
			case TWOD16:	//2DD
				buf[0x12] = 0x04;
				Diskout(1, 0, 4, buf);
				break;
			case TWOHD:	//2HD
				buf[0x12] = 0x04;
				Diskout(1, 0, 4, buf);
				break;
			}

			//ディレクトリファイル作成
			//ヘッダ設定
    		for(int i=0;i<256;i++){
    			// First root directory sector: two 32-byte entries, each with the name at bytes
    			// 0-28 and its descriptor sector at bytes 29-31.
    			buf[i] = 0x00;
			}
			// 0x2E followed by 0x2E|0x80 is ".." and 0x2E|0x80 at 0x20 is ".", both flagged as
			// terminators in the way GetFileName expects.
			buf[0x00] = 0x2E;
			buf[0x01] = 0xAE;
			buf[0x20] = 0xAE;
			switch(dt){
			case TWOD: 	//2D
				// Both entries point to the root descriptor sector, so the root's parent is
				// itself; MakDir writes the same layout for new directories.
				buf[0x1F] = 0x02;
				buf[0x3F] = 0x02;
				Diskout(1, 0, 4, buf);
				// The remaining six directory sectors are written zeroed; a first byte of 0x00
				// marks an entry as free for GetDir and SearchDirectory.
				buf[0x00] = 0x00;
				buf[0x01] = 0x00;
				buf[0x20] = 0x00;
				buf[0x1F] = 0x00;
				buf[0x3F] = 0x00;
				for(int i=5;i<11;i++){
        			Diskout(1, 0, i, buf);
				}
				break;
			case TWOD16:	//2DD
				buf[0x1F] = 0x03;
				buf[0x3F] = 0x03;
				Diskout(1, 0, 5, buf);
				buf[0x00] = 0x00;
				buf[0x01] = 0x00;
				buf[0x20] = 0x00;
				buf[0x1F] = 0x00;
				buf[0x3F] = 0x00;
				// 2DD and 2HD use sectors 5-11, one cluster later than 2D because of the second
				// map sector.
				for(int i=6;i<12;i++){
        			Diskout(1, 0, i, buf);
				}
				break;
			case TWOHD:	//2HD
				buf[0x1F] = 0x03;
				buf[0x3F] = 0x03;
				Diskout(1, 0, 5, buf);
				buf[0x00] = 0x00;
				buf[0x01] = 0x00;
				buf[0x20] = 0x00;
				buf[0x1F] = 0x00;
				buf[0x3F] = 0x00;
				for(int i=6;i<12;i++){
        			Diskout(1, 0, i, buf);
				}
				break;
			}
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   アトリビュートの更新
        ///   
        ///   ファイルディスクリプターの属性情報を更新する。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        /// <param name="attr">属性</param>
        /// --------------------------------------------------------------------
        public void Attr(string fileName, byte attr)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名をチェック
            CheckPath(fileName);

            // ファイルディスクリプタ取得
            fileInfo = _Dir(fileName);

            // ファイルが見つからない場合は例外とする
            if (fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));

            // ディレクトリ属性不正
            if (((fileInfo.Attribute & 0x80) != 0 && (attr & 0x80) == 0) ||
                ((fileInfo.Attribute & 0x80) == 0 && (attr & 0x80) != 0))
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));


            // ファイル属性更新
            disk.Cluster = fileInfo.FdSector;
            // Only byte 0 changes: the descriptor is read whole, SetVal writes the new attribute
            // at position 0, and the rest is written back as read. The check above stops the
            // directory bit from changing, so a file can't become a directory or the reverse.
            setTSS(ref disk);
            disk.Position = 0;
            DiskRead(ref disk);
            disk.SetVal(attr);
            DiskWrite(disk);
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   アトリビュートの更新
        ///   
        ///   ファイルディスクリプターの属性情報を更新する
        ///   所有者、更新日、作成日が変更可能
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        /// <param name="info">ファイル情報</param>
        /// --------------------------------------------------------------------
        public void Attr(string fileName, FileInfo info)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名をチェック
            CheckPath(fileName);

            // ファイルディスクリプタ取得
            fileInfo = _Dir(fileName);

            // ファイルが見つからない場合は例外とする
            if (fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));

            // ディレクトリ属性不正
            if (((fileInfo.Attribute & 0x80) != 0 && (info.Attribute & 0x80) == 0) ||
                ((fileInfo.Attribute & 0x80) == 0 && (info.Attribute & 0x80) != 0))
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));

            // ファイル属性
            disk.Cluster = fileInfo.FdSector;
            // Converts the descriptor sector number into track, side and sector before the read.
            setTSS(ref disk);
            disk.Position = 0;
            DiskRead(ref disk);
            // Only attribute, owner and dates are written; info's size and segment fields are not
            // used.
            disk.SetVal(info.Attribute);
            // Owner is big-endian in bytes 1-2: 300 is written as 1 and 44.
            disk.SetVal(1, (byte)(info.OwnerId / 256));
            disk.SetVal(2, (byte)(info.OwnerId % 256));
            DateTime dt;
            // A null or unparseable UpdateDate leaves bytes 3-7 as they were, so callers can
            // change just the owner or just one date.
            if (DateTime.TryParse(info.UpdateDate, out dt))
            {
                // Year modulo 100 is the inverse of GetFileDate, which maps bytes under 80 to 20xx
                // and the rest to 19xx.
                disk.SetVal(3, (byte)(dt.Year % 100));
                disk.SetVal(4, (byte)dt.Month);
                disk.SetVal(5, (byte)dt.Day);
                disk.SetVal(6, (byte)dt.Hour);
                disk.SetVal(7, (byte)dt.Minute);
            }
            if (DateTime.TryParse(info.CreateDate, out dt))
            {
                // The creation date keeps only year, month and day in bytes 13-15; any time part
                // of CreateDate is dropped.
                disk.SetVal(13, (byte)(dt.Year % 100));
                disk.SetVal(14, (byte)dt.Month);
                disk.SetVal(15, (byte)dt.Day);
            }
            DiskWrite(disk);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   テキストファイル入力
        ///   
        ///   テキストファイルを読み込み、1行毎の配列に格納して返す。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        /// 
        /// <returns>テキストファイルの各行を格納した配列</returns>
        /// --------------------------------------------------------------------
        public string[] ReadText(string fileName)
        {
            // Defaults to Shift_JIS decoding.
            return ReadText(fileName, true);
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   テキストファイル入力
        ///   
        ///   テキストファイルを読み込み、1行毎の配列に格納して返す。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        /// <param name="kanji">漢字種別フラグ（true:Shift_JIS／false:Windows-1252）</param>
        /// 
        /// <returns>テキストファイルの各行を格納した配列</returns>
        /// --------------------------------------------------------------------
        public string[] ReadText(string fileName, bool kanji)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名をチェック
            CheckPath(fileName);

            
            StringBuilder buf = new StringBuilder();

            // 入力ファイルオープン
            OpenFile(fileName);
            // Set after OpenFile has loaded the first sector; crossing a sector end then goes to
            // NextSectorForRead, which uses the fileInfo, segment and sector that OpenFile just
            // reset.
            disk.CallBack = NextSectorForRead;

            // ファイルをEOFまで読んでStringBuilderに格納する。
            while (true)
            {
                // InputLineBuffer signals end of file as a single ESC byte, which decodes to
                // "\x1b"; a line that holds only ESC also ends the read.
                string str = InputLineText(kanji);
                if (str.Equals("\x1b"))
                    break;
                // TrimEnd in InputLineText has already removed trailing whitespace from each line.
                buf.Append(str);
                // Every line gets "\n", and the return drops the final one before splitting: "A"
                // and "B" give "A\nB\n", then "A\nB", then ["A","B"]. Empty lines in the middle
                // survive, and an empty file gives an empty array.
                buf.Append("\n");
            }

            // 1行ごとに区切る
            return buf.Length == 0 ? new string[0] : buf.ToString(0, buf.Length - 1).Split('\n');
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   テキストファイル入力
        ///   
        ///   テキストファイルを改行コードのみCR+LFに変換し、
        ///   文字コードは変換せずにそのままファイルに書き出す。
        /// </summary>
        ///
        /// <param name="fileName">OS-9ファイル名〔必須〕。フルパスで指定</param>
        /// <param name="textFile">テキストファイル名〔必須〕。フルパスで指定</param>
        /// --------------------------------------------------------------------
        public void ReadText(string fileName, string textFile)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名をチェック
            CheckPath(fileName);


            // 入力ファイルオープン
            OpenFile(fileName);
            // The callback must be set before the first Next so reads cross sector and segment
            // borders through fileInfo's segment list.
            disk.CallBack = NextSectorForRead;

            //////////////////////
            // ファイルを読み込み //
            //////////////////////
            byte[] tBuf = new byte[fileInfo.AllocateFileSize];
            // p is where the current line starts in tBuf and tPos is the end of the text written
            // so far.
            int    p = 0;
            int    tPos = 0;
            while (true)
            {
                // Lines come without their CR, LF or CR LF ending, and their bytes are not
                // decoded.
                byte[] data = InputLineBuffer();
                // Reading stops at the ESC end marker or at a line beginning with Ctrl-Z; empty
                // lines (length 0) are kept and become a bare CR LF.
                if (((data.Length != 0) && (data[0] == 0x1b)) || // ESC(途中EOF)
                     (data.Length != 0) && (data[0] == 0x1a))    // CTRL-Z(ファイルEOF)
                    break;
                // Moves p to the old end and tPos past the line plus CR LF: after "AB" tPos is 4,
                // so line "C" gives p = 4 and tPos = 7, with C at 4, CR at 5 and LF at 6.
                BufferResize(ref tBuf, tPos = (p = tPos) + data.Length + 2);
                Buffer.BlockCopy(data, 0, tBuf, p, data.Length);
                tBuf[tPos - 2] = 0x0d;               // CR
                tBuf[tPos - 1] = 0x0a;               // LF
            }
            // tBuf is cut back to the bytes actually written.
            Array.Resize(ref tBuf, tPos);

            // ファイルを書き出し
            File.WriteAllBytes(textFile, tBuf);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   テキストファイル入力(1)
        /// </summary>
        /// 
        /// <param name="fileName">ディレクトリ情報</param>
        /// --------------------------------------------------------------------
        private void OpenFile(string fileName)
        {
            // ファイルディスクリプタ取得
            fileInfo = _Dir(fileName);
            // segment and sector must be zero before the first NextSectorForRead or
            // NextSectorForWrite call, which index fileInfo.Sectors[segment].
            segment = 0;
            sector = 0;

            // ファイルが見つからない場合は例外とする
            if (fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));

            // 入力ファイルモード不正
            if ((fileInfo.Attribute & 0x80) != 0)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));

            // ファイル先頭位置セット
            disk.Cluster = fileInfo.StartSector[0];
            // Only the first segment's start is loaded here; the following sectors come through
            // the callback set by the caller.
            setTSS(ref disk);
            disk.Position = 0;
            // count, set just below to FileSize, is the byte budget that InputLineBuffer spends
            // one byte at a time; WriteBinary also opens files here and ignores it.
            DiskRead(ref disk);

            // 読み込みバイト数カウンタ
            count = fileInfo.FileSize;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   テキストファイル入力(2)
        ///   
        ///   1行分を読み込み、指定された文字コードで文字列に変換する。
        /// </summary>
        ///
        ///  <param name="kanji">漢字種別フラグ（true:Shift_JIS／false:Windows-1252）</param>
        /// 
        /// <returns>1行分の文字列</returns>
        /// --------------------------------------------------------------------
        private string InputLineText(bool kanji)
        {
            // Shift_JIS when kanji is true, otherwise Windows-1252; the bytes of the line are the
            // same either way.
            Encoding enc =
                    Encoding.GetEncoding((kanji) ? "Shift_JIS" : "Windows-1252");

            byte[] data = InputLineBuffer();
            // TrimEnd removes trailing spaces, tabs and other whitespace, but not the ESC end
            // marker.
            return enc.GetString(data).TrimEnd();
        }

       /// --------------------------------------------------------------------
        /// <summary>
        ///   テキストファイル入力(2)
        ///   
        ///   改行コードは変換せずに1文字ずつ読み込んで配列に格納する。
        ///   （この関数では文字コードは変換しない）
        /// </summary>
        /// 
        /// <returns>1行分のbyte配列</returns>
        /// --------------------------------------------------------------------
        private byte[] InputLineBuffer()
        {
            // The line grows one byte at a time; p is its length.
            byte[] data = new byte[0];
            int p = 0;

            while (true)
            {
                // count is already negative only when an earlier call ran out of bytes, so every
                // later call keeps returning the ESC marker.
                if (count < 0)
                    return new byte[]{0x1b};                     // 規定バイト数を超えた。ファイルが壊れている

                // Reads the byte under the cursor without moving it; the cursor moves only through
                // Next below.
                byte c = disk.Current;

                // An ESC byte in the data or running out of bytes ends the line: pending bytes are
                // returned first, and the marker comes on the next call.
                if ((c == 0x1b) || (--count < 0))
                    return ((data.Length == 0) ? new byte[]{0x1b} : data);
                // Next is skipped on the last byte so the cursor never steps past the file's last
                // sector, which would make NextSectorForRead move past the segment list.
                if (count > 0)
                    disk.Next();

                // A CR ends the line; if the next byte is LF it is used up too, so CR, LF and CR
                // LF each count as one line break.
                if (c == 0x0d)
                {
                    c = disk.Current;                        // 次のバイトも読む
                    if (c == 0x0a)
                    {
                        // Trace for a 3-byte file "AB" CR: A and B bring count to 1, the CR brings
                        // it to 0 without moving, the peek sees CR again, and "AB" is returned;
                        // the next call finds count falling to -1 and returns the ESC marker.
                        if (--count > 0)
                            disk.Next();
                    }
                    break;
                }
                else if (c == 0x0a)
                {
                    // A lone LF also ends the line, with nothing more read.
                    break;
                }
                else
                {
                    // Any other byte, including Ctrl-Z, is appended.
                    Array.Resize(ref data, p = p + 1);
                    data[p - 1] = c;
                }
            }

            return data;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   バイナリファイル入力
        /// 
        ///   バイナリファイルを読み込み、バイト配列格納して返す。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。絶対パスで指定</param>
        /// 
        /// <returns>バイナリファイルを格納したバイト配列</returns>
        /// --------------------------------------------------------------------
        public byte[] ReadBinary(string fileName)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名をチェック
            CheckPath(fileName);

            // CheckPath has already made this check, so it never throws here.
            if (!fileName.StartsWith("/"))
                throw new D77Exception(
                             string.Format(D77Msg.StartWithoutSeparator,
                                           DirSeparator, fileName));

            // 入力ファイルオープン
            OpenFile(fileName);
            // Binary reading uses the same segment-following callback as text reading.
            disk.CallBack = NextSectorForRead;

            // ファイルサイズ取得
            byte[] buf = new byte[fileInfo.FileSize];

            // Copies exactly FileSize bytes from the first segment onward; a zero-size file gives
            // an empty array without reading past the first sector.
            int i;
            // ファイル読み込み
            for (i = 0; i < fileInfo.FileSize; i++)
            {
                buf[i] = disk.Current;
                // No Next after the last byte, so the callback is never asked for a sector past
                // the file's last segment.
                if (i < fileInfo.FileSize - 1) disk.Next();
            }

            return buf;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   バイナリファイル入力
        /// 
        ///   バイナリファイルを読み込み、バイト配列格納して返す。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。絶対パスで指定</param>
        /// <param name="binaryFile">バイナリファイル名〔必須〕。フルパスで指定</param>
        /// --------------------------------------------------------------------
        public void ReadBinary(string fileName, string binaryFile)
        {
            // The whole file is held in memory before it is written to the host file.
            byte[] buf = ReadBinary(fileName);
            File.WriteAllBytes(binaryFile, buf);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   バイナリファイル入力
        ///   
        ///   S-Formatなら変換して読み込む
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        /// <param name="binaryFile">ファイル名</param>
        /// <param name="format">0:S-Format</param>
        /// --------------------------------------------------------------------
        public void ReadBinary(string fileName, string binaryFile, int format)
        {
            // Format 0 writes Motorola S-records through FileUtility with offset and start of 0,
            // using the OS-9 path as the record name; any other value writes the raw bytes.
            if (format == 0)
            {
                byte[] buf = ReadBinary(fileName);
                Common.FileUtility.WriteMotorolaS(binaryFile, buf, 0, 0, fileName);
            }
            else
            {
                ReadBinary(fileName, binaryFile);
            }
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   テキストファイル出力
        ///   
        ///   引数で渡された配列を改行付きでコピーして書き込む。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。絶対パスで指定</param>
        /// <param name="text">出力テキスト</param>
        /// --------------------------------------------------------------------
        public void WriteText(string fileName, string[] text)
        {
            // テキスト生成
            int pos = 0;
            // Starting size is the text size plus one byte per line for the CR; BufferResize below
            // grows the buffer if an encoded line turns out longer.
            byte[] buf = new byte[GetTextSize(text) + text.Length];
            foreach(string str in text)
            {
                // A line that is exactly Ctrl-Z ends the text, and that line and all after it are
                // dropped.
                if (str.Equals("\x1a"))
                    break;

                // Each line is encoded as ASCII and ended with CR only: "AB" and "C" become 41 42
                // 0D 43 0D, 5 bytes.
                byte[] data = Common.Encode.Str2Bin(str, Common.Encode.Encoding.ASCII);
                int p   = pos;
                int len = data.Length + 1;
                BufferResize(ref buf, p + len);
                // len - 1 is data.Length, so the copy leaves the CR slot at pos - 1 for the next
                // statements.
                Buffer.BlockCopy(data, 0, buf, p, len-1);
                pos += data.Length + 1;
                buf[pos - 1] = 0x0d;
            }
            // Cut to the bytes written, dropping any room left by a Ctrl-Z stop.
            Array.Resize(ref buf, pos);

            // テキストファイル書き込み
            WriteBinary(fileName, buf);

            // WriteBinary creates the file with attribute 0x0B; text files are then set to 0x0F,
            // which Attr accepts because neither value has the directory bit.
            Attr(fileName, (byte)0x0F);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   テキストファイル出力
        /// 
        ///   テキストファイルをこのクラスで扱いやすい配列に格納したのち、
        ///   OS-9ファイルに書き込むメソッドを再度呼び出す。
        /// </summary>
        ///
        /// <param name="fileName">OS-9ファイル名〔必須〕。絶対パスで指定</param>
        /// <param name="textFile">テキストファイル</param>
        /// --------------------------------------------------------------------
        public void WriteText(string fileName, string textFile)
        {
            // テキストファイル読み込み
            string[] text = Common.FileUtility.ReadText(textFile, Common.Encode.Encoding.ASCII);

            // テキスト書き出し
            WriteText(fileName, text);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   バイナリファイル出力
        ///   
        ///   パラメタで与えられたバイト配列をファイルに書き出す
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。絶対パスで指定</param>
        /// <param name="binary">書き込むバイナリのデータ配列</param>
        /// --------------------------------------------------------------------
        public void WriteBinary(string fileName, byte[] binary)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名チェック
            CheckPath(fileName);

            // ファイルアロケート
            AllocateFile(fileName, 0x0B, binary.Length);

            // ゼロサイズならアロケートするだけで終了
            if (binary.Length == 0)
            {
                // A zero-length file gets a descriptor and a directory entry but no data segment,
                // so OpenFile, which reads StartSector[0], is skipped and fileInfo is just
                // refreshed.
                fileInfo = _Dir(fileName);
                return;
            }


            // 出力ファイルオープン
            OpenFile(fileName);
            // OpenFile looks the new file up again so fileInfo carries the segment list
            // AllocateFile just built; NextSectorForWrite writes each full sector and moves to the
            // next one.
            disk.CallBack = NextSectorForWrite;
            // The sector OpenFile loaded is cleared before filling, the same step
            // NextSectorForWrite takes for every later sector.
            disk.Clear();

            // ファイル書き込み
            for (int i = 0; i < binary.Length; i++)
            {
                // SetVal(byte) writes at the cursor; Next then moves the cursor on and crosses
                // sector borders through the write callback.
                disk.SetVal(binary[i]);

                // No Next after the last byte, so the sector holding it is never written by the
                // callback.
                if (i < binary.Length - 1) disk.Next();
            }

            // Writes the last, possibly partly filled, sector that the callback never reached.
            DiskWrite(disk);
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   バイナリファイル出力
        ///   
        ///   バイナリファイルをこのクラスで扱いやすい配列に格納したのち、
        ///   OS-9ファイルに書き込むメソッドを再度呼び出す。
        /// </summary>
        ///
        /// <param name="fileName">OS-9ファイル名〔必須〕。絶対パスで指定</param>
        /// <param name="binaryFile">バイナリファイル</param>
        /// --------------------------------------------------------------------
        public void WriteBinary(string fileName, string binaryFile)
        {
            // ファイルからバイナリ取得
            byte[] binary = File.ReadAllBytes(binaryFile);

            // OS-9ファイル書き込み
            WriteBinary(fileName, binary);
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   バイナリファイル出力
        ///   
        ///   引数で与えられたファイルがS-Formatなら変換して書き込む。
        /// </summary>
        ///
        /// <param name="fileName">OS-9ファイル名〔必須〕。絶対パスで指定</param>
        /// <param name="binaryFile">バイナリファイル</param>
        /// <param name="format">0:S-Format</param>
        /// --------------------------------------------------------------------
        public void WriteBinary(string fileName, string binaryFile, int format)
        {
            if (format == 0)
            {
                // 読み込んだBASE:STARTは使用しない
                int offset = 0;
                int start = 0;
                string name = "";
                // ReadMotorolaS fills offset, start and name, but only the data bytes are stored;
                // the load address is not kept on the OS-9 disk.
                byte[] buf = Common.FileUtility.ReadMotorolaS(binaryFile, ref offset, ref start, ref name);

                // OS-9ファイル書き込み
                WriteBinary(fileName, buf);
            }
            else
            {
                // Any format other than 0 copies the host file byte for byte.
                WriteBinary(fileName, binaryFile);
            }
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディレクトリ生成
        ///   
        ///   指定されたディレクトリ名にてディレクトリを生成する。
        /// </summary>
        /// 
        /// <param name="fileName">ディレクトリ名〔必須〕。フルパスで指定</param>
        /// --------------------------------------------------------------------
        public void MakDir(string fileName)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名チェック
            CheckPath(fileName);

            // ファイルアロケート
            AllocateFile(fileName, 0xBF, 64);

            // ディレクトリ情報を取得
            string path = fileName.Substring(0, fileName.LastIndexOf('/'));
            // The parent's descriptor sector is needed for the new directory's ".." entry; the
            // parent is sure to exist because AllocateFile has already checked it.
            fileInfo = _Dir(path);
            int parentFdSector = fileInfo.FdSector;
            // Looked up again to get the new directory's descriptor sector and the one data sector
            // AllocateFile gave it for the 64-byte size.
            fileInfo = _Dir(fileName);


            // ファイルヘッダ領域作成
            disk.Cluster = fileInfo.StartSector[0];
            setTSS(ref disk);
            disk.Position = 0;
            DiskRead(ref disk);

            // レコード内容をクリア
            for (int i = 0; i < 64; i++)
                disk.SetVal(i, 0);

            // ディレクトリ
            disk.SetVal(0x2E);
            disk.SetVal(1, 0xAE);
            // Three big-endian bytes, where the byte cast keeps only the low 8 bits: parent sector
            // 291 (0x123) gives 0, 1 and 0x23.
            disk.SetVal(29, (byte)(parentFdSector / 65536));
            disk.SetVal(30, (byte)(parentFdSector / 256));
            disk.SetVal(31, (byte)parentFdSector);
            disk.SetVal(32, 0xAE);
            // "." points to the directory's own descriptor, so walking up from it finds the
            // directory itself.
            disk.SetVal(61, (byte)(fileInfo.FdSector / 65536));
            disk.SetVal(62, (byte)(fileInfo.FdSector / 256));
            disk.SetVal(63, (byte)fileInfo.FdSector);

            // Writes the sector; the two entries fill exactly the 64 bytes set as the file size,
            // which GetDir skips in the first segment.
            DiskWrite(disk);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイルアロケーション
        ///   
        ///   ファイルディスクリプタ、アロケーションマップ、ディレクトリ情報の順番で更新する。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。絶対パスで指定</param>
        /// <param name="attr">属性</param>
        /// <param name="fileSize">ファイルサイズ</param>
        /// --------------------------------------------------------------------
        private void AllocateFile(string fileName, byte attr, int fileSize)
        {
            // ファイルが存在しているかチェック
            fileInfo = _Dir(fileName);
            // An existing name stops the call before anything is allocated.
            if (fileInfo != null)
                throw new D77Exception(
                        string.Format(D77Msg.FileAlreadyExists, fileName));

            // 親ディレクトリとファイル名はセクタを割り当てる前にチェックする
            string path = fileName.Substring(0, fileName.LastIndexOf('/'));
            // fileInfo now holds the parent directory and must stay that way: SearchDirectory
            // later reads fileInfo's segments, size and descriptor to find a free entry.
            fileInfo = _Dir(path);
            if (fileInfo == null || (fileInfo.Attribute & 0x80) == 0)
                throw new D77Exception(string.Format(D77Msg.PathNotFound, path + "/"));
            // Nothing is written to disk until the descriptor write at 1255, so a bad name here,
            // or a DiskFull or segment-overflow error in the loop below, leaves the disk
            // unchanged.
            byte[] b = CheckFileName(fileName);                          // 先に終端文字付きの文字列を用意


            // アロケート所要セクタ数計算
            int nsectors = (int)(Math.Ceiling(fileSize / 256.0));

            // 各変数初期化
            int allocated       = 0;	  // 実際にアロケートされたセクタ数
            // segments counts 5-byte segment entries written into the descriptor.
            int segments        = 0;	  // セグメント数
            // headSector is the descriptor's own sector, taken from the bitmap before the data
            // sectors.
            int headSector      = 0;	  // ヘッダセクタ番号
            // Set by AllocateSectors to the first sector of each run it finds.
            int allocationStart = 0;      // アロケート開始セクタ番号

            // アロケートマップ取得
            byte[] mapBuf = readAllocationMap();

            // ファイルフィードヘッダ用セクタのアロケートを試みる
            if (AllocateSectors(ref mapBuf, ref headSector, 1) == 0)
                throw new D77Exception(D77Msg.DiskFull);


            /// ///////////////
            // ファイルフィード //
            /// /////////////// 
            disk.Cluster = headSector;
            // The read sector is cleared at once, so only its location matters.
            setTSS(ref disk);
            disk.Position = 0;
            DiskRead(ref disk);

            // 前処理
            disk.Clear();												//バッファを初期化

            // ファイル属性
            disk.SetVal(attr);	// 属性
            // Owner is always 0 for new files; Attr can change it later.
            disk.SetVal(1, 0);	// 所有者ID
            disk.SetVal(2, 0);

            // ファイルサイズ
            disk.SetVal(9, (byte)(fileSize / 16777216));
            disk.SetVal(10, (byte)(fileSize / 65536));
            disk.SetVal(11, (byte)(fileSize / 256));
            disk.SetVal(12, (byte)fileSize);

            // ファイル更新日
            DateTime now = DateTime.Now;
            // Two-digit year, month, day, hour and minute go in bytes 3-7 as the update date;
            // GetFileDate reads them back with years under 80 taken as 20xx.
            disk.SetVal(3, byte.Parse(now.ToString("yy")));
            disk.SetVal(4, byte.Parse(now.ToString("MM")));
            disk.SetVal(5, byte.Parse(now.ToString("dd")));
            disk.SetVal(6, byte.Parse(now.ToString("HH")));
            disk.SetVal(7, byte.Parse(now.ToString("mm")));

            // ファイル作成日
            disk.SetVal(13, byte.Parse(now.ToString("yy")));
            // The creation date holds only year, month and day in bytes 13-15, matching
            // GetFileDate's date-only case for offset 13.
            disk.SetVal(14, byte.Parse(now.ToString("MM")));
            disk.SetVal(15, byte.Parse(now.ToString("dd")));

            // セクタ割当て部分
            segments = 0;
            // The sector count is the size rounded up to 256 bytes, so 300 bytes need 2 sectors
            // and 0 bytes give no segment at all.
            while (nsectors > 0)
            {
                // Each pass takes the first free run long enough for what remains, or else the
                // longest run: needing 5 sectors with free runs of 3 and then 4, the first pass
                // takes the 4-run, and the second finds the 3-run first and takes 1 sector from
                // it.
                allocated = AllocateSectors(ref mapBuf, ref allocationStart, nsectors);
                if (allocated == 0)
                    throw new D77Exception(D77Msg.DiskFull);

                // ファイルフィードに登録
                disk.SetVal(16 + segments * 5, (byte)(allocationStart / 65536));
                disk.SetVal(17 + segments * 5, (byte)(allocationStart / 256));
                disk.SetVal(18 + segments * 5, (byte)allocationStart);
                disk.SetVal(19 + segments * 5, (byte)(allocated / 256));
                disk.SetVal(20 + segments * 5, (byte)allocated);

                // The check below throws once the count reaches 48, so a finished file has at most
                // 47 segments, all within the 256-byte descriptor.
                nsectors -= allocated;

                // ファイルフィードに入りきらない場合は、ここで終了
                if (++segments >= 48)
                    throw new D77Exception(string.Format(D77Msg.FileExtentOverFlow, fileName));
            }
            // Byte 8 holds the segment count that GetDir reports as Segments.
            disk.SetVal(8, (byte)segments);		// セグメント数をセット

            // The order matters: the map is written before SearchDirectory, which may allocate a
            // new directory sector by reading the map back from disk and must see the sectors just
            // taken for this file.
            DiskWrite(disk);			// ファイルフィードを更新


            /// /////////////////
            // アロケーションマップ //
            /// ///////////////// 
            writeAllocationMap(mapBuf);


            /// ///////////////////////////////////
            // ディレクトリエントリ(親ディレクトリ) //
            /// ///////////////////////////////////

            // 空き領域検索
            int dirSize = SearchDirectory(fileInfo, ref disk);

            // クリア前処理
            for (int i = 0; i < 32; i++) disk.SetVal(i, 0);

            // ファイルフィールド登録
            Buffer.BlockCopy(b, 0, disk.Buffer, disk.Position, b.Length);
            // The new entry, cleared over 32 bytes and holding the name from CheckFileName, gets
            // the descriptor sector in bytes 29-31, where GetDir looks for it.
            disk.SetVal(29, (byte)(headSector / 65536));
            disk.SetVal(30, (byte)(headSector / 256));
            disk.SetVal(31, (byte)headSector);

            // The directory sector the entry sits in is written, whether it is an old sector or
            // one SearchDirectory just added.
            DiskWrite(disk);

            // 確保宣言をしたためファイル情報サイズを調整する
            if (fileInfo.FileSize != dirSize)
            {
                // This runs only when the entry landed past the parent's recorded size; the parent
                // descriptor's size bytes 9-12 then grow by 32 so GetDir reads the new entry.
                disk.Cluster = fileInfo.FdSector;
                setTSS(ref disk);
                disk.Position = 0;
                DiskRead(ref disk);
                disk.SetVal(9, (byte)(dirSize / 16777216));
                disk.SetVal(10, (byte)(dirSize / 65536));
                disk.SetVal(11, (byte)(dirSize / 256));
                disk.SetVal(12, (byte)dirSize);
                DiskWrite(disk);
            }
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   サブディレクトリ削除
        /// 
        ///   ファイルが存在していた場合はディレクトリ情報を無効にする。
        ///   削除するファイルはサブディレクトリでなければならない
        /// </summary>
        /// 
        /// <param name="fileName">ディレクトリ名〔必須〕。フルパスで指定</param>
        /// --------------------------------------------------------------------
        public void DelDir(string fileName)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名をチェック
            CheckPath(fileName);


            // ファイルディスクリプタ取得
            fileInfo = _Dir(fileName);

            // ファイルが見つからない場合は例外とする
            if (fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            if ((fileInfo.Attribute & 0x80) == 0)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));


            // ディレクトリ内にファイルが存在しているか確認。ある場合はエラー
            if (Dir(fileName + "/*").Length != 0)
                throw new D77Exception(D77Msg.DirectoryNotFull);

            // ディレクトリ削除
            _Del();
        }




        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイル削除
        /// 
        ///   ファイルが存在していた場合はディレクトリ情報を無効にする。
        ///   削除するのはファイルのみ
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        /// --------------------------------------------------------------------
        public void Del(string fileName)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名をチェック
            CheckPath(fileName);


            // ファイルディスクリプタ取得
            fileInfo = _Dir(fileName);

            // ファイルが見つからない場合は例外とする
            if (fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));

            // ディレクトリモード不正
            if ((fileInfo.Attribute & 0x80) != 0)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));


            // 実削除処理
            _Del();
        }


	    /// --------------------------------------------------------------------
        /// <summary>
        ///   削除概要メソッド
        /// 
        ///   ファイルディスクリプタに存在しているファイルを削除し、
        ///   ディレクトリ情報及びアロケーションマップを更新する。
        /// </summary>
        /// --------------------------------------------------------------------
        private void _Del()
        {
            // ディレクトリエントリクリア
            disk.Cluster = fileInfo.DirSector;
            // DirSector and DirPosition, recorded by GetDir, point straight at the parent's entry,
            // so no search is needed.
            setTSS(ref disk);
            disk.Position = fileInfo.DirPosition;
            DiskRead(ref disk);

            // Only the first byte of the entry is zeroed, which is enough for GetDir and
            // SearchDirectory to treat the slot as free; the data sectors keep their contents.
            disk.SetVal(0x00);
            DiskWrite(disk);


            // アロケートマップ取得
            byte[] mapBuf = readAllocationMap();

            // ファイル本体使用アロケートマップをクリア
            ClearAllocationMap(ref mapBuf, fileInfo.FdSector);

            // ファイルフィールド解析
            for (int i = 0; i < fileInfo.Sectors.Length; i++)
            {
                // Frees every sector of each segment; with StartSector {40, 90} and Sectors {3, 1}
                // it clears sectors 40, 41, 42 and 90, after the descriptor sector cleared above.
                for (int j = 0; j < fileInfo.Sectors[i]; j++)
                    ClearAllocationMap(ref mapBuf, fileInfo.StartSector[i] + j);
            }

            // アロケートマップ書き込み
            writeAllocationMap(mapBuf);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイルリネーム
        ///   
        ///   指定されたファイル名にてファイル名がリネームされているか確認し、
        ///   リネームされてる場合はディレクトリ情報をリネームする。
        /// </summary>
        /// 
        /// <param name="oldName">ファイル名〔必須〕。フルパスで指定</param>
        /// <param name="newName">ファイル名〔必須〕。フルパスで指定</param>
        /// --------------------------------------------------------------------
        public void Rename(string oldName, string newName)
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // ファイル名をチェック
            CheckPath(oldName);


            // ファイルディスクリプタ取得
            fileInfo = _Dir(oldName);

            // ファイルが見つからない場合は例外とする
            if (fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, oldName));

            // フルパス以外の指定された場合はリネーム元と同じディレクトリにする
            if (!newName.Contains("/"))
            {
                // A bare new name goes into the old file's directory: "/DIR/A" renamed to "B"
                // becomes "/DIR/B".
                newName = fileInfo.Path + newName;
            }

            // The full new name must pass the same path checks as the old one.
            CheckPath(newName);

            // ディレクトリに同名ファイル存在チェック
            if (_Dir(newName) != null)
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, newName));

            // 親ディレクトリがそれぞれで違っていたら処理を行わない
            if (!(oldName.Substring(0, oldName.LastIndexOf('/') + 1).ToUpper().Equals(
                  newName.Substring(0, newName.LastIndexOf('/') + 1).ToUpper())))
                throw new D77Exception(string.Format(D77Msg.DirectoryUnmatch, newName));

            // The directory compare just above ignores case, so only renames inside one directory
            // get here; the new name is validated and flagged with bit 7 before the entry is
            // changed.
            byte[] b = CheckFileName(newName);				// 先に終端文字付きの文字列を用意

            // The entry is rewritten in place in the parent directory sector.
            disk.Cluster = fileInfo.DirSector;				// ディレクトリを取得
            setTSS(ref disk);

            DiskRead(ref disk);
            // Only the name bytes are replaced; old bytes after a shorter new name stay but are
            // ignored, because GetFileName stops at the flagged byte, and the descriptor sector in
            // bytes 29-31 is kept.
            Buffer.BlockCopy(b, 0, disk.Buffer, fileInfo.DirPosition, b.Length);
            DiskWrite(disk);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスクディレクトリ
        ///   
        ///   指定したディスクに存在するファイル情報をFileInfo配列に格納して返す。
        ///   サブディレクトリのパスを含むこともできる。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        ///
        /// <returns>ファイル情報を格納したFileInfo配列</returns>
        /// --------------------------------------------------------------------
        public FileInfo[] Dir(string fileName)
        {
            // Mode -1 matches both files and directories, and no directory contents are added
            // beyond what the pattern matches.
            return Dir(fileName, -1, false);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスクディレクトリ
        ///   
        ///   指定したディスクに存在するファイル情報をFileInfo配列に
        ///   格納して返す。サブディレクトリのパスを含むこともできる。
        ///   属性情報とサブディレクトリの表示オプションを追加。
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名</param>
        /// <param name="mode">属性</param>
        /// <param name="getSubDir">サブディレクトリフラグ</param>
        ///
        /// <returns>ファイル情報を格納したFileInfo配列</returns>
        /// --------------------------------------------------------------------
        public FileInfo[] Dir(string fileName, int mode, bool getSubDir)
        {
            // Results are collected in one array that grows one element at a time.
            FileInfo[] info = new FileInfo[0];

            string dirPattern, namePattern;
            // A pattern with no "/" matches the name in every directory.
            if (!fileName.Contains('/'))
            {
                // / が含まれていない場合は全ディレクトリを対象とする
                dirPattern = "^.*$";
                namePattern = RegexCnv(fileName);
            }
            else
            {
                // / が含まれている場合
                // 親検索用にワイルドカードの正規表現変換して情報を格納
                dirPattern = RegexCnv(fileName.Substring(0, fileName.LastIndexOf('/') + 1));
                // The pattern splits at the last "/": "/SUB/A*" gives directory pattern "/SUB/"
                // and name pattern "A*", both turned into regular expressions by RegexCnv and
                // matched ignoring case against Path and FileName.
                namePattern = RegexCnv(fileName.Substring(fileName.LastIndexOf('/') + 1));
            }

            // ディレクトリ情報検索
            foreach (FileInfo file in Dir())
            {
                // 親ファイル名と、相対ファイルを正規表現文字列を利用して絞り込む
                if (Regex.IsMatch(file.Path, dirPattern, RegexOptions.IgnoreCase) &&
                     Regex.IsMatch(file.FileName, namePattern, RegexOptions.IgnoreCase))
                {
                    // ファイルタイプ指定
                    // （mode：-1 両方／属性が一致しないファイルは除く）
                    if ((mode == 0 && (file.Attribute & 0x80) == 0) ||
                        (mode == 1 && (file.Attribute & 0x80) != 0) ||
                        (mode != 0 && mode != 1))
                    {
                        // Mode 0 keeps only files, 1 keeps only directories and any other value
                        // keeps both; Contains uses FileInfo.Equals, so an entry reached twice is
                        // added once.
                        if (!info.Contains(file))
                        {
                            Array.Resize(ref info, info.Length + 1);
                            info[info.Length - 1] = file;
                        }
                    }
                    // サブ ディレクトリ表示のために下位検索再帰呼び出し
                    if (((file.Attribute & 0x80) != 0) && getSubDir)
                    {
                        foreach (FileInfo subFile in Dir(file.Path + file.FileName + "/*", mode, true) )
                        {
                            // 重複データを避ける
                            if (!info.Contains(subFile))
                            {
                                Array.Resize(ref info, info.Length + 1);
                                info[info.Length - 1] = subFile;
                            }
                        }
                    }
                }
            }

            // Entries keep the order of the tree walk, with recursion results added after the
            // directory that led to them.
            return info;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスクディレクトリ
        ///   
        ///   ルートディレクトリ以下に存在する全ファイルの情報を
        ///   FileInfo配列に格納して返す。
        /// </summary>
        ///
        /// <returns>ファイル情報を格納したFileInfo配列</returns>
        /// --------------------------------------------------------------------
        public FileInfo[] Dir()
        {
            // OS-9ディスクでなければ例外とする
            CheckDisk();

            // Reading VolumeInfo here also refreshes volumeInfo, which the lines below read
            // directly; the root descriptor is loaded into the shared buffer.
            disk.Cluster = VolumeInfo.RootFdSector;
            setTSS(ref disk);
            disk.Position = 0;
            DiskRead(ref disk);

            // 最上位ディレクトリディスクリプタエリアを仮設定
            FileInfo[] info = new FileInfo[1];
            // Gets every entry below the root, since GetDir recurses into each subdirectory it
            // finds.
            FileInfo[] subFiles = GetFdSector(volumeInfo.RootFdSector, "/");

            // 最上位ディレクトリ初期化
            info[0] = new FileInfo();
            // The root has an empty FileName and Path "/", and both directory fields are 0 because
            // no parent entry points to it.
            info[0].FileName = "";
            info[0].Path = "/";
            info[0].FdSector = volumeInfo.RootFdSector;
            info[0].DirSector = 0;
            info[0].DirPosition = 0;
            info[0].Attribute = disk.GetVal(0);
            info[0].OwnerId = disk.GetVal(1) * 256 + disk.GetVal(2);
            info[0].Segments = disk.GetVal(8);
            // 32-bit big-endian size from bytes 9-12, written as 65536*256 for the top byte.
            info[0].FileSize = disk.GetVal(9) * 65536 * 256 + disk.GetVal(10) * 65536
                             + disk.GetVal(11) * 256 + disk.GetVal(12);
            info[0].CreateDate = GetFileDate(disk, 13);
            info[0].UpdateDate = GetFileDate(disk, 3);
            info[0].AllocateFileSize = 0;
            // GetVal offsets count from Position, so setting it to 16 makes GetVal(0) to GetVal(4)
            // read the first segment entry.
            disk.Position = 16;
            int sector = disk.GetVal(0) * 65536 + disk.GetVal(1) * 256
                       + disk.GetVal(2);
            int sectors = disk.GetVal(3) * 256 + disk.GetVal(4);
            int pos = 0;
            // Segments are read until one with a zero count; Foward(5) moves to the next 5-byte
            // entry.
            while (sectors != 0)
            {
                Array.Resize(ref info[0].StartSector, pos = pos + 1);
                Array.Resize(ref info[0].Sectors, pos);
                info[0].StartSector[pos - 1] = sector;
                info[0].Sectors[pos - 1] = sectors;
                info[0].AllocateFileSize += sectors * 256;
                disk.Foward(5);
                sector = disk.GetVal(0) * 65536 + disk.GetVal(1) * 256
                       + disk.GetVal(2);
                sectors = disk.GetVal(3) * 256 + disk.GetVal(4);
            }
            // The root entry comes first, then everything GetFdSector returned.
            pos = info.Length;
            Array.Resize(ref info, pos + subFiles.Length);
            Array.Copy(subFiles, 0, info, pos, subFiles.Length);
            return info;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスクディレクトリ
        ///   
        ///   指定したディレクトリに存在するファイル情報をFileInfoクラスに
        ///   格納して返す。
        /// </summary>
        ///
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        /// 
        /// <returns>ファイル情報を格納したFileInfoクラス</returns>
        /// --------------------------------------------------------------------
        private FileInfo _Dir(string fileName)
        {
            // ファイル名にワイルドカードが含まれていたら処理を抜ける
            if (fileName.Contains("*") || fileName.Contains("?"))
                return null;

            // ディレクトリ検索
            FileInfo[] info = Dir(fileName);
            // Wildcard names were turned away above, so this is an exact lookup.
            if (info.Length == 0)
                return null;
            // Two or more matches for one exact name is treated as a broken file system and throws
            // rather than guessing.
            if (info.Length > 1)
                throw new D77Exception(
                        string.Format(D77Msg.BadFileDescriptor, fileName));
            // The single match; callers get null for a missing name and must check it.
            return info[0];
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイルディスクリプタを取得するメソッド
        /// </summary>
        /// 
        /// <param name="fdsec">１つ上のディレクトリのファイルディスクリプタ</param>
        /// <param name="path">１つ上のディレクトリのパス</param>
        /// 
        /// <returns>ファイル情報を格納したFileInfo配列</returns>
        /// --------------------------------------------------------------------
        private FileInfo[] GetFdSector(int fdsec, string path)
        {
            // Collects the entries of every segment of one directory.
            FileInfo[] info = new FileInfo[0];
            int sector, sectors;
            int size;
            bool isFirstSegment = true;
            // A local buffer, so recursive calls from GetDir don't disturb each other's cursors or
            // the shared disk buffer.
            DiskIO fd = new DiskIO();

            fd.Cluster = fdsec;
            setTSS(ref fd);
            fd.Position = 0;
            DiskRead(ref fd);

            // ディレクトリの場合のファイルサイズを取得
            fd.Position = 9;
            // The directory's size in bytes limits how many entries GetDir reads, because space
            // past it may hold old data.
            size = fd.GetVal(0) * 65536 * 256
                 + fd.GetVal(1) * 65536 + fd.GetVal(2) * 256 + fd.GetVal(3);

            fd.Position = 16;
            sector = fd.GetVal(0) * 65536 + fd.GetVal(1) * 256 + fd.GetVal(2);
            sectors = fd.GetVal(3) * 256 + fd.GetVal(4);
            // GetDir runs once per segment, and the loop ends at the first segment entry with a
            // zero count.
            do
            {
                // Only the first segment starts with "." and "..", so only that call skips them.
                FileInfo[] files = GetDir(sector, sectors, size, path, isFirstSegment);
                int pos = info.Length;
                Array.Resize(ref info, pos + files.Length);
                Array.Copy(files, 0, info, pos, files.Length);
                // The size still to read shrinks by each segment's bytes: size 576 with a 2-sector
                // first segment lets GetDir read 14 entries (16 slots less 2), and leaves 64
                // bytes, 2 entries, for the next segment.
                size -= sectors * 256;
                fd.Foward(5);
                sector = fd.GetVal(0) * 65536 + fd.GetVal(1) * 256
                       + fd.GetVal(2);
                sectors = fd.GetVal(3) * 256 + fd.GetVal(4);
                isFirstSegment = false;
            }
            while (sectors > 0);
            return info;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   サブディレクトリのディスクリプタを取得するメソッド
        /// </summary>
        /// 
        /// <param name="start">ディレクトリのFdSectorセクタ位置</param>
        /// <param name="sectors">ディレクトリのFdSectorセグメントのセクタ数</param>
        /// <param name="size">ディレクトリのファイルサイズ</param>
        /// <param name="path">１つ上のディレクトリのパス</param>
        /// <param name="isFirstSegment">先頭セグメントなら先頭の2エントリを読み飛ばす</param>
        /// 
        /// <returns>ファイル情報を格納したFileInfo配列</returns>
        /// --------------------------------------------------------------------
        private FileInfo[] GetDir(int start, int sectors, int size, string path, bool isFirstSegment)
        {
            // Builds entries for one directory segment, with the entries of any subdirectory
            // placed after that subdirectory's own entry.
            FileInfo[] info = new FileInfo[0];
            int pos = 0, entry = 0, segments = 0, startSector = 0, sectorCount = 0;
            // buf walks the directory entries and buf2 loads each entry's descriptor, so reading a
            // descriptor never moves the directory cursor.
            DiskIO buf = new DiskIO();
            DiskIO buf2 = new DiskIO();
            buf.Cluster = start;
            setTSS(ref buf);
            // The first segment starts at byte 64, past "." and "..".
            buf.Position = isFirstSegment ? 64 : 0;
            DiskRead(ref buf);
            // NextSector just moves to the following cluster, which works because a segment's
            // sectors are contiguous.
            buf.CallBack = NextSector;
            // Two limits apply: 8 entries per 256-byte sector in this segment, and the directory's
            // remaining size; both drop by the two skipped entries in the first segment.
            while (entry < sectors * 8 - (isFirstSegment ? 2 : 0)
                   && entry * 32 < size - (isFirstSegment ? 64 : 0))
            {
                // A first byte of 0x00 or 0xE5 marks a free entry, the same test SearchDirectory
                // uses.
                if (!buf.Current.Equals(0x00) && !buf.Current.Equals(0xE5))
                {
                    Array.Resize(ref info, pos = pos + 1);
                    info[pos - 1] = new FileInfo();
                    info[pos - 1].FileName = GetFileName(buf);// ファイル名取得
                    info[pos - 1].Path = path;
                    // Bytes 29-31 of the entry hold the descriptor sector big-endian; GetVal
                    // counts from the entry's start.
                    info[pos - 1].FdSector = buf.GetVal(29) * 65536 + buf.GetVal(30) * 256 + buf.GetVal(31); // ヘッダーセクタ
                    // Records where this entry sits so _Del and Rename can find it later.
                    info[pos - 1].DirSector = buf.Cluster;
                    info[pos - 1].DirPosition = buf.Position;
                    buf2.Cluster = info[pos - 1].FdSector;
                    setTSS(ref buf2);
                    buf2.Position = 0;
                    DiskRead(ref buf2);
                    info[pos - 1].Attribute = buf2.GetVal(0);
                    info[pos - 1].OwnerId = buf2.GetVal(1) * 256 + buf2.GetVal(2);
                    info[pos - 1].Segments = buf2.GetVal(8);
                    // Descriptor bytes 9-12 give the size; the creation date is read date-only
                    // from 13 and the update date with its time from 3.
                    info[pos - 1].FileSize = buf2.GetVal(9) * 65536 * 256 + buf2.GetVal(10)
                                           * 65536 + buf2.GetVal(11) * 256 + buf2.GetVal(12);
                    info[pos - 1].CreateDate = GetFileDate(buf2, 13);
                    info[pos - 1].UpdateDate = GetFileDate(buf2, 3);
                    info[pos - 1].AllocateFileSize = 0;
                    segments = 0;
                    // Descriptor segment entries start at byte 16, five bytes each.
                    buf2.Position = 16;
                    startSector = buf2.GetVal(0) * 65536 + buf2.GetVal(1) * 256
                             + buf2.GetVal(2);
                    sectorCount = buf2.GetVal(3) * 256 + buf2.GetVal(4);
                    // do-while adds the first segment even with a zero count, so StartSector and
                    // Sectors have at least one element for every entry built here.
                    do
                    {
                        Array.Resize(ref info[pos - 1].StartSector, segments = segments + 1);
                        Array.Resize(ref info[pos - 1].Sectors, segments);
                        info[pos - 1].StartSector[segments - 1] = startSector;
                        info[pos - 1].Sectors[segments - 1] = sectorCount;
                        info[pos - 1].AllocateFileSize += sectorCount * 256;
                        buf2.Foward(5);
                        startSector = buf2.GetVal(0) * 65536 + buf2.GetVal(1) * 256
                                 + buf2.GetVal(2);
                        sectorCount = buf2.GetVal(3) * 256 + buf2.GetVal(4);
                    }
                    while (sectorCount > 0);

                    // A directory entry is followed by its own contents, found through its
                    // descriptor with the path extended by its name.
                    if ((info[pos - 1].Attribute & 0x80) != 0)
                    {
                        FileInfo[] subFiles = GetFdSector(info[pos - 1].FdSector,
                                              path + info[pos - 1].FileName + "/");
                        // The array grows to hold the subtree after the current entry, and pos
                        // moves to the new end so the next entry is added after it.
                        Array.Resize(ref info, pos + subFiles.Length);
                        Array.Copy(subFiles, 0, info, pos, subFiles.Length);
                        pos = info.Length;
                    }
                }
                // Moves to the next 32-byte entry; crossing the sector end loads the next cluster
                // through NextSector.
                buf.Foward(0x20);
                entry++;
            }
            return info;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   終端文字付きファイル名取得
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名</param>
        /// 
        /// <returns>フィールドヘッダに記載する形式の終端文字付きファイル名</returns>
        /// --------------------------------------------------------------------
        private byte[] CheckFileName(string fileName)
        {
            // ファイル名の使用文字種をチェックする
            string name = fileName.Substring(fileName.LastIndexOf('/') + 1);
            // The name must start with a letter and use only A-Z, a-z, 0-9, '.' and '_', which
            // keeps the Shift_JIS encoding at one byte per character.
            if ( !char.IsLetter(name[0]) )
                throw new D77Exception(string.Format(
                          D77Msg.BadFileDescriptor, fileName));
            if (Regex.IsMatch(name, "[^A-Za-z0-9._]"))
                throw new D77Exception(
                             string.Format(D77Msg.BadFileDescriptor, fileName));

            // 文字セットにShift_JISを用いるのでエンコードする
            byte[] b = Encoding.GetEncoding("shift_jis").GetBytes(name);

            // 29バイトを超えたらエラー
            if (b.Length > 29)
                throw new D77Exception(string.Format(
                               D77Msg.BadFileDescriptor, fileName));

            // OS-9ファイル終端文字つける
            b[b.Length - 1] |= 0x80;

            // Returns the name with bit 7 set on its last byte, at most 29 bytes, ready to copy
            // into a directory entry: "ABC" becomes 41 42 C3.
            return b;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスクフィールドからファイル名を読み出す
        /// </summary>
        /// 
        /// <param name="d">ディスクバッファ</param>
        /// 
        /// <returns>ファイル名</returns>
        /// --------------------------------------------------------------------
        private string GetFileName(DiskIO d)
        {
            // OS-9ファイル名は最上位ビットを消す
            byte[] buf = new byte[29];
            // At most 29 bytes are read, the name field before the descriptor sector at 29-31.
            for (int i = 0; i < 29; i++)
            {
                byte c = d.GetVal(i);
                // Bit 7 is cleared from every byte, so the flagged last byte gives its plain
                // character.
                buf[i] = (byte)(c & 0x7F);
                // Stops after the flagged byte; unused slots stay zero and are trimmed off with
                // any trailing spaces on return.
                if ((c & 0x80) != 0) break;	// 0x80のビットが含まれていたら終了
            }

            // Shift_JISとしてデコードし、右側のNULと半角スペースは削除して返す
            return Encoding.GetEncoding("shift_jis").GetString(buf).TrimEnd('\0', ' ');
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスクフィールドからディスクの日時情報を読み出す
        /// </summary>
        /// 
        /// <param name="d">ディスクバッファ</param>
        /// <param name="offset">オフセット</param>
        /// 
        /// <returns>フィールドヘッダから解析した日時文字列</returns>
        /// --------------------------------------------------------------------
        private string GetFileDate(DiskIO d, int offset)
        {
            DateTime date;

            // 日時フィールドから日付部分を取得
            string buf;
            // Two-digit years from 80 up are taken as 19xx and lower ones as 20xx: 79 gives
            // "2079"'s prefix "20", 80 gives "19".
            if (d.GetVal(offset) >= 80)
                buf = "19" + d.GetVal(offset).ToString("D2");
            else
                buf = "20" + d.GetVal(offset).ToString("D2");

            // 時刻フォーマットに落とし込む
            if (offset == 13)
            {
                // 時刻なしの場合
                buf = string.Format("{0}/{1}/{2} 00:00:00",
                                    buf,
                                    d.GetVal(offset + 1).ToString("D2"),
                                    d.GetVal(offset + 2).ToString("D2"));
            }
            else
            {
                // 日付情報と共にあるパターン
                buf = string.Format("{0}/{1}/{2} {3}:{4}:00",
                                    buf,
                                    d.GetVal(offset + 1).ToString("D2"),
                                    d.GetVal(offset + 2).ToString("D2"),
                                    d.GetVal(offset + 3).ToString("D2"),
                                    d.GetVal(offset + 4).ToString("D2"));
            }

            // 書式を確認して文字列に返す
            if (!DateTime.TryParse(buf, out date))
                date = DateTime.Parse("1982/04/01 00:00:00");

            // The date is parsed and formatted with the current culture, so the returned text
            // depends on it; Attr parses these strings back with the same culture, and values that
            // don't form a valid date fall back to the fixed date above.
            return date.ToString();
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイル容量を考慮して、ディレクトリ空き領域検索
        /// </summary>
        /// 
        /// <param name="info">ファイル情報</param>
        /// <param name="d">ディスクバッファ</param>
        /// 
        /// <returns>ディレクトリの新しいファイルサイズ</returns>
        /// --------------------------------------------------------------------
        private int SearchDirectory(FileInfo info, ref DiskIO d)
        {
            // Leaves d on a free 32-byte entry in the parent (the fileInfo set by AllocateFile)
            // and returns the parent's size after adding it.
            int dirSize = 0;									// 取得VALUE宣言

            // ファイルサイズ初期化
            sector = 0;
            // Reset because NextSectorForRead uses these with fileInfo's, here the parent's,
            // segment lists.
            segment = 0;

            d.Cluster = fileInfo.StartSector[0];
            setTSS(ref d);
            d.Position = 0;
            DiskRead(ref d);
            // Moving through the parent directory uses the file-reading callback, so it follows
            // the directory's segments.
            d.CallBack = NextSectorForRead;
            // Entries are checked only within the recorded size, starting from byte 0, so "." and
            // ".." are checked too but are never free.
            while (dirSize < info.FileSize)
            {
                // 空き領域
                if (d.Current.Equals(0x00) || d.Current.Equals(0xE5))
                    return info.FileSize;
                // dirSize counts the bytes checked so far.
                dirSize += 0x20;
                if (dirSize < info.FileSize)
                {
                    // The last recorded entry is not stepped past, so when the loop ends the
                    // cursor is on that entry.
                    d.Foward(0x20);							// 32バイト先にシーク
                }
            }

            // 現在の割当てサイズと使っているサイズを比較して、同一なら新規セクタ
            // 割当てサイズが超えていたら、修正して32バイト進める
            if (fileInfo.FileSize < fileInfo.AllocateFileSize)
            {
                // Room left in the allocated sectors: size 64 with 256 allocated ends the loop
                // with the cursor at 32, moves to 64 and returns 96.
                d.Foward(0x20);
                return dirSize + 0x20;
            }

            // ファイル情報をdiskに読む
            DiskIO d2 = new DiskIO();
            // Otherwise the parent needs a new sector, and its descriptor is loaded so a segment
            // can be added.
            d2.Cluster = fileInfo.FdSector;
            setTSS(ref d2);
            DiskRead(ref d2);

            // アロケーションマップを取得
            byte[] mapBuf = readAllocationMap();

            // ディレクトリエントリを追加するための領域の獲得
            if (AllocateSectors(ref mapBuf, ref sector, 1) == 0)
                throw new D77Exception(D77Msg.DiskFull);

            // フィールド追加部
            d2.Position = 16 + fileInfo.Sectors.Length * 5;
            // The new one-sector segment goes in the entry after the last known one, at 16 + 5 ×
            // number of segments, and its count is 1.
            d2.SetVal((byte)(sector / 65536));
            d2.SetVal(1, (byte)(sector / 256));
            d2.SetVal(2, (byte)sector);
            d2.SetVal(3, 0x00);
            d2.SetVal(4, 0x01);
            DiskWrite(d2);

            // The map is written here as well, since AllocateFile has already written its copy and
            // won't write again.
            writeAllocationMap(mapBuf);

            // diskに追加したディレクトリを読んで、追加した位置にカーソルを動かす
            d.Cluster = sector;
            setTSS(ref d);
            d.Position = 0;
            DiskRead(ref d);
            // The size covers the new entry only, not the whole new sector.
            return fileInfo.FileSize + 0x20;
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   次のセクタを自動的に読みこみカーソル位置を設定する
        /// </summary>
        /// 
        /// <param name="d">ディスクバッファ</param>
        /// --------------------------------------------------------------------
        private void NextSector(DiskIO d)
        {
            // Clusters simply go up by one: this suits GetDir, which calls it only inside a
            // contiguous segment.
            d.Position = 0x00;
            d.Cluster++;
            setTSS(ref d);
            DiskRead(ref d);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   次のセクタを自動的に読みこみカーソル位置を設定する
        /// </summary>
        /// 
        /// <param name="d">ディスクバッファ</param>
        /// --------------------------------------------------------------------
        private void NextSectorForRead(DiskIO d)
        {
            // Within a segment the next cluster is used; at the segment's end the next segment's
            // start is used: with Sectors {2, 3} and StartSector {10, 50} the reads go 10, 11, 50,
            // 51, 52.
            d.Position = 0;
            if (++sector < fileInfo.Sectors[segment])
            {								// 同じセグメント内の場合
                d.Cluster++;
            }
            else
            {										// 次のセグメントに移る場合
                sector = 0;
                segment++;
                d.Cluster = fileInfo.StartSector[segment];
            }

            // The new cluster is converted to track, side and sector before it is read.
            setTSS(ref d);
            DiskRead(ref d);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   次のセクタを自動的に書込みカーソル位置を設定する
        /// </summary>
        /// 
        /// <param name="d">ディスクバッファ</param>
        /// --------------------------------------------------------------------
        private void NextSectorForWrite(DiskIO d)
        {
            // The current sector is written at its cluster before the cursor moves.
            setTSS(ref d);
            DiskWrite(d);								// 書き込み
            // Segment stepping is the same as NextSectorForRead, so a file is written in the
            // sector order it is read back.
            if (++sector < fileInfo.Sectors[segment])
            {							// 同じセグメント内の場合
                d.Cluster++;
            }
            else
            {									// 次のセグメントに移る場合
                sector = 0;
                segment++;
                d.Cluster = fileInfo.StartSector[segment];
            }

            setTSS(ref d);
            d.Position = 0;
            // The new sector starts empty, so bytes past the file's end in the last sector are not
            // left over from earlier data.
            d.Clear();
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   アロケーションマップ取得
        /// </summary>
        ///
        /// <returns>アロケーションマップのバッファ</returns>
        /// --------------------------------------------------------------------
        private byte[] readAllocationMap()
        {
            // The buffer always has room for two map sectors; the second half stays zero when the
            // map fits in one.
            byte[] mapBuf = new byte[512];

            // The first map sector is read from track 1, side 0, sector 2, right after the
            // identification sector.
            Buffer.BlockCopy(Diskin(1, 0, 2), 0, mapBuf, 0, 256);
            // A map larger than 256 bytes continues in sector 3, as Format lays it out for 2DD and
            // 2HD.
            if (VolumeInfo.AllocationMapBytes > 256)
                Buffer.BlockCopy(Diskin(1, 0, 3), 0, mapBuf, 256, 256);

            return mapBuf;
        }

        /// --------------------------------------------------------------------
        /// <summary>
        ///   アロケーションマップ更新
        /// </summary>
        /// 
        /// <param name="mapBuf">アロケーションマップのバッファ</param>
        /// --------------------------------------------------------------------
        private void writeAllocationMap(byte[] mapBuf)
        {
            // Copies each half out, because Diskout is given one 256-byte sector at a time.
            byte[] sector = new byte[256];

            Buffer.BlockCopy(mapBuf, 0, sector, 0, 256);
            Diskout(1, 0, 2, sector);

            // The second half is written only for maps larger than 256 bytes, so sector 3 on a 2D
            // disk, the root descriptor there, is never overwritten.
            if (VolumeInfo.AllocationMapBytes > 256)
            {
                Buffer.BlockCopy(mapBuf, 256, sector, 0, 256);
                Diskout(1, 0, 3, sector);
            }
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   指定されたセクタ数のアロケートを行う
        ///   
        ///   引数の"start"はアロケート可能であった場合は開始セクタ番号が返る
        ///   戻値は"start"から始まる連続したセクタ数が返る。
        ///   要求されたセクタ数に満たない場合は、呼び出し側でセグメントを
        ///   追加して残りをアロケートする。
        /// </summary>
        ///
        /// <param name="mapBuf">アロケーションマップのバッファ</param>
        /// <param name="start">開始セクタ位置</param>
        /// <param name="sectors">セクタ数</param>
        /// 
        /// <returns>アロケートされたセクタ数</returns>
        /// --------------------------------------------------------------------
        private int AllocateSectors(ref byte[] mapBuf, ref int start, int sectors)
        {
            // Only sectors covered by the map are scanned: a map of 0x9C bytes covers 0x9C × 8
            // sectors.
            int totalSectors = VolumeInfo.AllocationMapBytes * 8;
            int getSector = 0;				// 取得開始位置バッファ
            int getSectors = 0;				// 取得サイズバッファ
            int maxSectors = 0;				// 最大取得サイズバッファ

            // start stays 0 and the result is 0 when no sector is free; callers treat 0 as disk
            // full.
            start = 0;
            for (int sector = 0; sector < totalSectors; sector++)
            {		// ディスクの最大セクタ数カウント
                // Each free run is measured from its first free sector.
                if (!IsUsedSector(mapBuf, sector))
                {		// 使用中の場合は何もしない。空いてる時だけ
                    // The inner loop below leaves sector on the used sector that ends the run, and
                    // the for loop's increment then steps past it.
                    getSector = sector;		// セクタ開始位置をバッファリング
                    getSectors = 0;			// サーチセクタ数クリア
                    do
                    {
                        getSectors++;			// 探す空き量加算
                    }
                    while (!IsUsedSector(mapBuf, ++sector) && (sector < totalSectors));

                    // 探す空き量がひつようなﾊﾞｲﾄ数よりおおきかったら
                    // 必要なだけアロケートして処理を抜ける
                    if (getSectors >= sectors)
                    {
                        // The first run long enough wins, and only the sectors asked for are taken
                        // from it.
                        start = getSector;
                        maxSectors = sectors;
                        break;
                    }
                    // 探す空き量の方がバックアップしてたサーチ量より大きい場合は
                    // バックアップ更新する
                    else if (getSectors > maxSectors)
                    {
                        // Otherwise the longest run seen so far is remembered, so a partial
                        // allocation uses the biggest hole.
                        start = getSector;
                        maxSectors = getSectors;
                    }
                }
            }

            // アロケートマップ更新
            for (int sector = 0; sector < maxSectors; sector++)
                SetAllocationMap(ref mapBuf, start + sector);

            // Bits are set only in mapBuf; the caller must write the map to disk.
            return maxSectors;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスク上のセクタの使用状況を返す
        /// </summary>
        /// 
        /// <param name="mapBuf">アロケーションマップのバッファ</param>
        /// <param name="sector">ディスク上のセクタ</param>
        /// 
        /// <returns>「true=使用中」「false=未使用」</returns>
        /// --------------------------------------------------------------------
        private bool IsUsedSector(byte[] mapBuf, int sector)
        {
            // The most significant bit is the lowest sector: sector 10 is byte 1, bit value
            // 2^(7-2) = 0x20.
            int allocationStatusNum = (int)Math.Pow(2, 7 - (sector % 8));

            if ((mapBuf[sector / 8] & allocationStatusNum) == 0)
                return false;
            return true;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスク上のセクタを使用中にする
        /// </summary>
        /// 
        /// <param name="mapBuf">アロケーションマップのバッファ</param>
        /// <param name="sector">ディスク上のセクタ</param>
        /// --------------------------------------------------------------------
        private void SetAllocationMap(ref byte[] mapBuf, int sector)
        {
            // Same bit layout as IsUsedSector.
            int allocate = (int)Math.Pow(2, (7 - (sector % 8)));

            mapBuf[sector / 8] |= (byte)allocate;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスク上のセクタを未使用にする
        /// </summary>
        /// 
        /// <param name="mapBuf">アロケーションマップのバッファ</param>
        /// <param name="sector">ディスク上のセクタ</param>
        /// --------------------------------------------------------------------
        private void ClearAllocationMap(ref byte[] mapBuf, int sector)
        {
            // All bits but the sector's own are kept.
            int clear = ~(int)Math.Pow(2, (7 - (sector % 8)));

            mapBuf[sector / 8] &= (byte)clear;
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ディスクバッファにトラック／セクタ／サイドを登録する
        /// </summary>
        /// 
        /// <param name="d">ディスクバッファ</param>
        /// --------------------------------------------------------------------
        private void setTSS(ref DiskIO d)
        {

            // The logical sector number in Cluster is turned into a physical address; other disk
            // types leave the address unchanged.
            switch (DiskType)
            {
            case TWOD:
            case TWOD16:
                // 2D and 2DD have 16 sectors per side and two sides per track, counting tracks
                // from 1: cluster 37 is track 2, side 0, sector 6.
                d.Track = d.Cluster / 32 + 1;
                d.Side = (d.Cluster & 16) / 16;
                d.Sector = (d.Cluster & 15) + 1;
                break;

            case TWOHD:
                // 2HD has 26 sectors per side and 52 per track: cluster 30 is track 1, side 1,
                // sector 5.
                d.Track = d.Cluster / 52 + 1;
                d.Side = (d.Cluster % 52) < 26 ? 0 : 1;
                d.Sector = (d.Cluster % 26) + 1;
                break;
            }
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   OS-9ディスクのチェック
        /// </summary>
        /// --------------------------------------------------------------------
        private void CheckDisk()
        {
            // OS-9ディスクでなければ例外とする
            if (OSType != OS.OS9 ||
                (DiskType != TWOD && DiskType != TWOD16 && DiskType != TWOHD))
                throw new D77Exception(D77Msg.DeviceIOError);
        }


        /// --------------------------------------------------------------------
        /// <summary>
        ///   ファイルパスの基本的なチェック
        /// </summary>
        /// 
        /// <param name="fileName">ファイル名〔必須〕。フルパスで指定</param>
        /// --------------------------------------------------------------------
        private void CheckPath(string fileName)
        {
            // 変数名が「/」スタートしているかチェック
            if (!fileName.StartsWith("/"))
                throw new D77Exception(
                             string.Format(D77Msg.StartWithoutSeparator,
                                           DirSeparator, fileName));

            // 変数名が「/」エンドしてないかチェック
            if (fileName.EndsWith("/"))
                throw new D77Exception(
                             string.Format(D77Msg.BadFileDescriptor, fileName));

            // 変数名が「/」だけだと例外を発生
            if (fileName.Equals("/"))
                throw new D77Exception(
                             string.Format(D77Msg.BadFileDescriptor, fileName));
        }
    }
}
