namespace D77Manager
{
    partial class frmSettingDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettingDialog));
            this.tabSetting = new System.Windows.Forms.TabControl();
            this.tabSettingGeneral = new System.Windows.Forms.TabPage();
            this.grpBackup = new System.Windows.Forms.GroupBox();
            this.cbxTempFile = new System.Windows.Forms.CheckBox();
            this.cbxBackup = new System.Windows.Forms.CheckBox();
            this.grpConfirm = new System.Windows.Forms.GroupBox();
            this.cbxOverwriteEditor = new System.Windows.Forms.CheckBox();
            this.cbxOverWrite = new System.Windows.Forms.CheckBox();
            this.grpView = new System.Windows.Forms.GroupBox();
            this.cbxOpenFileEditor = new System.Windows.Forms.CheckBox();
            this.cbxKanjiMode = new System.Windows.Forms.CheckBox();
            this.cbxBinaryMode = new System.Windows.Forms.CheckBox();
            this.cbxEnableV34code = new System.Windows.Forms.CheckBox();
            this.grpImport = new System.Windows.Forms.GroupBox();
            this.txtStartLine = new System.Windows.Forms.TextBox();
            this.lblIncLine = new System.Windows.Forms.Label();
            this.txtIncLine = new System.Windows.Forms.TextBox();
            this.lblStartLine = new System.Windows.Forms.Label();
            this.tabSettingFont = new System.Windows.Forms.TabPage();
            this.btnKanjiFont = new System.Windows.Forms.Button();
            this.btnBinaryFont = new System.Windows.Forms.Button();
            this.btnTextFont = new System.Windows.Forms.Button();
            this.btnMainFont = new System.Windows.Forms.Button();
            this.tabTool = new System.Windows.Forms.TabPage();
            this.grpBinaryEditor = new System.Windows.Forms.GroupBox();
            this.txtBinaryEditor = new System.Windows.Forms.TextBox();
            this.btnBinaryEditor = new System.Windows.Forms.Button();
            this.lblBinaryParameter = new System.Windows.Forms.Label();
            this.txtBinaryEditorParameter = new System.Windows.Forms.TextBox();
            this.grpTextEditor = new System.Windows.Forms.GroupBox();
            this.txtTextEditor = new System.Windows.Forms.TextBox();
            this.btnTextEditor = new System.Windows.Forms.Button();
            this.txtTextEditorParameter = new System.Windows.Forms.TextBox();
            this.lblTextParameter = new System.Windows.Forms.Label();
            this.btnSettingOK = new System.Windows.Forms.Button();
            this.btnSettingCancel = new System.Windows.Forms.Button();
            this.lblAttention = new System.Windows.Forms.Label();
            this.tabSetting.SuspendLayout();
            this.tabSettingGeneral.SuspendLayout();
            this.grpBackup.SuspendLayout();
            this.grpConfirm.SuspendLayout();
            this.grpView.SuspendLayout();
            this.grpImport.SuspendLayout();
            this.tabSettingFont.SuspendLayout();
            this.tabTool.SuspendLayout();
            this.grpBinaryEditor.SuspendLayout();
            this.grpTextEditor.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabSetting
            // 
            resources.ApplyResources(this.tabSetting, "tabSetting");
            this.tabSetting.Controls.Add(this.tabSettingGeneral);
            this.tabSetting.Controls.Add(this.tabSettingFont);
            this.tabSetting.Controls.Add(this.tabTool);
            this.tabSetting.Name = "tabSetting";
            this.tabSetting.SelectedIndex = 0;
            // 
            // tabSettingGeneral
            // 
            resources.ApplyResources(this.tabSettingGeneral, "tabSettingGeneral");
            this.tabSettingGeneral.Controls.Add(this.grpBackup);
            this.tabSettingGeneral.Controls.Add(this.grpConfirm);
            this.tabSettingGeneral.Controls.Add(this.grpView);
            this.tabSettingGeneral.Controls.Add(this.grpImport);
            this.tabSettingGeneral.Name = "tabSettingGeneral";
            this.tabSettingGeneral.UseVisualStyleBackColor = true;
            // 
            // grpBackup
            // 
            resources.ApplyResources(this.grpBackup, "grpBackup");
            this.grpBackup.Controls.Add(this.cbxTempFile);
            this.grpBackup.Controls.Add(this.cbxBackup);
            this.grpBackup.Name = "grpBackup";
            this.grpBackup.TabStop = false;
            // 
            // cbxTempFile
            // 
            resources.ApplyResources(this.cbxTempFile, "cbxTempFile");
            this.cbxTempFile.Name = "cbxTempFile";
            this.cbxTempFile.UseVisualStyleBackColor = true;
            // 
            // cbxBackup
            // 
            resources.ApplyResources(this.cbxBackup, "cbxBackup");
            this.cbxBackup.Name = "cbxBackup";
            this.cbxBackup.UseVisualStyleBackColor = true;
            // 
            // grpConfirm
            // 
            resources.ApplyResources(this.grpConfirm, "grpConfirm");
            this.grpConfirm.Controls.Add(this.cbxOverwriteEditor);
            this.grpConfirm.Controls.Add(this.cbxOverWrite);
            this.grpConfirm.Name = "grpConfirm";
            this.grpConfirm.TabStop = false;
            // 
            // cbxOverwriteEditor
            // 
            resources.ApplyResources(this.cbxOverwriteEditor, "cbxOverwriteEditor");
            this.cbxOverwriteEditor.Name = "cbxOverwriteEditor";
            this.cbxOverwriteEditor.UseVisualStyleBackColor = true;
            // 
            // cbxOverWrite
            // 
            resources.ApplyResources(this.cbxOverWrite, "cbxOverWrite");
            this.cbxOverWrite.Name = "cbxOverWrite";
            this.cbxOverWrite.UseVisualStyleBackColor = true;
            // 
            // grpView
            // 
            resources.ApplyResources(this.grpView, "grpView");
            this.grpView.Controls.Add(this.cbxOpenFileEditor);
            this.grpView.Controls.Add(this.cbxKanjiMode);
            this.grpView.Controls.Add(this.cbxBinaryMode);
            this.grpView.Controls.Add(this.cbxEnableV34code);
            this.grpView.Name = "grpView";
            this.grpView.TabStop = false;
            // 
            // cbxOpenFileEditor
            // 
            resources.ApplyResources(this.cbxOpenFileEditor, "cbxOpenFileEditor");
            this.cbxOpenFileEditor.Name = "cbxOpenFileEditor";
            this.cbxOpenFileEditor.UseVisualStyleBackColor = true;
            // 
            // cbxKanjiMode
            // 
            resources.ApplyResources(this.cbxKanjiMode, "cbxKanjiMode");
            this.cbxKanjiMode.Name = "cbxKanjiMode";
            this.cbxKanjiMode.UseVisualStyleBackColor = true;
            // 
            // cbxBinaryMode
            // 
            resources.ApplyResources(this.cbxBinaryMode, "cbxBinaryMode");
            this.cbxBinaryMode.Name = "cbxBinaryMode";
            this.cbxBinaryMode.UseVisualStyleBackColor = true;
            // 
            // cbxEnableV34code
            // 
            resources.ApplyResources(this.cbxEnableV34code, "cbxEnableV34code");
            this.cbxEnableV34code.Name = "cbxEnableV34code";
            this.cbxEnableV34code.UseVisualStyleBackColor = true;
            // 
            // grpImport
            // 
            resources.ApplyResources(this.grpImport, "grpImport");
            this.grpImport.Controls.Add(this.txtStartLine);
            this.grpImport.Controls.Add(this.lblIncLine);
            this.grpImport.Controls.Add(this.txtIncLine);
            this.grpImport.Controls.Add(this.lblStartLine);
            this.grpImport.Name = "grpImport";
            this.grpImport.TabStop = false;
            // 
            // txtStartLine
            // 
            resources.ApplyResources(this.txtStartLine, "txtStartLine");
            this.txtStartLine.Name = "txtStartLine";
            // 
            // lblIncLine
            // 
            resources.ApplyResources(this.lblIncLine, "lblIncLine");
            this.lblIncLine.Name = "lblIncLine";
            // 
            // txtIncLine
            // 
            resources.ApplyResources(this.txtIncLine, "txtIncLine");
            this.txtIncLine.Name = "txtIncLine";
            // 
            // lblStartLine
            // 
            resources.ApplyResources(this.lblStartLine, "lblStartLine");
            this.lblStartLine.Name = "lblStartLine";
            // 
            // tabSettingFont
            // 
            resources.ApplyResources(this.tabSettingFont, "tabSettingFont");
            this.tabSettingFont.Controls.Add(this.btnKanjiFont);
            this.tabSettingFont.Controls.Add(this.btnBinaryFont);
            this.tabSettingFont.Controls.Add(this.btnTextFont);
            this.tabSettingFont.Controls.Add(this.btnMainFont);
            this.tabSettingFont.Name = "tabSettingFont";
            this.tabSettingFont.UseVisualStyleBackColor = true;
            // 
            // btnKanjiFont
            // 
            resources.ApplyResources(this.btnKanjiFont, "btnKanjiFont");
            this.btnKanjiFont.Name = "btnKanjiFont";
            this.btnKanjiFont.UseVisualStyleBackColor = true;
            this.btnKanjiFont.Click += new System.EventHandler(this.btnKanjiFont_Click);
            // 
            // btnBinaryFont
            // 
            resources.ApplyResources(this.btnBinaryFont, "btnBinaryFont");
            this.btnBinaryFont.Name = "btnBinaryFont";
            this.btnBinaryFont.UseVisualStyleBackColor = true;
            this.btnBinaryFont.Click += new System.EventHandler(this.btnBinaryFont_Click);
            // 
            // btnTextFont
            // 
            resources.ApplyResources(this.btnTextFont, "btnTextFont");
            this.btnTextFont.Name = "btnTextFont";
            this.btnTextFont.UseVisualStyleBackColor = true;
            this.btnTextFont.Click += new System.EventHandler(this.btnTextFont_Click);
            // 
            // btnMainFont
            // 
            resources.ApplyResources(this.btnMainFont, "btnMainFont");
            this.btnMainFont.Name = "btnMainFont";
            this.btnMainFont.UseVisualStyleBackColor = true;
            this.btnMainFont.Click += new System.EventHandler(this.btnMainFont_Click);
            // 
            // tabTool
            // 
            resources.ApplyResources(this.tabTool, "tabTool");
            this.tabTool.Controls.Add(this.grpBinaryEditor);
            this.tabTool.Controls.Add(this.grpTextEditor);
            this.tabTool.Name = "tabTool";
            this.tabTool.UseVisualStyleBackColor = true;
            // 
            // grpBinaryEditor
            // 
            resources.ApplyResources(this.grpBinaryEditor, "grpBinaryEditor");
            this.grpBinaryEditor.Controls.Add(this.txtBinaryEditor);
            this.grpBinaryEditor.Controls.Add(this.btnBinaryEditor);
            this.grpBinaryEditor.Controls.Add(this.lblBinaryParameter);
            this.grpBinaryEditor.Controls.Add(this.txtBinaryEditorParameter);
            this.grpBinaryEditor.Name = "grpBinaryEditor";
            this.grpBinaryEditor.TabStop = false;
            // 
            // txtBinaryEditor
            // 
            resources.ApplyResources(this.txtBinaryEditor, "txtBinaryEditor");
            this.txtBinaryEditor.Name = "txtBinaryEditor";
            // 
            // btnBinaryEditor
            // 
            resources.ApplyResources(this.btnBinaryEditor, "btnBinaryEditor");
            this.btnBinaryEditor.Name = "btnBinaryEditor";
            this.btnBinaryEditor.UseVisualStyleBackColor = true;
            this.btnBinaryEditor.Click += new System.EventHandler(this.btnBinaryEditor_Click);
            // 
            // lblBinaryParameter
            // 
            resources.ApplyResources(this.lblBinaryParameter, "lblBinaryParameter");
            this.lblBinaryParameter.Name = "lblBinaryParameter";
            // 
            // txtBinaryEditorParameter
            // 
            resources.ApplyResources(this.txtBinaryEditorParameter, "txtBinaryEditorParameter");
            this.txtBinaryEditorParameter.Name = "txtBinaryEditorParameter";
            // 
            // grpTextEditor
            // 
            resources.ApplyResources(this.grpTextEditor, "grpTextEditor");
            this.grpTextEditor.Controls.Add(this.txtTextEditor);
            this.grpTextEditor.Controls.Add(this.btnTextEditor);
            this.grpTextEditor.Controls.Add(this.txtTextEditorParameter);
            this.grpTextEditor.Controls.Add(this.lblTextParameter);
            this.grpTextEditor.Name = "grpTextEditor";
            this.grpTextEditor.TabStop = false;
            // 
            // txtTextEditor
            // 
            resources.ApplyResources(this.txtTextEditor, "txtTextEditor");
            this.txtTextEditor.Name = "txtTextEditor";
            // 
            // btnTextEditor
            // 
            resources.ApplyResources(this.btnTextEditor, "btnTextEditor");
            this.btnTextEditor.Name = "btnTextEditor";
            this.btnTextEditor.UseVisualStyleBackColor = true;
            this.btnTextEditor.Click += new System.EventHandler(this.btnTextEditor_Click);
            // 
            // txtTextEditorParameter
            // 
            resources.ApplyResources(this.txtTextEditorParameter, "txtTextEditorParameter");
            this.txtTextEditorParameter.Name = "txtTextEditorParameter";
            // 
            // lblTextParameter
            // 
            resources.ApplyResources(this.lblTextParameter, "lblTextParameter");
            this.lblTextParameter.Name = "lblTextParameter";
            // 
            // btnSettingOK
            // 
            resources.ApplyResources(this.btnSettingOK, "btnSettingOK");
            this.btnSettingOK.Name = "btnSettingOK";
            this.btnSettingOK.UseVisualStyleBackColor = true;
            this.btnSettingOK.Click += new System.EventHandler(this.btnSettingOK_Click);
            // 
            // btnSettingCancel
            // 
            resources.ApplyResources(this.btnSettingCancel, "btnSettingCancel");
            this.btnSettingCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnSettingCancel.Name = "btnSettingCancel";
            this.btnSettingCancel.UseVisualStyleBackColor = true;
            // 
            // lblAttention
            // 
            resources.ApplyResources(this.lblAttention, "lblAttention");
            this.lblAttention.Name = "lblAttention";
            // 
            // frmSettingDialog
            // 
            this.AcceptButton = this.btnSettingOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnSettingCancel;
            this.Controls.Add(this.lblAttention);
            this.Controls.Add(this.btnSettingCancel);
            this.Controls.Add(this.btnSettingOK);
            this.Controls.Add(this.tabSetting);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmSettingDialog_Load);
            this.tabSetting.ResumeLayout(false);
            this.tabSettingGeneral.ResumeLayout(false);
            this.grpBackup.ResumeLayout(false);
            this.grpConfirm.ResumeLayout(false);
            this.grpConfirm.PerformLayout();
            this.grpView.ResumeLayout(false);
            this.grpView.PerformLayout();
            this.grpImport.ResumeLayout(false);
            this.grpImport.PerformLayout();
            this.tabSettingFont.ResumeLayout(false);
            this.tabTool.ResumeLayout(false);
            this.grpBinaryEditor.ResumeLayout(false);
            this.grpBinaryEditor.PerformLayout();
            this.grpTextEditor.ResumeLayout(false);
            this.grpTextEditor.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.TabControl tabSetting;
        private System.Windows.Forms.TabPage tabSettingFont;
        private System.Windows.Forms.TabPage tabSettingGeneral;
        private System.Windows.Forms.Button btnSettingOK;
        private System.Windows.Forms.Button btnSettingCancel;
        private System.Windows.Forms.Button btnBinaryFont;
        private System.Windows.Forms.Button btnTextFont;
        private System.Windows.Forms.Button btnMainFont;
        private System.Windows.Forms.Label lblAttention;
        private System.Windows.Forms.CheckBox cbxEnableV34code;
        private System.Windows.Forms.TextBox txtIncLine;
        private System.Windows.Forms.Label lblIncLine;
        private System.Windows.Forms.TextBox txtStartLine;
        private System.Windows.Forms.Label lblStartLine;
        private System.Windows.Forms.GroupBox grpView;
        private System.Windows.Forms.GroupBox grpImport;
        private System.Windows.Forms.GroupBox grpConfirm;
        private System.Windows.Forms.CheckBox cbxOverWrite;
        private System.Windows.Forms.CheckBox cbxBinaryMode;
        private System.Windows.Forms.CheckBox cbxKanjiMode;
        private System.Windows.Forms.Button btnKanjiFont;
        private System.Windows.Forms.GroupBox grpBackup;
        private System.Windows.Forms.CheckBox cbxBackup;
        private System.Windows.Forms.TabPage tabTool;
        private System.Windows.Forms.Label lblBinaryParameter;
        private System.Windows.Forms.TextBox txtBinaryEditorParameter;
        private System.Windows.Forms.Button btnBinaryEditor;
        private System.Windows.Forms.TextBox txtBinaryEditor;
        private System.Windows.Forms.Label lblTextParameter;
        private System.Windows.Forms.TextBox txtTextEditorParameter;
        private System.Windows.Forms.Button btnTextEditor;
        private System.Windows.Forms.TextBox txtTextEditor;
        private System.Windows.Forms.CheckBox cbxOverwriteEditor;
        private System.Windows.Forms.CheckBox cbxOpenFileEditor;
        private System.Windows.Forms.GroupBox grpBinaryEditor;
        private System.Windows.Forms.GroupBox grpTextEditor;
        private System.Windows.Forms.CheckBox cbxTempFile;
    }
}
