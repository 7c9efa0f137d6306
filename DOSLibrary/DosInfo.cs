namespace DOSLibrary
{
	/// <summary>
	/// DOSのボリューム情報のIFクラス。
	/// </summary>
	public class DosInfo
	{
		/// <summary>
		/// セクタ単位のサイズ。
		/// </summary>
		public int BytesPerSector = 0;				// セクタあたりのバイト数
		/// <summary>
		/// セクタ数／クラスタ。
		/// </summary>
		public int SectorsPerCluster = 0;			// クラスタあたりのセクタ数
		/// <summary>
		/// ブートセクタのサイズ。
		/// </summary>
		public int BootSectors = 0;					// ブートセクタの数
		/// <summary>
		/// FATの数。
		/// </summary>
		public int Fats = 0;						// FATの数（常に2)
		/// <summary>
		/// FATのタイプ。
		/// </summary>
		public int FatType = 0;						// FATタイプ(12|16)
		/// <summary>
		/// ルートディレクトリの有効エントリ数。
		/// </summary>
		public int RootDirEntries = 0;				// ルートディレクトリに格納できるディレクトリ数
		/// <summary>
		/// ルートディレクトリのセクタ数。
		/// </summary>
		public int RootDirSectors = 0;				// ルートディレクトリのセクタ数
		/// <summary>
		/// ボリュームの総セクタ数。
		/// </summary>
		public int TotalSectors = 0;				// 総セクタ数
		/// <summary>
		/// ボリュームの総クラスタ数。
		/// </summary>
		public int TotalClusters = 0;				// 総クラスタ数
		/// <summary>
		/// メディアID。
		/// </summary>
		public int MediaType = 0;					// メディアタイプ
		/// <summary>
		/// FATのセクタ数。
		/// </summary>
		public int SectorsPerFat = 0;				// FATあたりのセクタ数
		/// <summary>
		/// トラックあたりのセクタ数。
		/// </summary>
		public int SectorsPerTrack = 0;				// 1ヘッドあたりのセクタ数
		/// <summary>
		/// 読み書きヘッドの数。
		/// </summary>
		public int Headers = 0;						// ヘッドの数
		/// <summary>
		/// トラック総数。
		/// </summary>
		public int TotalTracks = 0;					// 装置の総トラック数
		/// <summary>
		/// 拡張ディレクトリ使用フラグ。
		/// </summary>
		public bool ExtendDir = false;				// 拡張ディレクトリ使用
	}
}
