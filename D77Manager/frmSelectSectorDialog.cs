/*
 * A modal dialog lets the user pick a sector on a Disk by track, side and sector number, by
 * choosing a preset system area, or by typing a cluster number. Load fills the preset list, the
 * cluster box and the value ranges according to the disk type and the D77 format type. Choosing a
 * preset or leaving the cluster box rewrites the three combo boxes. The OK button checks them
 * against the ranges and stores them in Track, Side and Sector for the caller.
 */
using System;
using System.Windows.Forms;
using D77Library;
using DOSLibrary;

namespace D77Manager
{
    public partial class frmSelectSectorDialog : Form
    {
        /// <summary>
        /// Must be set before the form is shown, since Load reads its Type and volume data at once.
        /// </summary>
        public Disk Disk { get; set; }
        public int Track { get; set; }
        public int Side { get; set; }
        /// <summary>
        /// Starts at 1 because sector numbers are 1-based, while Track and Side start at 0.
        /// </summary>
        public int Sector { get; set; } = 1;
        /// <summary>
        /// Upper limits set in Load: track and side are exclusive bounds, sector is an inclusive
        /// bound; btnOK_Click checks input against them.
        /// </summary>
        private int maxtrk = 0;
        private int maxside = 0;
        private int maxsct = 0;

        /// <summary>
        /// Set by any text change, including the "$00" written in Load, so the next Validated
        /// converts the box; cleared after each conversion.
        /// </summary>
        private bool iscluster = false;

        public frmSelectSectorDialog()
        {
            InitializeComponent();
        }

        private void frmSelectSectorDialog_Load(object sender, EventArgs e)
        {
            // Preset labels end in "(track/side/sector)", which
            // cmbSelectTSS_SelectionChangeCommitted parses back into the combo boxes.
            cmbSelectTSS.Items.Clear();
            if (this.Disk.Type == Disk.DiskType.D77)
            {
                this.cmbTrack.Enabled = true;
                this.cmbSide.Enabled = true;
                switch (this.Disk.D77.FormatType)
                {
                    case 0x00:
                    case 0x01:
                        this.cmbSelectTSS.Items.Add("ID (0/0/3)");
                        this.cmbSelectTSS.Items.Add("FAT (1/0/1)");
                        this.cmbSelectTSS.Items.Add("DIRECTORY (1/0/4)");
                        this.lblCluster.Text = "Cluster";
                        this.txtCluster.Enabled = true;
                        this.txtCluster.Text = "$00";
                        break;
                    case 0x02:
                        this.cmbSelectTSS.Items.Add("ID (0/1/2)");
                        this.cmbSelectTSS.Items.Add("FAT (0/1/1)");
                        this.cmbSelectTSS.Items.Add("DIRECTORY (0/1/4)");
                        this.lblCluster.Text = "Cluster";
                        this.txtCluster.Enabled = true;
                        this.txtCluster.Text = "$00";
                        break;
                    case 0x10:
                    case 0x11:
                    case 0x12:
                        this.cmbSelectTSS.Items.Add("VOLUME HEADER (1/0/1)");
                        this.cmbSelectTSS.Items.Add("ALLOCATION MAP (1/0/2)");
                        this.cmbSelectTSS.Items.Add("ROOT FD SECTOR (1/0/" + (this.Disk.D77.FormatType == 0x10 ? 3 : 4) + ")");
                        this.lblCluster.Text = "Cluster";
                        this.txtCluster.Enabled = false;
                        break;
                    case 0x20:
                    case 0x22:
                        this.cmbSelectTSS.Items.Add("DIRECTORY (2/0/1)");
                        this.lblCluster.Text = "Cluster";
                        this.txtCluster.Enabled = false;
                        break;
                    case 0x30:
                    case 0x31:
                    case 0x32:
                        this.cmbSelectTSS.Items.Add("VOLUME HEADER (0/0/3)");
                        this.cmbSelectTSS.Items.Add("DIRECTORY (0/0/5)");
                        this.lblCluster.Text = "Cluster";
                        this.txtCluster.Enabled = false;
                        break;
                    case 0x40:
                    case 0x41:
                    case 0x42:
                    case 0x43:
                        {
                            D77Dos.DosInfo di = ((D77Dos)Disk.D77).VolumeInfo;
                            // Sectors are 1-based with FAT1 starting at sector 2, so FAT2 starts
                            // at 2 + SectorsPerFat and the root directory follows it; e.g.
                            // SectorsPerFat 2 gives FAT2 at 4 and root at 6.
                            int fat1 = di.SectorsPerFat + 2;
                            int fat2 = fat1 + di.SectorsPerFat;
                            this.cmbSelectTSS.Items.Add("MBR (0/0/1)");
                            this.cmbSelectTSS.Items.Add("FAT1 (0/0/2)");
                            this.cmbSelectTSS.Items.Add($"FAT2 (0/0/{fat1})");
                            int head, sector;
                            // A root start past the end of side 0 moves to side 1; e.g. fat2 10
                            // with 8 sectors per track gives 0/1/2.
                            if (fat2 > di.SectorsPerTrack)
                            {
                                head = 1;
                                sector = fat2 - di.SectorsPerTrack;
                            }
                            else
                            {
                                head = 0;
                                sector = fat2;
                            }
                            this.cmbSelectTSS.Items.Add($"ROOT DIRECTORY (0/{head}/{sector})");
                            this.lblCluster.Text = "Cluster";
                            this.txtCluster.Text = "$00";
                            this.txtCluster.Enabled = true;
                        }
                        break;
                    default:
                        this.cmbSelectTSS.Items.Add("");
                        break;
                }
            }
            else if (this.Disk.Type == Disk.DiskType.DOS)
            {
                this.cmbTrack.Enabled = false;
                this.cmbSide.Enabled = false;
                DosInfo di = Disk.DOS.VolumeInfo;
                int fat1 = di.SectorsPerFat + 2;
                int fat2 = fat1 + di.SectorsPerFat;
                this.cmbSelectTSS.Items.Add("MBR (0/0/1)");
                this.cmbSelectTSS.Items.Add("FAT1 (0/0/2)");
                this.cmbSelectTSS.Items.Add($"FAT2 (0/0/{fat1})");
                // Unlike the D77 branch, no side wrap is applied, because the DOS image is
                // addressed by a single sector number on track 0, side 0.
                this.cmbSelectTSS.Items.Add($"ROOT DIRECTORY (0/0/{fat2})");
                this.lblCluster.Text = "Cluster";
                this.txtCluster.Text = "$0000";
                this.txtCluster.Enabled = true;
            }


            // Setting Text does not raise SelectionChangeCommitted, so the initial track, side and
            // sector come from the properties below, not from this label.
            this.cmbSelectTSS.Text = this.cmbSelectTSS.Items[0].ToString();


            if (Disk.Type == Disk.DiskType.D77)
            {
                // Defaults for format types the switch does not list; each case below overrides
                // only the limits that differ.
                this.maxtrk = 40;
                this.maxside = 2;
                this.maxsct = 16;

                switch (Disk.D77.FormatType)
                {
                    case 0x30: this.maxsct = 32; break;
                    case 0x31: this.maxside = 1; break;
                    case 0x01:
                    case 0x11: this.maxtrk = 80; break;
                    case 0x02:
                    case 0x12:
                    case 0x22: this.maxtrk = 77; this.maxsct = 26; break;
                    case 0x32: this.maxtrk = 77; this.maxsct = 52; break;
                    case 0x40: this.maxtrk = 80; this.maxsct = 16; break;
                    case 0x41: this.maxtrk = 80; this.maxsct = 18; break;
                    case 0x42: this.maxtrk = 77; this.maxsct = 16; break;
                    case 0x43: this.maxtrk = 80; this.maxsct = 36; break;

                }
                // Fills tracks 0..maxtrk-1, sides 0..maxside-1 and sectors 1..maxsct; e.g. format
                // 0x02 gives tracks 0..76 and sectors 1..26.
                for (int i = 0; i < maxtrk; i++)
                    this.cmbTrack.Items.Add(i);
                for (int i = 0; i < maxside; i++)
                    this.cmbSide.Items.Add(i);
                for (int i = 1; i <= maxsct; i++)
                    this.cmbSector.Items.Add(i);
            }
            else if (Disk.Type == Disk.DiskType.DOS)
            {
                // The whole DOS image is treated as one track with sectors numbered
                // 1..TotalSectors; the sector list holds only the two ends, and other numbers are
                // typed.
                maxtrk = 1;
                maxside = 2;
                maxsct = Disk.DOS.VolumeInfo.TotalSectors;
                Track = 0;
                Side = 0;
                cmbSector.Items.Add(1);
                cmbSector.Items.Add(maxsct);
            }
            this.cmbTrack.IntegralHeight = false;
            this.cmbTrack.Text = this.Track.ToString();
            this.cmbSide.Text = this.Side.ToString();
            this.cmbSector.Text = this.Sector.ToString();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The properties are assigned before the range check, so after a Cancel they still
                // hold the parsed, out-of-range values.
                Track = Int32.Parse(cmbTrack.Text);
                Side = Int32.Parse(cmbSide.Text);
                Sector = Int32.Parse(cmbSector.Text);
                // Out-of-range input returns Cancel rather than keeping the dialog open; a value
                // that fails to parse throws, the catch skips both assignments, and the form
                // closes with DialogResult unchanged.
                if (Track < 0 || Track >= this.maxtrk || Side < 0 || Side >= this.maxside || Sector < 1 || Sector > this.maxsct)
                    this.DialogResult = DialogResult.Cancel;
                else
                    this.DialogResult = DialogResult.OK;
            }
            catch
            {
            }
            this.Close();
        }

        private void cmbSelectTSS_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (this.Disk.Type != Disk.DiskType.D77 || this.Disk.D77.FormatType != (byte)OS.UNFORMAT)
            {
                string[] tss;
                string tmp = cmbSelectTSS.SelectedItem.ToString();
                // Drops the closing parenthesis, then everything up to the opening one; e.g. "FAT
                // (1/0/1)" becomes "1/0/1" and splits into track 1, side 0, sector 1.
                tmp = tmp.Substring(0, tmp.Length - 1);
                tmp = tmp.Substring(tmp.IndexOf("(") + 1);
                tss = tmp.Split('/');
                this.cmbTrack.Text = tss[0];
                this.cmbSide.Text = tss[1];
                this.cmbSector.Text = tss[2];
            }
        }

        private void TxtCluster_TextChanged(object sender, EventArgs e)
        {
            // Fires on every edit, so Validated converts only after the text has changed since the
            // last conversion.
            this.iscluster = true;
        }

        private void TxtCluster_Validated(object sender, EventArgs e)
        {
            string t = this.txtCluster.Text.Trim();
            int c = 0;
            // Without a change since the last conversion, the combo boxes keep any values the user
            // set by hand.
            if (!this.iscluster)
                return;
            try
            {
                // Reads the cluster as hexadecimal with an optional leading "$"; empty or non-hex
                // text throws and the catch leaves the combo boxes as they were.
                c = Convert.ToInt32(t.StartsWith("$") ? t.Substring(1).Trim() : t, 16);
                if (this.Disk.Type == Disk.DiskType.D77)
                {
                    switch (this.Disk.D77.FormatType)
                    {
                        case 0x00:
                            // Four clusters per track starting at track 2, two per side, each
                            // starting at sector 1 or 9; e.g. c = 5 gives track 3, side 1, sector
                            // 9.
                            this.cmbTrack.Text = (c / 4 + 2).ToString();
                            this.cmbSide.Text = ((c & 0b10) / 2).ToString();
                            this.cmbSector.Text = ((c & 0b01) * 8 + 1).ToString();
                            break;
                        case 0x01:
                            // One cluster per track side from track 2; e.g. c = 5 gives track 4,
                            // side 1, sector 1.
                            this.cmbTrack.Text = (c / 2 + 2).ToString();
                            this.cmbSide.Text = (c & 0b01).ToString();
                            this.cmbSector.Text = "1";
                            break;
                        case 0x02:
                            // Same layout but starting at track 1; e.g. c = 5 gives track 3, side
                            // 1, sector 1.
                            this.cmbTrack.Text = (c / 2 + 1).ToString();
                            this.cmbSide.Text = (c & 0b01).ToString();
                            this.cmbSector.Text = "1";
                            break;
                        case 0x40:
                        case 0x41:
                        case 0x42:
                        case 0x43:
                            {
                                D77Dos.DosInfo di = ((D77Dos)this.Disk.D77).VolumeInfo;
                                // Data clusters are numbered from 2, so c becomes a 0-based
                                // absolute sector after boot, FAT and root directory areas; e.g. 2
                                // sectors per cluster, 1 boot, 2 FATs of 3, 7 root sectors and
                                // cluster 3 give 16.
                                c = (c - 2) * di.SectorsPerCluster + di.BootSectors + di.Fats * di.SectorsPerFat + di.RootDirSectors;
                                // Each track holds both sides, so with 9 sectors per track sector
                                // 16 lies on track 0, side 1, sector 8.
                                int t2p = di.SectorsPerTrack * 2;
                                this.cmbTrack.Text = (c / t2p).ToString();
                                this.cmbSide.Text = (c % t2p < di.SectorsPerTrack ? 0 : 1).ToString();
                                this.cmbSector.Text = (c % di.SectorsPerTrack + 1).ToString();
                                break;
                            }
                    }
                }
                else
                {
                    DosInfo di = this.Disk.DOS.VolumeInfo;
                    // The added 1 makes the result a 1-based sector number; with the same layout
                    // cluster 2 gives sector 15.
                    c = (c - 2) * di.SectorsPerCluster + di.BootSectors + di.SectorsPerFat * di.Fats + di.RootDirSectors + 1;
                    this.cmbSector.Text = c.ToString();
                }
            }
            catch
            {
            }
            // Cleared even after a failed parse, so invalid text is not converted again until it
            // is edited.
            this.iscluster = false;
        }
    }
}
