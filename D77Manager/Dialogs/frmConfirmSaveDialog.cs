using System;
using System.Windows.Forms;

namespace D77Manager
{
    // return dialog result 'Yes':Save 'Ignore':Save all 'No':Not save 'Abort':Not save all 'Cancel':Stop closing

    public partial class frmConfirmSaveDialog : Form
    {
        public string FilePath
        {
            // Write-only: the path is only shown in the label, never read back.
            set { this.lblFilePath.Text = value; }
        }

        public frmConfirmSaveDialog()
        {
            InitializeComponent();
        }
    }
}
