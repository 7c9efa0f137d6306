namespace D77Manager
{
    partial class frmDiskExportDialog
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDiskExportDialog));
            this.lblDisk = new System.Windows.Forms.Label();
            this.clbDisk = new System.Windows.Forms.CheckedListBox();
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnFile = new System.Windows.Forms.Button();
            this.btnExportOk = new System.Windows.Forms.Button();
            this.btnExportCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDisk
            // 
            resources.ApplyResources(this.lblDisk, "lblDisk");
            this.lblDisk.Name = "lblDisk";
            // 
            // clbDisk
            // 
            resources.ApplyResources(this.clbDisk, "clbDisk");
            this.clbDisk.CheckOnClick = true;
            this.clbDisk.FormattingEnabled = true;
            this.clbDisk.Name = "clbDisk";
            // 
            // lblFile
            // 
            resources.ApplyResources(this.lblFile, "lblFile");
            this.lblFile.Name = "lblFile";
            // 
            // txtFile
            // 
            resources.ApplyResources(this.txtFile, "txtFile");
            this.txtFile.Name = "txtFile";
            // 
            // btnFile
            // 
            resources.ApplyResources(this.btnFile, "btnFile");
            this.btnFile.Name = "btnFile";
            this.btnFile.UseVisualStyleBackColor = true;
            this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
            // 
            // btnExportOk
            // 
            resources.ApplyResources(this.btnExportOk, "btnExportOk");
            this.btnExportOk.Name = "btnExportOk";
            this.btnExportOk.UseVisualStyleBackColor = true;
            this.btnExportOk.Click += new System.EventHandler(this.btnExportOk_Click);
            // 
            // btnExportCancel
            // 
            resources.ApplyResources(this.btnExportCancel, "btnExportCancel");
            this.btnExportCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExportCancel.Name = "btnExportCancel";
            this.btnExportCancel.UseVisualStyleBackColor = true;
            // 
            // frmDiskExportDialog
            // 
            this.AcceptButton = this.btnExportOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExportCancel;
            this.Controls.Add(this.btnExportCancel);
            this.Controls.Add(this.btnExportOk);
            this.Controls.Add(this.btnFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.clbDisk);
            this.Controls.Add(this.lblDisk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDiskExportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmDiskExportDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblDisk;
        private System.Windows.Forms.CheckedListBox clbDisk;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Button btnFile;
        private System.Windows.Forms.Button btnExportOk;
        private System.Windows.Forms.Button btnExportCancel;
    }
}
