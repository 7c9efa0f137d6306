namespace D77Manager
{
    partial class frmSelectSectorDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSelectSectorDialog));
            this.lblTrack = new System.Windows.Forms.Label();
            this.lblSide = new System.Windows.Forms.Label();
            this.cmbSide = new System.Windows.Forms.ComboBox();
            this.cmbSector = new System.Windows.Forms.ComboBox();
            this.lblSector = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.cmbTrack = new System.Windows.Forms.ComboBox();
            this.cmbSelectTSS = new System.Windows.Forms.ComboBox();
            this.lblCluster = new System.Windows.Forms.Label();
            this.txtCluster = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblTrack
            // 
            resources.ApplyResources(this.lblTrack, "lblTrack");
            this.lblTrack.Name = "lblTrack";
            // 
            // lblSide
            // 
            resources.ApplyResources(this.lblSide, "lblSide");
            this.lblSide.Name = "lblSide";
            // 
            // cmbSide
            // 
            this.cmbSide.FormattingEnabled = true;
            resources.ApplyResources(this.cmbSide, "cmbSide");
            this.cmbSide.Name = "cmbSide";
            // 
            // cmbSector
            // 
            this.cmbSector.FormattingEnabled = true;
            resources.ApplyResources(this.cmbSector, "cmbSector");
            this.cmbSector.Name = "cmbSector";
            // 
            // lblSector
            // 
            resources.ApplyResources(this.lblSector, "lblSector");
            this.lblSector.Name = "lblSector";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cmbTrack
            // 
            this.cmbTrack.AutoCompleteCustomSource.AddRange(new string[] {
            resources.GetString("cmbTrack.AutoCompleteCustomSource"),
            resources.GetString("cmbTrack.AutoCompleteCustomSource1")});
            this.cmbTrack.FormattingEnabled = true;
            resources.ApplyResources(this.cmbTrack, "cmbTrack");
            this.cmbTrack.Name = "cmbTrack";
            // 
            // cmbSelectTSS
            // 
            this.cmbSelectTSS.FormattingEnabled = true;
            resources.ApplyResources(this.cmbSelectTSS, "cmbSelectTSS");
            this.cmbSelectTSS.Name = "cmbSelectTSS";
            this.cmbSelectTSS.SelectionChangeCommitted += new System.EventHandler(this.cmbSelectTSS_SelectionChangeCommitted);
            // 
            // lblCluster
            // 
            resources.ApplyResources(this.lblCluster, "lblCluster");
            this.lblCluster.Name = "lblCluster";
            // 
            // txtCluster
            // 
            resources.ApplyResources(this.txtCluster, "txtCluster");
            this.txtCluster.Name = "txtCluster";
            this.txtCluster.TextChanged += new System.EventHandler(this.TxtCluster_TextChanged);
            this.txtCluster.Validated += new System.EventHandler(this.TxtCluster_Validated);
            // 
            // frmSelectSectorDialog
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtCluster);
            this.Controls.Add(this.lblCluster);
            this.Controls.Add(this.cmbSelectTSS);
            this.Controls.Add(this.cmbTrack);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cmbSector);
            this.Controls.Add(this.lblSector);
            this.Controls.Add(this.cmbSide);
            this.Controls.Add(this.lblSide);
            this.Controls.Add(this.lblTrack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSelectSectorDialog";
            this.Load += new System.EventHandler(this.frmSelectSectorDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblTrack;
        private System.Windows.Forms.Label lblSide;
        private System.Windows.Forms.ComboBox cmbSide;
        private System.Windows.Forms.ComboBox cmbSector;
        private System.Windows.Forms.Label lblSector;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ComboBox cmbTrack;
        private System.Windows.Forms.ComboBox cmbSelectTSS;
        private System.Windows.Forms.Label lblCluster;
        private System.Windows.Forms.TextBox txtCluster;
    }
}
