namespace D77Manager
{
    partial class frmFormatDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFormatDialog));
            this.lblDiskName = new System.Windows.Forms.Label();
            this.txtDiskName = new System.Windows.Forms.TextBox();
            this.gbxMedia = new System.Windows.Forms.GroupBox();
            this.rdb144 = new System.Windows.Forms.RadioButton();
            this.rdb2HD = new System.Windows.Forms.RadioButton();
            this.rdb12 = new System.Windows.Forms.RadioButton();
            this.rdb720 = new System.Windows.Forms.RadioButton();
            this.rdb2DD = new System.Windows.Forms.RadioButton();
            this.rdb2D = new System.Windows.Forms.RadioButton();
            this.chkProtect = new System.Windows.Forms.CheckBox();
            this.gbxFormat = new System.Windows.Forms.GroupBox();
            this.rdbDos = new System.Windows.Forms.RadioButton();
            this.rdbFlex = new System.Windows.Forms.RadioButton();
            this.rdbUnformat = new System.Windows.Forms.RadioButton();
            this.rdbCpm = new System.Windows.Forms.RadioButton();
            this.rdbOs9 = new System.Windows.Forms.RadioButton();
            this.rdbFbasic = new System.Windows.Forms.RadioButton();
            this.btnFormatOk = new System.Windows.Forms.Button();
            this.btnFormatCancel = new System.Windows.Forms.Button();
            this.txtVolumeName = new System.Windows.Forms.TextBox();
            this.lblVolumeName = new System.Windows.Forms.Label();
            this.chkSysFBASICv3 = new System.Windows.Forms.CheckBox();
            this.gbxSystem = new System.Windows.Forms.GroupBox();
            this.btnSysFile = new System.Windows.Forms.Button();
            this.txtSysFile = new System.Windows.Forms.TextBox();
            this.lblSysSource = new System.Windows.Forms.Label();
            this.gbxMedia.SuspendLayout();
            this.gbxFormat.SuspendLayout();
            this.gbxSystem.SuspendLayout();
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
            this.txtDiskName.Name = "txtDiskName";
            // 
            // gbxMedia
            // 
            this.gbxMedia.Controls.Add(this.rdb144);
            this.gbxMedia.Controls.Add(this.rdb2HD);
            this.gbxMedia.Controls.Add(this.rdb12);
            this.gbxMedia.Controls.Add(this.rdb720);
            this.gbxMedia.Controls.Add(this.rdb2DD);
            this.gbxMedia.Controls.Add(this.rdb2D);
            resources.ApplyResources(this.gbxMedia, "gbxMedia");
            this.gbxMedia.Name = "gbxMedia";
            this.gbxMedia.TabStop = false;
            // 
            // rdb144
            // 
            resources.ApplyResources(this.rdb144, "rdb144");
            this.rdb144.Name = "rdb144";
            this.rdb144.UseVisualStyleBackColor = true;
            this.rdb144.CheckedChanged += new System.EventHandler(this.rdb144_CheckedChanged);
            // 
            // rdb2HD
            // 
            resources.ApplyResources(this.rdb2HD, "rdb2HD");
            this.rdb2HD.Name = "rdb2HD";
            this.rdb2HD.UseVisualStyleBackColor = true;
            this.rdb2HD.CheckedChanged += new System.EventHandler(this.rdb2HD_CheckedChanged);
            // 
            // rdb12
            // 
            resources.ApplyResources(this.rdb12, "rdb12");
            this.rdb12.Name = "rdb12";
            this.rdb12.UseVisualStyleBackColor = true;
            this.rdb12.CheckedChanged += new System.EventHandler(this.rdb12_CheckedChanged);
            // 
            // rdb720
            // 
            resources.ApplyResources(this.rdb720, "rdb720");
            this.rdb720.Name = "rdb720";
            this.rdb720.UseVisualStyleBackColor = true;
            this.rdb720.CheckedChanged += new System.EventHandler(this.rdb720_CheckedChanged);
            // 
            // rdb2DD
            // 
            resources.ApplyResources(this.rdb2DD, "rdb2DD");
            this.rdb2DD.Name = "rdb2DD";
            this.rdb2DD.UseVisualStyleBackColor = true;
            this.rdb2DD.CheckedChanged += new System.EventHandler(this.rdb2DD_CheckedChanged);
            // 
            // rdb2D
            // 
            resources.ApplyResources(this.rdb2D, "rdb2D");
            this.rdb2D.Checked = true;
            this.rdb2D.Name = "rdb2D";
            this.rdb2D.TabStop = true;
            this.rdb2D.UseVisualStyleBackColor = true;
            this.rdb2D.CheckedChanged += new System.EventHandler(this.rdb2D_CheckedChanged);
            // 
            // chkProtect
            // 
            resources.ApplyResources(this.chkProtect, "chkProtect");
            this.chkProtect.Name = "chkProtect";
            this.chkProtect.UseVisualStyleBackColor = true;
            // 
            // gbxFormat
            // 
            this.gbxFormat.Controls.Add(this.rdbDos);
            this.gbxFormat.Controls.Add(this.rdbFlex);
            this.gbxFormat.Controls.Add(this.rdbUnformat);
            this.gbxFormat.Controls.Add(this.rdbCpm);
            this.gbxFormat.Controls.Add(this.rdbOs9);
            this.gbxFormat.Controls.Add(this.rdbFbasic);
            resources.ApplyResources(this.gbxFormat, "gbxFormat");
            this.gbxFormat.Name = "gbxFormat";
            this.gbxFormat.TabStop = false;
            // 
            // rdbDos
            // 
            resources.ApplyResources(this.rdbDos, "rdbDos");
            this.rdbDos.Name = "rdbDos";
            this.rdbDos.TabStop = true;
            this.rdbDos.UseVisualStyleBackColor = true;
            this.rdbDos.CheckedChanged += new System.EventHandler(this.rdbDos_CheckedChanged);
            // 
            // rdbFlex
            // 
            resources.ApplyResources(this.rdbFlex, "rdbFlex");
            this.rdbFlex.Name = "rdbFlex";
            this.rdbFlex.TabStop = true;
            this.rdbFlex.UseVisualStyleBackColor = true;
            this.rdbFlex.CheckedChanged += new System.EventHandler(this.rdbFlex_CheckedChanged);
            // 
            // rdbUnformat
            // 
            resources.ApplyResources(this.rdbUnformat, "rdbUnformat");
            this.rdbUnformat.Name = "rdbUnformat";
            this.rdbUnformat.TabStop = true;
            this.rdbUnformat.UseVisualStyleBackColor = true;
            this.rdbUnformat.CheckedChanged += new System.EventHandler(this.rdbUnformat_CheckedChanged);
            // 
            // rdbCpm
            // 
            resources.ApplyResources(this.rdbCpm, "rdbCpm");
            this.rdbCpm.Name = "rdbCpm";
            this.rdbCpm.TabStop = true;
            this.rdbCpm.UseVisualStyleBackColor = true;
            this.rdbCpm.CheckedChanged += new System.EventHandler(this.rdbCpm_CheckedChanged);
            // 
            // rdbOs9
            // 
            resources.ApplyResources(this.rdbOs9, "rdbOs9");
            this.rdbOs9.Name = "rdbOs9";
            this.rdbOs9.TabStop = true;
            this.rdbOs9.UseVisualStyleBackColor = true;
            this.rdbOs9.CheckedChanged += new System.EventHandler(this.rdbOs9_CheckedChanged);
            // 
            // rdbFbasic
            // 
            resources.ApplyResources(this.rdbFbasic, "rdbFbasic");
            this.rdbFbasic.Name = "rdbFbasic";
            this.rdbFbasic.TabStop = true;
            this.rdbFbasic.UseVisualStyleBackColor = true;
            this.rdbFbasic.CheckedChanged += new System.EventHandler(this.rdbFbasic_CheckedChanged);
            // 
            // btnFormatOk
            // 
            resources.ApplyResources(this.btnFormatOk, "btnFormatOk");
            this.btnFormatOk.Name = "btnFormatOk";
            this.btnFormatOk.UseVisualStyleBackColor = true;
            this.btnFormatOk.Click += new System.EventHandler(this.btnFormatOk_Click);
            // 
            // btnFormatCancel
            // 
            resources.ApplyResources(this.btnFormatCancel, "btnFormatCancel");
            this.btnFormatCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnFormatCancel.Name = "btnFormatCancel";
            this.btnFormatCancel.UseVisualStyleBackColor = true;
            // 
            // txtVolumeName
            // 
            resources.ApplyResources(this.txtVolumeName, "txtVolumeName");
            this.txtVolumeName.Name = "txtVolumeName";
            // 
            // lblVolumeName
            // 
            resources.ApplyResources(this.lblVolumeName, "lblVolumeName");
            this.lblVolumeName.Name = "lblVolumeName";
            // 
            // chkSysFBASICv3
            // 
            resources.ApplyResources(this.chkSysFBASICv3, "chkSysFBASICv3");
            this.chkSysFBASICv3.Name = "chkSysFBASICv3";
            this.chkSysFBASICv3.UseVisualStyleBackColor = true;
            // 
            // gbxSystem
            // 
            this.gbxSystem.Controls.Add(this.btnSysFile);
            this.gbxSystem.Controls.Add(this.txtSysFile);
            this.gbxSystem.Controls.Add(this.lblSysSource);
            this.gbxSystem.Controls.Add(this.chkSysFBASICv3);
            resources.ApplyResources(this.gbxSystem, "gbxSystem");
            this.gbxSystem.Name = "gbxSystem";
            this.gbxSystem.TabStop = false;
            // 
            // btnSysFile
            // 
            resources.ApplyResources(this.btnSysFile, "btnSysFile");
            this.btnSysFile.Name = "btnSysFile";
            this.btnSysFile.UseVisualStyleBackColor = true;
            this.btnSysFile.Click += new System.EventHandler(this.btnSysFile_Click);
            // 
            // txtSysFile
            // 
            resources.ApplyResources(this.txtSysFile, "txtSysFile");
            this.txtSysFile.Name = "txtSysFile";
            // 
            // lblSysSource
            // 
            resources.ApplyResources(this.lblSysSource, "lblSysSource");
            this.lblSysSource.Name = "lblSysSource";
            // 
            // frmFormatDialog
            // 
            this.AcceptButton = this.btnFormatOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFormatCancel;
            this.Controls.Add(this.gbxSystem);
            this.Controls.Add(this.txtVolumeName);
            this.Controls.Add(this.lblVolumeName);
            this.Controls.Add(this.btnFormatCancel);
            this.Controls.Add(this.btnFormatOk);
            this.Controls.Add(this.gbxFormat);
            this.Controls.Add(this.chkProtect);
            this.Controls.Add(this.gbxMedia);
            this.Controls.Add(this.txtDiskName);
            this.Controls.Add(this.lblDiskName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFormatDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmFormatDialog_Load);
            this.gbxMedia.ResumeLayout(false);
            this.gbxMedia.PerformLayout();
            this.gbxFormat.ResumeLayout(false);
            this.gbxFormat.PerformLayout();
            this.gbxSystem.ResumeLayout(false);
            this.gbxSystem.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblDiskName;
        private System.Windows.Forms.TextBox txtDiskName;
        private System.Windows.Forms.GroupBox gbxMedia;
        private System.Windows.Forms.RadioButton rdb2DD;
        private System.Windows.Forms.RadioButton rdb2D;
        private System.Windows.Forms.CheckBox chkProtect;
        private System.Windows.Forms.GroupBox gbxFormat;
        private System.Windows.Forms.RadioButton rdbDos;
        private System.Windows.Forms.RadioButton rdbUnformat;
        private System.Windows.Forms.RadioButton rdbCpm;
        private System.Windows.Forms.RadioButton rdbOs9;
        private System.Windows.Forms.RadioButton rdbFbasic;
        private System.Windows.Forms.Button btnFormatOk;
        private System.Windows.Forms.Button btnFormatCancel;
        private System.Windows.Forms.RadioButton rdbFlex;
        private System.Windows.Forms.TextBox txtVolumeName;
        private System.Windows.Forms.Label lblVolumeName;
        private System.Windows.Forms.RadioButton rdb720;
        private System.Windows.Forms.CheckBox chkSysFBASICv3;
        private System.Windows.Forms.GroupBox gbxSystem;
        private System.Windows.Forms.Button btnSysFile;
        private System.Windows.Forms.TextBox txtSysFile;
        private System.Windows.Forms.Label lblSysSource;
        private System.Windows.Forms.RadioButton rdb12;
        private System.Windows.Forms.RadioButton rdb144;
        private System.Windows.Forms.RadioButton rdb2HD;
    }
}
