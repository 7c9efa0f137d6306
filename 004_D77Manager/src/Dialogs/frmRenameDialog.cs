using System;
using System.Windows.Forms;

namespace D77Manager
{
    // return dialog result 'OK':Rename 'Cancel':No

    public partial class frmRenameDialog : Form
    {
        public string RenameText
        {
            get { return this.txtRename.Text; }
            set { this.txtRename.Text = value; }
        }

        public frmRenameDialog()
        {
            InitializeComponent();
        }
    }
}
