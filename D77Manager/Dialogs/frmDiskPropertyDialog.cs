/*
 * Edits a disk's name and, for non-HDD disks, its write-protect flag. The caller assigns Disk
 * before the form is shown, Load copies the current values into the controls, and OK writes them
 * back. Cancel leaves the disk unchanged.
 */
using System;
using System.Windows.Forms;

namespace D77Manager
{
    // return dialog result 'OK':Changed 'Cancel':No
    // D77ディスク(Type 0)はディスク名とライトプロテクト、HDD(Type 2)はカレントパーティション名を変更する

    public partial class frmDiskPropertyDialog : Form
    {
        Disk disk;

        public Disk Disk
        {
            set { this.disk = value; }
        }

        public frmDiskPropertyDialog()
        {
            InitializeComponent();
        }

        private void frmDiskPropertyDialog_Load(object sender, EventArgs e)
        {
            // Any type other than HDD takes the D77 branch. The same text box holds either the
            // partition name or the disk name, limited to 16 characters by the designer.
            if (this.disk.Type == Disk.DiskType.HDD) {
                this.txtDiskName.Text = this.disk.DOS.PartitionName;
                this.chkProtect.Visible = false;
            }
            else {
                this.txtDiskName.Text = this.disk.D77.DiskName;
                this.chkProtect.Checked = this.disk.D77.Protect;
                this.chkProtect.Visible = true;
            }
            this.txtDiskName.SelectAll();
        }

        private void btnPropertyOk_Click(object sender, EventArgs e)
        {
            if (this.disk.Type == Disk.DiskType.HDD) {
                this.disk.DOS.PartitionName = this.txtDiskName.Text;
            }
            else {
                this.disk.D77.DiskName = this.txtDiskName.Text;
                this.disk.D77.Protect = this.chkProtect.Checked;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
