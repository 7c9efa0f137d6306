using System;

namespace DOSLibrary
{
	/// <summary>
	/// DOS FileInfo の概要の説明です。
	/// </summary>
	public class FileInfo
	{
		/// <summary>
		/// ファイルフルパス名。
		/// </summary>
		public string FullFileName;
		
		/// <summary>
		/// ファイル名。
		/// </summary>
		public string FileName;
		
		/// <summary>
		/// 拡張子。
		/// </summary>
		public string Extension;
		
		/// <summary>
		/// パス。
		/// </summary>
		public string Path;
		
		/// <summary>
		/// ファイル属性。
		/// </summary>
		public byte Attribute;

		/// <summary>
		/// 更新日時。
		/// </summary>
		public string UpdateDate;

		/// <summary>
		/// ファイルサイズ。
		/// </summary>
		public int FileSize;
		
		/// <summary>
		/// ファイルのクラスタ情報。
		/// </summary>
		public int[] Clusters;
		
		/// <summary>
		/// ディレクトリエントリの開始トラック。
		/// </summary>
		public int DirTrack;
		
		/// <summary>
		/// ディレクトリエントリの開始サイド。
		/// </summary>
		public int DirSide;
		
		/// <summary>
		/// ディレクトリエントリの開始セクタ。
		/// </summary>
		public int DirSector;
		
		/// <summary>
		/// セクタ内のオフセット。
		/// </summary>
		public int DirOffset;
		
		/// <summary>
		/// ディレクトリ内の番号。
		/// </summary>
		public int DirPosition;

		/// <summary>
		/// 等しいか？
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || this.GetType() != obj.GetType()) return false;
			FileInfo p = (FileInfo)obj;
			// Equality uses only Path, FileName and Extension, compared ordinally; a null Path or
			// FileName throws NullReferenceException.
			return (Path.Equals(p.Path) && FileName.Equals(p.FileName) && Extension.Equals(p.Extension));
		}

		/// <summary>
		/// ハッシュコードを設定する。
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the same three fields as Equals, so equal objects hash equally; null fields
			// concatenate as empty here.
			return (Path + "\\" + FileName + "." + Extension).GetHashCode();
		}
	}
}
