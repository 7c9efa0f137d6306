/*
 * Maps a floppy image whose header holds a table of 4-byte track offsets. Each track is a run of
 * sector records: a 16-byte header followed by that sector's data. CreateMap walks every listed
 * track and records where each sector's data starts. GetMBR searches the first listed track for
 * track 0, head 0, sector 1 and returns its first 256 bytes.
 */
using Common;

namespace DOSLibrary
{
	public class FDD88 : FDBase
	{
		#region Public Method

		/// <summary>
		/// 初期化コンストラクタ。
		/// </summary>
		public FDD88()
		{
			getMBR = new GetBuffer(GetMBR);
			volume = new DosInfo();
			map = new SectorMap(new DosInfo());
		}

		/// <summary>
		/// ファイル名設定の初期化コンストラクタ。
		/// </summary>
		public FDD88(string fileName)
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
			return new FDD88(this);
		}

		/// <summary>
		/// コピーコンストラクタ。
		/// </summary>
		protected FDD88(FDD88 other)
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
			
			// トラックごとのデータ開始アドレスを取得する。
			int offset = 32;
			int dataOffset = 0;
			// The table runs from byte 32 up to 688, which is 164 entries. Each entry is
			// little-endian, so bytes B0 02 00 00 give 0x2B0. An entry of zero, or one past the
			// end of the file, is skipped.
			for(; offset < 688; offset+=4){
				dataOffset = buffer[offset+3]*0x1000000+buffer[offset+2]*0x10000+buffer[offset+1]*0x100+buffer[offset];
				if(dataOffset != 0 && dataOffset < buffer.Length){
					// セクタ数
					int records = buffer[dataOffset+5] * 0x100 + buffer[dataOffset+4];
					// マップを作成
					for(int i = 0; i < records; i++){
						// The record count comes once from the track's first record header. Each
						// record gives track, head and sector in bytes 0–2 and its data length in
						// bytes 14–15. The next record starts 16 + length bytes later, for example
						// 272 bytes on for 256-byte sectors.
						int t = buffer[dataOffset];
						int h = buffer[dataOffset+1];
						int s = buffer[dataOffset+2];
						int length = buffer[dataOffset+15] * 0x100 + buffer[dataOffset+14];
						map[t, h, s] = dataOffset + 16;
						dataOffset += length + 16;
					}
				}
			}
			return map;
		}

		/// <summary>
		/// GetBufferデリゲート関数。
		/// </summary>
		/// <returns>MBRに相当するバッファ。</returns>
		private byte[] GetMBR()
		{
			// イメージを読み込む。
			byte[] buffer = System.IO.File.ReadAllBytes(interName);
			// ステータスを無視してMBRに相当するデータを選択する。
			byte[] mbr = new byte[256];		// バッファを割り当てる。
			// データ開始アドレスを取得する。
			int offset = 32;
			int dataOffset = 0;
			for(; offset < 688; offset+=4){
				dataOffset = buffer[offset+3]*0x1000000+buffer[offset+2]*0x10000+buffer[offset+1]*0x100+buffer[offset];
				if(dataOffset != 0 && dataOffset < buffer.Length) break;
			}
			// セクタ数
			int records = buffer[dataOffset+5] * 0x100 + buffer[dataOffset+4];
			// MBRを探す
			for(int i = 0; i < records; i++){
				byte t = buffer[dataOffset];
				int h = buffer[dataOffset+1];
				int s = buffer[dataOffset+2];
				int length = buffer[dataOffset+15] * 0x100 + buffer[dataOffset+14];
				if(t == 0 && h == 0 && s == 1) {
					System.Buffer.BlockCopy(buffer, dataOffset+16, mbr, 0, 256);
					break;
				}
				dataOffset += 16 + length;
			}
			// This stays all zero if track 0, head 0, sector 1 is not in the first listed track.
			return mbr;
		}	

		#endregion
	}
}
