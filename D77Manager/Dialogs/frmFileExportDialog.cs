/*
 * Collects the target folder and conversion options for exporting files from an image, and returns
 * them through read-only properties. The caller sets OSType and Type before the form is shown, and
 * Load shows only the options that apply. The OK button closes with OK through its designer
 * setting, with no check here.
 */
using System;
using System.Windows.Forms;
using D77Library;
using D77Manager.Properties;

namespace D77Manager
{
    // return dialog result 'OK':Export 'Cancel':No

    public partial class frmFileExportDialog : Form
    {
        OS osType = OS.FBASIC;
        int type = 0;

        // エクスポート元のOS
        public OS OSType
        {
            set { this.osType = value; }
        }

        // 0:ディスク(D77/HDD) 1:テープ
        public int Type
        {
            set { this.type = value; }
        }

        // エクスポート先のフォルダ
        public string Path
        {
            get { return this.txtPath.Text; }
        }

        /// <summary>
        /// The getters read the check state even when a box is hidden, so hidden options keep their
        /// designer default: unchecked, except AutoType.
        /// </summary>
        public bool AutoType
        {
            get { return this.chkAutoType.Checked; }
        }

        public bool AddExtension
        {
            get { return this.chkAddExtension.Checked; }
        }

        public bool AddOrder
        {
            get { return this.chkAddOrder.Checked; }
        }

        public bool DelNumber
        {
            get { return this.chkDelNumber.Checked; }
        }

        public bool EnableV34
        {
            get { return this.chkEnableV34.Checked; }
        }

        public bool IntelHex
        {
            get { return this.chkIntelHex.Checked; }
        }

        public bool MotorolaS
        {
            get { return this.chkMotorolaS.Checked; }
        }

        public frmFileExportDialog()
        {
            InitializeComponent();
        }

        // OSとイメージの種類で使うオプションだけを表示する
        private void frmFileExportDialog_Load(object sender, EventArgs e)
        {
            // A path already in the box is kept; only an empty box takes the saved folder.
            if (this.txtPath.Text.Equals(""))
                this.txtPath.Text = Settings.Default.FileInOutPath;
            // Any Type other than 1 counts as disk. Tape shows AddOrder, DelNumber and EnableV34
            // whatever the OS. An FBASIC disk shows DelNumber and EnableV34, and a CPM disk shows
            // IntelHex.
            bool tape = (this.type == 1);
            bool basic = tape || this.osType == OS.FBASIC;
            this.chkAddOrder.Visible = tape;
            this.chkDelNumber.Visible = basic;
            this.chkEnableV34.Visible = basic;
            this.chkIntelHex.Visible = !tape && this.osType == OS.CPM;
            this.chkMotorolaS.Visible = !tape && this.osType == OS.OS9;
        }

        // エクスポート先フォルダの選択
        private void btnPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = this.txtPath.Text;
            if (dlg.ShowDialog(this) == DialogResult.OK) {
                this.txtPath.Text = dlg.SelectedPath;
                Settings.Default["FileInOutPath"] = dlg.SelectedPath;
            }
            dlg.Dispose();
        }
    }
}
