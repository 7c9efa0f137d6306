namespace D77Manager
{
    partial class frmFileImportDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFileImportDialog));
            this.chkAutoType = new System.Windows.Forms.CheckBox();
            this.chkDelExtension = new System.Windows.Forms.CheckBox();
            this.chkDelOrder = new System.Windows.Forms.CheckBox();
            this.chkAddNumber = new System.Windows.Forms.CheckBox();
            this.chkIntelHex = new System.Windows.Forms.CheckBox();
            this.chkMotorolaS = new System.Windows.Forms.CheckBox();
            this.btnImportOk = new System.Windows.Forms.Button();
            this.btnImportCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chkAutoType
            // 
            resources.ApplyResources(this.chkAutoType, "chkAutoType");
            this.chkAutoType.Checked = true;
            this.chkAutoType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoType.Name = "chkAutoType";
            this.chkAutoType.UseVisualStyleBackColor = true;
            // 
            // chkDelExtension
            // 
            resources.ApplyResources(this.chkDelExtension, "chkDelExtension");
            this.chkDelExtension.Name = "chkDelExtension";
            this.chkDelExtension.UseVisualStyleBackColor = true;
            // 
            // chkDelOrder
            // 
            resources.ApplyResources(this.chkDelOrder, "chkDelOrder");
            this.chkDelOrder.Name = "chkDelOrder";
            this.chkDelOrder.UseVisualStyleBackColor = true;
            // 
            // chkAddNumber
            // 
            resources.ApplyResources(this.chkAddNumber, "chkAddNumber");
            this.chkAddNumber.Name = "chkAddNumber";
            this.chkAddNumber.UseVisualStyleBackColor = true;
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
            // btnImportOk
            // 
            resources.ApplyResources(this.btnImportOk, "btnImportOk");
            this.btnImportOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnImportOk.Name = "btnImportOk";
            this.btnImportOk.UseVisualStyleBackColor = true;
            // 
            // btnImportCancel
            // 
            resources.ApplyResources(this.btnImportCancel, "btnImportCancel");
            this.btnImportCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnImportCancel.Name = "btnImportCancel";
            this.btnImportCancel.UseVisualStyleBackColor = true;
            // 
            // frmFileImportDialog
            // 
            this.AcceptButton = this.btnImportOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnImportCancel;
            this.Controls.Add(this.btnImportCancel);
            this.Controls.Add(this.btnImportOk);
            this.Controls.Add(this.chkMotorolaS);
            this.Controls.Add(this.chkIntelHex);
            this.Controls.Add(this.chkAddNumber);
            this.Controls.Add(this.chkDelOrder);
            this.Controls.Add(this.chkDelExtension);
            this.Controls.Add(this.chkAutoType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFileImportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmFileImportDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox chkAutoType;
        private System.Windows.Forms.CheckBox chkDelExtension;
        private System.Windows.Forms.CheckBox chkDelOrder;
        private System.Windows.Forms.CheckBox chkAddNumber;
        private System.Windows.Forms.CheckBox chkIntelHex;
        private System.Windows.Forms.CheckBox chkMotorolaS;
        private System.Windows.Forms.Button btnImportOk;
        private System.Windows.Forms.Button btnImportCancel;
    }
}
