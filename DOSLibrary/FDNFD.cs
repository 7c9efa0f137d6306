/*
 * Maps a floppy image whose header lists one 16-byte entry per sector from byte 288, with sector
 * data following the header in the same order. The 24-bit little-endian value at bytes 272–274
 * gives where the data begin. CreateMap gives each listed sector the next run of data, and GetMBR
 * scans the entries for track 0, head 0, sector 1.
 */
using Common;

namespace DOSLibrary
{
	public class FDNFD : FDBase
	{
		#region Public Method

		/// <summary>
		/// 初期化コンストラクタ。
		/// </summary>
		public FDNFD()
		{
			getMBR = new GetBuffer(GetMBR);
			volume = new DosInfo();
			map = new SectorMap(new DosInfo());
		}

		/// <summary>
		/// ファイル名設定の初期化コンストラクタ。
		/// </summary>
		public FDNFD(string fileName)
		{
			interName = fileName;
			getMBR = new GetBuffer(GetMBR);
			volume = VolumeInfo;
			map = CreateMap();
		}

		/// <summary>
		/// コピー
		/// </summary>
		public object Clone()
		{
			return new FDNFD(this);
		}

		/// <summary>
		/// コピーコンストラクタ。
		/// </summary>
		protected FDNFD(FDNFD other)
		{
			base.Clone();
			getMBR = new GetBuffer(GetMBR);
			interName = other.interName;
			volume = other.volume;
			map = other.map;
		}

		#endregion

		#region Private Method

		/// <summary>
		/// セクタマップを初期化する。
		/// </summary>
		private SectorMap CreateMap()
		{
			SectorMap map = new SectorMap(volume);
			// イメージを読み込む。
			byte[] buffer = System.IO.File.ReadAllBytes(interName);
			// データ開始アドレスを取得する。
			
			int offset = 288;
			int dataOffset = buffer[274]*0x10000+buffer[273]*0x100+buffer[272];
			int headerEnd = dataOffset;
			// Entries with track 0xFF are skipped and take no data. Size code 3 in byte 3 means
			// 1024 bytes and any other value means 512. So if (0,0,1) has size 3 at data start D,
			// the next sector lies at D + 1024.
			for(; offset < headerEnd-16; offset+=16){
				if(buffer[offset] == 0xFF) continue;
				int t = buffer[offset];
				int h = buffer[offset+1];
				int s = buffer[offset+2];
				int length = (buffer[offset+3] == 0x03) ? 1024 : 512;
				map[t, h, s] = dataOffset;
				dataOffset += length;
			}
			return map;
		}

		/// <summary>
		/// GetBufferデリゲート関数。
		/// </summary>
		private byte[] GetMBR()
		{
			// イメージを読み込む。
			byte[] buffer = System.IO.File.ReadAllBytes(interName);
			byte[] mbr = new byte[256];		// バッファを割り当てる。
			// データ開始アドレスを取得する。
			
			int offset = 288;
			int dataOffset = buffer[274]*0x10000+buffer[273]*0x100+buffer[272];
			// Only the first 18 entries are checked; if none matches, mbr stays all zero.
			for(int i = 0; i < 18; i++){
				byte t = buffer[offset];
				int h = buffer[offset+1];
				int s = buffer[offset+2];
				int length = (buffer[offset+3] == 0x03) ? 1024 : 512;
				if(t == 0 && h == 0 && s == 1){
					System.Buffer.BlockCopy(buffer, dataOffset, mbr, 0, 256);
					break;
				}
				offset += 16;
				dataOffset += length;
			}
			return mbr;
		}

		#endregion
	}
}
