namespace D77Manager
{
    partial class frmRenameDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRenameDialog));
            this.txtRename = new System.Windows.Forms.TextBox();
            this.btnRenameOk = new System.Windows.Forms.Button();
            this.btnRenameCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtRename
            // 
            resources.ApplyResources(this.txtRename, "txtRename");
            this.txtRename.Name = "txtRename";
            // 
            // btnRenameOk
            // 
            resources.ApplyResources(this.btnRenameOk, "btnRenameOk");
            this.btnRenameOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnRenameOk.Name = "btnRenameOk";
            this.btnRenameOk.UseVisualStyleBackColor = true;
            // 
            // btnRenameCancel
            // 
            resources.ApplyResources(this.btnRenameCancel, "btnRenameCancel");
            this.btnRenameCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnRenameCancel.Name = "btnRenameCancel";
            this.btnRenameCancel.UseVisualStyleBackColor = true;
            // 
            // frmRenameDialog
            // 
            this.AcceptButton = this.btnRenameOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnRenameCancel;
            this.Controls.Add(this.btnRenameCancel);
            this.Controls.Add(this.btnRenameOk);
            this.Controls.Add(this.txtRename);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRenameDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtRename;
        private System.Windows.Forms.Button btnRenameOk;
        private System.Windows.Forms.Button btnRenameCancel;
    }
}
