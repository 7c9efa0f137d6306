using System;
using System.Windows.Forms;

namespace D77Manager
{
    // return dialog result 'OK':Rename 'Cancel':No

    public partial class frmRenameDialog : Form
    {
        /// <summary>
        /// Set before showing to prefill the name; read it back only when the result is OK.
        /// </summary>
        public string RenameText
        {
            get { return this.txtRename.Text; }
            set { this.txtRename.Text = value; }
        }

        public frmRenameDialog()
        {
            InitializeComponent();
        }

        // the dialog is reused: the name box takes the typing each time it is shown
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.ActiveControl = this.txtRename;
            this.txtRename.SelectAll();
        }
    }
}
