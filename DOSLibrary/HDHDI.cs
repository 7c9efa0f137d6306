/*
 * Reads an HDI hard-disk image: a 4096-byte header describing the disk geometry, followed by the
 * disk data. GetHdiHeader decodes the header into hdi. GetPartitions must run after it, because it
 * uses hdi's geometry to find the partition table one sector past the header and to turn cylinder
 * numbers into file offsets. Copies share hdi and the partition array with the instance they copy.
 */
using System.Collections.Generic;
using Common;

namespace DOSLibrary
{
	public class HDHDI : HDBase
	{
		#region Public Class

		/// <summary>
		/// 仮装HDファイル(HDI形式)ヘッダ情報。
		/// </summary>
		public class HDIHeader
		{
			/// <summary>
			/// 識別子。
			/// </summary>
			public byte ID;
			/// <summary>
			/// 総セクタサイズ。
			/// </summary>
			public int DataSize;
			/// <summary>
			/// セクタ単位のサイズ。
			/// </summary>
			public int BytesPerSector;
			/// <summary>
			/// トラックあたりのセクタ数。
			/// </summary>
			public int SectorsPerHead;
			/// <summary>
			/// 読み書きヘッド数。
			/// </summary>
			public int HeadsPerCylinder;
			/// <summary>
			/// シリンダ数。
			/// </summary>
			public int TotalCylinders;
		}
		
		/// <summary>
		/// パーティション情報を保管するIFクラス。
		/// </summary>
		public class PartitionInfo : HDBase.PartitionInfo
		{
			/// <summary>
			/// アクティブ表示。
			/// </summary>
			public byte Active;
			/// <summary>
			/// スタートシリンダ×１。
			/// </summary>
			public int StartCylinder1;
			/// <summary>
			/// スタートシリンダ×２。
			/// </summary>
			public int StartCylinder2;
			/// <summary>
			/// 終端シリンダ。
			/// </summary>
			public int EndCylinder;
		}
		#endregion

		#region Private Field

		/// <summary>
		/// ヘッダ情報。
		/// </summary>
		private HDHDI.HDIHeader hdi;

		/// <summary>
		/// パーティション情報。
		/// </summary>
		private HDHDI.PartitionInfo[] partitions;

		#endregion

		#region Public Property

		/// <summary>
		/// 仮装HDファイルのヘッダ情報。
		/// </summary>
		public HDHDI.HDIHeader HeaderInfo {
			get { return hdi; }
		}
		/// <summary>
		/// 内部のパーティション情報。
		/// </summary>
		public HDHDI.PartitionInfo[] PartitionTable {
			get { return partitions; }
		}
		
		#endregion
	
		#region Public Method

		/// <summary>
		/// 初期化コンストラクタ。
		/// </summary>
		public HDHDI()
		{
			hdi = new HDIHeader();
			partitionTable = partitions = new PartitionInfo[0];
			current = 0;
			volume = new DosInfo();
		}

		/// <summary>
		/// ファイル名設定の初期化コンストラクタ。
		/// </summary>
		public HDHDI(string fileName)
		{
			interName = fileName;
			// ヘッダ情報を読み込む。
			hdi = GetHdiHeader();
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
			return new HDHDI(this);
		}
	
		/// <summary>
		/// コピーコンストラクタ。
		/// </summary>
		protected HDHDI(HDHDI other)
		{
			base.Clone();
			interName = other.interName;
			hdi = other.hdi;
			partitionTable = partitions = other.partitions;
			current = other.current;
			volume = other.volume;
		}
		
		#endregion
		
		#region Private Method

		/// <summary>
		/// ヘッダ情報を読み込む。
		/// </summary>
		private HDIHeader GetHdiHeader()
		{
			HDIHeader header = new HDIHeader();
			using(var fs = new System.IO.FileStream(interName, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
				byte[] buffer = new byte[4096];
				fs.Seek(0, System.IO.SeekOrigin.Begin);
				fs.Read(buffer, 0, 4096);
				header.ID = buffer[0x09];
				// Byte 0x0C is not read, so DataSize is the 24-bit little-endian value in bytes
				// 0x0D–0x0F.
				header.DataSize = buffer[0x0F]*0x10000 + buffer[0x0E]*0x100 + buffer[0x0D];
				// Only byte 0x11 is kept, and later code multiplies it by 256, so it holds the
				// sector size in 256-byte units. A 512-byte sector stored as 00 02 gives 2.
				header.BytesPerSector = buffer[0x11];
				header.SectorsPerHead = buffer[0x15]*0x100 + buffer[0x14];
				header.HeadsPerCylinder = buffer[0x18];
				header.TotalCylinders = buffer[0x1D]*0x100 + buffer[0x1C];
			}
			return header;
		}

		/// <summary>
		/// パーティション情報を構築する。
		/// </summary>
		private PartitionInfo[] GetPartitions()
		{
			List<PartitionInfo> info = new List<PartitionInfo>();
			using(var fs = new System.IO.FileStream(interName, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
				byte[] buffer = new byte[512];
				// This skips the 4096-byte header and one sector; with BytesPerSector 2 the table
				// is read from 512 + 4096 = 4608. The 512 bytes read hold 16 entries of 32 bytes.
				int offset = hdi.BytesPerSector * 256 + 4096;
				fs.Seek(offset, System.IO.SeekOrigin.Begin);
				fs.Read(buffer, 0, 512);
				for(int i = 0; i < 16; i++){
					int p = i * 32;
					// A name whose first byte is 0x00 or 0xE5 marks an unused entry. PartitionNo
					// is the slot index plus one.
					if(buffer[p+16] != 0x00 && buffer[p+16] != 0xE5){
						PartitionInfo d = new PartitionInfo();
						d.FormatName = Encode.Bin2Str(buffer, p+16, 16, Encode.Encoding.SJIS).TrimEnd();
						d.Boot = buffer[p];
						d.Active = buffer[p+1];
						d.StartCylinder1 = buffer[p+7]*0x100+buffer[p+6];
						d.StartCylinder2 = buffer[p+11]*0x100+buffer[p+10];
						d.EndCylinder = buffer[p+15]*0x100+buffer[p+14];
						// This is the number of bytes per cylinder. For example, 8 heads, 17
						// sectors per track and BytesPerSector 2 give 8 * 17 * 512 = 69632, so
						// StartCylinder1 = 1 lands at 69632 + 4096 = 73728.
						int cylinder = hdi.HeadsPerCylinder * hdi.SectorsPerHead * hdi.BytesPerSector * 256;
						d.Offset = d.StartCylinder1 * cylinder + 4096;
						d.Bytes = (d.EndCylinder - d.StartCylinder1) * cylinder;
						d.PartitionNo = i + 1;
						info.Add(d);
					}
				}
			}
			return info.ToArray();
		}

		#endregion
	}
}
