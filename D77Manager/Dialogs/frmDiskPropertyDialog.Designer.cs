namespace D77Manager
{
    partial class frmDiskPropertyDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDiskPropertyDialog));
            this.lblDiskName = new System.Windows.Forms.Label();
            this.txtDiskName = new System.Windows.Forms.TextBox();
            this.chkProtect = new System.Windows.Forms.CheckBox();
            this.btnPropertyOk = new System.Windows.Forms.Button();
            this.btnPropertyCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDiskName
            // 
            resources.ApplyResources(this.lblDiskName, "lblDiskName");
            this.lblDiskName.Name = "lblDiskName";
            // 
            // txtDiskName
            // 
            resources.ApplyResources(this.txtDiskName, "txtDiskName");
            this.txtDiskName.MaxLength = 16;
            this.txtDiskName.Name = "txtDiskName";
            // 
            // chkProtect
            // 
            resources.ApplyResources(this.chkProtect, "chkProtect");
            this.chkProtect.Name = "chkProtect";
            this.chkProtect.UseVisualStyleBackColor = true;
            // 
            // btnPropertyOk
            // 
            resources.ApplyResources(this.btnPropertyOk, "btnPropertyOk");
            this.btnPropertyOk.Name = "btnPropertyOk";
            this.btnPropertyOk.UseVisualStyleBackColor = true;
            this.btnPropertyOk.Click += new System.EventHandler(this.btnPropertyOk_Click);
            // 
            // btnPropertyCancel
            // 
            resources.ApplyResources(this.btnPropertyCancel, "btnPropertyCancel");
            this.btnPropertyCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnPropertyCancel.Name = "btnPropertyCancel";
            this.btnPropertyCancel.UseVisualStyleBackColor = true;
            // 
            // frmDiskPropertyDialog
            // 
            this.AcceptButton = this.btnPropertyOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnPropertyCancel;
            this.Controls.Add(this.btnPropertyCancel);
            this.Controls.Add(this.btnPropertyOk);
            this.Controls.Add(this.chkProtect);
            this.Controls.Add(this.txtDiskName);
            this.Controls.Add(this.lblDiskName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDiskPropertyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmDiskPropertyDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblDiskName;
        private System.Windows.Forms.TextBox txtDiskName;
        private System.Windows.Forms.CheckBox chkProtect;
        private System.Windows.Forms.Button btnPropertyOk;
        private System.Windows.Forms.Button btnPropertyCancel;
    }
}
