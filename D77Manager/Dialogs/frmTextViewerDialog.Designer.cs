namespace D77Manager
{
    partial class frmTextViewerDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTextViewerDialog));
            this.txtText = new System.Windows.Forms.TextBox();
            this.chkKanji = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // txtText
            // 
            resources.ApplyResources(this.txtText, "txtText");
            this.txtText.Name = "txtText";
            this.txtText.ReadOnly = true;
            this.txtText.WordWrap = false;
            // 
            // chkKanji
            // 
            resources.ApplyResources(this.chkKanji, "chkKanji");
            this.chkKanji.Name = "chkKanji";
            this.chkKanji.UseVisualStyleBackColor = true;
            this.chkKanji.CheckedChanged += new System.EventHandler(this.chkKanji_CheckedChanged);
            // 
            // frmTextViewerDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.chkKanji);
            this.Name = "frmTextViewerDialog";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmTextViewerDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtText;
        private System.Windows.Forms.CheckBox chkKanji;
    }
}
