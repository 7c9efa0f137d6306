/*
 * Copies the ticked disks of inD77 into outD77. The caller sets all three public fields before the
 * form is shown, and Load lists every source disk as ticked.
 */
using System;
using System.Windows.Forms;
using D77Library;

namespace D77Manager
{
    // return dialog result 'OK':Imported 'Cancel':No
    // inD77の選択したディスクをoutD77のimageNoの位置から挿入する

    public partial class frmDiskImportDialog : Form
    {
        public D77Basic inD77;
        public D77Basic outD77;
        public int imageNo;

        public frmDiskImportDialog()
        {
            InitializeComponent();
        }

        private void frmDiskImportDialog_Load(object sender, EventArgs e)
        {
            this.clbDisk.Items.Clear();
            D77Base.D77Info[] info = this.inD77.DiskInfo;
            for (int i = 0; i < info.Length; i++) {
                this.clbDisk.Items.Add(string.Format("{0:00} {1}", i + 1, info[i].DiskName), true);
            }
        }

        private void btnImportOk_Click(object sender, EventArgs e)
        {
            if (this.clbDisk.CheckedIndices.Count == 0)
                return;
            int dst = this.imageNo;
            foreach (int i in this.clbDisk.CheckedIndices) {
                // dst++ places the ticked disks one after another. For example, with imageNo 2 and
                // disks 0 and 3 ticked, they are copied to positions 2 and 3.
                this.outD77.DiskCopy(this.inD77, i, dst++);
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
