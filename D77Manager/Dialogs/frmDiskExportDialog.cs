/*
 * Lets the user tick disks of a loaded image and writes them to a new D77 file. D77 must be set
 * before the form is shown, because Load reads its DiskInfo and CurrentImage. The dialog closes
 * with OK only after a successful write.
 */
using System;
using System.IO;
using System.Windows.Forms;
using D77Library;
using D77Manager.Properties;

namespace D77Manager
{
    // return dialog result 'OK':Exported 'Cancel':No
    // D77の選択したディスクを新しいD77ファイルに書き出す

    public partial class frmDiskExportDialog : Form
    {
        D77Basic d77;

        public D77Basic D77
        {
            set { this.d77 = value; }
        }

        public frmDiskExportDialog()
        {
            InitializeComponent();
        }

        private void frmDiskExportDialog_Load(object sender, EventArgs e)
        {
            this.clbDisk.Items.Clear();
            D77Base.D77Info[] info = this.d77.DiskInfo;
            for (int i = 0; i < info.Length; i++) {
                // Each item shows a two-digit, 1-based number and the disk name, so index 0 named
                // GAME reads "01 GAME". Only the current image starts ticked.
                this.clbDisk.Items.Add(string.Format("{0:00} {1}", i + 1, info[i].DiskName),
                    i == this.d77.CurrentImage);
            }
        }

        // 書き出し先ファイルの選択
        private void btnFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.InitialDirectory = Settings.Default.DiskInOutPath;
            dlg.Filter = string.Format("d77 files (*.d77)|*.d77|{0}(*.*)|*.*", D77Man.AllFiles);
            if (dlg.ShowDialog(this) == DialogResult.OK) {
                // Stores the chosen folder so the next save dialog opens there.
                Settings.Default["DiskInOutPath"] = Path.GetDirectoryName(dlg.FileName);
                this.txtFile.Text = dlg.FileName;
            }
        }

        private void btnExportOk_Click(object sender, EventArgs e)
        {
            // With nothing ticked or no path, the click does nothing and the dialog stays open.
            if (this.clbDisk.CheckedIndices.Count == 0 || this.txtFile.Text.Equals(""))
                return;
            try {
                // 新しいD77に選択したディスクを追加し、最初の空ディスクを削除する
                D77Base outD77 = new D77Base();
                foreach (int i in this.clbDisk.CheckedIndices) {
                    // Appending at the current length keeps the ticked disks in list order behind
                    // the starting empty disk, so that disk is still at index 0 when DelDisk runs.
                    outD77.DiskCopy(this.d77, i, outD77.DiskInfo.Length);
                }
                outD77.DelDisk(0);
                outD77.Write(this.txtFile.Text);
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex) {
                // On failure the message is shown and the dialog stays open with its result unset.
                MessageBox.Show(ex.Message, this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }
    }
}
