/*
 * Shows and edits the properties of one or more selected directory entries on a D77 track disk, a
 * tape image or a DOS disk, and writes name, attribute and date changes back through the disk
 * objects. On load, one of three fillers reads the entries named by Items under Directory. It
 * fills the labels on the General tab and a property/value list on the Detail tab, and seeds the
 * shared Attr and Date fields. The attribute button edits Attr and Date through a second dialog
 * and records which of them changed. Switching to the Detail tab copies the edited values into
 * fixed list rows. OK applies only the changes whose flags are set and returns DialogResult.OK
 * only if no exception was raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using D77Library;
using DOSLibrary;

namespace D77Manager {
    public partial class frmFilePropertyDialog : Form {
        /// <summary>
        /// ディスク種別：D77トラック
        /// </summary>
        private const int TYPE_TRACK = 0;

        /// <summary>
        /// ディスク種別：テープ
        /// </summary>
        private const int TYPE_TAPE = 1;

        /// <summary>
        /// ディスク種別：DOS
        /// </summary>
        private const int TYPE_DOS = 2;

        /// <summary>
        /// ディスクデータ
        /// </summary>
        public Disk Disk { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        private byte Attr;

        /// <summary>
        /// 日付
        /// </summary>
        private DateTime Date;

        /// <summary>
        /// ファイル名の変更
        /// </summary>
        private bool IsText;

        /// <summary>
        /// 属性の変更
        /// </summary>
        private bool IsAttr;

        /// <summary>
        /// 日付の変更
        /// </summary>
        private bool IsDate;

        /// <summary>
        /// サブディレクトリ変更
        /// </summary>
        private bool subDir;

        /// <summary>
        /// 選択されたファイルリスト
        /// </summary>
        public List<ListViewItem> Items { get; set; }

        /// <summary>
        /// ディレクトリ名
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmFilePropertyDialog() {
            InitializeComponent();
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmFilePropertyDialog_Load(object sender, EventArgs e) {
            // Always opens on the General tab, whichever tab was active before.
            this.tabFileProperty.SelectedIndex = 0;

            this.lstvFileProperty.Columns.Clear();
            this.lstvFileProperty.Items.Clear();

            // The list has two columns, and every row holds a label and a value; the tab handler
            // writes only SubItems[1], the value column.
            this.lstvFileProperty.Columns.Add(D77Man.Property);
            this.lstvFileProperty.Columns.Add(D77Man.Value);

            // A track disk whose OS type is MS-DOS is sent to the DOS filler, not the track
            // filler, so exactly one filler runs for each combination of disk type and OS.
            if (this.Disk.Type == TYPE_TRACK && this.Disk.D77.OSType != OS.MSDOS) {
                SetFileProperty();
            }
            if (this.Disk.Type == TYPE_TAPE) {
                SetTapeProperty();
            }
            if (this.Disk.Type == TYPE_DOS || (this.Disk.Type == TYPE_TRACK && this.Disk.D77.OSType == OS.MSDOS)) {
                SetDosFileProperty();
            }

            // The fillers assign txtFileName.Text, which raises TextChanged and sets IsText.
            // Clearing the flags here means only later user edits count as changes. This must stay
            // after the filler calls.
            this.IsText = false;
            this.IsAttr = false;
            this.IsDate = false;
            this.subDir = false;

            // Sizes the columns from the header text after all rows are added.
            this.lstvFileProperty.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }

        /// <summary>
        /// ファイルプロパティOKボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFilePropertyOK_Click(object sender, EventArgs e) {
            try {
                // D77トラック
                if (this.Disk.Type == TYPE_TRACK) {
                    // MS-DOS has no case here. It matches no case and is handled by the separate
                    // DOS block below.
                    switch (this.Disk.D77.OSType) {
                        // BASIC
                        case OS.FBASIC:
                            // A rename happens only if the user edited the box and the final text
                            // differs from the selected entry's name. Typing and then restoring
                            // the old name does nothing. Only the first selected item can be
                            // renamed; with several selected, the box is disabled.
                            if (IsText && !Items[0].Text.Equals(this.txtFileName.Text)) {
                                this.Disk.D77.Name(Items[0].Text, this.txtFileName.Text);
                            }
                            // N88-BASICの属性とファイル日付は未サポート
                            break;
                        // OS9
                        case OS.OS9:
                            D77Os9 d = (D77Os9)this.Disk.D77;
                            if (IsText && !Items[0].Text.Equals(this.txtFileName.Text)) {
                                // OS-9 and DOS renames take full paths built by prefixing
                                // Directory, while FBASIC, CP/M and FLEX pass the bare name.
                                d.Rename(Directory + Items[0].Text, Directory + this.txtFileName.Text);
                                // Items holds ListViewItem references supplied through the public
                                // property, so the new Text is visible to whoever supplied them.
                                Items[0].Text = this.txtFileName.Text;
                            }

                            // The wait cursor is restored in the finally block, including on
                            // error.
                            if (IsAttr || IsDate) {
                                this.Cursor = Cursors.WaitCursor;
                                for (int t = 0; t < Items.Count; t++) {
                                    // Each selected item is listed again, passing the dialog's
                                    // SubDir choice. Every returned entry is then written back
                                    // with d.Attr at its own Path plus FileName.
                                    foreach (D77Os9.FileInfo finfo in d.Dir(Directory + Items[t].Text, -1, subDir)) {
                                        if (IsAttr) {
                                            // Keeps bit 0x80 of the stored attribute, the bit
                                            // counted as directory when the list is filled, and
                                            // takes only the low seven bits from the dialog. For
                                            // example, stored 0xBF with Attr 0x03 gives 0x80 +
                                            // 0x03 = 0x83.
                                            finfo.Attribute = (byte)((finfo.Attribute & 0x80) + (Attr & 0x7F));
                                        }
                                        if (IsDate) {
                                            // Dates are stored back as Date.ToString(), the same
                                            // text form that DateTime.Parse read in the filler.
                                            finfo.UpdateDate = Date.ToString();
                                        }
                                        d.Attr(finfo.Path + finfo.FileName, finfo);
                                    }
                                }
                            }
                            break;
                        // CP/M
                        case OS.CPM:
                            if (IsText && !Items[0].Text.Equals(this.txtFileName.Text)) {
                                ((D77Cpm)this.Disk.D77).Ren(Items[0].Text, this.txtFileName.Text);
                            }
                            // CP/Mの属性とファイル日付は未サポート
                            break;
                        // FLEX
                        case OS.FLEX:
                            D77Flex f = (D77Flex)this.Disk.D77;
                            if (IsText && !Items[0].Text.Equals(this.txtFileName.Text)) {
                                f.Rename(Items[0].Text, this.txtFileName.Text);
                                Items[0].Text = this.txtFileName.Text;
                            }

                            if (IsAttr || IsDate) {
                                this.Cursor = Cursors.WaitCursor;
                                for (int i = 0; i < Items.Count; i++) {
                                    // Uses the first entry returned by Cat for each selected name.
                                    // Unlike OS-9 and DOS, the whole Attr byte replaces Protect
                                    // with no bits preserved.
                                    D77Flex.FileInfo finfo = f.Cat(Items[i].Text)[0];
                                    if (IsAttr) {
                                        finfo.Protect = Attr;
                                    }
                                    if (IsDate) {
                                        finfo.CreateDate = Date.ToString();
                                    }
                                    f.Prot(finfo.FileName, finfo);
                                }
                            }
                            break;
                    }
                } else if (this.Disk.Type == TYPE_TAPE) {
                    if(IsText) {
                        // The tape entry is addressed by the int in the item's Tag, not by name.
                        // It is renamed whenever the box was edited, even if the text is
                        // unchanged.
                        this.Disk.T77.Name((int)Items[0].Tag, this.txtFileName.Text);
                        Items[0].Text = this.txtFileName.Text;
                    }
                }
                // This is a separate if rather than else-if, so a track disk of type MS-DOS, which
                // fell through the switch above, is handled here too.
                if (this.Disk.Type == TYPE_DOS || (this.Disk.Type == TYPE_TRACK && this.Disk.D77.OSType == OS.MSDOS)) {
                    Disk d = this.Disk;
                    if (IsText && !Items[0].Text.Equals(this.txtFileName.Text)) {
                        d.DosRen(Directory + Items[0].Text, Directory + this.txtFileName.Text);
                        Items[0].Text = this.txtFileName.Text;
                    }

                    if (IsAttr || IsDate) {
                        this.Cursor = Cursors.WaitCursor;
                        for (int t = 0; t < Items.Count; t++) {
                            foreach (Disk.DosFileInfo finfo in d.DosDir(Directory + Items[t].Text, -1, subDir)) {
                                if (IsAttr) {
                                    // Bits 0x18 of the stored attribute are kept; 0x10 is the bit
                                    // counted as directory in the filler. Only bits 0x27 come from
                                    // the dialog. For example, stored 0x10 with Attr 0x21 gives
                                    // 0x10 + 0x21 = 0x31.
                                    finfo.Attribute = (byte)((finfo.Attribute & 0x18) + (Attr & 0x27));
                                }
                                if (IsDate) {
                                    finfo.UpdateDate = Date.ToString();
                                }
                                // Written back at the entry's Path plus FullFileName, the name
                                // form DosAttr is given here.
                                d.DosAttr(finfo.Path + finfo.FullFileName, finfo);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // On any failure the message is shown and the method returns before DialogResult
                // is set, so the dialog stays open. Changes written before the failure are not
                // undone here.
                MessageBox.Show(ex.Message, D77Man.FileProperty, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            } finally {
                this.Cursor = Cursors.Default;
            }

            // Reached only when every write above completed without an exception.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// 属性設定ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAttr_Click(object sender, EventArgs e) {
            frmFileAttrDialog dialog = new frmFileAttrDialog();

            // Non-track disks are presented to the attribute dialog as MS-DOS.
            dialog.OSType = this.Disk.Type == TYPE_TRACK ? this.Disk.D77.OSType : OS.MSDOS;
            dialog.Attr = Attr;
            dialog.Date = Date;
            // Cancelling the attribute dialog leaves Attr, Date and all flags as they were.
            if (dialog.ShowDialog(this) == DialogResult.OK) {
                IsAttr = dialog.IsAttr;
                IsDate = dialog.IsDate;
                subDir = dialog.SubDir;
                // Attr and Date are replaced only for the parts the dialog reports as changed, so
                // an unchanged part keeps the value read in the filler.
                Attr = IsAttr ? dialog.Attr : Attr;
                Date = IsDate ? dialog.Date : Date;
                // The attribute label is refreshed only for a single selection, because with
                // several selected it is left blank by the fillers.
                if (IsAttr && Items.Count == 1) {
                    if (this.Disk.Type == TYPE_TRACK) {
                        if (this.Disk.D77.OSType == OS.OS9) {
                            this.txtAttr.Text = CommonCode.GetOs9Attr(Attr);
                        }
                        if (this.Disk.D77.OSType == OS.FLEX) {
                            this.txtAttr.Text = CommonCode.GetFlexAttr(Attr);
                        }
                    }
                    if (this.Disk.Type == TYPE_DOS || (this.Disk.Type == TYPE_TRACK && this.Disk.D77.OSType == OS.MSDOS)) {
                        this.txtAttr.Text = CommonCode.GetDosAttr(Attr);
                    }
                }
            }
            dialog.Dispose();
        }

        /// <summary>
        /// タブ切り替え
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabFileProperty_SelectedIndexChanged(object sender, EventArgs e) {
            // Index 1 is the Detail tab. With several items selected, the list holds only summary
            // rows and is not touched. The row indices below depend on the exact order in which
            // the fillers call AddList, so adding or removing rows there must be matched here.
            if (this.tabFileProperty.SelectedIndex == 1 && Items.Count == 1) {
                // Row 0 is always the file name row for a single selection, added first by every
                // filler.
                this.lstvFileProperty.Items[0].SubItems[1].Text = this.txtFileName.Text;
                // D77トラック
                if (this.Disk.Type == TYPE_TRACK) {
                    // OS-9
                    if (this.Disk.D77.OSType == OS.OS9) {
                        this.lstvFileProperty.Items[3].SubItems[1].Text = this.txtAttr.Text;
                        // The OS-9 rows are FileName, Path, Type, Attributes, Owner and
                        // StartSector (0 to 5). A directory then adds Files and Directories, so
                        // ModifiedDate lands at 11 instead of 9.
                        this.lstvFileProperty.Items[(Attr & 0x80) != 0 ? 11 : 9].SubItems[1].Text = Date.ToString();
                    }
                    // Flex
                    if (this.Disk.D77.OSType == OS.FLEX) {
                        // For FLEX, the rows run FileName, Type, Attributes, Start, End, Sectors,
                        // Size and CreatedDate, so attributes are at 2 and the date at 7.
                        this.lstvFileProperty.Items[2].SubItems[1].Text = this.txtAttr.Text;
                        this.lstvFileProperty.Items[7].SubItems[1].Text = Date.ToString();
                    }
                }
                // DOS
                if (this.Disk.Type == TYPE_DOS || (this.Disk.Type == TYPE_TRACK && this.Disk.D77.OSType == OS.MSDOS)) {
                    this.lstvFileProperty.Items[3].SubItems[1].Text = this.txtAttr.Text;
                    // The DOS rows are FileName, Path, Type, Attributes and StartCluster (0 to 4).
                    // A directory then adds Files and Directories, so ModifiedDate is at 9 rather
                    // than 7.
                    this.lstvFileProperty.Items[(Attr & 0x10) != 0 ? 9 : 7].SubItems[1].Text = Date.ToString();
                }
            }
        }

        private void txtFileName_TextChanged(object sender, EventArgs e) {
            // Also fires when the fillers assign the name, which is why the load handler clears
            // this flag afterwards.
            this.IsText = true;
        }

        /// <summary>
        /// ファイルプロパティ
        /// </summary>
        private void SetFileProperty() {
            // FBASIC and CP/M hide the attribute button, while OS-9 and FLEX show it. This matches
            // which OS branches in the OK handler write attributes and dates.
            OS osType = this.Disk.D77.OSType;
            if (osType == OS.FBASIC) {
                this.btnAttr.Enabled = false;
                this.btnAttr.Visible = false;
                this.lblCluster.Text = D77Man.Clusters;
                // 1file to property
                if (Items.Count == 1) {
                    this.txtFileName.Enabled = true;
                    ListViewItem item = Items[0];
                    string fname = item.Text;
                    D77Basic basic = this.Disk.D77;
                    // The first entry returned by Files for the name supplies the start cluster
                    // shown below.
                    D77Basic.FileInfo finfo = basic.Files(fname)[0];
                    this.txtFileName.Text = fname;
                    AddList(D77Man.FileName, fname);
                    this.txtType.Text = item.SubItems[1].Text;
                    this.txtAttr.Text = item.SubItems[2].Text;
                    // SubItems[3].Tag must hold the cluster count as an int. The byte size is
                    // count × SectorsPerCluster × 256. For example, 4 clusters at 2 sectors each
                    // gives 4 × 512 = 2048 bytes passed to ConvertUnit.
                    this.txtCluster.Text = String.Format("{0} ({1})", item.SubItems[3].Text, CommonCode.ConvertUnit((int)item.SubItems[3].Tag * (basic.SectorsPerCluster * 256)));
                    this.txtSize.Text = item.SubItems[4].Text + " " + D77Man.Bytes;

                    AddList(D77Man.Type, this.txtType.Text);
                    AddList(D77Man.Attributes, this.txtAttr.Text);
                    AddList(D77Man.Clusters, this.txtCluster.Text);
                    AddList(D77Man.Size, this.txtSize.Text);
                    AddList(D77Man.StartCluster, "$" + finfo.ClusterList[0].ToString("X2"));
                    // Address rows are added only for the "2BS" attribute text. If the item lacks
                    // SubItems 5 to 7, the exception is swallowed, and only the rows added before
                    // the missing one remain.
                    if(this.txtAttr.Text.Equals("2BS")) {
                        try {
                            AddList(D77Man.StartAddress, "$" + item.SubItems[5].Text);
                            AddList(D77Man.EndAddress, "$" + item.SubItems[6].Text);
                            AddList(D77Man.EntryAddress, "$" + item.SubItems[7].Text);
                        } catch {
                        }
                    }
                } else {
                    // With FBASIC, a cluster is SectorsPerCluster × 256 bytes for the totals.
                    SetMultiFilesProperty(this.Disk.D77.SectorsPerCluster * 256);
                }
            } else if (osType == OS.OS9) {
                this.btnAttr.Enabled = true;
                this.btnAttr.Visible = true;
                this.lblCluster.Text = D77Man.Sectors;
                int files = 0, dirs = 0, sectors = 0, total = 0;
                D77Os9 os9 = (D77Os9)this.Disk.D77;
                D77Os9.FileInfo[] finfos = new D77Os9.FileInfo[] {};
                foreach (ListViewItem item in Items) {
                    // Every selected item is listed with the third argument true. Each returned
                    // entry whose 0x80 bit is clear counts as a file, and the rest as directories.
                    // The entries' sector counts and FileSize values are summed into the totals.
                    finfos = os9.Dir(Directory + item.Text, -1, true);
                    foreach (D77Os9.FileInfo finfo in finfos) {
                        if ((finfo.Attribute & 0x80) == 0) {
                            files++;
                        } else {
                            dirs++;
                        }
                        sectors += finfo.Sectors.Sum();
                        total += finfo.FileSize;
                    }
                }
                // Attr and Date come from the first entry of the last listing made in the loop.
                // With one item selected, that is the selected item's own listing. finfos must be
                // non-empty here.
                Attr = finfos[0].Attribute;
                Date = DateTime.Parse(finfos[0].UpdateDate);
                // 1file to property
                if (Items.Count == 1) {
                    ListViewItem item = Items[0];
                    string fname = item.Text;
                    this.txtFileName.Enabled = true;
                    this.txtFileName.Text = fname;
                    this.txtType.Text = item.SubItems[1].Text;
                    this.txtAttr.Text = item.SubItems[2].Text;
                    // OS-9 sizes are counted in 256-byte sectors. For example, 10 sectors is shown
                    // as "10" with ConvertUnit(2560).
                    this.txtCluster.Text = String.Format("{0} ({1})", sectors.ToString("#,##0"), CommonCode.ConvertUnit(sectors * 256));
                    this.txtSize.Text = total.ToString("#,##0") + " " + D77Man.Bytes;

                    AddList(D77Man.FileName, fname);
                    AddList(D77Man.Path, Directory);
                    AddList(D77Man.Type, this.txtType.Text);
                    AddList(D77Man.Attributes, this.txtAttr.Text);
                    AddList(D77Man.Owner, finfos[0].OwnerId.ToString());
                    AddList(D77Man.StartSector, finfos[0].FdSector.ToString("###,##0"));
                    // File and directory counts are listed only when the selected entry has the
                    // directory bit set. This changes the later row indices used by the tab
                    // handler.
                    if ((Attr & 0x80) != 0) {
                        AddList(D77Man.Files, files.ToString("#,##0"));
                        AddList(D77Man.Directories, dirs.ToString("#,##0"));
                    }
                    AddList(D77Man.Sectors, this.txtCluster.Text);
                    AddList(D77Man.Size, this.txtSize.Text);
                    AddList(D77Man.CreatedDate, finfos[0].CreateDate);
                    AddList(D77Man.ModifiedDate, finfos[0].UpdateDate);
                } else {
                    // With several items selected, the name box is disabled and cleared. Type
                    // shows the counted file total rather than the number of selected items.
                    this.txtFileName.Enabled = false;
                    this.txtFileName.Text = "";
                    this.txtType.Text = files.ToString("#,##0") + " " + D77Man.Files2;
                    this.txtAttr.Text = "";
                    this.txtCluster.Text = String.Format("{0} ({1})", sectors.ToString("#,##0"), CommonCode.ConvertUnit(sectors * 256));
                    this.txtSize.Text = total.ToString("#,##0") + " " + D77Man.Bytes;
                    AddList(D77Man.Files, files.ToString("#,##0"));
                    AddList(D77Man.Directories, dirs.ToString("#,##0"));
                    AddList(D77Man.Sectors, this.txtCluster.Text);
                    AddList(D77Man.Size, this.txtSize.Text);
                }
            } else if (osType == OS.CPM) {
                this.btnAttr.Enabled = false;
                this.btnAttr.Visible = false;
                this.lblCluster.Text = D77Man.Clusters;
                // 1file to property
                if (Items.Count == 1) {
                    this.txtFileName.Enabled = true;
                    ListViewItem item = Items[0];
                    string fname = item.Text;
                    D77Cpm cpm = (D77Cpm)this.Disk.D77;
                    // The first entry returned by Dir for the name supplies the read-only, system,
                    // user, record and extent rows.
                    D77Cpm.FileInfo finfo = cpm.Dir(fname)[0];
                    this.txtFileName.Text = fname;
                    this.txtType.Text = item.SubItems[1].Text;
                    this.txtAttr.Text = item.SubItems[2].Text;
                    this.txtCluster.Text = String.Format("{0} ({1})", item.SubItems[3].Text, CommonCode.ConvertUnit((int)item.SubItems[3].Tag * (cpm.SectorsPerCluster * 256)));
                    this.txtSize.Text = item.SubItems[4].Text + " " + D77Man.Bytes;

                    AddList(D77Man.FileName, this.txtFileName.Text);
                    AddList(D77Man.Type, this.txtType.Text);
                    // The value shows "$R/O" or "$R/W" from IsReadOnly and "$SYS" or "$DIR" from
                    // IsSys as fixed strings.
                    AddList(D77Man.ReadOnly, finfo.IsReadOnly ? "$R/O" : "$R/W");
                    AddList(D77Man.System, finfo.IsSys ? "$SYS" : "$DIR");
                    AddList(D77Man.User, finfo.UserId.ToString());
                    AddList(D77Man.Records, finfo.Records.ToString("###,##0"));
                    AddList(D77Man.Extents, finfo.Extents.ToString("###,##0"));
                    AddList(D77Man.Clusters, this.txtCluster.Text);
                    AddList(D77Man.Size, this.txtSize.Text);
                } else {
                    SetMultiFilesProperty(((D77Cpm)this.Disk.D77).SectorsPerCluster * 256);
                }
            } else if (osType == OS.FLEX) {
                this.btnAttr.Enabled = true;
                this.btnAttr.Visible = true;
                this.lblCluster.Text = D77Man.Sectors;
                // FLEX reads Items[0] even when several are selected, so Attr and Date are seeded
                // from the first selected file.
                ListViewItem item = Items[0];
                string fname = item.Text;
                D77Flex.FileInfo finfo = ((D77Flex)this.Disk.D77).Cat(fname)[0];
                Attr = finfo.Protect;
                // The stored creation date string must parse with DateTime.Parse; a parse failure
                // propagates out of the load handler.
                Date = DateTime.Parse(finfo.CreateDate);
                // 1file to property
                if (Items.Count == 1) {
                    this.txtFileName.Enabled = true;
                    this.txtFileName.Text = fname;
                    this.txtType.Text = item.SubItems[1].Text;
                    this.txtAttr.Text = item.SubItems[2].Text;
                    // FLEX counts 256-byte sectors. For example, a Tag of 6 is shown with
                    // ConvertUnit(1536).
                    this.txtCluster.Text = String.Format("{0} ({1})", item.SubItems[3].Text, CommonCode.ConvertUnit((int)item.SubItems[3].Tag * 256));
                    this.txtSize.Text = item.SubItems[4].Text + " " + D77Man.Bytes;

                    AddList(D77Man.FileName, fname);
                    AddList(D77Man.Type, this.txtType.Text);
                    AddList(D77Man.Attributes, this.txtAttr.Text);
                    AddList(D77Man.Start, String.Format("Track:{0} Sector:{1}", finfo.StartTrack.ToString(), finfo.StartSector.ToString()));
                    AddList(D77Man.End, String.Format("Track:{0} Sector:{1}", finfo.EndTrack.ToString(), finfo.EndSector.ToString()));
                    AddList(D77Man.Sectors, this.txtCluster.Text);
                    AddList(D77Man.Size, this.txtSize.Text);
                    AddList(D77Man.CreatedDate, finfo.CreateDate);
                } else {
                    // FLEX totals are sector-based, so each unit is 256 bytes.
                    SetMultiFilesProperty(256);
                }
            }
        }

        /// <summary>
        /// テーププロパティ
        /// </summary>
        private void SetTapeProperty() {
            this.btnAttr.Enabled = false;
            this.btnAttr.Visible = false;
            // For tape, the third label shows the order value taken from SubItems[3] rather than a
            // cluster count.
            this.lblCluster.Text = D77Man.Order;
            if (Items.Count == 1) {
                this.txtFileName.Enabled = true;
                ListViewItem item = Items[0];
                string fname = item.Text;
                this.txtFileName.Text = fname;
                this.txtType.Text = item.SubItems[1].Text;
                this.txtAttr.Text = item.SubItems[2].Text;
                this.txtCluster.Text = item.SubItems[3].Text;
                this.txtSize.Text = item.SubItems[4].Text + " " + D77Man.Bytes;

                AddList(D77Man.FileName, fname);
                AddList(D77Man.Type, this.txtType.Text);
                AddList(D77Man.Attributes, this.txtAttr.Text);
                AddList(D77Man.Order, this.txtCluster.Text);
                AddList(D77Man.Size, this.txtSize.Text);
                // Tape uses the attribute text "2B" to decide whether to show addresses. A missing
                // sub-item ends the address rows silently, as in the FBASIC branch.
                if(this.txtAttr.Text.Equals("2B")) {
                    try {
                        AddList(D77Man.StartAddress, "$" + item.SubItems[5].Text);
                        AddList(D77Man.EndAddress, "$" + item.SubItems[6].Text);
                        AddList(D77Man.EntryAddress, "$" + item.SubItems[7].Text);
                    } catch {
                    }
                }
            } else {
                this.txtFileName.Enabled = false;
                // Each item's SubItems[4].Tag must hold an int byte count; the unboxing cast
                // throws otherwise.
                int total = Items.Sum(value => (int)value.SubItems[4].Tag);
                this.txtFileName.Text = "";
                this.txtType.Text = Items.Count.ToString() + " " + D77Man.Files2;
                this.txtAttr.Text = "";
                this.txtCluster.Text = "";
                this.txtSize.Text = total.ToString("#,##0") + " " + D77Man.Bytes;
                AddList(D77Man.Files, Items.Count.ToString());
                AddList(D77Man.Size, this.txtSize.Text);
            }
        }

        /// <summary>
        /// DOSファイルプロパティ
        /// </summary>
        private void SetDosFileProperty() {
            this.btnAttr.Enabled = true;
            this.btnAttr.Visible = true;
            this.lblCluster.Text = D77Man.Clusters;
            int files = 0, dirs = 0, clusters = 0, total = 0;
            Disk d = this.Disk;
            Disk.DosFileInfo[] finfos = new Disk.DosFileInfo[] { };
            foreach (ListViewItem item in Items) {
                // Every selected item is listed with the third argument true. Entries without bit
                // 0x10 count as files and the rest as directories. Cluster array lengths and
                // FileSize values are summed.
                finfos = d.DosDir(Directory + item.Text, -1, true);
                foreach (Disk.DosFileInfo finfo in finfos) {
                    if ((finfo.Attribute & 0x10) == 0) {
                        files++;
                    } else {
                        dirs++;
                    }
                    clusters += finfo.Clusters.Length;
                    total += finfo.FileSize;
                }
            }
            // Attr and Date come from the first entry of the last listing in the loop, as in the
            // OS-9 branch. finfos must be non-empty.
            Attr = finfos[0].Attribute;
            Date = DateTime.Parse(finfos[0].UpdateDate);
            // 1file to property
            if (Items.Count == 1) {
                ListViewItem item = Items[0];
                string fname = item.Text;
                this.txtFileName.Enabled = true;
                this.txtFileName.Text = fname;
                this.txtType.Text = item.SubItems[1].Text;
                this.txtAttr.Text = item.SubItems[2].Text;
                // The cluster byte size comes from the volume geometry. For example, 3 clusters ×
                // 2 sectors per cluster × 512 bytes per sector gives ConvertUnit(3072).
                this.txtCluster.Text = String.Format("{0} ({1})", clusters.ToString("#,##0"), CommonCode.ConvertUnit(clusters * d.VolumeInfo.SectorsPerCluster * d.VolumeInfo.BytesPerSector));
                this.txtSize.Text = total.ToString("#,##0") + " " + D77Man.Bytes;

                AddList(D77Man.FileName, fname);
                AddList(D77Man.Path, Directory);
                AddList(D77Man.Type, this.txtType.Text);
                AddList(D77Man.Attributes, this.txtAttr.Text);
                // The start cluster is printed as four hex digits, while FBASIC uses two. The
                // entry must have at least one cluster.
                AddList(D77Man.StartCluster, "$" + finfos[0].Clusters[0].ToString("X4"));
                if ((Attr & 0x10) != 0) {
                    AddList(D77Man.Files, files.ToString("#,##0"));
                    AddList(D77Man.Directories, dirs.ToString("#,##0"));
                }
                AddList(D77Man.Clusters, this.txtCluster.Text);
                AddList(D77Man.Size, this.txtSize.Text);
                AddList(D77Man.ModifiedDate, finfos[0].UpdateDate);
            } else {
                this.txtFileName.Enabled = false;
                this.txtFileName.Text = "";
                this.txtType.Text = files.ToString("#,##0") + " " + D77Man.Files2;
                this.txtAttr.Text = "";
                this.txtCluster.Text = String.Format("{0} ({1})", clusters.ToString("#,##0"), CommonCode.ConvertUnit(clusters * d.VolumeInfo.SectorsPerCluster * d.VolumeInfo.BytesPerSector));
                this.txtSize.Text = total.ToString("#,##0") + " " + D77Man.Bytes;
                AddList(D77Man.Files, files.ToString("#,##0"));
                AddList(D77Man.Directories, dirs.ToString("#,##0"));
                AddList(D77Man.Clusters, this.txtCluster.Text);
                AddList(D77Man.Size, this.txtSize.Text);
            }
        }

        /// <summary>
        /// clusterSize is the byte size of one counted unit. The counts come from the int Tag on
        /// SubItems[3] and the byte sizes from the int Tag on SubItems[4]. The row label reuses
        /// lblCluster.Text, so the caller must set that label first; FBASIC and CP/M show
        /// "Clusters" and FLEX shows "Sectors".
        /// </summary>
        private void SetMultiFilesProperty(int clusterSize) {
            this.txtFileName.Enabled = false;
            int clusters = Items.Sum(value => (int)value.SubItems[3].Tag);
            int total = Items.Sum(value => (int)value.SubItems[4].Tag);
            this.txtFileName.Text = "";
            this.txtType.Text = Items.Count.ToString() + " " + D77Man.Files2;
            this.txtAttr.Text = "";
            // For example, 5 units with clusterSize 512 gives "5" followed by ConvertUnit(2560).
            this.txtCluster.Text = String.Format("{0} ({1})", clusters.ToString("#,##0"), CommonCode.ConvertUnit(clusters * clusterSize));
            this.txtSize.Text = total.ToString("#,##0") + " " + D77Man.Bytes;
            AddList(D77Man.Files, Items.Count.ToString());
            AddList(lblCluster.Text, this.txtCluster.Text);
            AddList(D77Man.Size, this.txtSize.Text);
        }

        /// <summary>
        /// リストビューに項目を追加
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void AddList(string key, string value) {
            // Rows are appended in call order. The Detail-tab handler relies on that order to find
            // rows by index.
            ListViewItem item = new ListViewItem(key);
            item.SubItems.Add(value);
            this.lstvFileProperty.Items.Add(item);
        }
    }
}
