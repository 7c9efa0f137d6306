/*
 * Shows a read-only hex dump of a D77 disk image, a T77 tape image, a hard disk volume, or one
 * file taken from one of these. Each constructor records the source and a Dump mode, and Load
 * enables the menu items that suit that mode before calling SetDumpText. SetDumpText sends each
 * mode to its own dump method, and every one of them formats bytes through BuildDump. The file and
 * tape modes also leave the loaded bytes and their base address in the shared binary and start
 * fields, which the status line and Save As read. The sector modes keep the current position in
 * track, side, sector and idx, and the Next/Previous commands, PageUp/PageDown and the sector
 * picker move it.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Common;
using DOSLibrary;
using D77Library;

namespace D77Manager
{
	public partial class frmBinaryViewerDialog : Form
	{
		
		/// <summary>
		/// Every sector present on the D77 image, in track, side, sector order. It is filled only
		/// by the D77-only constructor and indexed by idx; in the other modes it stays empty.
		/// </summary>
		SectorInfo[] scttable = new SectorInfo[0];
		
		class SectorInfo
		{
			public int Track;
			public int Side;
			public int Sector;
		}

		/// <summary>
		/// Only the source that matches mode is assigned; the other two stay null.
		/// </summary>
		D77Basic d77;
		T77Basic t77;
		HDFM dos;
		
		string fname;
		bool isMachine;
		/// <summary>
		/// Base address for BuildDump and for the .mot/.hex output. It is 0 except for memory
		/// dumps, where it comes from the source's StartAddr.
		/// </summary>
		int start;
		int track;
		int side;
		int sector;
		int idx;
		int fno;
		byte[] binary;

		enum Dump {D77 = 0, T77 = 1, Hdd = 2, DiskFile = 3, TapeFile = 4, HddFile = 5};

		Dump mode;

		frmFindDialog findDlg;

		/// <summary>
		/// The sector table must be built here because Load starts the view at scttable[idx] with
		/// idx 0. If the image has no sectors, that index throws, and Load's catch reports the
		/// error and closes the form.
		/// </summary>
		public frmBinaryViewerDialog(D77Basic d77)
		{
			InitializeComponent();

			mode = Dump.D77;
			this.d77 = d77;

			GetSectorInfo();
		}

		public frmBinaryViewerDialog(D77Basic d77, string fname)
		{
			InitializeComponent();

			mode = Dump.DiskFile;
			isMachine = false;
			this.d77 = d77;
			this.fname = fname;

			// Only F-BASIC files can be machine-language: the first entry from Files(fname) must
			// have file type 2 or 9, and both BinaryType and SeqType must be 0. Only such files
			// enable the memory-dump item.
			if (d77.OSType == OS.FBASIC)
			{
				D77Basic.FileInfo[] info = d77.Files(fname);
				isMachine = (info[0].FileType == 2 || info[0].FileType == 9) &&
					info[0].BinaryType == 0 &&
					info[0].SeqType == 0;
			}
		}

		public frmBinaryViewerDialog(T77Basic t77)
		{
			InitializeComponent();

			mode = Dump.T77;
			isMachine = false;
			this.t77 = t77;
		}

		public frmBinaryViewerDialog(T77Basic t77, int fno)
		{
			InitializeComponent();

			mode = Dump.TapeFile;
			this.t77 = t77;
			this.fno = fno;

			// Tape files count as machine-language when FileType is 2 and BinaryType is 0.
			T77Basic.FileInfo info = t77.Files()[fno];
			isMachine = info.FileType == 2 && info.BinaryType == 0;
		}

		public frmBinaryViewerDialog(HDFM dos)
		{
			InitializeComponent();

			mode = Dump.Hdd;
			isMachine = false;
			this.dos = dos;
		}

		public frmBinaryViewerDialog(HDFM dos, string fname)
		{
			InitializeComponent();

			mode = Dump.HddFile;
			isMachine = false;
			this.dos = dos;
			this.fname = fname;
		}

		private void frmBinaryViewerDialog_Load(object sender, System.EventArgs e)
		{
			try
			{
				Width = Properties.Settings.Default.BinaryWidth;
				Height = Properties.Settings.Default.BinaryHeight;

				txtBinary.Font = Properties.Settings.Default.BinaryFont;
				mnuBinaryViewIsKanji.Checked = Properties.Settings.Default.BinaryKanji;
				mnuBinaryViewerMemDump.Checked = Properties.Settings.Default.DumpBinaryOnRam;
				mnuBinaryViewAbsoluteAddr.Checked = Properties.Settings.Default.AbsoluteAddr;

				// Setting ReadOnly on a TextBox normally greys its background, so the colour is
				// captured first and assigned again afterwards to keep it.
				Color clr = txtBinary.BackColor;

				txtBinary.ReadOnly = true;
				txtBinary.BackColor = clr;

				switch (mode)
				{
					case Dump.D77:
					case Dump.Hdd:

						mnuBinaryViewerMemDump.Enabled = false;
						mnuBinaryViewAbsoluteAddr.Enabled = true;

						mnuBinaryViewSecor.Enabled = true;
						mnuBinaryViewerPrevious.Enabled = true;
						mnuBinaryViewerNext.Enabled = true;
						mnuBinaryViewerTop.Enabled = false;
						mnuBinaryViewerEnd.Enabled = false;

						// D77 starts at the first present sector. Hdd starts at sector 1, because
						// hard disk sectors are numbered from 1 here.
						if (mode == Dump.D77)
						{
							track = scttable[idx].Track;
							side = scttable[idx].Side;
							sector = scttable[idx].Sector;
						}
						else if (mode == Dump.Hdd)
						{
							sector = 1;
						}

						SetDumpText();

						break;

					case Dump.T77:
					case Dump.DiskFile:
					case Dump.TapeFile:
					case Dump.HddFile:

						mnuBinaryViewerMemDump.Enabled = isMachine;
						mnuBinaryViewAbsoluteAddr.Enabled = false;

						mnuBinaryViewSecor.Enabled = false;
						mnuBinaryViewerPrevious.Enabled = false;
						mnuBinaryViewerNext.Enabled = false;
						mnuBinaryViewerTop.Enabled = true;
						mnuBinaryViewerEnd.Enabled = true;

						// SetDumpText must run first, because it fills binary and start, which the
						// status line below reads.
						SetDumpText();

						int n = GetAddrLeng(start + binary.Length - 1);

						// A negative start is shown as an unsigned 16-bit value when the address
						// width is 4, so -0x100 prints as FF00. For example, start 0x1000 with
						// 0x200 bytes gives "Start=$1000  End=$11FF".
						int x = start < 0 && n == 4 ? (UInt16)start : start;

						stsBinaryMessage.Text
							= String.Format("Start=${0}  End=${1}",
							x.ToString("X" + n.ToString()),
							(x + binary.Length - 1).ToString("X" + n.ToString()));

						break;
				}

				txtBinary.SelectionStart = 0;

			}
			catch (Exception ex)
			{
				// Any failure while loading shows the message and closes the dialog.
				MessageBox.Show(
					ex.Message, D77Man.OpenFile,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1
				);
				Close();
			}
		}

		private void mnuBinaryFileSaveAs_Click(object sender, System.EventArgs e)
		{
			string filter_TXT = "text files (*.txt)|*.txt";
			string filter_MOT = "motorola s-format files (*.mot)|*.mot";
			string filter_HEX = "intel hex format (*.hex)|*.hex";
			string filter_BIN = "binary files (*.bin)|*.bin";

			SaveFileDialog fd = new SaveFileDialog();
			fd.RestoreDirectory = true;
			fd.Filter = string.Format(
				"{0}|{1}|{2}|{3}|{4}(*.*)|*.*",
				filter_TXT, filter_MOT, filter_HEX, filter_BIN, D77Man.AllFiles
			);

			if (fd.ShowDialog().Equals(DialogResult.OK))
			{
				// The sector dumps do not store their bytes in binary, so the current sector is
				// read again here. Binary, .mot and .hex output then use base address 0.
				if (mode == Dump.D77)
				{
					binary = d77.Diskin(track, side, sector);
					start = 0;
				}
				else if (mode == Dump.Hdd)
				{
					binary = dos.Diskin(sector);
					start = 0;
				}

				// The format is chosen from the extension of the typed name, not from the filter
				// index. Any extension other than .BIN, .MOT or .HEX, including .txt, saves the
				// text box lines as shown, headers and sums included.
				string ext = Path.GetExtension(fd.FileName).ToUpper();
				switch (ext)
				{
					case ".BIN":
						File.WriteAllBytes(fd.FileName, binary);
						break;
					case ".MOT":
						FileUtility.WriteMotorolaS(fd.FileName, binary, start, start, Text);
						break;
					case ".HEX":
						FileUtility.WriteIntelHex(fd.FileName, binary, start, start);
						break;
					default:
						FileUtility.WriteText(fd.FileName, txtBinary.Lines);
						break;
				}
			}

		}

		private void mnuBinaryFileExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void frmBinaryViewerDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Size and options are stored only from the Normal window state, so a maximized or
			// minimized size never overwrites the saved one.
			if (WindowState == FormWindowState.Normal)
			{
				Properties.Settings.Default["BinaryHeight"] = Height;
				Properties.Settings.Default["BinaryWidth"] = Width;

				Properties.Settings.Default["BinaryKanji"] = mnuBinaryViewIsKanji.Checked;
				Properties.Settings.Default["AbsoluteAddr"] = mnuBinaryViewAbsoluteAddr.Checked;

				Properties.Settings.Default.Save();
			}
		}

		private void mnuBinaryViewIsKanji_Click(object sender, System.EventArgs e)
		{
			// BuildDump reads this check state while formatting, so the whole dump is rebuilt
			// after the toggle.
			mnuBinaryViewIsKanji.Checked = !mnuBinaryViewIsKanji.Checked;

			SetDumpText();
		}

		private void SetDumpText()
		{
			switch (mode)
			{
				case Dump.D77:
					txtBinary.Text = DiskDump();
					break;
				case Dump.T77:
					txtBinary.Text = TapeDump();
					break;
				case Dump.DiskFile:
					txtBinary.Text = FileDump();
					break;
				case Dump.TapeFile:
					txtBinary.Text = TapeFileDump();
					break;
				case Dump.Hdd:
					txtBinary.Text = HddDump();
					break;
				case Dump.HddFile:
					txtBinary.Text = HddFileDump();
					break;
			}
		}
		/// <summary>
		/// Toggling switches between the raw file bytes and the loaded-memory image, so binary and
		/// start change and the status line is worked out again.
		/// </summary>
		private void mnuBinaryViewerMemDump_Click(object sender, System.EventArgs e)
		{
			mnuBinaryViewerMemDump.Checked =
				!mnuBinaryViewerMemDump.Checked;

			SetDumpText();

			int n = GetAddrLeng(start + binary.Length - 1);

			stsBinaryMessage.Text
				= String.Format("Start=${0}  End=${1}",
					start.ToString("X" + n.ToString()),
					(start + binary.Length - 1).ToString("X" + n.ToString()));
		}

		private void mnuBinaryViewAbsoluteAddr_Click(object sender, System.EventArgs e)
		{
			mnuBinaryViewAbsoluteAddr.Checked =
				!mnuBinaryViewAbsoluteAddr.Checked;

			// This item is enabled only in the two sector modes, so the choice is between DiskDump
			// and HddDump.
			txtBinary.Text = (mode == Dump.D77) ? DiskDump() : HddDump();
			txtBinary.Select();
			txtBinary.SelectionStart = 0;
		}

		private void mnuBinaryViewSecor_Click(object sender, System.EventArgs e)
		{
			frmSelectSectorDialog f = new frmSelectSectorDialog();

			if (mode == Dump.D77)
			{
				Disk disk = new Disk();
				disk.Add(d77, "");
				f.Disk = disk;
				f.Track = track;
				f.Side = side;
				f.Sector = sector;

				if (f.ShowDialog(this) == DialogResult.OK)
				{

					track = f.Track;
					side = f.Side;
					sector = f.Sector;

					txtBinary.Text = DiskDump();
					txtBinary.Select();

					// Moves idx to the first table entry whose track, side and sector are each at
					// least the chosen values, so Previous/Next continue from there. If no entry
					// matches, idx ends on the last entry.
					for (int i = 0; i < scttable.Length; i++)
					{
						idx = i;

						if (scttable[i].Track >= track &&
							scttable[i].Side >= side &&
							scttable[i].Sector >= sector)
						{
							break;
						}

					}
				}
			}
			else if (mode == Dump.Hdd)
			{
				Disk disk = new Disk();
				// A hard disk has only linear sector numbers, so track and side are passed to the
				// picker as 0.
				disk.Add(dos, "", "");
				f.Disk = disk;
				f.Track = 0;
				f.Side = 0;
				f.Sector = sector;

				if (f.ShowDialog(this) == DialogResult.OK)
				{

					sector = f.Sector;

					txtBinary.Text = HddDump();
					txtBinary.Select();

				}
			}

			txtBinary.SelectionStart = 0;

		}

		private void mnuBinaryViewerPrevious_Click(object sender, System.EventArgs e)
		{
			PreviousSector();
		}

		/// <summary>
		/// Stops at the first table entry, or at sector 1 on a hard disk; at that limit the same
		/// sector is simply shown again.
		/// </summary>
		private void PreviousSector()
		{
			if (mode == Dump.D77)
			{
				if (idx > 0)
				{
					idx--;
				}

				track = scttable[idx].Track;
				side = scttable[idx].Side;
				sector = scttable[idx].Sector;

				txtBinary.Text = DiskDump();
				txtBinary.Select();
				txtBinary.SelectionStart = 0;
			}
			else if (mode == Dump.Hdd)
			{
				if (sector > 1)
				{
					sector--;
				}

				txtBinary.Text = HddDump();
				txtBinary.Select();
				txtBinary.SelectionStart = 0;
			}
		}

		private void mnuBinaryViewerNext_Click(object sender, System.EventArgs e)
		{
			NextSector();
		}

		/// <summary>
		/// Stops at the last table entry, or at TotalSectors on a hard disk.
		/// </summary>
		private void NextSector()
		{
			if (mode == Dump.D77)
			{
				if (idx < scttable.Length - 1)
				{
					idx++;
				}

				track = scttable[idx].Track;
				side = scttable[idx].Side;
				sector = scttable[idx].Sector;

				txtBinary.Text = DiskDump();
				txtBinary.Select();
				txtBinary.SelectionStart = 0;

			}
			else if (mode == Dump.Hdd)
			{
				if (sector < dos.VolumeInfo.TotalSectors)
				{
					sector++;
				}

				txtBinary.Text = HddDump();
				txtBinary.Select();
				txtBinary.SelectionStart = 0;
			}
		}

		private void mnuBinaryViewerTop_Click(object sender, System.EventArgs e)
		{
			MoveTop();
		}

		private void MoveTop()
		{
			txtBinary.Select(0, 0);
			txtBinary.ScrollToCaret();
		}

		private void mnuBinaryViewerEnd_Click(object sender, System.EventArgs e)
		{
			MoveEnd();
		}

		private void MoveEnd()
		{
			txtBinary.Select(txtBinary.Text.Length, 0);
			txtBinary.ScrollToCaret();
		}

		private void mnuBinaryFindFind_Click(object sender, System.EventArgs e)
		{
			// A single modeless find dialog is reused. A new one is created only when none exists
			// or the old one was closed.
			if (findDlg == null || findDlg.IsDisposed)
			{
				findDlg = new frmFindDialog(txtBinary);
				findDlg.Show(this);
			}

		}

		private void mnuBinaryFindPrevious_Click(object sender, System.EventArgs e)
		{
			// The third argument selects the direction: false searches backward, true searches
			// forward.
			CommonCode.ExecFind(txtBinary, this, false);
		}

		private void mnuBinaryFindNext_Click(object sender, System.EventArgs e)
		{
			CommonCode.ExecFind(txtBinary, this, true);
		}

		/// <summary>
		/// In the sector modes, PageUp/PageDown step through sectors and return true to consume the
		/// key. Elsewhere they return false, so the text box scrolls normally. Home/End jump to the
		/// top or end in the file modes, and Ctrl+A selects all; these cases return false so normal
		/// key handling still follows.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			switch (keyData)
			{
				case Keys.PageUp:

					if (mode == Dump.D77 || mode == Dump.Hdd)
					{
						PreviousSector();
						return true;
					}
					return false;
					
				case Keys.PageDown:

					if (mode == Dump.D77 || mode == Dump.Hdd)
					{
						NextSector();
						return true;
					}
					return false;

				case Keys.Home:

					if (mode != Dump.D77 && mode != Dump.Hdd)
					{
						MoveTop();
					}
					return false;

				
				case Keys.End:

					if (mode != Dump.D77 && mode != Dump.Hdd)
					{
						MoveEnd();
					}
					return false;
					
				case Keys.Control | Keys.A:

					txtBinary.SelectAll();
					return false;

			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// For F-BASIC machine-language files with memory dump checked, Loadm gives the bytes and
		/// their load address. Otherwise the raw file bytes are dumped from address 0. The other OS
		/// types cast d77 to their own subclass, so the object must be of that subtype.
		/// </summary>
		private string FileDump()
		{
			switch (d77.OSType)
			{
				case OS.FBASIC:

					if (isMachine && mnuBinaryViewerMemDump.Checked)
					{
						binary = d77.Loadm(fname);
						start = d77.StartAddr;
					}
					else
					{
						binary = d77.LoadBinary(fname);
						start = 0;
					}
					break;

				case OS.OS9:

					D77Os9 os9 = (D77Os9)d77;
					binary = os9.ReadBinary(fname);
					start = 0;
					break;

				case OS.CPM:

					D77Cpm cpm = (D77Cpm)d77;
					binary = cpm.ReadBinary(fname);
					start = 0;
					break;

				case OS.FLEX:

					D77Flex flex = (D77Flex)d77;
					binary = flex.ReadBinary(fname);
					start = 0;
					break;

				case OS.MSDOS:

					D77Dos dos = (D77Dos)d77;
					binary = dos.ReadBinary(fname);
					start = 0;
					break;
			}

			return BuildDump(start, binary);

		}

		/// <summary>
		/// The status bar shows only the position, while the text header also adds the cluster. A
		/// read error is written into the text instead of being thrown, so stepping past an
		/// unreadable sector still works. With the absolute-address option, the sector's address on
		/// the image becomes the dump's base address.
		/// </summary>
		private string DiskDump()
		{
			StringBuilder buf = new StringBuilder();

			string str
				= string.Format("Track:{0} Side:{1} Sector:{2}",
					track, side, sector);

			int cst = 0;

			// status messege

			stsBinaryMessage.Text = str;

			// sector cluster

			switch (d77.OSType)
			{
				case OS.FBASIC:

					cst = GetCluster();
					if (cst >= 0)
					{
						str = str + string.Format("  Cluster:${0}", cst.ToString("X2"));
					}
					break;

				case OS.MSDOS:

					cst = GetCluster();
					// MS-DOS data clusters are numbered from 2, so lower values are not shown.
					if (cst >= 2)
					{
						str = str + string.Format("  Cluster:${0}", cst.ToString("X4"));
					}
					break;
			}

			buf.Append(str);
			buf.Append('\r');
			buf.Append('\n');


			// disk dump
			try
			{
				byte[] data = d77.Diskin(track, side, sector);

				buf.Append(BuildDump(
					mnuBinaryViewAbsoluteAddr.Checked ?
					d77.GetSectorAddr(track, side, sector) : 0, data
				));

			}
			catch (Exception ex)
			{
				buf.Append(ex.Message);
			}

			return buf.ToString();
		}

		private string TapeFileDump()
		{
			if (isMachine && mnuBinaryViewerMemDump.Checked)
			{
				binary = t77.Loadm(fno);
				start = t77.StartAddr;
			}
			else
			{
				binary = t77.LoadBinary(fno);
				start = 0;
			}
			return BuildDump(start, binary);
		}

		/// <summary>
		/// Dumps the whole tape image from address 0.
		/// </summary>
		private string TapeDump()
		{
			// tape view
			binary = t77.GetBinary();
			start = 0;

			return BuildDump(start, binary);
		}

		private string HddDump()
		{
			StringBuilder buf = new StringBuilder();

			string str = string.Format("Sector:{0}", sector);

			int cst = 0;

			// status messege
			stsBinaryMessage.Text = str;

			// sector cluster
			cst = GetCluster();
			// GetCluster leaves a negative value for sectors before the data area, so the cluster
			// is omitted there.
			if (cst >= 2)
			{
				str = str + string.Format("  Cluster:${0}", cst.ToString("X4"));
			}

			buf.Append(str);
			buf.Append('\r');
			buf.Append('\n');

			// disk dump
			try
			{
				byte[] data = dos.Diskin(sector);

				buf.Append(BuildDump(
					mnuBinaryViewAbsoluteAddr.Checked ?
					dos.GetSectorAddr(sector) : 0, data
				));

			}
			catch (Exception ex)
			{
				buf.Append(ex.Message);
			}

			return buf.ToString();
		}

		private string HddFileDump()
		{
			binary = dos.ReadBinary(fname);
			start = 0;
			return BuildDump(start, binary);
		}

		// dump !!
		private string BuildDump(int start, byte[] data)
		{
			StringBuilder buf = new StringBuilder();

			int n = GetAddrLeng(start + data.Length - 1);

			// column head & underscore
			string head = "ADDR".PadRight(n) + "  +0 +1 +2 +3 +4 +5 +6 +7 +8 +9 +A +B +C +D +E +F Sum  0123456789ABCDEF";

			// roop 1 (addr line)
			for(int j = 0 ; j < data.Length ; j+= 0x0100)
			{
				// caption
				buf.Append(head);
				buf.Append('\r');
				buf.Append('\n');

				// sum total
		
				int sumall = 0;
				int[] hsum = new int[16];

				// roop 2 (addr line)
				for (int i = 0; i < 16 && (j + i * 16) < data.Length; i++)
				{

					int sumari = 0;
					byte[] strari = new byte[16];

					// address
					int adr = start < 0 && n == 4 ? (UInt16)start : start;
					buf.Append(string.Format("{0}  ", (j + i * 0x0010 + adr).ToString("X" + n.ToString())));

					// binary

					for (int k = 0; k < 16; k++)
					{
						if (j + i * 0x0010 + k < data.Length)
						{
							int cnt = j + i * 0x0010 + k;
							buf.Append(data[cnt].ToString("X2") + " ");
							sumari += data[cnt];
							hsum[k] += data[cnt];
							sumall += data[cnt];
						}
						else
						{
							// Missing bytes in a short last row are padded so the text column
							// stays aligned.
							buf.Append("   ");
						}
					}

					// text

					for (int k = 0; k < 16; k++)
					{
						if (j + i * 0x0010 + k < data.Length)
						{
							int cnt = j + i * 0x0010 + k;
							if (mnuBinaryViewIsKanji.Checked)
							{
								// In Shift JIS mode, control codes, 0x7F, 0x80, 0xA0 and 0xF0 and
								// above show as '.'.
								if (data[cnt] < 0x20 ||
									data[cnt] == 0x7f ||
									data[cnt] == 0x80 ||
									data[cnt] == 0xa0 ||
									data[cnt] >= 0xf0)
								{
									strari[k] = 0x2e;
								}
								else
								{
									strari[k] = data[cnt];
								}

								// A lead byte in 0x81–0x9F or 0xE0–0xEF copies the next byte
								// unfiltered and skips it, so the pair decodes as one character. A
								// pair is not formed when the lead byte is the row's 16th byte or
								// the last byte of data, so a character never spans two rows.
								if ((
									(data[cnt] >= 0x81 && data[cnt] <= 0x9f) ||
									(data[cnt] >= 0xe0 && data[cnt] <= 0xef)
									) &&
									(k < 15 && cnt < data.Length - 1)
									)
								{
									strari[k + 1] = data[cnt + 1];
									k++;
								}
							}
							else
							{
								// Without Shift JIS, only printable ASCII 0x20–0x7E and half-width
								// katakana 0xA1–0xDF are kept; every other byte becomes '.'.
								if ((data[cnt] >= 0x20 && data[cnt] < 0x7f) ||
									(data[cnt] > 0xa0 && data[cnt] < 0xe0))
								{
									strari[k] = data[cnt];
								}
								else
								{
									strari[k] = 0x2e;
								}
							}
						}
						else
						{
							// Positions past the end of data become spaces.
							strari[k] = 0x20;
						}
					}

					buf.Append(string.Format(":{0}  ", ((byte)sumari).ToString("X2")));
					buf.Append(Encode.Bin2Str(strari, 0, strari.Length, Encode.Encoding.SJIS));
					buf.Append('\r');
					buf.Append('\n');

				}

				// sum
				buf.Append(new string('-', n + 71));

				buf.Append('\r');
				buf.Append('\n');
				buf.Append("Sum ".PadRight(n) + ": ");

				// Each column sum and the block total are truncated to their low byte.
				for (int i = 0; i < 16; i++)
				{
					buf.Append(((byte)hsum[i]).ToString("X2") + " ");
				}

				buf.Append(" " + ((byte)sumall).ToString("X2"));
				buf.Append('\r');
				buf.Append('\n');
				buf.Append('\r');
				buf.Append('\n');
				buf.Append('\r');
				buf.Append('\n');
			}

			return buf.ToString();
		}

		/// <summary>
		/// Counts the hex digits of addr, with a minimum of 4: 0x12345 gives 5, 0x11FF gives 4, and
		/// zero or a negative value gives 4.
		/// </summary>
		private int GetAddrLeng(int addr)
		{
			int lng = 0;
			while (addr > 0)
			{
				lng++;
				addr /= 0x10;
			}
			return (lng < 4) ? 4 : lng;
		}

		/// <summary>
		/// Scans 80 tracks × 2 sides × 52 sectors of SectorTable and treats each nonzero entry as a
		/// present sector. Sector numbers are stored 1-based (k + 1). The array grows by one
		/// element for each entry found.
		/// </summary>
		private void GetSectorInfo()
		{

			for (int i = 0; i < 80; i++)
			{

				for (int j = 0; j < 2; j++)
				{

					for (int k = 0; k < 52; k++)
					{
						if (d77.SectorTable[i, j, k] != 0)
						{
							Array.Resize(ref scttable, scttable.Length + 1);

							scttable[scttable.Length - 1] = new SectorInfo();
							scttable[scttable.Length - 1].Track = i;
							scttable[scttable.Length - 1].Side = j;
							scttable[scttable.Length - 1].Sector = k + 1;
						}
					}

				}

			}

		}

		private int GetCluster()
		{
			int cst = 0;

			if (mode == Dump.D77)
			{
				byte ftyp = d77.FormatType;

				switch (ftyp)
				{
					case 0x00:

						// 16 sectors per side and 8 sectors per cluster, counting from track 2.
						// For example, track 3, side 1, sector 5 gives 1*4 + (4+16)/8 = 6; tracks
						// 0 and 1 give negative values, which DiskDump omits.
						cst = (track - 2) * 4 + ((sector - 1) + side * 16) / 8;
						break;

					case 0x01:

						// Same layout with 16 sectors per cluster, which gives 2 clusters per
						// track.
						cst = (track - 2) * 2 + ((sector - 1) + side * 16) / 16;
						break;

					case 0x02:

						// 26 sectors per side, counting from track 1; each side of a track maps to
						// its own cluster.
						cst = (track - 1) * 2 + ((sector - 1) + side * 26) / 26;
						break;

					case 0x40:
					case 0x41:
					case 0x42:
					case 0x43:

						D77Dos x = (D77Dos)d77;
						// Linear sector index, minus the boot, FAT and root directory sectors,
						// gives the offset into the data area, whose first cluster is 2. Example:
						// 2 heads, 8 sectors per track and 12 reserved sectors; track 1, side 0,
						// sector 5 gives 20 - 12 = 8, and with 2 sectors per cluster that is
						// cluster 6. Sectors before the data area give 0, and unknown format types
						// keep 0.
						int css = (track * x.VolumeInfo.Headers + side) * x.VolumeInfo.SectorsPerTrack + sector - 1;
						css = css - (x.VolumeInfo.BootSectors + x.VolumeInfo.SectorsPerFat * x.VolumeInfo.Fats + x.VolumeInfo.RootDirSectors);
						cst = (css >= 0) ? css / x.VolumeInfo.SectorsPerCluster + 2 : 0;
						break;


				}
			}
			else if (mode == Dump.Hdd)
			{

				// Hard disk sector numbers start at 1, hence the -1. Before the data area the
				// result stays negative.
				cst = sector - 1 - (dos.VolumeInfo.BootSectors + dos.VolumeInfo.SectorsPerFat * dos.VolumeInfo.Fats + dos.VolumeInfo.RootDirSectors);
				if (cst >= 0)
				{
					cst = (cst / dos.VolumeInfo.SectorsPerCluster) + 2;
				}

			}

			return cst;
		}

	}
}
