namespace D77Manager
{
    partial class frmChangeAddressDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmChangeAddressDialog));
            this.lblStart = new System.Windows.Forms.Label();
            this.txtStart = new System.Windows.Forms.TextBox();
            this.lblEnd = new System.Windows.Forms.Label();
            this.txtEnd = new System.Windows.Forms.TextBox();
            this.lblEntry = new System.Windows.Forms.Label();
            this.txtEntry = new System.Windows.Forms.TextBox();
            this.btnAddressOk = new System.Windows.Forms.Button();
            this.btnAddressCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblStart
            // 
            resources.ApplyResources(this.lblStart, "lblStart");
            this.lblStart.Name = "lblStart";
            // 
            // txtStart
            // 
            resources.ApplyResources(this.txtStart, "txtStart");
            this.txtStart.MaxLength = 4;
            this.txtStart.Name = "txtStart";
            this.txtStart.TextChanged += new System.EventHandler(this.txtStart_TextChanged);
            // 
            // lblEnd
            // 
            resources.ApplyResources(this.lblEnd, "lblEnd");
            this.lblEnd.Name = "lblEnd";
            // 
            // txtEnd
            // 
            resources.ApplyResources(this.txtEnd, "txtEnd");
            this.txtEnd.Name = "txtEnd";
            this.txtEnd.ReadOnly = true;
            this.txtEnd.TabStop = false;
            // 
            // lblEntry
            // 
            resources.ApplyResources(this.lblEntry, "lblEntry");
            this.lblEntry.Name = "lblEntry";
            // 
            // txtEntry
            // 
            resources.ApplyResources(this.txtEntry, "txtEntry");
            this.txtEntry.MaxLength = 4;
            this.txtEntry.Name = "txtEntry";
            this.txtEntry.TextChanged += new System.EventHandler(this.txtStart_TextChanged);
            // 
            // btnAddressOk
            // 
            resources.ApplyResources(this.btnAddressOk, "btnAddressOk");
            this.btnAddressOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAddressOk.Name = "btnAddressOk";
            this.btnAddressOk.UseVisualStyleBackColor = true;
            // 
            // btnAddressCancel
            // 
            resources.ApplyResources(this.btnAddressCancel, "btnAddressCancel");
            this.btnAddressCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAddressCancel.Name = "btnAddressCancel";
            this.btnAddressCancel.UseVisualStyleBackColor = true;
            // 
            // frmChangeAddressDialog
            // 
            this.AcceptButton = this.btnAddressOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnAddressCancel;
            this.Controls.Add(this.btnAddressCancel);
            this.Controls.Add(this.btnAddressOk);
            this.Controls.Add(this.txtEntry);
            this.Controls.Add(this.lblEntry);
            this.Controls.Add(this.txtEnd);
            this.Controls.Add(this.lblEnd);
            this.Controls.Add(this.txtStart);
            this.Controls.Add(this.lblStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChangeAddressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblStart;
        private System.Windows.Forms.TextBox txtStart;
        private System.Windows.Forms.Label lblEnd;
        private System.Windows.Forms.TextBox txtEnd;
        private System.Windows.Forms.Label lblEntry;
        private System.Windows.Forms.TextBox txtEntry;
        private System.Windows.Forms.Button btnAddressOk;
        private System.Windows.Forms.Button btnAddressCancel;
    }
}
