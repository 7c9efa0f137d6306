/*
 * Reads a hard-disk image whose partition table is 256 bytes at offset 0x800, split into 16-byte
 * entries with slot 0 skipped and sectors counted in 1024-byte units. GetPartitions builds the
 * partition list. The VolumeInfo override decodes volume parameters from the bytes getMBR returns
 * and turns any failure into a DOSException.
 */
using System.Collections.Generic;
using Common;

namespace DOSLibrary
{
	public class HDHDS : HDBase
	{
		#region Public Class

		/// <summary>
		/// パーティション情報を保管するIFクラス。
		/// </summary>
		public class PartitionInfo : HDBase.PartitionInfo
		{
			/// <summary>
			/// パーティションの先頭セクタ。
			/// </summary>
			public int StartSector;
			/// <summary>
			/// パーティションの総セクタ数。
			/// </summary>
			public int TotalSectors;
		}

		#endregion

		#region Private Field

		/// <summary>
		/// パーティション情報。
		/// </summary>
		private HDHDS.PartitionInfo[] partitions;

		#endregion
		
		#region Public Property
		/// <summary>
		/// ボリューム情報。
		/// </summary>
		public override DosInfo VolumeInfo {
			get {
				try {
					DosInfo info = new DosInfo();
					byte[] mbr = getMBR();
					// Values are big-endian, high byte first. Bytes 04 00 give 1024 bytes per
					// sector, and 192 root entries of 32 bytes then take 6 sectors.
					info.BytesPerSector = mbr[0x12] * 0x100 + mbr[0x13];
					info.SectorsPerCluster = mbr[0x14];
					info.Fats = mbr[0x15];
					info.BootSectors = mbr[0x16] * 0x100 + mbr[0x17];
					info.RootDirEntries = mbr[0x18] * 0x100 + mbr[0x19];
					info.RootDirSectors = info.RootDirEntries * 0x20 / info.BytesPerSector;
					info.MediaType = mbr[0x1C];
					info.SectorsPerFat = mbr[0x1D];
					info.SectorsPerTrack = mbr[0x1E];
					info.Headers = mbr[0x1F];
					// The total sector count is read from bytes 0x20–0x21, after the track and
					// head bytes.
					info.TotalSectors = mbr[0x20] * 0x100 + mbr[0x21];
					// For example, 4000 sectors with 1 boot sector, 2 FATs of 2 sectors, 6 root
					// sectors and 1 sector per cluster give 3989 + 2 = 3991 clusters. That is
					// below 4084, so FatType is 12.
					info.TotalClusters = (info.TotalSectors -(info.BootSectors + (info.Fats) * info.SectorsPerFat + info.RootDirSectors))/(info.SectorsPerCluster) + 2;
					info.FatType = (info.TotalClusters) < 4084 ? 12 : 160;
					info.ExtendDir = true;
					return info;
				}catch {
					throw new DOSException(DOSMsg.DeviceIOError); //"デバイスI/Oエラー"
				}
			}
		}
		
		/// <summary>
		/// 内部のパーティション情報。
		/// </summary>
		public HDHDS.PartitionInfo[] PartitionTable {
			get { return partitions; }
		}
		
		#endregion
	
		#region Public Method

		/// <summary>
		/// 初期化コンストラクタ。
		/// </summary>
		public HDHDS()
		{
			partitionTable = partitions = new PartitionInfo[0];
			current = 0;
			volume = new DosInfo();
		}

		/// <summary>
		/// ファイル名設定の初期化コンストラクタ。
		/// </summary>
		public HDHDS(string fileName)
		{
			interName = fileName;
			// パーティション情報を構築する。
			partitionTable = partitions = GetPartitions();
			current = 0;
			volume = VolumeInfo;
		}

		/// <summary>
		/// コピー
		/// </summary>
		public object Clone()
		{
			return new HDHDS(this);
		}
	
		/// <summary>
		/// コピーコンストラクタ。
		/// </summary>
		protected HDHDS(HDHDS other)
		{
			base.Clone();
			interName = other.interName;
			partitionTable = partitions = other.partitions;
			current = other.current;
			volume = other.volume;
		}
		
		#endregion

		#region Private Method
	
		/// <summary>
		/// パーティション情報を構築する。
		/// </summary>
		private PartitionInfo[] GetPartitions()
		{
			List<PartitionInfo> info = new List<PartitionInfo>();
			using(var fs = new System.IO.FileStream(interName, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
				byte[] buffer = new byte[256];
				int offset = 0x800;
				fs.Seek(offset, System.IO.SeekOrigin.Begin);
				fs.Read(buffer, 0, 256);
				for(int i = 1; i < 16; i++){
					int p = i * 16;
					// An entry is used when its first byte is nonzero. PartitionNo equals the slot
					// index, so numbering starts at 1.
					if(buffer[p] != 0){
						PartitionInfo d = new PartitionInfo();
						d.FormatName = Encode.Bin2Str(buffer, p, 8, Encode.Encoding.SJIS).TrimEnd();
						d.Boot = buffer[p+8];
						d.StartSector = buffer[p+9]*0x10000+buffer[p+10]*0x100+buffer[p+11];
						d.TotalSectors = buffer[p+13]*0x10000+buffer[p+14]*0x100+buffer[p+15];
						// Start and total sector counts are 24-bit big-endian. With 1024-byte
						// units, start bytes 00 00 40 give sector 64 at offset 65536.
						d.Offset = d.StartSector * 0x400;
						d.Bytes = d.TotalSectors * 0x400;
						d.PartitionNo = i;
						info.Add(d);
					}
				}
			}
			return info.ToArray();
		}
		#endregion
	}
}
