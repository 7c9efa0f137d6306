namespace D77Manager
{
	partial class frmBinaryViewerDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmBinaryViewerDialog));
			this.mnuBinary = new System.Windows.Forms.MenuStrip();
			this.mnuBinaryFile = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryFileSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuBinaryFileExit = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewer = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewIsKanji = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewerMemDump = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewAbsoluteAddr = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewerSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuBinaryViewSecor = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewerPrevious = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewerNext = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewerSep2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuBinaryViewerTop = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryViewerEnd = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryFind = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryFindFind = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryFindPrevious = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBinaryFindNext = new System.Windows.Forms.ToolStripMenuItem();
			this.stsBinary = new System.Windows.Forms.StatusStrip();
			this.stsBinaryMessage = new System.Windows.Forms.ToolStripStatusLabel();
			this.txtBinary = new System.Windows.Forms.TextBox();
			this.mnuBinary.SuspendLayout();
			this.stsBinary.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.mnuBinary, "mnuBinary");
			this.mnuBinary.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuBinaryFile,
            this.mnuBinaryViewer,
            this.mnuBinaryFind});
			this.mnuBinary.Name = "mnuBinary";
			// 
			// mnuBinaryFile
			// 
			resources.ApplyResources(this.mnuBinaryFile, "mnuBinaryFile");
			this.mnuBinaryFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuBinaryFileSaveAs,
            this.mnuBinaryFileSep1,
            this.mnuBinaryFileExit});
			this.mnuBinaryFile.Name = "mnuBinaryFile";
			// 
			// mnuBinaryFileSaveAs
			// 
			resources.ApplyResources(this.mnuBinaryFileSaveAs, "mnuBinaryFileSaveAs");
			this.mnuBinaryFileSaveAs.Name = "mnuBinaryFileSaveAs";
			this.mnuBinaryFileSaveAs.Click += new System.EventHandler(this.mnuBinaryFileSaveAs_Click);
			// 
			// mnuBinaryFileSep1
			// 
			resources.ApplyResources(this.mnuBinaryFileSep1, "mnuBinaryFileSep1");
			this.mnuBinaryFileSep1.Name = "mnuBinaryFileSep1";
			// 
			// mnuBinaryFileExit
			// 
			resources.ApplyResources(this.mnuBinaryFileExit, "mnuBinaryFileExit");
			this.mnuBinaryFileExit.Name = "mnuBinaryFileExit";
			this.mnuBinaryFileExit.Click += new System.EventHandler(this.mnuBinaryFileExit_Click);
			// 
			// mnuBinaryViewer
			// 
			resources.ApplyResources(this.mnuBinaryViewer, "mnuBinaryViewer");
			this.mnuBinaryViewer.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuBinaryViewIsKanji,
            this.mnuBinaryViewerMemDump,
            this.mnuBinaryViewAbsoluteAddr,
            this.mnuBinaryViewerSep1,
            this.mnuBinaryViewSecor,
            this.mnuBinaryViewerPrevious,
            this.mnuBinaryViewerNext,
            this.mnuBinaryViewerSep2,
            this.mnuBinaryViewerTop,
            this.mnuBinaryViewerEnd});
			this.mnuBinaryViewer.Name = "mnuBinaryViewer";
			// 
			// mnuBinaryViewIsKanji
			// 
			resources.ApplyResources(this.mnuBinaryViewIsKanji, "mnuBinaryViewIsKanji");
			this.mnuBinaryViewIsKanji.Name = "mnuBinaryViewIsKanji";
			this.mnuBinaryViewIsKanji.Click += new System.EventHandler(this.mnuBinaryViewIsKanji_Click);
			// 
			// mnuBinaryViewerMemDump
			// 
			resources.ApplyResources(this.mnuBinaryViewerMemDump, "mnuBinaryViewerMemDump");
			this.mnuBinaryViewerMemDump.Name = "mnuBinaryViewerMemDump";
			this.mnuBinaryViewerMemDump.Click += new System.EventHandler(this.mnuBinaryViewerMemDump_Click);
			// 
			// mnuBinaryViewAbsoluteAddr
			// 
			resources.ApplyResources(this.mnuBinaryViewAbsoluteAddr, "mnuBinaryViewAbsoluteAddr");
			this.mnuBinaryViewAbsoluteAddr.Name = "mnuBinaryViewAbsoluteAddr";
			this.mnuBinaryViewAbsoluteAddr.Click += new System.EventHandler(this.mnuBinaryViewAbsoluteAddr_Click);
			// 
			// mnuBinaryViewerSep1
			// 
			resources.ApplyResources(this.mnuBinaryViewerSep1, "mnuBinaryViewerSep1");
			this.mnuBinaryViewerSep1.Name = "mnuBinaryViewerSep1";
			// 
			// mnuBinaryViewSecor
			// 
			resources.ApplyResources(this.mnuBinaryViewSecor, "mnuBinaryViewSecor");
			this.mnuBinaryViewSecor.Name = "mnuBinaryViewSecor";
			this.mnuBinaryViewSecor.Click += new System.EventHandler(this.mnuBinaryViewSecor_Click);
			// 
			// mnuBinaryViewerPrevious
			// 
			resources.ApplyResources(this.mnuBinaryViewerPrevious, "mnuBinaryViewerPrevious");
			this.mnuBinaryViewerPrevious.Name = "mnuBinaryViewerPrevious";
			this.mnuBinaryViewerPrevious.Click += new System.EventHandler(this.mnuBinaryViewerPrevious_Click);
			// 
			// mnuBinaryViewerNext
			// 
			resources.ApplyResources(this.mnuBinaryViewerNext, "mnuBinaryViewerNext");
			this.mnuBinaryViewerNext.Name = "mnuBinaryViewerNext";
			this.mnuBinaryViewerNext.Click += new System.EventHandler(this.mnuBinaryViewerNext_Click);
			// 
			// mnuBinaryViewerSep2
			// 
			resources.ApplyResources(this.mnuBinaryViewerSep2, "mnuBinaryViewerSep2");
			this.mnuBinaryViewerSep2.Name = "mnuBinaryViewerSep2";
			// 
			// mnuBinaryViewerTop
			// 
			resources.ApplyResources(this.mnuBinaryViewerTop, "mnuBinaryViewerTop");
			this.mnuBinaryViewerTop.Name = "mnuBinaryViewerTop";
			this.mnuBinaryViewerTop.Click += new System.EventHandler(this.mnuBinaryViewerTop_Click);
			// 
			// mnuBinaryViewerEnd
			// 
			resources.ApplyResources(this.mnuBinaryViewerEnd, "mnuBinaryViewerEnd");
			this.mnuBinaryViewerEnd.Name = "mnuBinaryViewerEnd";
			this.mnuBinaryViewerEnd.Click += new System.EventHandler(this.mnuBinaryViewerEnd_Click);
			// 
			// mnuBinaryFind
			// 
			resources.ApplyResources(this.mnuBinaryFind, "mnuBinaryFind");
			this.mnuBinaryFind.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuBinaryFindFind,
            this.mnuBinaryFindPrevious,
            this.mnuBinaryFindNext});
			this.mnuBinaryFind.Name = "mnuBinaryFind";
			// 
			// mnuBinaryFindFind
			// 
			resources.ApplyResources(this.mnuBinaryFindFind, "mnuBinaryFindFind");
			this.mnuBinaryFindFind.Name = "mnuBinaryFindFind";
			this.mnuBinaryFindFind.Click += new System.EventHandler(this.mnuBinaryFindFind_Click);
			// 
			// mnuBinaryFindPrevious
			// 
			resources.ApplyResources(this.mnuBinaryFindPrevious, "mnuBinaryFindPrevious");
			this.mnuBinaryFindPrevious.Name = "mnuBinaryFindPrevious";
			this.mnuBinaryFindPrevious.Click += new System.EventHandler(this.mnuBinaryFindPrevious_Click);
			// 
			// mnuBinaryFindNext
			// 
			resources.ApplyResources(this.mnuBinaryFindNext, "mnuBinaryFindNext");
			this.mnuBinaryFindNext.Name = "mnuBinaryFindNext";
			this.mnuBinaryFindNext.Click += new System.EventHandler(this.mnuBinaryFindNext_Click);
			// 
			// stsBinary
			// 
			resources.ApplyResources(this.stsBinary, "stsBinary");
			this.stsBinary.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stsBinaryMessage});
			this.stsBinary.Name = "stsBinary";
			// 
			// stsBinaryMessage
			// 
			resources.ApplyResources(this.stsBinaryMessage, "stsBinaryMessage");
			this.stsBinaryMessage.Name = "stsBinaryMessage";
			// 
			// txtBinary
			// 
			resources.ApplyResources(this.txtBinary, "txtBinary");
			this.txtBinary.Name = "txtBinary";
			// 
			// frmBinaryViewerDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtBinary);
			this.Controls.Add(this.stsBinary);
			this.Controls.Add(this.mnuBinary);
			this.MainMenuStrip = this.mnuBinary;
			this.Name = "frmBinaryViewerDialog";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmBinaryViewerDialog_FormClosing);
			this.Load += new System.EventHandler(this.frmBinaryViewerDialog_Load);
			this.mnuBinary.ResumeLayout(false);
			this.mnuBinary.PerformLayout();
			this.stsBinary.ResumeLayout(false);
			this.stsBinary.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private System.Windows.Forms.MenuStrip mnuBinary;
		private System.Windows.Forms.StatusStrip stsBinary;
		private System.Windows.Forms.TextBox txtBinary;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryFile;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryFileSaveAs;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryFileExit;
		private System.Windows.Forms.ToolStripSeparator mnuBinaryFileSep1;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewer;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewSecor;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewerPrevious;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewerNext;
		private System.Windows.Forms.ToolStripStatusLabel stsBinaryMessage;
		private System.Windows.Forms.ToolStripSeparator mnuBinaryViewerSep1;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewerTop;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewerEnd;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryFind;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryFindFind;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryFindPrevious;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryFindNext;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewIsKanji;
		private System.Windows.Forms.ToolStripSeparator mnuBinaryViewerSep2;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewerMemDump;
		private System.Windows.Forms.ToolStripMenuItem mnuBinaryViewAbsoluteAddr;
	}
}
