/*
 * Implements a FAT12/FAT16 file system on a disk whose raw access is supplied through delegate
 * fields: boot-sector parsing, an in-memory FAT, wildcard directory search, and creating, reading,
 * renaming and deleting files and directories. Each delegate takes a DiskIO cursor that holds a
 * sector location, a buffer and a Position within it, and directory entries are read and patched
 * as 32-byte records at that Position. Every lookup goes through Dir, which reloads FAT from disk,
 * so in-memory FAT changes must be written with WriteFat before a later lookup or they are lost.
 * The fileInfo field carries the result of the last lookup from a public method to its private
 * helpers, so helpers such as _Del depend on the call order that sets it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace DOSLibrary
{
	#region Common 共通処理

	/// <summary>
	/// 共通処理を扱います。
	/// </summary>
	public class DOSBase
	{
		/// <summary>
		/// Returns a whole on-disk region in one array; getMBR's result is parsed as the boot
		/// sector and getFAT's as the packed FAT.
		/// </summary>
		protected delegate byte[] GetBuffer();
		/// <summary>
		/// Operations that position, read or write through a DiskIO cursor; BufferOverFlow is the
		/// type of the callback a cursor invokes when Position runs past its buffer.
		/// </summary>
		protected delegate void SetDiskIO(DiskIO d);
		protected delegate void BufferOverFlow(DiskIO d);

		/// <summary>
		/// Cursor over one buffer of disk data plus the place it came from: Track, Side, Sector and
		/// Offset locate a directory sector, Cluster is the start cluster for openRead and
		/// openWrite, and Position indexes Buffer.
		/// </summary>
		protected class DiskIO : IDisposable
		{
			public int Track;
			public int Side;
			public int Sector;
			public int Cluster;
			/// <summary>
			/// Directory code keeps this on the first byte of a 32-byte entry, so field offsets
			/// such as 0x0b are added to it.
			/// </summary>
			public int Position;
			public int Sectors;
			public int Offset;
			public byte[] Buffer;
			public BufferOverFlow CallBack;
			/// <summary>
			/// Directory loops stop when this is set, so they rely on the open delegates to set it
			/// at the end of the data.
			/// </summary>
			public bool Eof;
			public FileStream Fs;

			public byte Current
			{
				get
				{
					return Buffer[Position];
				}
				set
				{
					Buffer[Position] = value;
				}
			}

			/// <summary>
			/// Closes the stream only when one is attached; a cursor without Fs needs no cleanup.
			/// </summary>
			public void Dispose()
			{
				if (Fs != null)
				{
					Fs.Close();
					Fs.Dispose();
				}
			}

			public void Clear()
			{
				for (int i = 0; i < Buffer.Length; i++)
					Buffer[i] = 0;
			}

			/// <summary>
			/// Reads relative to Position, so GetVal(0x0b) is the attribute byte of the entry under
			/// the cursor.
			/// </summary>
			public byte GetVal(int pos)
			{
				return Buffer[Position + pos];
			}

			public void SetVal(byte val)
			{
				Buffer[Position] = val;
			}

			public void SetVal(int pos, byte val)
			{
				Buffer[Position + pos] = val;
			}

			/// <summary>
			/// On reaching Buffer.Length it calls CallBack with this cursor, so any cursor moved
			/// with Next or Foward needs CallBack set.
			/// </summary>
			public void Next()
			{
				if (++Position >= Buffer.Length)
					CallBack(this);
			}

			/// <summary>
			/// Steps one byte at a time instead of adding n to Position, so crossing a buffer end
			/// still triggers CallBack; Foward(32) moves to the next directory entry.
			/// </summary>
			public void Foward(int n)
			{
				for (int i = 0; i < n; i++)
					Next();
			}
		}

		/// <summary>
		/// Volume geometry used by every size, cluster and name-length calculation in this class.
		/// </summary>
		protected DosInfo volume;
		/// <summary>
		/// One entry per cluster number, length TotalClusters; the chain walkers treat any value at
		/// or above TotalClusters as end of chain.
		/// </summary>
		protected ushort[] FAT;
		/// <summary>
		/// Shared between public methods and their helpers; several helpers overwrite it with their
		/// own lookups.
		/// </summary>
		private FileInfo fileInfo;
		private static string DirSeparator = @"\";
		protected GetBuffer getMBR, getFAT;
		/// <summary>
		/// diskRead and diskWrite are used after setting Track, Side, Sector and Offset on a
		/// cursor; openRootDir, openRead and openWrite prepare a cursor on the root or on a cluster
		/// chain; putFAT receives the buffer built by WriteFat.
		/// </summary>
		protected SetDiskIO putFAT, setTSS, openRootDir, openRead, diskRead, openWrite, diskWrite;

		#region プロパティ
		/// <summary>
		/// DOSボリュームの情報を取得します。
		/// </summary>
		public virtual DosInfo VolumeInfo
		{
			// Reads the parameter block little-endian; e.g. 224 root entries at 512 bytes per
			// sector give 224*32/512 = 14 root directory sectors.
			get
			{
				try
				{
					DosInfo di = new DosInfo();
					byte[] work = getMBR();

					di.BytesPerSector = work[0x0c] * 256 + work[0x0b];
					di.SectorsPerCluster = work[0x0d];
					di.BootSectors = work[0x0f] * 256 + work[0x0e];
					di.Fats = work[0x10];
					di.RootDirEntries = work[0x12] * 256 + work[0x11];
					di.RootDirSectors = di.RootDirEntries * 32 / di.BytesPerSector;
					di.TotalSectors = work[0x14] * 256 + work[0x13];

					// A zero 16-bit total means the count is held in the 32-bit field at 0x20.
					if (di.TotalSectors == 0)
						di.TotalSectors = work[0x23] * 0x1000000 + work[0x22] * 0x10000 + work[0x21] * 0x100 + work[0x20];

					di.MediaType = work[0x15];
					di.SectorsPerFat = work[0x17] * 256 + work[0x16];
					di.SectorsPerTrack = work[0x19] * 256 + work[0x18];
					di.Headers = work[0x1b] * 256 + work[0x1a];
					// Data sectors divided by cluster size, plus 2 so indices match cluster
					// numbers; e.g. 2880 sectors, 1 boot, 2 FATs of 9 and 14 root sectors at 1
					// sector per cluster give 2847 + 2 = 2849, below 4084, so FAT12.
					di.TotalClusters = (di.TotalSectors - (di.BootSectors + di.Fats * di.SectorsPerFat + di.RootDirSectors)) / di.SectorsPerCluster + 2;
					di.FatType = di.TotalClusters < 4084 ? 12 : 16;
					di.ExtendDir = false;

					// Media byte F0, F9 or FB gives 80 tracks, FE gives 77, any other 0.
					switch (di.MediaType)
					{
						case 0xF0:
						case 0xF9:
						case 0xFB:
							di.TotalTracks = 80;
							break;

						case 0xFE:
							di.TotalTracks = 77;
							break;

						default:
							di.TotalTracks = 0;
							break;
					}

					return di;
				}
				catch
				{
					// Any failure, such as a short boot-sector buffer or a zero divisor field, is
					// reported as a device I/O error.
					throw new DOSException(DOSMsg.DeviceIOError);
				}
			}
		}

		/// <summary>
		/// DOSボリュームのボリューム名を取得・設定します。
		/// </summary>
		public string VolumeName
		{
			get
			{
				// Returns the first root entry with the volume-label bit 0x08, or an empty string
				// if an end marker comes first.
				string rt = "";

				using (DiskIO d = new DiskIO())
				{
					openRootDir(d);

					while (!d.Eof)
					{
						if (d.Current == 0)
							break;
						else if (!d.Current.Equals(0xe5) && (d.GetVal(0x0b) & 0x08) != 0)
						{
							if (volume.ExtendDir)
							{
								// With ExtendDir the label is 21 bytes: 8 from the name field, 10
								// from 0x0c and 3 from 0x08, the same layout SetVn writes.
								byte[] work = new byte[21];

								Buffer.BlockCopy(d.Buffer, d.Position, work, 0, 8);
								Buffer.BlockCopy(d.Buffer, d.Position + 0x0c, work, 8, 10);
								Buffer.BlockCopy(d.Buffer, d.Position + 0x08, work, 18, 3);

								rt = Common.Encode.Bin2Str(work, Common.Encode.Encoding.SJIS).Trim(new char[] { ' ', '\t', '\0' });
							}
							else
								rt = Common.Encode.Bin2Str(d.Buffer, d.Position, 11, Common.Encode.Encoding.SJIS).TrimEnd(new char[] { });
							break;
						}

						// Stops at the end of the buffer loaded by openRootDir instead of letting
						// Foward call CallBack, so only labels in that buffer are found.
						if (d.Position + 32 >= d.Buffer.Length)
							return rt;

						d.Foward(32);
					}
				}

				return rt;
			}

			set
			{
				// Upper-cased unless ExtendDir, then encoded as Shift-JIS.
				byte[] vn = Common.Encode.Str2Bin(volume.ExtendDir ? value : value.ToUpper(), Common.Encode.Encoding.SJIS);

				using (DiskIO d = new DiskIO())
				{
					openRootDir(d);

					while (!d.Eof)
					{
						if (d.Current == 0)
							break;
						else if (!d.Current.Equals(0xe5) && (d.GetVal(0x0b) & 0x08) != 0)
						{
							// An existing label is overwritten in place and keeps its time stamp.
							SetVn(d, vn);
							diskWrite(d);
							return;
						}

						d.Foward(32);
					}

					// With no existing label an empty value changes nothing; otherwise a new entry
					// is made, and the "\" prefix makes GetEmptyDir search the root.
					if (!value.Equals(""))
					{
						GetEmptyDir(d, @"\" + value.ToUpper());

						for (int i = 0; i < 32; i++)
							d.SetVal(i, 0);

						SetVn(d, vn);

						// 0x28 sets the archive and volume-label bits.
						d.SetVal(0x0b, 0x28);

						byte[] fd = GetFileDate(DateTime.Now.ToString());

						d.SetVal(0x16, fd[0]);
						d.SetVal(0x17, fd[1]);
						d.SetVal(0x18, fd[2]);
						d.SetVal(0x19, fd[3]);

						diskWrite(d);
					}
				}
			}
		}


		/// <summary>
		/// Without ExtendDir writes 11 space-padded bytes from offset 0; with it, 8 space-padded
		/// bytes, 10 NUL-padded at 0x0c and 3 space-padded at 0x08. Longer input is cut.
		/// </summary>
		private void SetVn(DiskIO d, byte[] vn)
		{
			if (volume.ExtendDir)
			{
				for (int i = 0; i < 8; i++)
					d.SetVal(i, i < vn.Length ? vn[i] : (byte)' ');

				for (int i = 8; i < 18; i++)
					d.SetVal(i + 0x0c - 8, i < vn.Length ? vn[i] : (byte)'\0');

				for (int i = 18; i < 21; i++)
					d.SetVal(i + 0x08 - 18, i < vn.Length ? vn[i] : (byte)' ');
			}
			else
			{
				for (int i = 0; i < 11; i++)
					d.SetVal(i, i < vn.Length ? vn[i] : (byte)' ');
			}
		}


		/// <summary>
		/// DOSボリュームのボリューム作成日時を取得します。
		/// </summary>
		public string FormatDate
		{
			// Returns the time stamp of the volume-label entry formatted by GetFileDate, or an
			// empty string when there is no label.
			get
			{
				string rt = "";

				using (DiskIO d = new DiskIO())
				{
					openRootDir(d);

					while (!d.Eof)
					{
						if (d.Current == 0)
							break;
						else if (!d.Current.Equals(0xe5) && (d.GetVal(0x0b) & 0x08) != 0)
						{
							rt = GetFileDate(d);
							break;
						}

						if (d.Position + 32 >= d.Buffer.Length)
							return rt;

						d.Foward(32);
					}
				}

				return rt;
			}
		}
		#endregion

		#region 外部メソッド

		/// <summary>
		/// DOSボリュームのファイル属性を設定します。
		/// </summary>
		/// <param name="fileName">
		/// 対象となるファイル名
		/// </param>
		/// <param name="attr">
		/// 設定する属性
		/// </param>
		public void Attr(string fileName, byte attr)
		{
			CheckPath(fileName);

			fileInfo = _Dir(fileName);

			if (fileInfo == null)
				throw new DOSException(string.Format(DOSMsg.FileNotFound, fileName));

			// Changing the directory bit 0x10 in either direction throws BadFileMode; other bits
			// may change freely.
			if ((fileInfo.Attribute & 0x10) != 0 && (attr & 0x10) == 0 ||
				(fileInfo.Attribute & 0x10) == 0 && (attr & 0x10) != 0)
				throw new DOSException(string.Format(DOSMsg.BadFileMode, fileName));

			using (DiskIO d = new DiskIO())
			{
				// The entry's sector is reread from the location saved at lookup time, patched at
				// DirPosition and written back.
				d.Track = fileInfo.DirTrack;
				d.Side = fileInfo.DirSide;
				d.Sector = fileInfo.DirSector;
				d.Offset = fileInfo.DirOffset;
				diskRead(d);

				d.Position = fileInfo.DirPosition;
				d.SetVal(0x0b, attr);
				diskWrite(d);
			}
		}

		/// <summary>
		/// DOSボリュームのファイル属性を設定します。
		/// 更新日時も設定できます。
		/// </summary>
		/// <param name="fileName">
		/// 対象となるファイル名
		/// </param>
		/// <param name="info">
		/// 設定する属性、更新日時
		/// </param>
		public void Attr(string fileName, FileInfo info)
		{
			fileInfo = _Dir(fileName);

			if (fileInfo == null)
				throw new DOSException(string.Format(DOSMsg.FileNotFound, fileName));

			if ((fileInfo.Attribute & 0x10) != 0 && (info.Attribute & 0x10) == 0 ||
				(fileInfo.Attribute & 0x10) == 0 && (info.Attribute & 0x10) != 0)
				throw new DOSException(string.Format(DOSMsg.BadFileMode, fileName));

			using (DiskIO d = new DiskIO())
			{
				d.Track = fileInfo.DirTrack;
				d.Side = fileInfo.DirSide;
				d.Sector = fileInfo.DirSector;
				d.Offset = fileInfo.DirOffset;
				diskRead(d);

				d.Position = fileInfo.DirPosition;
				d.SetVal(0x0b, info.Attribute);

				DateTime s;

				// The time stamp is replaced only when UpdateDate parses; otherwise the old one
				// stays.
				if (DateTime.TryParse(info.UpdateDate, out s))
				{
					byte[] fd = GetFileDate(info.UpdateDate);

					d.SetVal(0x16, fd[0]);
					d.SetVal(0x17, fd[1]);
					d.SetVal(0x18, fd[2]);
					d.SetVal(0x19, fd[3]);
				}

				diskWrite(d);
			}
		}

		/// <summary>
		/// DOSボリューム上のテキストファイルを読み込みます。
		/// </summary>
		/// <param name="fileName">
		/// 読み込むファイル名
		/// </param>
		/// <returns>
		/// ファイルの内容
		/// </returns>
		public string[] ReadText(string fileName)
		{
			return ReadText(fileName, true);
		}

		/// <summary>
		/// DOSボリューム上のテキストファイルを読み込みます。
		/// </summary>
		/// <param name="fileName">
		/// 読み込むファイル名
		/// </param>
		/// <param name="kanji">
		/// 漢字コンバートを行う場合は「true」
		/// </param>
		/// <returns>
		/// ファイルの内容
		/// </returns>
		public string[] ReadText(string fileName, bool kanji)
		{
			List<string> rt = new List<string>();
			byte[] work = _ReadText(fileName);

			// Splits the CRLF-normalised bytes on CR, with p the line start and d the scan index;
			// after each line both jump past the CR LF pair. E.g. "AB\r\n\r\nC" gives "AB", "" and
			// "C".
			for (int p = 0, d = 0; p < work.Length; p = d = d + 2)
			{
				if (work[p] == 0x0d)
					rt.Add("");
				else
				{
					while (d < work.Length && work[d] != 0x0d)
						d++;

					rt.Add(Common.Encode.Bin2Str(work, p, d - p, kanji ? Common.Encode.Encoding.SJIS : Common.Encode.Encoding.ASCII));
				}
			}

			return rt.ToArray();
		}

		/// <summary>
		/// DOSボリューム上のテキストファイルを、テキストファイルとして
		/// ローカル環境に保存します。
		/// 改行コードは「CRLF」に変換します。
		/// </summary>
		/// <param name="fileName">
		/// 読み込むファイル名
		/// </param>
		/// <param name="textFile">
		/// 保存先のファイル名
		/// </param>
		public void ReadText(string fileName, string textFile)
		{
			// Writes the normalised bytes with no change of character encoding.
			File.WriteAllBytes(textFile, _ReadText(fileName));
		}

		/// <summary>
		/// Reads the whole file, stops at the first 0x1A, and turns a lone CR or a lone LF into CR
		/// LF while copying existing pairs; e.g. "A\nB" becomes "A\r\nB".
		/// </summary>
		private byte[] _ReadText(string fileName)
		{
			byte[] work = ReadBinary(fileName);
			// Three spare bytes absorb a few expansions; more grow the array as they occur, and
			// the final resize trims it to the bytes written.
			byte[] rt = new byte[work.Length + 3];
			int d = 0;

			for (int i = 0; i < work.Length; i++)
			{
				byte t = work[i];

				if (t.Equals(0x1a))
					break;

				// An LF that ends a pair is not lone because its CR was copied just before it, so
				// rt[d - 1] is 0x0d.
				if (t == 0x0d && (i >= work.Length - 1 || !work[i + 1].Equals(0x0a)) ||
					t == 0x0a && (i == 0 || !rt[d - 1].Equals(0x0d)))
				{
					if (d >= rt.Length - 1)
						Array.Resize(ref rt, rt.Length + 2);

					rt[d++] = 0x0d;
					rt[d++] = 0x0a;
				}
				else
				{
					if (d >= rt.Length)
						Array.Resize(ref rt, rt.Length + 1);

					rt[d++] = t;
				}
			}

			Array.Resize(ref rt, d);

			return rt;
		}

		/// <summary>
		/// Looks up the file into fileInfo and opens d on its first cluster: "r" and "w" refuse
		/// directories, "wd" accepts only the 0x80 attribute set by MkDir and changes it to 0x10
		/// before opening for writing. Other modes only do the lookup.
		/// </summary>
		private void OpenFile(DiskIO d, string fileName, string mode)
		{
			fileInfo = _Dir(fileName);

			if (fileInfo == null)
				throw new DOSException(string.Format(DOSMsg.FileNotFound, fileName));

			if (mode == "r")
			{
				if ((fileInfo.Attribute & 0x10) != 0)
					throw new DOSException(string.Format(DOSMsg.BadFileMode, fileName));

				d.Cluster = fileInfo.Clusters[0];
				openRead(d);
			}
			else if (mode == "w")
			{
				if ((fileInfo.Attribute & 0x10) != 0)
					throw new DOSException(string.Format(DOSMsg.BadFileMode, fileName));

				d.Cluster = fileInfo.Clusters[0];
				openWrite(d);
			}
			else if (mode == "wd")
			{
				if (fileInfo.Attribute != 0x80)
					throw new DOSException(string.Format(DOSMsg.BadFileMode, fileName));

				d.Track = fileInfo.DirTrack;
				d.Side = fileInfo.DirSide;
				d.Sector = fileInfo.DirSector;
				d.Offset = fileInfo.DirOffset;
				diskRead(d);

				d.Position = fileInfo.DirPosition;
				d.SetVal(0x0b, 0x10);
				diskWrite(d);

				d.Cluster = fileInfo.Clusters[0];
				openWrite(d);
			}
		}

		/// <summary>
		/// DOSボリューム上のファイルをバイナリ形式で読み込みます。
		/// </summary>
		/// <param name="fileName">
		/// 読み込むファイルのファイル名
		/// </param>
		/// <returns>
		/// 読み込んだバイナリ
		/// </returns>
		public byte[] ReadBinary(string fileName)
		{
			CheckPath(fileName);

			if (!fileName.StartsWith(@"\"))
				throw new DOSException(string.Format(DOSMsg.StartWithoutSeparator, DirSeparator, fileName));

			using (DiskIO d = new DiskIO())
			{
				OpenFile(d, fileName, "r");

				// Sized from the directory entry, so a zero-size file yields an empty array.
				byte[] rt = new byte[fileInfo.FileSize];

				// Next runs only between bytes, so the cursor never moves past the final byte.
				for (int i = 0; i < fileInfo.FileSize; i++)
				{
					rt[i] = d.Current;
					if (i < fileInfo.FileSize - 1)
						d.Next();
				}

				return rt;
			}
		}

		/// <summary>
		/// DOSボリューム上のファイルを、バイナリ形式で
		/// ローカル環境に保存します。
		/// </summary>
		/// <param name="fileName">
		/// 読み込むファイルのファイル名
		/// </param>
		/// <param name="binaryFile">
		/// 保存先のファイル名
		/// </param>
		public void ReadBinary(string fileName, string binaryFile)
		{
			byte[] rt = ReadBinary(fileName);

			File.WriteAllBytes(binaryFile, rt);
		}

		/// <summary>
		/// DOSボリューム上のファイルを、バイナリ形式で
		/// ローカル環境に保存します。
		/// </summary>
		/// <param name="fileName">
		/// 読み込むファイルのファイル名
		/// </param>
		/// <param name="binaryFile">
		/// 保存先のファイル名
		/// </param>
		/// <param name="format">
		/// 保存先のフォーマット（0：IntelHEX, それ以外:バイナリ）
		/// </param>
		public void ReadBinary(string fileName, string binaryFile, int format)
		{
			if (format == 0)
			{
				byte[] work = ReadBinary(fileName);

				// The bytes are written as Intel HEX starting at address 0.
				Common.FileUtility.WriteIntelHex(binaryFile, work, 0x0000, 0x0000);
			}
			else
				ReadBinary(fileName, binaryFile);
		}

		/// <summary>
		/// DOSボリューム上にテキストファイルを作成します。
		/// 改行コードは「CRLF」に変換されます。
		/// </summary>
		/// <param name="fileName">
		/// 作成するファイルのファイル名
		/// </param>
		/// <param name="text">
		/// 作成する文字列配列
		/// </param>
		public void WriteText(string fileName, string[] text)
		{
			int p = 0;
			// Shift-JIS byte count of all lines, 2 per line for CR LF and 1 for the closing 0x1A;
			// the resize inside the loop covers any shortfall.
			byte[] buff = new byte[GetTextSize(text) + text.Length * 2 + 1];

			foreach (string s in text)
			{
				// A line holding only 0x1A ends the text; later lines are not written.
				if (s.Equals("\x1a"))
					break;
				byte[] d = Common.Encode.Str2Bin(s, Common.Encode.Encoding.SJIS);
				int j = p, k = d.Length + 2;
				if (buff.Length < j + k)
					Array.Resize(ref buff, j + k);
				Buffer.BlockCopy(d, 0, buff, j, k - 2);
				p += d.Length + 2;
				buff[p - 2] = 0x0d;
				buff[p - 1] = 0x0a;
			}
			// Trims to the bytes used and appends 0x1A; e.g. lines "A" and "BC" give 41 0D 0A 42
			// 43 0D 0A 1A.
			Array.Resize(ref buff, p + 1);
			buff[buff.Length - 1] = 0x1a;

			WriteBinary(fileName, buff);
		}

		/// <summary>
		/// DOSボリューム上にテキストファイルを作成します。
		/// </summary>
		/// <param name="fileName">
		/// 作成するファイルのファイル名
		/// </param>
		/// <param name="textFile">
		/// 保存元のファイル名
		/// </param>
		public void WriteText(string fileName, string textFile)
		{
			string[] text = Common.FileUtility.ReadText(textFile, Common.Encode.Encoding.SJIS);

			WriteText(fileName, text);
		}

		private int GetTextSize(string[] text)
		{
			return Common.Encode.GetByteCount(string.Join("", text), Common.Encode.Encoding.SJIS);
		}

		/// <summary>
		/// DOSボリューム上にバイナリファイルを作成します。
		/// </summary>
		/// <param name="fileName">
		/// 作成するファイルのファイル名
		/// </param>
		/// <param name="binary">
		/// 保存元のバイナリデータ
		/// </param>
		public void WriteBinary(string fileName, byte[] binary)
		{
			CheckPath(fileName);
			// AllocateFile throws when the name already exists, so an existing file is never
			// overwritten.
			AllocateFile(fileName, 0x20, binary.Length);
			// An empty file gets an entry with start cluster 0 and no clusters, so nothing is
			// written.
			if (binary.Length == 0)
				return;

			using (DiskIO d = new DiskIO())
			{
				OpenFile(d, fileName, "w");

				// Next runs only between bytes, so the last, partly filled buffer never triggers
				// CallBack and reaches disk through the diskWrite below.
				for (int i = 0; i < binary.Length; i++)
				{
					d.SetVal(binary[i]);
					if (i < binary.Length - 1)
						d.Next();
				}

				diskWrite(d);
			}
		}

		/// <summary>
		/// DOSボリューム上にバイナリファイルを作成します。
		/// </summary>
		/// <param name="fileName">
		/// 作成するファイルのファイル名
		/// </param>
		/// <param name="binaryFile">
		/// 保存元のファイル名
		/// </param>
		public void WriteBinary(string fileName, string binaryFile)
		{
			byte[] binary = File.ReadAllBytes(binaryFile);

			WriteBinary(fileName, binary);
		}


		/// <summary>
		/// DOSボリューム上にバイナリファイルを作成します。
		/// </summary>
		/// <param name="fileName">
		/// 作成するファイルのファイル名
		/// </param>
		/// <param name="binaryFile">
		/// 保存元のファイル名
		/// </param>
		/// <param name="format">
		/// 保存元のフォーマット（0：IntelHEX, それ以外:バイナリ）
		/// </param>
		public void WriteBinary(string fileName, string binaryFile, int format)
		{
			if (format == 0)
			{
				int start = 0, end = 0;
				byte[] binary = Common.FileUtility.ReadIntelHex(binaryFile, ref start, ref end);

				WriteBinary(fileName, binary);
			}
			else
				WriteBinary(fileName, binaryFile);
		}

		/// <summary>
		/// Creates the directory entry and cluster chain for a new file. The cluster count is the
		/// size rounded up to whole clusters, e.g. 1500 bytes with 1024-byte clusters need 2, taken
		/// in order from the lowest free FAT index.
		/// </summary>
		private void AllocateFile(string fileName, byte attr, int fileSize)
		{
			fileInfo = _Dir(fileName);

			if (fileInfo != null)
				throw new DOSException(string.Format(DOSMsg.FileAlreadyExists, fileName));

			int i = 0;
			int n = (int)Math.Ceiling((double)fileSize / (volume.BytesPerSector * volume.SectorsPerCluster));
			int[] allocate = new int[n > 0 ? n : 1];

			if (fileSize == 0)
				allocate[0] = 0;
			else
			{
				// Taken clusters are marked 0xFFF7 so they no longer read as free.
				for (int j = 0; j < volume.TotalClusters; j++)
				{
					if (FAT[j] == 0)
					{
						allocate[i++] = j;
						FAT[j] = 0xfff7;
					}

					if (i >= allocate.Length)
						break;
				}

				if (i < allocate.Length)
					throw new DOSException(DOSMsg.DiskFull);

				// Written before GetEmptyDir because a parent lookup calls Dir, which reloads FAT
				// from disk and would make these clusters free again.
				WriteFat();
			}

			using (DiskIO d = new DiskIO())
			{
				// d ends on a free 32-byte slot in the target directory, which is zeroed before
				// its fields are set.
				GetEmptyDir(d, fileName);

				for (int j = 0; j < 32; j++)
					d.SetVal(j, 0);

				SetFileName(d, fileName);
				d.SetVal(0x0b, attr);

				byte[] fd = GetFileDate(DateTime.Now.ToString());

				d.SetVal(0x16, fd[0]);
				d.SetVal(0x17, fd[1]);
				d.SetVal(0x18, fd[2]);
				d.SetVal(0x19, fd[3]);
				// Start cluster little-endian at 0x1a; an empty file records 0.
				d.SetVal(0x1a, (byte)(allocate[0] % 256));
				d.SetVal(0x1b, (byte)(allocate[0] / 256));

				// The size stays zero for directories and the 0x80 marker; e.g. 70000 bytes are
				// written as 70 11 01 00.
				if (attr != 0x80 && (attr & 0x10) == 0)
				{
					d.SetVal(0x1c, (byte)fileSize);
					d.SetVal(0x1d, (byte)(fileSize / 256));
					d.SetVal(0x1e, (byte)(fileSize / 65536));
					d.SetVal(0x1f, (byte)(fileSize / 16777216));
				}

				diskWrite(d);
			}

			if (fileSize > 0)
			{
				// Links the reserved clusters in order and ends with 0xFFFF; e.g. clusters 5 and 9
				// give FAT[5] = 9 and FAT[9] = 0xFFFF.
				for (i = 0; i < allocate.Length; i++)
					FAT[allocate[i]] = (ushort)(i == allocate.Length - 1 ? 0xffff : allocate[i + 1]);
			}

			// Stores the links, and any cluster GetEmptyDir added to a full parent directory.
			WriteFat();
		}

		/// <summary>
		/// DOSボリューム上にディレクトリファイルを作成します。
		/// </summary>
		/// <param name="fileName">
		/// ディレクトリ作成先のファイル名
		/// </param>
		public void MkDir(string fileName)
		{
			// Allocates one cluster under the 0x80 attribute, fills it with "." and ".." entries,
			// and opens it in "wd" mode, which turns the attribute into 0x10.
			CheckPath(fileName);

			int n = volume.SectorsPerCluster * volume.BytesPerSector;
			byte[] buff = new byte[n];

			AllocateFile(fileName, 0x80, n);

			using (DiskIO d = new DiskIO())
			{
				// Start cluster for "..", 0 when the parent is the root; this lookup reloads FAT
				// after AllocateFile wrote it.
				int parent = Common.FileUtility.DosDir(fileName).Equals(@"\") ? 0 : _Dir(Common.FileUtility.DosDir(fileName)).Clusters[0];

				OpenFile(d, fileName, "wd");

				int n0 = fileInfo.Clusters[0];

				// Entries 0 and 1 get spaces in their 11 name bytes and zeros elsewhere; every
				// later entry starts with 0 and is filled with 0xF6.
				for (int i = 0; i < n; i += 32)
					for (int j = 0; j < 32; j++)
						buff[i + j] = (byte)((i == 0 || i == 32) && j < 11 ? ' ' : (i < 64 || j == 0 ? 0 : 0xf6));

				// Names the first entry "." and the second ".."; offsets 11 and 0x2b are their
				// attributes, 26-27 and 58-59 their start clusters.
				buff[0] = buff[32] = buff[33] = (byte)'.';
				buff[11] = buff[0x2b] = 0x10;
				buff[26] = (byte)(n0 % 256);
				buff[27] = (byte)(n0 / 256);
				buff[58] = (byte)(parent % 256);
				buff[59] = (byte)(parent / 256);

				// Both dot entries take the new entry's time stamp, held in fileInfo since
				// OpenFile.
				byte[] fd = GetFileDate(fileInfo.UpdateDate);

				buff[22] = buff[54] = fd[0];
				buff[23] = buff[55] = fd[1];
				buff[24] = buff[56] = fd[2];
				buff[25] = buff[57] = fd[3];

				for (int i = 0; i < n; i++)
				{
					d.SetVal(buff[i]);
					if (i < buff.Length - 1)
						d.Next();
				}

				diskWrite(d);
			}
		}

		/// <summary>
		/// DOSボリューム上のディレクトリファイルを削除します。
		/// </summary>
		/// <param name="fileName">
		/// 削除するディレクトリファイルのファイル名
		/// </param>
		public void RmDir(string fileName)
		{
			// Frees the whole tree below the directory before marking its entry deleted; FAT
			// changes stay in memory until the final WriteFat.
			CheckPath(fileName);

			fileInfo = _Dir(fileName);

			if (fileInfo == null)
				throw new DOSException(string.Format(DOSMsg.FileNotFound, fileName));

			if ((fileInfo.Attribute & 0x10) == 0)
				throw new DOSException(string.Format(DOSMsg.BadFileMode, fileName));

			_RmDir(fileInfo.Clusters[0]);

			using (DiskIO d = new DiskIO())
			{
				d.Buffer = new byte[volume.BytesPerSector];
				d.Track = fileInfo.DirTrack;
				d.Side = fileInfo.DirSide;
				d.Sector = fileInfo.DirSector;
				d.Offset = fileInfo.DirOffset;
				diskRead(d);

				// 0xE5 in the first name byte marks the entry deleted.
				d.Buffer[fileInfo.DirPosition] = 0xe5;
				diskWrite(d);
			}

			WriteFat();
		}

		/// <summary>
		/// Walks the directory at cluster: subdirectories are freed recursively, file chains are
		/// zeroed from their start cluster, and deleted entries, labels and entries beginning with
		/// '.' are skipped. Then the directory's own chain is zeroed until a value at or above
		/// TotalClusters.
		/// </summary>
		private void _RmDir(int cluster)
		{
			using (DiskIO d = new DiskIO())
			{
				d.Cluster = cluster;
				openRead(d);

				while (!d.Eof)
				{
					if (d.Current == 0)
						break;

					if (!d.Current.Equals(0xe5) && (d.GetVal(0x0b) & 0x08) == 0)
					{
						if (!d.Current.Equals(0x2e))
						{
							int n = d.GetVal(0x1b) * 256 + d.GetVal(0x1a);

							if ((d.GetVal(0x0b) & 0x10) != 0)
								_RmDir(n);
							else
								if (n > 1)
									while (n < volume.TotalClusters)
									{
										ushort p = FAT[n];
										FAT[n] = 0;
										n = p;
									}
						}
					}

					d.Foward(32);
				}

				while (cluster > 1 && cluster < volume.TotalClusters)
				{
					ushort p = FAT[cluster];
					FAT[cluster] = 0;
					cluster = p;
				}
			}
		}

		/// <summary>
		/// DOSボリューム上のファイルを削除します。
		/// </summary>
		/// <param name="fileName">
		/// 削除するファイルのファイル名
		/// </param>
		public void Del(string fileName)
		{
			CheckPath(fileName);

			fileInfo = _Dir(fileName);

			if (fileInfo == null)
				throw new DOSException(string.Format(DOSMsg.FileNotFound, fileName));

			if ((fileInfo.Attribute & 0x10) != 0)
				throw new DOSException(string.Format(DOSMsg.BadFileMode, fileName));

			// _Del works on the fileInfo set by the lookup above.
			_Del();
		}

		/// <summary>
		/// Writes 0xE5 at the entry's first byte, then frees every cluster of the chain collected
		/// at lookup time.
		/// </summary>
		private void _Del()
		{
			using (DiskIO d = new DiskIO())
			{
				d.Track = fileInfo.DirTrack;
				d.Side = fileInfo.DirSide;
				d.Sector = fileInfo.DirSector;
				d.Offset = fileInfo.DirOffset;
				diskRead(d);

				d.Position = fileInfo.DirPosition;
				d.SetVal(0xe5);
				diskWrite(d);
			}

			for (int i = 0; i < fileInfo.Clusters.Length; i++)
				if (fileInfo.Clusters[i] > 1)
					FAT[fileInfo.Clusters[i]] = 0;

			WriteFat();
		}

		/// <summary>
		/// DOSボリューム上のファイル名を変更します。
		/// </summary>
		/// <param name="oldName">
		/// 対象となるファイルのファイル名
		/// </param>
		/// <param name="newName">
		/// 変更後のファイル名
		/// </param>
		public void Ren(string oldName, string newName)
		{
			CheckPath(oldName);

			fileInfo = _Dir(oldName);

			if (fileInfo == null)
				throw new DOSException(string.Format(DOSMsg.FileNotFound, oldName));

			// A bare new name stays in the old file's directory; e.g. "\SUB\A.TXT" renamed to
			// "B.TXT" becomes "\SUB\B.TXT".
			if (!newName.Contains(@"\"))
				newName = fileInfo.Path + newName;

			CheckPath(newName);

			if (_Dir(newName) != null)
				throw new DOSException(string.Format(DOSMsg.FileAlreadyExists, newName));

			// Only the entry's name bytes change, so the directory parts up to the last "\" must
			// match, ignoring case.
			if (!oldName.Substring(0, oldName.LastIndexOf('\\') + 1).ToUpper().Equals(newName.Substring(0, newName.LastIndexOf('\\') + 1).ToUpper()))
				throw new DOSException(string.Format(DOSMsg.DirectoryUnmatch, newName));

			using (DiskIO d = new DiskIO())
			{
				d.Track = fileInfo.DirTrack;
				d.Side = fileInfo.DirSide;
				d.Sector = fileInfo.DirSector;
				d.Offset = fileInfo.DirOffset;
				diskRead(d);

				d.Position = fileInfo.DirPosition;

				SetFileName(d, newName);

				diskWrite(d);
			}
		}

		/// <summary>
		/// DOSボリューム上のファイル情報一覧を取得します。
		/// </summary>
		/// <param name="fileName">
		/// 対象となるファイル名
		/// </param>
		/// <returns>
		/// ファイル情報を格納したコレクション
		/// </returns>
		public FileInfo[] Dir(string fileName)
		{
			return Dir(fileName, -1, false);
		}

		/// <summary>
		/// DOSボリューム上のファイル情報一覧を取得します。
		/// </summary>
		/// <param name="fileName">
		/// 対象となるファイル名
		/// </param>
		/// <param name="mode">
		/// 取得範囲（-1:フラット、0:ファイルのみ、1:ディレクトリのみ）
		/// </param>
		/// <param name="getSubDir">
		/// サブディレクトリ内を検索する場合は「true」
		/// </param>
		/// <returns>
		/// ファイル情報を格納したコレクション
		/// </returns>
		public FileInfo[] Dir(string fileName, int mode, bool getSubDir)
		{
			// Reloads FAT on every listing, so lookups see the table as stored on disk.
			ReadFat();

			using (DiskIO d = new DiskIO())
			{
				openRootDir(d);

				return _Dir(d, fileName, @"\", mode, getSubDir);
			}
		}

		/// <summary>
		/// Searches the directory under d for a pattern split on "\". "\NAME" matches entries here,
		/// recursing into matched directories when getSubDir is set; "\DIR\REST" matches
		/// directories named DIR and searches them for "\REST"; a name without a separator matches
		/// here and in every subdirectory. dirPath becomes each result's Path.
		/// </summary>
		private FileInfo[] _Dir(DiskIO d, string fileName, string dirPath, int mode, bool getSubDir)
		{
			List<FileInfo> rt = new List<FileInfo>();
			string[] fn = fileName.Split(new char[] { '\\' }, StringSplitOptions.None);

			// Empty input, a bare "\", or a relative path with several parts gives no results.
			if (fileName.Equals("") || fileName.Equals(@"\") ||
				(!fn[0].Equals("") && fn.Length > 1))
				return rt.ToArray();

			if (fn[0].Equals(""))
			{
				if (fn.Length == 2)
				{
					while (!d.Eof)
					{
						byte t = d.Current;

						if (t.Equals(0x00))
							break;

						if (IsFileMatch(d, fn[1], mode))
						{
							FileInfo fb = GetDir2Info(d, dirPath);

							rt.Add(fb);

							if ((fb.Attribute & 0x10) != 0 & getSubDir)
							{
								using (DiskIO d2 = new DiskIO())
								{
									d2.Cluster = fb.Clusters[0];
									openRead(d2);

									// A matched directory is listed with "\*.*", keeping mode so
									// only the requested kind is returned.
									rt.AddRange(_Dir(d2, @"\*.*", dirPath + fb.FullFileName + @"\", mode, true));
								}
							}
						}

						d.Foward(32);
					}
				}
				else
					while (!d.Eof)
					{
						byte t = d.Current;

						if (t.Equals(0x00))
							break;

						// Inner path parts match directories only; e.g. "\SUB\A.TXT" searches
						// directories named SUB for "\A.TXT" with dirPath "\SUB\".
						if (IsFileMatch(d, fn[1], 1))
						{
							FileInfo fb = GetDir2Info(d, dirPath);

							if ((fb.Attribute & 0x10) != 0)
								using (DiskIO d2 = new DiskIO())
								{
									d2.Cluster = fb.Clusters[0];
									openRead(d2);

									string fname = "";
									for (int n = 2; n < fn.Length; n++)
										fname += @"\" + fn[n];

									rt.AddRange(_Dir(d2, fname, dirPath + fb.FullFileName + @"\", mode, getSubDir));
								}
						}

						d.Foward(32);
					}
			}
			else
				while (!d.Eof)
				{
					byte t = d.Current;

					if (t.Equals(0x00))
						break;

					if (IsFileMatch(d, fn[0], mode))
					{
						FileInfo fb = GetDir2Info(d, dirPath);
						rt.Add(fb);
					}

					// Each subdirectory is also searched for the same relative name, covering the
					// whole tree below.
					if (IsFileMatch(d, @"\*.*", 1))
					{
						FileInfo fb = GetDir2Info(d, dirPath);

						using (DiskIO d2 = new DiskIO())
						{
							d2.Cluster = fb.Clusters[0];
							openRead(d2);

							rt.AddRange(_Dir(d2, fn[0], dirPath + fb.FullFileName + @"\", mode, true));
						}
					}

					d.Foward(32);
				}

			return rt.ToArray();
		}

		/// <summary>
		/// Exact lookup: wildcards or no match give null, and more than one match throws
		/// BadFileDescriptor.
		/// </summary>
		private FileInfo _Dir(string fileName)
		{
			if (fileName.Contains("*") || fileName.Contains("?"))
				return null;

			FileInfo[] fi = Dir(fileName);
			if (fi.Length == 0)
				return null;

			if (fi.Length > 1)
				throw new DOSException(string.Format(DOSMsg.BadFileDescriptor, fileName));

			return fi[0];
		}

		/// <summary>
		/// Deleted entries, labels and entries beginning with '.' never match; mode 0 excludes
		/// directories, 1 excludes files, -1 allows both. Name and extension are matched separately
		/// ignoring case, e.g. "*.TXT" becomes "^.*$" and "^TXT$".
		/// </summary>
		private bool IsFileMatch(DiskIO d, string fileName, int mode)
		{
			if (d.Current.Equals(0xe5) ||
				(d.GetVal(0x0b) & 0x08) != 0 ||
				d.Current.Equals(0x2e))
				return false;

			if (mode == 0 && (d.GetVal(0x0b) & 0x10) != 0 ||
				mode == 1 && (d.GetVal(0x0b) & 0x10) == 0)
				return false;

			string fname = RegexCnv(Path.GetFileNameWithoutExtension(Common.FileUtility.DosPath(fileName)));
			string ext = Path.GetExtension(Common.FileUtility.DosPath(fileName));
			// A pattern with no extension becomes "^$", matching only entries without one.
			ext = ext.Equals("") ? "^$" : RegexCnv(ext.Substring(1));
			string inFileName = GetFileName(d);
			string inExt = Path.GetExtension(inFileName);
			string inFName = Path.GetFileNameWithoutExtension(inFileName);
			inExt = inExt.Equals("") ? "" : inExt.Substring(1);

			if (Regex.IsMatch(inFName, fname, RegexOptions.IgnoreCase) &&
				Regex.IsMatch(inExt, ext, RegexOptions.IgnoreCase))
				return true;

			return false;
		}

		/// <summary>
		/// Records where the entry lies so it can be reread and rewritten later, and follows the
		/// FAT chain from its start cluster until a value at or above TotalClusters.
		/// </summary>
		private FileInfo GetDir2Info(DiskIO d, string dirPath)
		{
			string fileName = GetFileName(d);
			string ext = Path.GetExtension(fileName);

			FileInfo fb = new FileInfo();
			fb.FileName = Path.GetFileNameWithoutExtension(fileName);
			fb.Extension = ext.Equals("") ? "" : ext.Substring(1);
			fb.FullFileName = fileName;
			fb.Path = dirPath;
			fb.Attribute = d.GetVal(0x0b);
			fb.UpdateDate = GetFileDate(d);
			fb.FileSize = d.GetVal(0x1f) * 0x1000000 + d.GetVal(0x1e) * 0x10000 +
							d.GetVal(0x1d) * 0x100 + d.GetVal(0x1c);
			fb.DirTrack = d.Track;
			fb.DirSide = d.Side;
			fb.DirSector = d.Sector;
			fb.DirOffset = d.Offset;
			fb.DirPosition = d.Position;

			int n = d.GetVal(0x1b) * 256 + d.GetVal(0x1a);
			List<int> c = new List<int>();

			while (n < volume.TotalClusters)
			{
				c.Add(n);
				n = FAT[n];
			}

			fb.Clusters = c.ToArray();

			// A directory's size is its cluster count times the cluster size.
			if ((fb.Attribute & 0x10) != 0)
				fb.FileSize = fb.Clusters.Length * volume.BytesPerSector * volume.SectorsPerCluster;

			return fb;
		}

		/// <summary>
		/// Name is 8 bytes, or 18 with ExtendDir using 10 more from 0x0c, trimmed of spaces, tabs
		/// and NULs; the 3-byte extension at 0x08 is trimmed of white space and joined with "."
		/// only when not empty, e.g. "README  " and "   " give "README".
		/// </summary>
		private string GetFileName(DiskIO d)
		{
			byte[] work = new byte[volume.ExtendDir ? 18 : 8];

			Buffer.BlockCopy(d.Buffer, d.Position, work, 0, 8);

			if (volume.ExtendDir)
				Buffer.BlockCopy(d.Buffer, d.Position + 0x0c, work, 8, 10);

			string fname = Common.Encode.Bin2Str(work, 0, work.Length, Common.Encode.Encoding.SJIS).TrimEnd(new char[] { ' ', '\t', '\0' });
			string ext = Common.Encode.Bin2Str(d.Buffer, d.Position + 8, 3, Common.Encode.Encoding.SJIS).TrimEnd(new char[] { });

			return !ext.Equals("") ? fname + "." + ext : fname;
		}

		/// <summary>
		/// Writes the layout GetFileName reads, upper-cased unless ExtendDir, cutting long names.
		/// Path.GetExtension keeps the dot, so ext[i + 1] skips it; e.g. "\DATA.BIN" gives "DATA
		/// " and "BIN".
		/// </summary>
		private void SetFileName(DiskIO d, string fname)
		{
			fname = volume.ExtendDir ? fname : fname.ToUpper();

			byte[] fn = Common.Encode.Str2Bin(Path.GetFileNameWithoutExtension(Common.FileUtility.DosPath(fname)), Common.Encode.Encoding.SJIS);
			byte[] ext = Common.Encode.Str2Bin(Path.GetExtension(Common.FileUtility.DosPath(fname)), Common.Encode.Encoding.SJIS);

			if (volume.ExtendDir)
			{
				for (int i = 0; i < 8; i++)
					d.SetVal(i, i < fn.Length ? fn[i] : (byte)' ');

				for (int i = 8; i < 18; i++)
					d.SetVal(i + 0x0c - 8, i < fn.Length ? fn[i] : (byte)'\0');
			}
			else
			{
				for (int i = 0; i < 8; i++)
					d.SetVal(i, i < fn.Length ? fn[i] : (byte)' ');
			}

			for (int i = 0; i < 3; i++)
				d.SetVal(i + 8, i < ext.Length - 1 ? ext[i + 1] : (byte)' ');
		}

		/// <summary>
		/// Leaves d on the first entry of the file's directory whose first byte is 0 or 0xE5; a
		/// full root throws DirectoryFull and a full subdirectory is extended by one cluster.
		/// </summary>
		private void GetEmptyDir(DiskIO d, string fileName)
		{
			string path = Common.FileUtility.DosDir(fileName);

			if (path.Equals(@"\"))
				openRootDir(d);
			else
			{
				// Overwrites fileInfo with the parent directory, whose last cluster is linked to
				// the new one below.
				fileInfo = _Dir(path);

				if (fileInfo == null)
					throw new DOSException(string.Format(DOSMsg.FileNotFound, fileName));

				if ((fileInfo.Attribute & 0x10) == 0)
					throw new DOSException(string.Format(DOSMsg.BadFileMode, fileName));

				d.Cluster = fileInfo.Clusters[0];
				openRead(d);
			}

			while (!d.Eof)
			{
				if (d.GetVal(0x00) == 0x00 ||
					d.GetVal(0x00) == 0xe5)
					return;

				d.Foward(32);
			}

			if (path.Equals(@"\"))
				throw new DOSException(DOSMsg.DirectoryFull);

			int n = 0;

			// Takes the lowest-numbered free cluster, or throws DiskFull.
			for (n = 0; n < volume.TotalClusters; n++)
				if (FAT[n] == 0x0000)
					break;

			if (n == volume.TotalClusters)
				throw new DOSException(DOSMsg.DiskFull);

			// The chain is extended only in memory here.
			FAT[fileInfo.Clusters[fileInfo.Clusters.Length - 1]] = (ushort)n;
			FAT[n] = 0xffff;

			d.Cluster = n;
			openWrite(d);

			// Each entry of the new cluster gets first byte 0 and the rest 0xF6; the last Next
			// passes the full buffer to CallBack.
			for (int p = 0; p < volume.SectorsPerCluster * volume.BytesPerSector; p++)
			{
				d.Current = (byte)(p % 32 == 0 ? 0x00 : 0xf6);
				d.Next();
			}

			// Reopened for reading so d rests on the first free entry of the new cluster.
			d.Cluster = n;
			openRead(d);
		}

		/// <summary>
		/// FAT12 packs two 12-bit entries in 3 bytes: for i = 2, p = 3 and the value is work[3]
		/// plus the low nibble of work[4] times 256; for i = 3 it is work[5] times 16 plus the high
		/// nibble of work[4]. FAT16 is little-endian, other types big-endian.
		/// </summary>
		private void ReadFat()
		{
			byte[] work = getFAT();

			FAT = new ushort[volume.TotalClusters];

			for (int i = 0; i < volume.TotalClusters; i++)
			{
				if (volume.FatType == 12)
				{
					int p = i / 2 * 3;

					if ((i & 1) == 0)
						FAT[i] = (ushort)((work[p + 1] & 0x0f) * 256 + work[p]);
					else
						FAT[i] = (ushort)(work[p + 2] * 16 + work[p + 1] / 16);
				}
				else if (volume.FatType == 16)
					FAT[i] = (ushort)(work[i * 2 + 1] * 256 + work[i * 2]);
				else
					FAT[i] = (ushort)(work[i * 2] * 256 + work[i * 2 + 1]);
			}
		}

		private void WriteFat()
		{
			// Sized to SectorsPerFat whole sectors and handed to putFAT.
			byte[] work = new byte[volume.SectorsPerFat * volume.BytesPerSector];

			for (int i = 0; i < volume.TotalClusters; i++)
			{
				if (volume.FatType == 12)
				{
					int p = i / 2 * 3;

					if ((i & 1) == 0)
					{
						work[p] = (byte)(FAT[i] & 0xff);
						work[p + 1] = (byte)((FAT[i] / 256) & 0x0f);
					}
					else
					{
						// ORs into the byte the even entry of the pair has just set, so even
						// entries must come first; e.g. FAT[2] = 0x003 and FAT[3] = 0xFFF give 03
						// F0 FF. Values are cut to 12 bits, so 0xFFFF becomes 0xFFF.
						work[p + 1] |= (byte)((FAT[i] & 0x0f) * 16);
						work[p + 2] = (byte)((FAT[i] / 16) & 0xff);
					}
				}
				else if (volume.FatType == 16)
				{
					work[i * 2] = (byte)(FAT[i] & 0xff);
					work[i * 2 + 1] = (byte)(FAT[i] / 256);
				}
				else
				{
					work[i * 2] = (byte)(FAT[i] / 256);
					work[i * 2 + 1] = (byte)(FAT[i] & 0xff);
				}
			}

			using (DiskIO d = new DiskIO())
			{
				d.Buffer = work;
				putFAT(d);
			}
		}
		#endregion

		#region 内部メソッド
		/// <summary>
		/// ファイル名がDOSボリュームの命名規則にあっているかチェックします。
		/// </summary>
		/// <param name="fileName">
		/// チェック対象となるファイル名
		/// </param>
		protected void CheckPath(string fileName)
		{
			// Requires a leading "\", rejects a trailing "\", and limits the last part to 8
			// Shift-JIS name bytes, 18 with ExtendDir, and 3 extension bytes.
			if (!fileName.StartsWith(@"\"))
				throw new DOSException(string.Format(DOSMsg.StartWithoutSeparator, DirSeparator, fileName));

			if (fileName.EndsWith(@"\"))
				throw new DOSException(string.Format(DOSMsg.BadFileDescriptor, fileName));

			if (fileName.Equals(@"\"))
				throw new DOSException(string.Format(DOSMsg.BadFileDescriptor, fileName));

			string fname = Path.GetFileNameWithoutExtension(Common.FileUtility.DosPath(fileName));
			string ext = Path.GetExtension(Common.FileUtility.DosPath(fileName));
			ext = ext.Equals("") ? "" : ext.Substring(1);
			byte[] fn = Common.Encode.Str2Bin(fname, Common.Encode.Encoding.SJIS);
			byte[] ex = Common.Encode.Str2Bin(ext, Common.Encode.Encoding.SJIS);

			if (!volume.ExtendDir && fn.Length > 8 ||
				fn.Length > 18 || ex.Length > 3)
				throw new DOSException(string.Format(DOSMsg.BadFileDescriptor, fileName));
		}

		/// <summary>
		/// ファイルの日時情報を取得します。
		/// </summary>
		/// <param name="d">
		/// DOSボリュームのバッファ
		/// </param>
		/// <returns>
		/// ファイルの日時情報を文字列化したもの
		/// </returns>
		protected string GetFileDate(DiskIO d)
		{
			// Time word: hour bits 15-11, minutes 10-5, seconds/2 bits 4-0; date word: years since
			// 1980 in bits 15-9, month 8-5, day 4-0. E.g. time word 0x6000 gives 12:00:00.
			int time = d.GetVal(0x17) * 256 + d.GetVal(0x16);
			int date = d.GetVal(0x19) * 256 + d.GetVal(0x18);
			int hour = time >> 11;
			int min = (time & 0x7e0) >> 5;
			int sec = (time & 0x1f) * 2;
			int year = (date >> 9) + 1980;
			int month = (date & 0x1e0) >> 5;
			int day = date & 0x1f;

			DateTime dt;

			// Fields that form no valid date, such as month 0, fall back to the fixed default
			// instead of throwing.
			if (!DateTime.TryParse(string.Format("{0}/{1}/{2} {3}:{4}:{5}",
				year.ToString("D4"), month.ToString("D2"), day.ToString("D2"),
				hour.ToString("D2"), min.ToString("D2"), sec.ToString("D2")), out dt))
				dt = DateTime.Parse("1980/01/01 00:00:00");

			return dt.ToString();
		}

		/// <summary>
		/// DateTimeクラスを、DOSファイルの日時形式に変換します。
		/// </summary>
		/// <param name="date">
		/// 変換する日時
		/// </param>
		/// <returns>
		/// DOSファイルの日時形式
		/// </returns>
		private byte[] GetFileDate(string date)
		{
			// Packs the inverse way, halving seconds so an odd second drops by one; e.g. 13:45:31
			// gives 0x6DAF, stored AF 6D. Throws when the string does not parse.
			byte[] rt = new byte[4];
			DateTime dt = DateTime.Parse(date);
			int t = (dt.Hour << 11) + (dt.Minute << 5) + (dt.Second / 2);

			rt[0] = (byte)(t % 256);
			rt[1] = (byte)(t / 256);

			int d = ((dt.Year - 1980) << 9) + (dt.Month << 5) + dt.Day;

			rt[2] = (byte)(d % 256);
			rt[3] = (byte)(d / 256);

			return rt;
		}

		/// <summary>
		/// ワイルドカードを正規表現に変えます。
		/// </summary>
		/// <param name="wildcard">
		/// 変換するワイルドカード
		/// </param>
		/// <returns>
		/// 生成した正規表現
		/// </returns>
		internal string RegexCnv(string wildcard)
		{
			// Anchors the pattern, maps '*' to ".*" and '?' to ".?", escaping the rest; e.g.
			// "A?B*" becomes "^A.?B.*$", so '?' also matches no character.
			string rt = "^";

			for (int i = 0; i < wildcard.Length; i++)
				if (wildcard[i].Equals('*'))
					rt += ".*";
				else if (wildcard[i].Equals('?'))
					rt += ".?";
				else
					rt += Regex.Escape(wildcard[i].ToString());

			return rt + "$";
		}
		#endregion
	}
	#endregion
}
