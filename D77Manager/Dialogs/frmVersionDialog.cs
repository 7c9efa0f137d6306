/*
 * An about box that, when it loads, writes "Version " plus Application.ProductVersion into the
 * version label.
 */
using System;
using System.Windows.Forms;

namespace D77Manager
{
    public partial class frmVersionDialog : Form
    {
        public frmVersionDialog()
        {
            InitializeComponent();
        }

        private void frmVersionDialog_Load(object sender, EventArgs e)
        {
            this.lblVersion.Text = "Version " + Application.ProductVersion;
        }
    }
}
