/*
 * Reads a hard-disk image whose partition table is the 512-byte block at offset 512, with up to 10
 * entries of 48 bytes starting at byte 32. GetPartitions turns each used entry into a
 * PartitionInfo. PartitionName and FormatName read the entry chosen by current. Setting
 * PartitionName rewrites the name bytes in the file and then rebuilds the list.
 */
using System.Collections.Generic;
using Common;

namespace DOSLibrary
{
	public class HDFM : HDBase
	{
		#region Public Class

		/// <summary>
		/// パーティション情報を保管するIFクラス。
		/// </summary>
		public class PartitionInfo : HDBase.PartitionInfo
		{
			/// <summary>
			/// パーティション名。
			/// </summary>
			public string PartitionName;
		}

		#endregion

		#region Private Field

		/// <summary>
		/// パーティション情報。
		/// </summary>
		private HDFM.PartitionInfo[] partitions;

		/// <summary>
		/// シリンダあたりのバイト数。
		/// </summary>
		private static int cylinder = 131072;

		#endregion

		#region Public Property
	
		/// <summary>
		/// 内部のパーティション情報。
		/// </summary>
		public HDFM.PartitionInfo[] PartitionTable {
			get { return partitions; }
		}
	
		/// <summary>
		/// パーティションの名前。
		/// </summary>
		public string PartitionName {
			get {
				return partitions[current].PartitionName;
			}
			set {
				using(var fs = new System.IO.FileStream(interName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite)) { 
					byte[] buffer = new byte[512];
					// The name is space-padded to 16 characters, but only its first 16 encoded
					// bytes are copied. They go to (PartitionNo - 1) * 48 + 64, the same place
					// GetPartitions reads the name from.
					byte[] name = Encode.Str2Bin(value.PadRight(16), Encode.Encoding.SJIS);
					int offset = 512;
					fs.Seek(offset, System.IO.SeekOrigin.Begin);
					fs.Read(buffer, 0, 512);
					System.Buffer.BlockCopy(name, 0, buffer, (partitions[current].PartitionNo - 1) * 48 + 64, 16);
					fs.Seek(offset, System.IO.SeekOrigin.Begin);
					fs.Write(buffer, 0, 512);
				}
				// The list is rebuilt from the file so the getter sees the new name. Scan order is
				// unchanged, so current still selects the same entry.
				partitions = GetPartitions();
			}
		}
	
		/// <summary>
		/// パーティションのフォーマット名。
		/// </summary>
		public string FormatName {
			get {
				return partitions[current].FormatName;
			}
		}
		#endregion

		#region Public Method

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public HDFM()
		{
			partitionTable = partitions = new PartitionInfo[0];
			current = 0;
			volume = new DosInfo();
		}
		
		/// <summary>
		/// ファイル名設定の初期化コンストラクタ。
		/// </summary>
		public HDFM(string fileName)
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
			return new HDFM(this);
		}
	
		/// <summary>
		/// コピーコンストラクタ。
		/// </summary>
		protected HDFM(HDFM other)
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
				byte[] buffer = new byte[512];
				int offset = 512;
				fs.Seek(offset, System.IO.SeekOrigin.Begin);
				fs.Read(buffer, 0, 512);
				for(int i = 0; i < 10; i++) {
					// An entry counts as used when its byte 33 is nonzero. PartitionNo is the slot
					// plus one, so numbers can skip empty slots.
					if(buffer[i * 48 + 33] != 0) {
						PartitionInfo p = new PartitionInfo();
						p.PartitionName = Encode.Bin2Str(buffer, i * 48 + 64, 16, Encode.Encoding.SJIS).TrimEnd();
						p.FormatName = Encode.Bin2Str(buffer, i * 48 + 48, 16, Encode.Encoding.SJIS).TrimEnd();
						// Start cylinder and size in cylinders are little-endian 16-bit values.
						// With cylinder = 131072, a start of 2 gives 2 * 131072 + 1536 = 263680.
						p.Offset = (buffer[i * 48 + 36] * 256 + buffer[i * 48 + 35]) * cylinder + 1536;
						p.Boot = buffer[i * 48 + 32];
						p.PartitionNo = i + 1;
						p.Bytes = (buffer[i*48+40] * 256 + buffer[i*48+39]) * cylinder;
						info.Add(p);
					}
				}
			}
			return info.ToArray();
		}
		#endregion
	}
}
