/*
 * Maps a floppy image stored as raw sectors from file offset 0, with no header. CreateMap builds
 * the table from track, head and sector to file offset out of the geometry in volume, and GetMBR
 * hands the first 256 bytes of the file to the base class through the getMBR delegate.
 */
using Common;

namespace DOSLibrary
{
	public class FDBIN : FDBase
	{
		#region Public Method

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public FDBIN()
		{
			getMBR = new GetBuffer(GetMBR);
			volume = new DosInfo();
			map = new SectorMap(new DosInfo());
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public FDBIN(string fileName)
		{
			interName = fileName;
			getMBR = new GetBuffer(GetMBR);
			// volume must be assigned before CreateMap, which reads its geometry.
			volume = VolumeInfo;
			map = CreateMap();
		}

		/// <summary>
		/// コピー関数
		/// </summary>
		public object Clone()
		{
			return new FDBIN(this);
		}

		/// <summary>
		/// コピーコンストラクタ。
		/// </summary>
		protected FDBIN(FDBIN other)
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
			// マップデータを作成する。
			int t = 0, h = 0, s = 1;
			for(int i = 0; i < volume.TotalSectors; i++){
				// Sectors count from 1, heads and tracks from 0. With 8 sectors per track, 2 heads
				// and 1024 bytes per sector, i = 8 gives (0,1,1) at 8192 and i = 16 gives (1,0,1)
				// at 16384.
				map[t, h, s] = i * volume.BytesPerSector;
				if((++s) > volume.SectorsPerTrack){
					if((++h) >= volume.Headers){
						t++;
						h = 0;
					}
					s = 1;
				}
			}
			return map;
		}

		/// <summary>
		/// GetBufferデリゲート関数。
		/// </summary>
		private byte[] GetMBR()
		{
			byte[] mbr = new byte[256];		// バッファを割り当てる。
			using(var fs = new System.IO.FileStream(interName, System.IO.FileMode.Open, System.IO.FileAccess.Read)){
				fs.Seek(0, System.IO.SeekOrigin.Begin);
				fs.Read(mbr, 0, 256);
			}
			return mbr;
		}
    
		#endregion
	}
}
