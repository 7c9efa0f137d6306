namespace D77Manager {
    partial class frmFilePropertyDialog {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFilePropertyDialog));
            this.tabFileProperty = new System.Windows.Forms.TabControl();
            this.tabFilePropertyGeneral = new System.Windows.Forms.TabPage();
            this.btnAttr = new System.Windows.Forms.Button();
            this.txtSize = new System.Windows.Forms.Label();
            this.lblSize = new System.Windows.Forms.Label();
            this.txtCluster = new System.Windows.Forms.Label();
            this.txtAttr = new System.Windows.Forms.Label();
            this.txtType = new System.Windows.Forms.Label();
            this.lblSep2 = new System.Windows.Forms.Label();
            this.lblSep1 = new System.Windows.Forms.Label();
            this.lblCluster = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.lblAttr = new System.Windows.Forms.Label();
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.tabFilePropertyDetail = new System.Windows.Forms.TabPage();
            this.lstvFileProperty = new System.Windows.Forms.ListView();
            this.btnFilePropertyOK = new System.Windows.Forms.Button();
            this.btnFilePropertyCancel = new System.Windows.Forms.Button();
            this.tabFileProperty.SuspendLayout();
            this.tabFilePropertyGeneral.SuspendLayout();
            this.tabFilePropertyDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabFileProperty
            // 
            this.tabFileProperty.Controls.Add(this.tabFilePropertyGeneral);
            this.tabFileProperty.Controls.Add(this.tabFilePropertyDetail);
            resources.ApplyResources(this.tabFileProperty, "tabFileProperty");
            this.tabFileProperty.Name = "tabFileProperty";
            this.tabFileProperty.SelectedIndex = 0;
            this.tabFileProperty.SelectedIndexChanged += new System.EventHandler(this.tabFileProperty_SelectedIndexChanged);
            // 
            // tabFilePropertyGeneral
            // 
            this.tabFilePropertyGeneral.Controls.Add(this.btnAttr);
            this.tabFilePropertyGeneral.Controls.Add(this.txtSize);
            this.tabFilePropertyGeneral.Controls.Add(this.lblSize);
            this.tabFilePropertyGeneral.Controls.Add(this.txtCluster);
            this.tabFilePropertyGeneral.Controls.Add(this.txtAttr);
            this.tabFilePropertyGeneral.Controls.Add(this.txtType);
            this.tabFilePropertyGeneral.Controls.Add(this.lblSep2);
            this.tabFilePropertyGeneral.Controls.Add(this.lblSep1);
            this.tabFilePropertyGeneral.Controls.Add(this.lblCluster);
            this.tabFilePropertyGeneral.Controls.Add(this.lblType);
            this.tabFilePropertyGeneral.Controls.Add(this.lblAttr);
            this.tabFilePropertyGeneral.Controls.Add(this.txtFileName);
            resources.ApplyResources(this.tabFilePropertyGeneral, "tabFilePropertyGeneral");
            this.tabFilePropertyGeneral.Name = "tabFilePropertyGeneral";
            this.tabFilePropertyGeneral.UseVisualStyleBackColor = true;
            // 
            // btnAttr
            // 
            resources.ApplyResources(this.btnAttr, "btnAttr");
            this.btnAttr.Name = "btnAttr";
            this.btnAttr.UseVisualStyleBackColor = true;
            this.btnAttr.Click += new System.EventHandler(this.btnAttr_Click);
            // 
            // txtSize
            // 
            resources.ApplyResources(this.txtSize, "txtSize");
            this.txtSize.Name = "txtSize";
            // 
            // lblSize
            // 
            resources.ApplyResources(this.lblSize, "lblSize");
            this.lblSize.Name = "lblSize";
            // 
            // txtCluster
            // 
            resources.ApplyResources(this.txtCluster, "txtCluster");
            this.txtCluster.Name = "txtCluster";
            // 
            // txtAttr
            // 
            resources.ApplyResources(this.txtAttr, "txtAttr");
            this.txtAttr.Name = "txtAttr";
            // 
            // txtType
            // 
            resources.ApplyResources(this.txtType, "txtType");
            this.txtType.Name = "txtType";
            // 
            // lblSep2
            // 
            this.lblSep2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblSep2, "lblSep2");
            this.lblSep2.Name = "lblSep2";
            // 
            // lblSep1
            // 
            this.lblSep1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblSep1, "lblSep1");
            this.lblSep1.Name = "lblSep1";
            // 
            // lblCluster
            // 
            resources.ApplyResources(this.lblCluster, "lblCluster");
            this.lblCluster.Name = "lblCluster";
            // 
            // lblType
            // 
            resources.ApplyResources(this.lblType, "lblType");
            this.lblType.Name = "lblType";
            // 
            // lblAttr
            // 
            resources.ApplyResources(this.lblAttr, "lblAttr");
            this.lblAttr.Name = "lblAttr";
            // 
            // txtFileName
            // 
            resources.ApplyResources(this.txtFileName, "txtFileName");
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.TextChanged += new System.EventHandler(this.txtFileName_TextChanged);
            // 
            // tabFilePropertyDetail
            // 
            this.tabFilePropertyDetail.Controls.Add(this.lstvFileProperty);
            resources.ApplyResources(this.tabFilePropertyDetail, "tabFilePropertyDetail");
            this.tabFilePropertyDetail.Name = "tabFilePropertyDetail";
            this.tabFilePropertyDetail.UseVisualStyleBackColor = true;
            // 
            // lstvFileProperty
            // 
            this.lstvFileProperty.FullRowSelect = true;
            this.lstvFileProperty.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstvFileProperty.HideSelection = false;
            resources.ApplyResources(this.lstvFileProperty, "lstvFileProperty");
            this.lstvFileProperty.Name = "lstvFileProperty";
            this.lstvFileProperty.UseCompatibleStateImageBehavior = false;
            this.lstvFileProperty.View = System.Windows.Forms.View.Details;
            // 
            // btnFilePropertyOK
            // 
            resources.ApplyResources(this.btnFilePropertyOK, "btnFilePropertyOK");
            this.btnFilePropertyOK.Name = "btnFilePropertyOK";
            this.btnFilePropertyOK.UseVisualStyleBackColor = true;
            this.btnFilePropertyOK.Click += new System.EventHandler(this.btnFilePropertyOK_Click);
            // 
            // btnFilePropertyCancel
            // 
            this.btnFilePropertyCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnFilePropertyCancel, "btnFilePropertyCancel");
            this.btnFilePropertyCancel.Name = "btnFilePropertyCancel";
            this.btnFilePropertyCancel.UseVisualStyleBackColor = true;
            // 
            // frmFilePropertyDialog
            // 
            this.AcceptButton = this.btnFilePropertyOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFilePropertyCancel;
            this.Controls.Add(this.btnFilePropertyCancel);
            this.Controls.Add(this.btnFilePropertyOK);
            this.Controls.Add(this.tabFileProperty);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFilePropertyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmFilePropertyDialog_Load);
            this.tabFileProperty.ResumeLayout(false);
            this.tabFilePropertyGeneral.ResumeLayout(false);
            this.tabFilePropertyGeneral.PerformLayout();
            this.tabFilePropertyDetail.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabFileProperty;
        private System.Windows.Forms.TabPage tabFilePropertyGeneral;
        private System.Windows.Forms.Label lblAttr;
        private System.Windows.Forms.TextBox txtFileName;
        private System.Windows.Forms.TabPage tabFilePropertyDetail;
        private System.Windows.Forms.ListView lstvFileProperty;
        private System.Windows.Forms.Button btnFilePropertyOK;
        private System.Windows.Forms.Button btnFilePropertyCancel;
        private System.Windows.Forms.Label txtCluster;
        private System.Windows.Forms.Label txtAttr;
        private System.Windows.Forms.Label txtType;
        private System.Windows.Forms.Label lblSep2;
        private System.Windows.Forms.Label lblSep1;
        private System.Windows.Forms.Label lblCluster;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Button btnAttr;
        private System.Windows.Forms.Label txtSize;
        private System.Windows.Forms.Label lblSize;
    }
}
