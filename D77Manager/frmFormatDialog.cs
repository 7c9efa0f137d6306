/*
 * A dialog that gathers the settings for a disk image: disk name, volume name, a media code, an OS
 * type, a protect flag and an optional FBASIC v3 system-disk source file. The caller sets Format,
 * Media and OSType before showing it, because the Load handler reads them. In format mode the
 * media size is locked to the current value; in add mode every size can be chosen. Each radio
 * change re-runs the routines that enable the volume name box, the system group and the OK button.
 * OK validates the input, stores the system-disk path in settings and closes with DialogResult.OK.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using D77Manager.Properties;
using D77Library;

namespace D77Manager
{
    // return dialog result 'OK':Yes 'Cancel':No

    public partial class frmFormatDialog : Form
    {
        /// <summary>
        /// Defaults to format mode and is read only in frmFormatDialog_Load, so it must be set
        /// before the dialog is shown.
        /// </summary>
        bool format = true;
        public bool Format
        {
            set {
                this.format = value;
            }
        }

        public string DiskName
        {
            get { return this.txtDiskName.Text; }
            set { this.txtDiskName.Text = value; }
        }

        public string VolumeName
        {
            get { return this.txtVolumeName.Text; }
            set { this.txtVolumeName.Text = value; }
        }

        /// <summary>
        /// Builds the code from the media radio buttons. 2DD gives 0x11 when rdbDos is checked and
        /// 0x10 otherwise, so the DOS choice changes the result: 2DD plus DOS reads as 0x11. If no
        /// earlier button matches, the result is 0x22.
        /// </summary>
        public byte Media
        {
            get {
                if (this.rdb2D.Checked)
                    return 0x00;
                else if (this.rdb2DD.Checked)
                    return this.rdbDos.Checked ? (byte)0x11 : (byte)0x10;
                else if (this.rdb720.Checked)
                    return 0x12;
                else if (this.rdb2HD.Checked)
                    return 0x20;
                else if (this.rdb12.Checked)
                    return 0x21;
                else
                    return 0x22;
            }
            // Both 0x10 and 0x11 select 2DD, and any unknown code falls back to 2D. Setting
            // Checked raises the CheckedChanged handlers, so the button states are recalculated.
            set {
                switch (value) {
                case 0x00:
                    this.rdb2D.Checked = true;
                    break;
                case 0x10:
                case 0x11:
                    this.rdb2DD.Checked = true;
                    break;
                case 0x12:
                    this.rdb720.Checked = true;
                    break;
                case 0x20:
                    this.rdb2HD.Checked = true;
                    break;
                case 0x21:
                    this.rdb12.Checked = true;
                    break;
                case 0x22:
                    this.rdb144.Checked = true;
                    break;
                default:
                    this.rdb2D.Checked = true;
                    break;
                }
            }
        }

        public OS OSType
        {
            // Buttons are tested in a fixed order, and UNFORMAT is returned when none of the five
            // OS buttons is checked.
            get {
                if (rdbFbasic.Checked)
                    return OS.FBASIC;
                if (rdbOs9.Checked)
                    return OS.OS9;
                if (rdbCpm.Checked)
                    return OS.CPM;
                if (rdbFlex.Checked)
                    return OS.FLEX;
                if (rdbDos.Checked)
                    return OS.MSDOS;
                return OS.UNFORMAT;
            }
            set {
                // There is no UNFORMAT case, so that value, like any value not listed, checks
                // rdbFbasic.
                switch (value) {
                case OS.FBASIC:
                    this.rdbFbasic.Checked = true;
                    break;
                case OS.OS9:
                    this.rdbOs9.Checked = true;
                    break;
                case OS.CPM:
                    this.rdbCpm.Checked = true;
                    break;
                case OS.FLEX:
                    this.rdbFlex.Checked = true;
                    break;
                case OS.MSDOS:
                    this.rdbDos.Checked = true;
                    break;
                default:
                    this.rdbFbasic.Checked = true;
                    break;
                }
            }
        }

        public bool Protect
        {
            get { return this.chkProtect.Checked; }
        }

        #region FBASIC v3規格の疑似ディスク

        public bool SysFBASICv3
        {
            get { return this.chkSysFBASICv3.Checked; }
        }

        #endregion // FBASIC v3規格の疑似ディスク

        #region Form Action

        public frmFormatDialog()
        {
            InitializeComponent();
        }

        private void frmFormatDialog_Load(object sender, EventArgs e)
        {
            // Shows the system-disk path saved from an earlier successful OK, in either mode.
            this.txtSysFile.Text = Settings.Default.SysFBASICv3;

            // 新規作成とフォーマット別にダイアログを初期化する
            if (this.format) {
                // フォーマット

                // フォーマットダイアログ用処理
                this.Text = D77Man.FormatDisk;
                this.rdbUnformat.Enabled = false;

                // フォーマットダイアログではフォーマット種別を変更できない
                this.rdb2D.Enabled = false;
                this.rdb2DD.Enabled = false;
                this.rdb720.Enabled = false;
                this.rdb2HD.Enabled = false;
                this.rdb12.Enabled = false;
                this.rdb144.Enabled = false;
                // Every size button is disabled first, and then only the one matching the caller's
                // Media is enabled again. The user can still see the current size but cannot
                // change it.
                switch (this.Media) {
                case 0x00:
                    this.rdb2D.Enabled = true;
                    break;
                case 0x10:
                case 0x11:
                    this.rdb2DD.Enabled = true;
                    break;
                case 0x12:
                    this.rdb720.Enabled = true;
                    break;
                case 0x20:
                    this.rdb2HD.Enabled = true;
                    break;
                case 0x21:
                    this.rdb12.Enabled = true;
                    break;
                case 0x22:
                    this.rdb144.Enabled = true;
                    break;
                default:
                    break;
                }
            }
            else {
                // 新規作成

                // 新規ディスク追加用処理            
                this.Text = D77Man.AddDisk;
                // Add mode overwrites any DiskName or VolumeName the caller set, and it forces
                // FBASIC with 2D regardless of OSType or Media.
                this.txtDiskName.Text = "New Disk";
                this.txtVolumeName.Text = "";

                // 新規ディスク追加では全てのフォーマットを選択可能
                this.rdb2D.Enabled = true;
                this.rdb2DD.Enabled = true;
                this.rdb720.Enabled = true;
                this.rdb2HD.Enabled = true;
                this.rdb12.Enabled = true;
                this.rdb144.Enabled = true;
                this.rdbUnformat.Enabled = true;

                // 初期選択値
                this.rdbFbasic.Checked = true;
                this.rdb2D.Checked = true;
            }

            // These run after all Checked values are final. The CheckedChanged events raised above
            // may have fired while the state was only partly set.
            SetVolumeNameEnabled();
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void btnFormatOk_Click(object sender, EventArgs e)
        {
            // A rejected FLEX volume name keeps the dialog open, because CheckFlexVolName has
            // already shown the error.
            if (this.rdbFlex.Checked)
                if (!CheckFlexVolName())            // FLEXの論理フォーマット名が無効ならばダイアログを終了する
                    return;

            #region FBASIC v3規格の疑似ディスク

            // The system-disk file is checked only when the box is ticked. SetSystemDiskEnabled
            // clears the tick unless FBASIC and 2D are both selected.
            if (this.chkSysFBASICv3.Checked) {
                // FBASIC v3規格の疑似ディスク
                // エラーチェックして問題がある場合はメッセージを表示してダイアログを終了する
                if (this.txtSysFile.Text.Equals("")) {
                    MessageBox.Show(D77Man.EmptySysSource,
                        this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    return;
                }
                else {
                    try {
                        // Opens the chosen file as a disk image and requires it to report FBASIC.
                        // Any failure, including a load error or the exception thrown here, is
                        // shown in the message box and keeps the dialog open.
                        if (new D77Basic(this.txtSysFile.Text).OSType != OS.FBASIC)
                            throw new D77Exception(D77Man.NotSystemDisk);
                    }
                    catch (Exception exp) {
                        MessageBox.Show(exp.Message,
                            this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1);
                        return;
                    }
                }

                // FBASIC v3規格の疑似ディスクのパスを暗号化しないで保存する
                Settings.Default["SysFBASICv3"] = this.txtSysFile.Text;
                Settings.Default.Save();
            }

            #endregion // FBASIC v3規格の疑似ディスク

            // 処理成功でダイアログを終了する
            DialogResult = DialogResult.OK;
            // DialogResult is set before Close, so the caller's ShowDialog returns OK. Cancel
            // needs no handler because btnFormatCancel carries DialogResult.Cancel.
            Close();
        }

        #region Subroutine

        // Check Flex Volume Name
        private bool CheckFlexVolName()
        {
            // An empty name is allowed. Otherwise the first character must be a letter, and the
            // regex rejects any character outside ASCII letters, digits, underscore and hyphen.
            // Together these require an ASCII letter first: "A_1-x" passes, while "1ABC" and "Aé"
            // fail.
            string vName = this.txtVolumeName.Text;

            // 空白は有効
            if (vName.Equals(""))
                return true;

            // 先頭は半角英字
            // 次に続く任意の文字も含め、半角英数及びハイフンとアンダースコア以外は無効
            if (!Char.IsLetter(vName[0]) || Regex.IsMatch(vName, @"[^A-Za-z0-9_\-]")) {
                MessageBox.Show(String.Format(D77Msg.BadVolumeDescriptor, vName),
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);

                return false;
            }

            return true;
        }        

        /// <summary>
        /// The text stays in the box when it is disabled, so VolumeName still returns it whatever
        /// OS is chosen.
        /// </summary>
        private void SetVolumeNameEnabled()
        {
            // OS9, Flex, DOSの何れかの時だけVolumeName設定可能
            if (this.rdbOs9.Checked || this.rdbFlex.Checked || this.rdbDos.Checked)
                this.txtVolumeName.Enabled = true;
            else
                this.txtVolumeName.Enabled = false;
        }

        /// <summary>
        /// Unticking the box whenever the group is disabled keeps SysFBASICv3 false. This also
        /// stops btnFormatOk_Click from checking a file for any other OS or media.
        /// </summary>
        private void SetSystemDiskEnabled()
        {
            // FBASICシステムディスクの疑似ディスク設定は2Dの時のみ可能
            if (this.rdbFbasic.Checked && this.rdb2D.Checked) {
                this.gbxSystem.Enabled = true;
            }
            else {
                this.chkSysFBASICv3.Checked = false;
                this.gbxSystem.Enabled = false;
            }
        }

        /// <summary>
        /// Decides which OS and media pairs can be accepted. FBASIC, OS9, CPM and FLEX are refused
        /// with 0x12, 0x21 and 0x22, and MSDOS is refused with 0x00 and 0x20. Any other OS, which
        /// is only UNFORMAT, is always accepted. For example, DOS with 2D gives 0x00 and disables
        /// OK, while DOS with 2DD gives 0x11 and enables it.
        /// </summary>
        private void SetOkEnabled()
        {
            byte media = this.Media;

            switch (this.OSType) {
            case OS.FBASIC:
            case OS.OS9:
            case OS.CPM:
            case OS.FLEX:
                if ((media == 0x12 || media == 0x21 || media == 0x22))
                    this.btnFormatOk.Enabled = false;
                else
                    this.btnFormatOk.Enabled = true;
                break;
            case OS.MSDOS:
                if (media == 0x00 || media == 0x20)
                    this.btnFormatOk.Enabled = false;
                else
                    this.btnFormatOk.Enabled = true;
                break;
            default:
                this.btnFormatOk.Enabled = true;
                break;
            }
        }

        #endregion

        #endregion

        #region Element Events

        /// <summary>
        /// CheckedChanged fires on the button being cleared as well as on the one being checked.
        /// One switch therefore runs these routines twice, and the outcome depends only on the
        /// final state.
        /// </summary>
        private void rdbFbasic_CheckedChanged(object sender, EventArgs e)
        {
            SetVolumeNameEnabled();
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdbOs9_CheckedChanged(object sender, EventArgs e)
        {
            SetVolumeNameEnabled();
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdbCpm_CheckedChanged(object sender, EventArgs e)
        {
            SetVolumeNameEnabled();
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdbFlex_CheckedChanged(object sender, EventArgs e)
        {
            SetVolumeNameEnabled();
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdbDos_CheckedChanged(object sender, EventArgs e)
        {
            SetVolumeNameEnabled();
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdbUnformat_CheckedChanged(object sender, EventArgs e)
        {
            SetVolumeNameEnabled();
            SetSystemDiskEnabled();
            SetOkEnabled();            
        }

        #region FBASIC v3規格の疑似ディスク

        /// <summary>
        /// InitialDirectory comes from a different setting than the saved system-disk path. The
        /// text box changes only when the user confirms a file, and the dialog is disposed
        /// afterwards.
        /// </summary>
        private void btnSysFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.InitialDirectory = Settings.Default.DiskInOutPath;
            dialog.Filter = String.Format("supported files (*.d77;*d88)|*.d77;*d88|{0}(*.*)|*.*", D77Man.AllFiles);
            if (dialog.ShowDialog() == DialogResult.OK) {
                this.txtSysFile.Text = dialog.FileName;
            }
            dialog.Dispose();
        }

        #endregion // FBASIC v3規格の疑似ディスク

        /// <summary>
        /// The size handlers skip SetVolumeNameEnabled because volume-name availability depends
        /// only on the OS buttons.
        /// </summary>
        private void rdb2D_CheckedChanged(object sender, EventArgs e)
        {
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdb2DD_CheckedChanged(object sender, EventArgs e)
        {
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdb720_CheckedChanged(object sender, EventArgs e)
        {
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdb2HD_CheckedChanged(object sender, EventArgs e)
        {
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdb12_CheckedChanged(object sender, EventArgs e)
        {
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        private void rdb144_CheckedChanged(object sender, EventArgs e)
        {
            SetSystemDiskEnabled();
            SetOkEnabled();
        }

        #endregion
    }
}
