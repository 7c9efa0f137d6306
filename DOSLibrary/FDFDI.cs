/*
 * Maps a floppy image whose sectors are stored back to back after a 0x1000-byte header. CreateMap
 * shifts each linear sector offset past that header. GetMBR reads the boot sector just after the
 * header or, for one exact file size, builds the boot parameters itself.
 */
using Common;

namespace DOSLibrary
{
	public class FDFDI : FDBase
	{
		#region Public Method

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public FDFDI()
		{
			getMBR = new GetBuffer(GetMBR);
			volume = new DosInfo();
			map = new SectorMap(new DosInfo());
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public FDFDI(string fileName)
		{
			interName = fileName;
			getMBR = new GetBuffer(GetMBR);
			volume = VolumeInfo;
			map = CreateMap();
		}

		/// <summary>
		/// コピー関数
		/// </summary>
		public object Clone()
		{
			return new FDFDI(this);
		}

		/// <summary>
		/// コピーコンストラクタ。
		/// </summary>
		protected FDFDI(FDFDI other)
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
				// With 1024 bytes per sector, sector i = 1 at (0,0,2) lies at 1024 + 0x1000 =
				// 0x1400.
				map[t, h, s] = i * volume.BytesPerSector + 0x1000;	// ヘッダ分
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
				// 0x135000 is the 0x1000 header plus 1232 sectors of 1024 bytes. For that size
				// nothing is read from the file. Instead a parameter block is filled in using the
				// FAT boot-sector layout, little-endian, and every other byte is left zero.
				if(fs.Length == 0x135000){
					// 仮想FDI
					mbr[0x0C] = 0x04; mbr[0x0B] = 0x00;		// BPS = 1024
					mbr[0x0D] = 0x01; mbr[0x0F] = 0x00; mbr[0x0E] = 0x01;	// reserved
					mbr[0x10] = 0x02; mbr[0x12] = 0x00; mbr[0x11] = 0xC0;	// RootDirEntries = 0xC0
					mbr[0x14] = 0x04; mbr[0x13] = 0xD0;						// TotalSectors = 0x4D0 (trunc to 1232)
					mbr[0x15] = 0xFE;										// Media = 0xFE;
					mbr[0x17] = 0x00; mbr[0x16] = 0x02;						// SectorsPerFat = 0x02;
					mbr[0x19] = 0x00; mbr[0x18] = 0x08;						// Sectors per Track = 8;
					mbr[0x1B] = 0x00; mbr[0x1A] = 0x02;						// Heads = 2;
				} else {
					// 通常FDI
					fs.Seek(0x1000, System.IO.SeekOrigin.Begin);
					fs.Read(mbr, 0, 256);
				}
			}
			return mbr;
		}
    
		#endregion
	}
}
