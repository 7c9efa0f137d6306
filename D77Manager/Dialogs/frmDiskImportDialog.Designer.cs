namespace D77Manager
{
    partial class frmDiskImportDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDiskImportDialog));
            this.lblDisk = new System.Windows.Forms.Label();
            this.clbDisk = new System.Windows.Forms.CheckedListBox();
            this.btnImportOk = new System.Windows.Forms.Button();
            this.btnImportCancel = new System.Windows.Forms.Button();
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
            // btnImportOk
            // 
            resources.ApplyResources(this.btnImportOk, "btnImportOk");
            this.btnImportOk.Name = "btnImportOk";
            this.btnImportOk.UseVisualStyleBackColor = true;
            this.btnImportOk.Click += new System.EventHandler(this.btnImportOk_Click);
            // 
            // btnImportCancel
            // 
            resources.ApplyResources(this.btnImportCancel, "btnImportCancel");
            this.btnImportCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnImportCancel.Name = "btnImportCancel";
            this.btnImportCancel.UseVisualStyleBackColor = true;
            // 
            // frmDiskImportDialog
            // 
            this.AcceptButton = this.btnImportOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnImportCancel;
            this.Controls.Add(this.btnImportCancel);
            this.Controls.Add(this.btnImportOk);
            this.Controls.Add(this.clbDisk);
            this.Controls.Add(this.lblDisk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDiskImportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmDiskImportDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblDisk;
        private System.Windows.Forms.CheckedListBox clbDisk;
        private System.Windows.Forms.Button btnImportOk;
        private System.Windows.Forms.Button btnImportCancel;
    }
}
