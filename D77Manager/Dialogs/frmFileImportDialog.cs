/*
 * Collects conversion options for importing files into an image. The caller sets OSType and Type
 * before the form is shown, Load hides the options that do not apply, and the properties are read
 * after the dialog closes with OK.
 */
using System;
using System.Windows.Forms;
using D77Library;

namespace D77Manager
{
    // return dialog result 'OK':Import 'Cancel':No

    public partial class frmFileImportDialog : Form
    {
        OS osType = OS.FBASIC;
        int type = 0;

        // インポート先のOS
        public OS OSType
        {
            set { this.osType = value; }
        }

        // 0:ディスク(D77/HDD) 1:テープ
        public int Type
        {
            set { this.type = value; }
        }

        public bool AutoType
        {
            get { return this.chkAutoType.Checked; }
        }

        public bool DelExtension
        {
            get { return this.chkDelExtension.Checked; }
        }

        public bool DelOrder
        {
            get { return this.chkDelOrder.Checked; }
        }

        public bool AddNumber
        {
            get { return this.chkAddNumber.Checked; }
        }

        public bool IntelHex
        {
            get { return this.chkIntelHex.Checked; }
        }

        public bool MotorolaS
        {
            get { return this.chkMotorolaS.Checked; }
        }

        public frmFileImportDialog()
        {
            InitializeComponent();
        }

        // OSとイメージの種類で使うオプションだけを表示する
        private void frmFileImportDialog_Load(object sender, EventArgs e)
        {
            bool tape = (this.type == 1);
            // For tape, the hidden AutoType box keeps its designer default of checked, so AutoType
            // reads true. Load never changes DelExtension or DelOrder.
            this.chkAutoType.Visible = !tape;
            // AddNumber appears for tape or an FBASIC disk. IntelHex appears only for a CPM disk,
            // and MotorolaS only for an OS9 disk.
            this.chkAddNumber.Visible = tape || this.osType == OS.FBASIC;
            this.chkIntelHex.Visible = !tape && this.osType == OS.CPM;
            this.chkMotorolaS.Visible = !tape && this.osType == OS.OS9;
        }
    }
}
