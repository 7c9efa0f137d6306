namespace D77Manager
{
    partial class frmFileExportDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFileExportDialog));
            this.lblPath = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.btnPath = new System.Windows.Forms.Button();
            this.chkAutoType = new System.Windows.Forms.CheckBox();
            this.chkAddExtension = new System.Windows.Forms.CheckBox();
            this.chkAddOrder = new System.Windows.Forms.CheckBox();
            this.chkDelNumber = new System.Windows.Forms.CheckBox();
            this.chkEnableV34 = new System.Windows.Forms.CheckBox();
            this.chkIntelHex = new System.Windows.Forms.CheckBox();
            this.chkMotorolaS = new System.Windows.Forms.CheckBox();
            this.btnExportOk = new System.Windows.Forms.Button();
            this.btnExportCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPath
            // 
            resources.ApplyResources(this.lblPath, "lblPath");
            this.lblPath.Name = "lblPath";
            // 
            // txtPath
            // 
            resources.ApplyResources(this.txtPath, "txtPath");
            this.txtPath.Name = "txtPath";
            // 
            // btnPath
            // 
            resources.ApplyResources(this.btnPath, "btnPath");
            this.btnPath.Name = "btnPath";
            this.btnPath.UseVisualStyleBackColor = true;
            this.btnPath.Click += new System.EventHandler(this.btnPath_Click);
            // 
            // chkAutoType
            // 
            resources.ApplyResources(this.chkAutoType, "chkAutoType");
            this.chkAutoType.Checked = true;
            this.chkAutoType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoType.Name = "chkAutoType";
            this.chkAutoType.UseVisualStyleBackColor = true;
            // 
            // chkAddExtension
            // 
            resources.ApplyResources(this.chkAddExtension, "chkAddExtension");
            this.chkAddExtension.Name = "chkAddExtension";
            this.chkAddExtension.UseVisualStyleBackColor = true;
            // 
            // chkAddOrder
            // 
            resources.ApplyResources(this.chkAddOrder, "chkAddOrder");
            this.chkAddOrder.Name = "chkAddOrder";
            this.chkAddOrder.UseVisualStyleBackColor = true;
            // 
            // chkDelNumber
            // 
            resources.ApplyResources(this.chkDelNumber, "chkDelNumber");
            this.chkDelNumber.Name = "chkDelNumber";
            this.chkDelNumber.UseVisualStyleBackColor = true;
            // 
            // chkEnableV34
            // 
            resources.ApplyResources(this.chkEnableV34, "chkEnableV34");
            this.chkEnableV34.Name = "chkEnableV34";
            this.chkEnableV34.UseVisualStyleBackColor = true;
            // 
            // chkIntelHex
            // 
            resources.ApplyResources(this.chkIntelHex, "chkIntelHex");
            this.chkIntelHex.Name = "chkIntelHex";
            this.chkIntelHex.UseVisualStyleBackColor = true;
            // 
            // chkMotorolaS
            // 
            resources.ApplyResources(this.chkMotorolaS, "chkMotorolaS");
            this.chkMotorolaS.Name = "chkMotorolaS";
            this.chkMotorolaS.UseVisualStyleBackColor = true;
            // 
            // btnExportOk
            // 
            resources.ApplyResources(this.btnExportOk, "btnExportOk");
            this.btnExportOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExportOk.Name = "btnExportOk";
            this.btnExportOk.UseVisualStyleBackColor = true;
            // 
            // btnExportCancel
            // 
            resources.ApplyResources(this.btnExportCancel, "btnExportCancel");
            this.btnExportCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExportCancel.Name = "btnExportCancel";
            this.btnExportCancel.UseVisualStyleBackColor = true;
            // 
            // frmFileExportDialog
            // 
            this.AcceptButton = this.btnExportOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExportCancel;
            this.Controls.Add(this.btnExportCancel);
            this.Controls.Add(this.btnExportOk);
            this.Controls.Add(this.chkMotorolaS);
            this.Controls.Add(this.chkIntelHex);
            this.Controls.Add(this.chkEnableV34);
            this.Controls.Add(this.chkDelNumber);
            this.Controls.Add(this.chkAddOrder);
            this.Controls.Add(this.chkAddExtension);
            this.Controls.Add(this.chkAutoType);
            this.Controls.Add(this.btnPath);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.lblPath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFileExportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmFileExportDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.Button btnPath;
        private System.Windows.Forms.CheckBox chkAutoType;
        private System.Windows.Forms.CheckBox chkAddExtension;
        private System.Windows.Forms.CheckBox chkAddOrder;
        private System.Windows.Forms.CheckBox chkDelNumber;
        private System.Windows.Forms.CheckBox chkEnableV34;
        private System.Windows.Forms.CheckBox chkIntelHex;
        private System.Windows.Forms.CheckBox chkMotorolaS;
        private System.Windows.Forms.Button btnExportOk;
        private System.Windows.Forms.Button btnExportCancel;
    }
}
