namespace D77Manager
{
  public partial class frmMain
  {

    #region Windows Form Designer generated code

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();

      // コンポーネント リソースを読み込む準備をします
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));

      this.spltMain = new System.Windows.Forms.SplitContainer();
      this.treeMain = new System.Windows.Forms.TreeView();
      this.ctxMainDisk = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ctxMainDiskAdd = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMainDiskCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskMove = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskSep2 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMainDiskRename = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskFormat = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskProtect = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskProtectOn = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskProtectOff = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskSep3 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMainDiskUp = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskDown = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskSep4 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMainDiskClose = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainDiskSep5 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMainDiskProperty = new System.Windows.Forms.ToolStripMenuItem();
      this.imgMainSmall = new System.Windows.Forms.ImageList(this.components);
      this.lstvMain = new System.Windows.Forms.ListView();
      this.ctxMainFile = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ctxMainFileOpen = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainFileSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMainFileCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainFileMove = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainFileDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainFileSep2 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMainFileRename = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainFileFormat = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainFileMake = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMainFileSep3 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMainFileProperty = new System.Windows.Forms.ToolStripMenuItem();
      this.imgMainLarge = new System.Windows.Forms.ImageList(this.components);
      this.mnuMain = new System.Windows.Forms.MenuStrip();
      this.mnuMainFile = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileNew = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileNewDisk = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileNewTape = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileOpen = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileReload = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileSave = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileClose = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainFileRecentFiles = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainFileSep2 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainFileExit = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEdit = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEditRename = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEditSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainEditCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEditMove = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEditDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEditMake = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEditSep2 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainEditConvFile = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEditChangeAddress = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainEditSep3 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainEditSelectAll = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainView = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewChange = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewChangeLarge = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewChangeSmall = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewChangeDetail = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSort = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSortName = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSortType = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSortSize = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSortUnsort = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSortSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainViewSortAscending = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSortDesending = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainViewText = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewBinary = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainViewSep2 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainViewProperty = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainDisk = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainDiskAdd = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainDiskFormat = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainDiskProtect = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainDiskProtectOn = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainDiskProtectOff = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainDiskSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainDiskUp = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainDiskDown = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainTool = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainToolTextEditor = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainToolBinaryEditor = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainToolDiskEditor = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainImport = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainImportDisk = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainImportFile = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainExport = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainExportDisk = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainExportFile = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainOther = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainOtherEnvironment = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainOtherSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuMainOtherHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuMainOtherVersion = new System.Windows.Forms.ToolStripMenuItem();
      this.stsMain = new System.Windows.Forms.StatusStrip();
      this.stsMainDiskInfo = new System.Windows.Forms.ToolStripStatusLabel();
      this.stsMainDirectoryInfo = new System.Windows.Forms.ToolStripStatusLabel();
      this.stsMainFileInfo = new System.Windows.Forms.ToolStripStatusLabel();
      this.stsMainMessage = new System.Windows.Forms.ToolStripStatusLabel();
      this.tlsMain = new System.Windows.Forms.ToolStrip();
      this.tlsMainNew = new System.Windows.Forms.ToolStripSplitButton();
      this.tlsMainNewDisk = new System.Windows.Forms.ToolStripMenuItem();
      this.tlsMainNewTape = new System.Windows.Forms.ToolStripMenuItem();
      this.tlsMainOpen = new System.Windows.Forms.ToolStripButton();
      this.tlsMainReload = new System.Windows.Forms.ToolStripButton();
      this.tlsMainSave = new System.Windows.Forms.ToolStripButton();
      this.tlsMainSep_1 = new System.Windows.Forms.ToolStripSeparator();
      this.tlsMainCopy = new System.Windows.Forms.ToolStripButton();
      this.tlsMainMove = new System.Windows.Forms.ToolStripButton();
      this.tlsMainDelete = new System.Windows.Forms.ToolStripButton();
      this.tlsMainSep_2 = new System.Windows.Forms.ToolStripSeparator();
      this.tlsMainTextView = new System.Windows.Forms.ToolStripButton();
      this.tlsMainDumpView = new System.Windows.Forms.ToolStripButton();
      this.tlsMainSep_3 = new System.Windows.Forms.ToolStripSeparator();
      this.tlsMainDiskImport = new System.Windows.Forms.ToolStripButton();
      this.tlsMainFileImport = new System.Windows.Forms.ToolStripButton();
      this.tlsMainSep_4 = new System.Windows.Forms.ToolStripSeparator();
      this.tlsMainDiskExport = new System.Windows.Forms.ToolStripButton();
      this.tlsMainFileExport = new System.Windows.Forms.ToolStripButton();
      ((System.ComponentModel.ISupportInitialize)(this.spltMain)).BeginInit();
      this.spltMain.Panel1.SuspendLayout();
      this.spltMain.Panel2.SuspendLayout();
      this.spltMain.SuspendLayout();
      this.ctxMainDisk.SuspendLayout();
      this.ctxMainFile.SuspendLayout();
      this.mnuMain.SuspendLayout();
      this.stsMain.SuspendLayout();
      this.tlsMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // spltMain
      // 
      resources.ApplyResources(this.spltMain, "spltMain");
      this.spltMain.Name = "spltMain";
      // 
      // spltMain.Panel1
      // 
      this.spltMain.Panel1.Controls.Add(this.treeMain);
      // 
      // spltMain.Panel2
      // 
      this.spltMain.Panel2.Controls.Add(this.lstvMain);
      // 
      // treeMain
      // 
      this.treeMain.AllowDrop = true;
      this.treeMain.ContextMenuStrip = this.ctxMainDisk;
      resources.ApplyResources(this.treeMain, "treeMain");
      this.treeMain.HideSelection = false;
      this.treeMain.ImageList = this.imgMainSmall;
      this.treeMain.Name = "treeMain";
      this.treeMain.StateImageList = this.imgMainSmall;
      this.treeMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeMain_AfterSelect);
      this.treeMain.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeMain_DragDrop);
      this.treeMain.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeMain_DragEnter);
      this.treeMain.DoubleClick += new System.EventHandler(this.treeMain_DoubleClick);
      this.treeMain.Enter += new System.EventHandler(this.treeMain_Enter);
      this.treeMain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeMain_KeyDown);
      // 
      // ctxMainDisk
      // 
      this.ctxMainDisk.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMainDiskAdd,
            this.ctxMainDiskSep1,
            this.ctxMainDiskCopy,
            this.ctxMainDiskMove,
            this.ctxMainDiskDelete,
            this.ctxMainDiskSep2,
            this.ctxMainDiskRename,
            this.ctxMainDiskFormat,
            this.ctxMainDiskProtect,
            this.ctxMainDiskSep3,
            this.ctxMainDiskUp,
            this.ctxMainDiskDown,
            this.ctxMainDiskSep4,
            this.ctxMainDiskClose,
            this.ctxMainDiskSep5,
            this.ctxMainDiskProperty});
      this.ctxMainDisk.Name = "ctxMainDisk";
      resources.ApplyResources(this.ctxMainDisk, "ctxMainDisk");
      // 
      // ctxMainDiskAdd
      // 
      this.ctxMainDiskAdd.Name = "ctxMainDiskAdd";
      resources.ApplyResources(this.ctxMainDiskAdd, "ctxMainDiskAdd");
      this.ctxMainDiskAdd.Click += new System.EventHandler(this.ctxMainDiskAdd_Click);
      // 
      // ctxMainDiskSep1
      // 
      this.ctxMainDiskSep1.Name = "ctxMainDiskSep1";
      resources.ApplyResources(this.ctxMainDiskSep1, "ctxMainDiskSep1");
      // 
      // ctxMainDiskCopy
      // 
      this.ctxMainDiskCopy.Name = "ctxMainDiskCopy";
      resources.ApplyResources(this.ctxMainDiskCopy, "ctxMainDiskCopy");
      this.ctxMainDiskCopy.Click += new System.EventHandler(this.ctxMainDiskCopy_Click);
      // 
      // ctxMainDiskMove
      // 
      this.ctxMainDiskMove.Name = "ctxMainDiskMove";
      resources.ApplyResources(this.ctxMainDiskMove, "ctxMainDiskMove");
      this.ctxMainDiskMove.Click += new System.EventHandler(this.ctxMainDiskMove_Click);
      // 
      // ctxMainDiskDelete
      // 
      this.ctxMainDiskDelete.Name = "ctxMainDiskDelete";
      resources.ApplyResources(this.ctxMainDiskDelete, "ctxMainDiskDelete");
      this.ctxMainDiskDelete.Click += new System.EventHandler(this.ctxMainDiskDelete_Click);
      // 
      // ctxMainDiskSep2
      // 
      this.ctxMainDiskSep2.Name = "ctxMainDiskSep2";
      resources.ApplyResources(this.ctxMainDiskSep2, "ctxMainDiskSep2");
      // 
      // ctxMainDiskRename
      // 
      this.ctxMainDiskRename.Name = "ctxMainDiskRename";
      resources.ApplyResources(this.ctxMainDiskRename, "ctxMainDiskRename");
      this.ctxMainDiskRename.Click += new System.EventHandler(this.ctxMainDiskRename_Click);
      // 
      // ctxMainDiskFormat
      // 
      this.ctxMainDiskFormat.Name = "ctxMainDiskFormat";
      resources.ApplyResources(this.ctxMainDiskFormat, "ctxMainDiskFormat");
      this.ctxMainDiskFormat.Click += new System.EventHandler(this.ctxMainDiskFormat_Click);
      // 
      // ctxMainDiskProtect
      // 
      this.ctxMainDiskProtect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMainDiskProtectOn,
            this.ctxMainDiskProtectOff});
      this.ctxMainDiskProtect.Name = "ctxMainDiskProtect";
      resources.ApplyResources(this.ctxMainDiskProtect, "ctxMainDiskProtect");
      // 
      // ctxMainDiskProtectOn
      // 
      this.ctxMainDiskProtectOn.Name = "ctxMainDiskProtectOn";
      resources.ApplyResources(this.ctxMainDiskProtectOn, "ctxMainDiskProtectOn");
      this.ctxMainDiskProtectOn.Click += new System.EventHandler(this.ctxMainDiskProtectOn_Click);
      // 
      // ctxMainDiskProtectOff
      // 
      this.ctxMainDiskProtectOff.Checked = true;
      this.ctxMainDiskProtectOff.CheckState = System.Windows.Forms.CheckState.Checked;
      this.ctxMainDiskProtectOff.Name = "ctxMainDiskProtectOff";
      resources.ApplyResources(this.ctxMainDiskProtectOff, "ctxMainDiskProtectOff");
      this.ctxMainDiskProtectOff.Click += new System.EventHandler(this.ctxMainDiskProtectOff_Click);
      // 
      // ctxMainDiskSep3
      // 
      this.ctxMainDiskSep3.Name = "ctxMainDiskSep3";
      resources.ApplyResources(this.ctxMainDiskSep3, "ctxMainDiskSep3");
      // 
      // ctxMainDiskUp
      // 
      this.ctxMainDiskUp.Name = "ctxMainDiskUp";
      resources.ApplyResources(this.ctxMainDiskUp, "ctxMainDiskUp");
      this.ctxMainDiskUp.Click += new System.EventHandler(this.ctxMainDiskUp_Click);
      // 
      // ctxMainDiskDown
      // 
      this.ctxMainDiskDown.Name = "ctxMainDiskDown";
      resources.ApplyResources(this.ctxMainDiskDown, "ctxMainDiskDown");
      this.ctxMainDiskDown.Click += new System.EventHandler(this.ctxMainDiskDown_Click);
      // 
      // ctxMainDiskSep4
      // 
      this.ctxMainDiskSep4.Name = "ctxMainDiskSep4";
      resources.ApplyResources(this.ctxMainDiskSep4, "ctxMainDiskSep4");
      // 
      // ctxMainDiskClose
      // 
      this.ctxMainDiskClose.Name = "ctxMainDiskClose";
      resources.ApplyResources(this.ctxMainDiskClose, "ctxMainDiskClose");
      this.ctxMainDiskClose.Click += new System.EventHandler(this.ctxMainDiskClose_Click);
      // 
      // ctxMainDiskSep5
      // 
      this.ctxMainDiskSep5.Name = "ctxMainDiskSep5";
      resources.ApplyResources(this.ctxMainDiskSep5, "ctxMainDiskSep5");
      // 
      // ctxMainDiskProperty
      // 
      this.ctxMainDiskProperty.Name = "ctxMainDiskProperty";
      resources.ApplyResources(this.ctxMainDiskProperty, "ctxMainDiskProperty");
      this.ctxMainDiskProperty.Click += new System.EventHandler(this.ctxMainDiskProperty_Click);
      // 
      // imgMainSmall
      // 
      this.imgMainSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgMainSmall.ImageStream")));
      this.imgMainSmall.TransparentColor = System.Drawing.Color.Transparent;
      this.imgMainSmall.Images.SetKeyName(0x0, "disk16.png");
      this.imgMainSmall.Images.SetKeyName(0x1, "fbasic16.png");
      this.imgMainSmall.Images.SetKeyName(0x2, "os916.png");
      this.imgMainSmall.Images.SetKeyName(0x3, "cpm16.png");
      this.imgMainSmall.Images.SetKeyName(0x4, "unknown16.png");
      this.imgMainSmall.Images.SetKeyName(0x5, "unformat16.png");
      this.imgMainSmall.Images.SetKeyName(0x6, "Folder16.png");
      this.imgMainSmall.Images.SetKeyName(0x7, "GoToParentFolder16.png");
      this.imgMainSmall.Images.SetKeyName(0x8, "file16.png");
      this.imgMainSmall.Images.SetKeyName(0x9, "broken16.png");
      this.imgMainSmall.Images.SetKeyName(0xA, "txt16.png");
      this.imgMainSmall.Images.SetKeyName(0xB, "bin16.png");
      this.imgMainSmall.Images.SetKeyName(0xC, "cmd16.png");
      this.imgMainSmall.Images.SetKeyName(0xD, "basb16.png");
      this.imgMainSmall.Images.SetKeyName(0xE, "basa16.png");
      this.imgMainSmall.Images.SetKeyName(0xF, "asc16.png");
      this.imgMainSmall.Images.SetKeyName(0x10, "mac16.png");
      this.imgMainSmall.Images.SetKeyName(0x11, "rnd16.png");
      this.imgMainSmall.Images.SetKeyName(0x12, "flex16.png");
      this.imgMainSmall.Images.SetKeyName(0x13, "dos16.png");
      this.imgMainSmall.Images.SetKeyName(0x14, "partition16.png");
      this.imgMainSmall.Images.SetKeyName(0x15, "partition16.png");
      this.imgMainSmall.Images.SetKeyName(0x16, "hdd16.png");
      // 
      // lstvMain
      // 
      this.lstvMain.AllowDrop = true;
      this.lstvMain.ContextMenuStrip = this.ctxMainFile;
      resources.ApplyResources(this.lstvMain, "lstvMain");
      this.lstvMain.FullRowSelect = true;
      this.lstvMain.HideSelection = false;
      this.lstvMain.LargeImageList = this.imgMainLarge;
      this.lstvMain.Name = "lstvMain";
      this.lstvMain.SmallImageList = this.imgMainSmall;
      this.lstvMain.UseCompatibleStateImageBehavior = false;
      this.lstvMain.View = System.Windows.Forms.View.Details;
      this.lstvMain.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstvMain_ColumnClick);
      this.lstvMain.SelectedIndexChanged += new System.EventHandler(this.lstvMain_SelectedIndexChanged);
      this.lstvMain.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstvMain_DragDrop);
      this.lstvMain.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstvMain_DragEnter);
      this.lstvMain.Enter += new System.EventHandler(this.lstvMain_Enter);
      this.lstvMain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstvMain_KeyDown);
      this.lstvMain.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstvMain_MouseDoubleClick);
      // 
      // ctxMainFile
      // 
      this.ctxMainFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMainFileOpen,
            this.ctxMainFileSep1,
            this.ctxMainFileCopy,
            this.ctxMainFileMove,
            this.ctxMainFileDelete,
            this.ctxMainFileSep2,
            this.ctxMainFileRename,
            this.ctxMainFileFormat,
            this.ctxMainFileMake,
            this.ctxMainFileSep3,
            this.ctxMainFileProperty});
      this.ctxMainFile.Name = "ctxMainFile";
      resources.ApplyResources(this.ctxMainFile, "ctxMainFile");
      // 
      // ctxMainFileOpen
      // 
      this.ctxMainFileOpen.Name = "ctxMainFileOpen";
      resources.ApplyResources(this.ctxMainFileOpen, "ctxMainFileOpen");
      this.ctxMainFileOpen.Click += new System.EventHandler(this.ctxMainFileOpen_Click);
      // 
      // ctxMainFileSep1
      // 
      this.ctxMainFileSep1.Name = "ctxMainFileSep1";
      resources.ApplyResources(this.ctxMainFileSep1, "ctxMainFileSep1");
      // 
      // ctxMainFileCopy
      // 
      this.ctxMainFileCopy.Name = "ctxMainFileCopy";
      resources.ApplyResources(this.ctxMainFileCopy, "ctxMainFileCopy");
      this.ctxMainFileCopy.Click += new System.EventHandler(this.ctxMainFileCopy_Click);
      // 
      // ctxMainFileMove
      // 
      this.ctxMainFileMove.Name = "ctxMainFileMove";
      resources.ApplyResources(this.ctxMainFileMove, "ctxMainFileMove");
      this.ctxMainFileMove.Click += new System.EventHandler(this.ctxMainFileMove_Click);
      // 
      // ctxMainFileDelete
      // 
      this.ctxMainFileDelete.Name = "ctxMainFileDelete";
      resources.ApplyResources(this.ctxMainFileDelete, "ctxMainFileDelete");
      this.ctxMainFileDelete.Click += new System.EventHandler(this.ctxMainFileDelete_Click);
      // 
      // ctxMainFileSep2
      // 
      this.ctxMainFileSep2.Name = "ctxMainFileSep2";
      resources.ApplyResources(this.ctxMainFileSep2, "ctxMainFileSep2");
      // 
      // ctxMainFileRename
      // 
      this.ctxMainFileRename.Name = "ctxMainFileRename";
      resources.ApplyResources(this.ctxMainFileRename, "ctxMainFileRename");
      this.ctxMainFileRename.Click += new System.EventHandler(this.ctxMainFileRename_Click);
      // 
      // ctxMainFileFormat
      // 
      this.ctxMainFileFormat.Name = "ctxMainFileFormat";
      resources.ApplyResources(this.ctxMainFileFormat, "ctxMainFileFormat");
      this.ctxMainFileFormat.Click += new System.EventHandler(this.ctxMainFileFormat_Click);
      // 
      // ctxMainFileMake
      // 
      this.ctxMainFileMake.Name = "ctxMainFileMake";
      resources.ApplyResources(this.ctxMainFileMake, "ctxMainFileMake");
      this.ctxMainFileMake.Click += new System.EventHandler(this.ctxMainFileMake_Click);
      // 
      // ctxMainFileSep3
      // 
      this.ctxMainFileSep3.Name = "ctxMainFileSep3";
      resources.ApplyResources(this.ctxMainFileSep3, "ctxMainFileSep3");
      // 
      // ctxMainFileProperty
      // 
      this.ctxMainFileProperty.Name = "ctxMainFileProperty";
      resources.ApplyResources(this.ctxMainFileProperty, "ctxMainFileProperty");
      this.ctxMainFileProperty.Click += new System.EventHandler(this.ctxMainFileProperty_Click);
      // 
      // imgMainLarge
      // 
      this.imgMainLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgMainLarge.ImageStream")));
      this.imgMainLarge.TransparentColor = System.Drawing.Color.Transparent;
      this.imgMainLarge.Images.SetKeyName(0x0, "disk32.png");
      this.imgMainLarge.Images.SetKeyName(0x1, "fbasic32.png");
      this.imgMainLarge.Images.SetKeyName(0x2, "os932.png");
      this.imgMainLarge.Images.SetKeyName(0x3, "cpm32.png");
      this.imgMainLarge.Images.SetKeyName(0x4, "unknown32.png");
      this.imgMainLarge.Images.SetKeyName(0x5, "unformat32.png");
      this.imgMainLarge.Images.SetKeyName(0x6, "Folder32.png");
      this.imgMainLarge.Images.SetKeyName(0x7, "GoToParentFolder32.png");
      this.imgMainLarge.Images.SetKeyName(0x8, "file32.png");
      this.imgMainLarge.Images.SetKeyName(0x9, "broken32.png");
      this.imgMainLarge.Images.SetKeyName(0xA, "txt32.png");
      this.imgMainLarge.Images.SetKeyName(0xB, "bin32.png");
      this.imgMainLarge.Images.SetKeyName(0xC, "cmd32.png");
      this.imgMainLarge.Images.SetKeyName(0xD, "basb32.png");
      this.imgMainLarge.Images.SetKeyName(0xE, "basa32.png");
      this.imgMainLarge.Images.SetKeyName(0xF, "asc32.png");
      this.imgMainLarge.Images.SetKeyName(0x10, "mac32.png");
      this.imgMainLarge.Images.SetKeyName(0x11, "rnd32.png");
      this.imgMainLarge.Images.SetKeyName(0x12, "flex32.png");
      this.imgMainLarge.Images.SetKeyName(0x13, "dos32.png");
      this.imgMainLarge.Images.SetKeyName(0x14, "partition32.png");
      // 
      // mnuMain
      // 
      this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainFile,
            this.mnuMainEdit,
            this.mnuMainView,
            this.mnuMainDisk,
            this.mnuMainTool,
            this.mnuMainImport,
            this.mnuMainExport,
            this.mnuMainOther});
      resources.ApplyResources(this.mnuMain, "mnuMain");
      this.mnuMain.Name = "mnuMain";
      // 
      // mnuMainFile
      // 
      this.mnuMainFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainFileNew,
            this.mnuMainFileOpen,
            this.mnuMainFileReload,
            this.mnuMainFileSave,
            this.mnuMainFileSaveAs,
            this.mnuMainFileClose,
            this.mnuMainFileSep1,
            this.mnuMainFileRecentFiles,
            this.mnuMainFileSep2,
            this.mnuMainFileExit});
      this.mnuMainFile.Name = "mnuMainFile";
      resources.ApplyResources(this.mnuMainFile, "mnuMainFile");
      // 
      // mnuMainFileNew
      // 
      this.mnuMainFileNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainFileNewDisk,
            this.mnuMainFileNewTape});
      this.mnuMainFileNew.Name = "mnuMainFileNew";
      resources.ApplyResources(this.mnuMainFileNew, "mnuMainFileNew");
      // 
      // mnuMainFileNewDisk
      // 
      this.mnuMainFileNewDisk.Name = "mnuMainFileNewDisk";
      resources.ApplyResources(this.mnuMainFileNewDisk, "mnuMainFileNewDisk");
      this.mnuMainFileNewDisk.Click += new System.EventHandler(this.mnuMainFileNewDisk_Click);
      // 
      // mnuMainFileNewTape
      // 
      this.mnuMainFileNewTape.Name = "mnuMainFileNewTape";
      resources.ApplyResources(this.mnuMainFileNewTape, "mnuMainFileNewTape");
      this.mnuMainFileNewTape.Click += new System.EventHandler(this.mnuMainFileNewTape_Click);
      // 
      // mnuMainFileOpen
      // 
      this.mnuMainFileOpen.Name = "mnuMainFileOpen";
      resources.ApplyResources(this.mnuMainFileOpen, "mnuMainFileOpen");
      this.mnuMainFileOpen.Click += new System.EventHandler(this.mnuMainFileOpen_Click);
      // 
      // mnuMainFileReload
      // 
      this.mnuMainFileReload.Name = "mnuMainFileReload";
      resources.ApplyResources(this.mnuMainFileReload, "mnuMainFileReload");
      this.mnuMainFileReload.Click += new System.EventHandler(this.mnuMainFileReload_Click);
      // 
      // mnuMainFileSave
      // 
      this.mnuMainFileSave.Name = "mnuMainFileSave";
      resources.ApplyResources(this.mnuMainFileSave, "mnuMainFileSave");
      this.mnuMainFileSave.Click += new System.EventHandler(this.mnuMainFileSave_Click);
      // 
      // mnuMainFileSaveAs
      // 
      this.mnuMainFileSaveAs.Name = "mnuMainFileSaveAs";
      resources.ApplyResources(this.mnuMainFileSaveAs, "mnuMainFileSaveAs");
      this.mnuMainFileSaveAs.Click += new System.EventHandler(this.mnuMainFileSaveAs_Click);
      // 
      // mnuMainFileClose
      // 
      this.mnuMainFileClose.Name = "mnuMainFileClose";
      resources.ApplyResources(this.mnuMainFileClose, "mnuMainFileClose");
      this.mnuMainFileClose.Click += new System.EventHandler(this.mnuMainFileClose_Click);
      // 
      // mnuMainFileSep1
      // 
      this.mnuMainFileSep1.Name = "mnuMainFileSep1";
      resources.ApplyResources(this.mnuMainFileSep1, "mnuMainFileSep1");
      // 
      // mnuMainFileRecentFiles
      // 
      this.mnuMainFileRecentFiles.Name = "mnuMainFileRecentFiles";
      resources.ApplyResources(this.mnuMainFileRecentFiles, "mnuMainFileRecentFiles");
      // 
      // mnuMainFileSep2
      // 
      this.mnuMainFileSep2.Name = "mnuMainFileSep2";
      resources.ApplyResources(this.mnuMainFileSep2, "mnuMainFileSep2");
      // 
      // mnuMainFileExit
      // 
      this.mnuMainFileExit.Name = "mnuMainFileExit";
      resources.ApplyResources(this.mnuMainFileExit, "mnuMainFileExit");
      this.mnuMainFileExit.Click += new System.EventHandler(this.mnuMainFileExit_Click);
      // 
      // mnuMainEdit
      // 
      this.mnuMainEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainEditCopy,
            this.mnuMainEditMove,
            this.mnuMainEditDelete,
            this.mnuMainEditSep1,
            this.mnuMainEditRename,
            this.mnuMainEditMake,
            this.mnuMainEditSep2,
            this.mnuMainEditConvFile,
            this.mnuMainEditChangeAddress,
            this.mnuMainEditSep3,
            this.mnuMainEditSelectAll});
      this.mnuMainEdit.Name = "mnuMainEdit";
      resources.ApplyResources(this.mnuMainEdit, "mnuMainEdit");
      // 
      // mnuMainEditRename
      // 
      this.mnuMainEditRename.Name = "mnuMainEditRename";
      resources.ApplyResources(this.mnuMainEditRename, "mnuMainEditRename");
      this.mnuMainEditRename.Click += new System.EventHandler(this.mnuMainEditRename_Click);
      // 
      // mnuMainEditSep1
      // 
      this.mnuMainEditSep1.Name = "mnuMainEditSep1";
      resources.ApplyResources(this.mnuMainEditSep1, "mnuMainEditSep1");
      // 
      // mnuMainEditCopy
      // 
      this.mnuMainEditCopy.Name = "mnuMainEditCopy";
      resources.ApplyResources(this.mnuMainEditCopy, "mnuMainEditCopy");
      this.mnuMainEditCopy.Click += new System.EventHandler(this.mnuMainEditCopy_Click);
      // 
      // mnuMainEditMove
      // 
      this.mnuMainEditMove.Name = "mnuMainEditMove";
      resources.ApplyResources(this.mnuMainEditMove, "mnuMainEditMove");
      this.mnuMainEditMove.Click += new System.EventHandler(this.mnuMainEditMove_Click);
      // 
      // mnuMainEditDelete
      // 
      this.mnuMainEditDelete.Name = "mnuMainEditDelete";
      resources.ApplyResources(this.mnuMainEditDelete, "mnuMainEditDelete");
      this.mnuMainEditDelete.Click += new System.EventHandler(this.mnuMainEditDelete_Click);
      // 
      // mnuMainEditMake
      // 
      this.mnuMainEditMake.Name = "mnuMainEditMake";
      resources.ApplyResources(this.mnuMainEditMake, "mnuMainEditMake");
      this.mnuMainEditMake.Click += new System.EventHandler(this.mnuMainEditMake_Click);
      // 
      // mnuMainEditSep2
      // 
      this.mnuMainEditSep2.Name = "mnuMainEditSep2";
      resources.ApplyResources(this.mnuMainEditSep2, "mnuMainEditSep2");
      // 
      // mnuMainEditConvFile
      // 
      this.mnuMainEditConvFile.Name = "mnuMainEditConvFile";
      resources.ApplyResources(this.mnuMainEditConvFile, "mnuMainEditConvFile");
      this.mnuMainEditConvFile.Click += new System.EventHandler(this.mnuMainEditConvFile_Click);
      // 
      // mnuMainEditChangeAddress
      // 
      this.mnuMainEditChangeAddress.Name = "mnuMainEditChangeAddress";
      resources.ApplyResources(this.mnuMainEditChangeAddress, "mnuMainEditChangeAddress");
      this.mnuMainEditChangeAddress.Click += new System.EventHandler(this.mnuMainEditChangeAddress_Click);
      // 
      // mnuMainEditSep3
      // 
      this.mnuMainEditSep3.Name = "mnuMainEditSep3";
      resources.ApplyResources(this.mnuMainEditSep3, "mnuMainEditSep3");
      // 
      // mnuMainEditSelectAll
      // 
      this.mnuMainEditSelectAll.Name = "mnuMainEditSelectAll";
      resources.ApplyResources(this.mnuMainEditSelectAll, "mnuMainEditSelectAll");
      this.mnuMainEditSelectAll.Click += new System.EventHandler(this.mnuMainEditSelectAll_Click);
      // 
      // mnuMainView
      // 
      this.mnuMainView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainViewChange,
            this.mnuMainViewSort,
            this.mnuMainViewSep1,
            this.mnuMainViewText,
            this.mnuMainViewBinary,
            this.mnuMainViewSep2,
            this.mnuMainViewProperty});
      this.mnuMainView.Name = "mnuMainView";
      resources.ApplyResources(this.mnuMainView, "mnuMainView");
      // 
      // mnuMainViewChange
      // 
      this.mnuMainViewChange.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainViewChangeLarge,
            this.mnuMainViewChangeSmall,
            this.mnuMainViewChangeDetail});
      this.mnuMainViewChange.Name = "mnuMainViewChange";
      resources.ApplyResources(this.mnuMainViewChange, "mnuMainViewChange");
      // 
      // mnuMainViewChangeLarge
      // 
      this.mnuMainViewChangeLarge.Name = "mnuMainViewChangeLarge";
      resources.ApplyResources(this.mnuMainViewChangeLarge, "mnuMainViewChangeLarge");
      this.mnuMainViewChangeLarge.Click += new System.EventHandler(this.mnuMainViewChangeLarge_Click);
      // 
      // mnuMainViewChangeSmall
      // 
      this.mnuMainViewChangeSmall.Name = "mnuMainViewChangeSmall";
      resources.ApplyResources(this.mnuMainViewChangeSmall, "mnuMainViewChangeSmall");
      this.mnuMainViewChangeSmall.Click += new System.EventHandler(this.mnuMainViewChangeSmall_Click);
      // 
      // mnuMainViewChangeDetail
      // 
      this.mnuMainViewChangeDetail.Checked = true;
      this.mnuMainViewChangeDetail.CheckState = System.Windows.Forms.CheckState.Checked;
      this.mnuMainViewChangeDetail.Name = "mnuMainViewChangeDetail";
      resources.ApplyResources(this.mnuMainViewChangeDetail, "mnuMainViewChangeDetail");
      this.mnuMainViewChangeDetail.Click += new System.EventHandler(this.mnuMainViewChangeDetail_Click);
      // 
      // mnuMainViewSort
      // 
      this.mnuMainViewSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainViewSortName,
            this.mnuMainViewSortType,
            this.mnuMainViewSortSize,
            this.mnuMainViewSortUnsort,
            this.mnuMainViewSortSep1,
            this.mnuMainViewSortAscending,
            this.mnuMainViewSortDesending});
      this.mnuMainViewSort.Name = "mnuMainViewSort";
      resources.ApplyResources(this.mnuMainViewSort, "mnuMainViewSort");
      // 
      // mnuMainViewSortName
      // 
      this.mnuMainViewSortName.Name = "mnuMainViewSortName";
      resources.ApplyResources(this.mnuMainViewSortName, "mnuMainViewSortName");
      this.mnuMainViewSortName.Click += new System.EventHandler(this.mnuMainViewSortName_Click);
      // 
      // mnuMainViewSortType
      // 
      this.mnuMainViewSortType.Name = "mnuMainViewSortType";
      resources.ApplyResources(this.mnuMainViewSortType, "mnuMainViewSortType");
      this.mnuMainViewSortType.Click += new System.EventHandler(this.mnuMainViewSortType_Click);
      // 
      // mnuMainViewSortSize
      // 
      this.mnuMainViewSortSize.Name = "mnuMainViewSortSize";
      resources.ApplyResources(this.mnuMainViewSortSize, "mnuMainViewSortSize");
      this.mnuMainViewSortSize.Click += new System.EventHandler(this.mnuMainViewSortSize_Click);
      // 
      // mnuMainViewSortUnsort
      // 
      this.mnuMainViewSortUnsort.Checked = true;
      this.mnuMainViewSortUnsort.CheckState = System.Windows.Forms.CheckState.Checked;
      this.mnuMainViewSortUnsort.Name = "mnuMainViewSortUnsort";
      resources.ApplyResources(this.mnuMainViewSortUnsort, "mnuMainViewSortUnsort");
      this.mnuMainViewSortUnsort.Click += new System.EventHandler(this.mnuMainViewSortUnsort_Click);
      // 
      // mnuMainViewSortSep1
      // 
      this.mnuMainViewSortSep1.Name = "mnuMainViewSortSep1";
      resources.ApplyResources(this.mnuMainViewSortSep1, "mnuMainViewSortSep1");
      // 
      // mnuMainViewSortAscending
      // 
      this.mnuMainViewSortAscending.Checked = true;
      this.mnuMainViewSortAscending.CheckState = System.Windows.Forms.CheckState.Checked;
      this.mnuMainViewSortAscending.Name = "mnuMainViewSortAscending";
      resources.ApplyResources(this.mnuMainViewSortAscending, "mnuMainViewSortAscending");
      this.mnuMainViewSortAscending.Click += new System.EventHandler(this.mnuMainViewSortAscending_Click);
      // 
      // mnuMainViewSortDesending
      // 
      this.mnuMainViewSortDesending.Name = "mnuMainViewSortDesending";
      resources.ApplyResources(this.mnuMainViewSortDesending, "mnuMainViewSortDesending");
      this.mnuMainViewSortDesending.Click += new System.EventHandler(this.mnuMainViewSortDesending_Click);
      // 
      // mnuMainViewSep1
      // 
      this.mnuMainViewSep1.Name = "mnuMainViewSep1";
      resources.ApplyResources(this.mnuMainViewSep1, "mnuMainViewSep1");
      // 
      // mnuMainViewText
      // 
      this.mnuMainViewText.Name = "mnuMainViewText";
      resources.ApplyResources(this.mnuMainViewText, "mnuMainViewText");
      this.mnuMainViewText.Click += new System.EventHandler(this.mnuMainViewText_Click);
      // 
      // mnuMainViewBinary
      // 
      this.mnuMainViewBinary.Name = "mnuMainViewBinary";
      resources.ApplyResources(this.mnuMainViewBinary, "mnuMainViewBinary");
      this.mnuMainViewBinary.Click += new System.EventHandler(this.mnuMainViewBinary_Click);
      // 
      // mnuMainViewSep2
      // 
      this.mnuMainViewSep2.Name = "mnuMainViewSep2";
      resources.ApplyResources(this.mnuMainViewSep2, "mnuMainViewSep2");
      // 
      // mnuMainViewProperty
      // 
      this.mnuMainViewProperty.Name = "mnuMainViewProperty";
      resources.ApplyResources(this.mnuMainViewProperty, "mnuMainViewProperty");
      this.mnuMainViewProperty.Click += new System.EventHandler(this.mnuMainViewProperty_Click);
      // 
      // mnuMainDisk
      // 
      this.mnuMainDisk.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainDiskAdd,
            this.mnuMainDiskFormat,
            this.mnuMainDiskProtect,
            this.mnuMainDiskSep1,
            this.mnuMainDiskUp,
            this.mnuMainDiskDown});
      this.mnuMainDisk.Name = "mnuMainDisk";
      resources.ApplyResources(this.mnuMainDisk, "mnuMainDisk");
      // 
      // mnuMainDiskAdd
      // 
      this.mnuMainDiskAdd.Name = "mnuMainDiskAdd";
      resources.ApplyResources(this.mnuMainDiskAdd, "mnuMainDiskAdd");
      this.mnuMainDiskAdd.Click += new System.EventHandler(this.mnuMainDiskAdd_Click);
      // 
      // mnuMainDiskFormat
      // 
      this.mnuMainDiskFormat.Name = "mnuMainDiskFormat";
      resources.ApplyResources(this.mnuMainDiskFormat, "mnuMainDiskFormat");
      this.mnuMainDiskFormat.Click += new System.EventHandler(this.mnuMainDiskFormat_Click);
      // 
      // mnuMainDiskProtect
      // 
      this.mnuMainDiskProtect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainDiskProtectOn,
            this.mnuMainDiskProtectOff});
      this.mnuMainDiskProtect.Name = "mnuMainDiskProtect";
      resources.ApplyResources(this.mnuMainDiskProtect, "mnuMainDiskProtect");
      // 
      // mnuMainDiskProtectOn
      // 
      this.mnuMainDiskProtectOn.Name = "mnuMainDiskProtectOn";
      resources.ApplyResources(this.mnuMainDiskProtectOn, "mnuMainDiskProtectOn");
      this.mnuMainDiskProtectOn.Click += new System.EventHandler(this.mnuMainDiskProtectOn_Click);
      // 
      // mnuMainDiskProtectOff
      // 
      this.mnuMainDiskProtectOff.Checked = true;
      this.mnuMainDiskProtectOff.CheckState = System.Windows.Forms.CheckState.Checked;
      this.mnuMainDiskProtectOff.Name = "mnuMainDiskProtectOff";
      resources.ApplyResources(this.mnuMainDiskProtectOff, "mnuMainDiskProtectOff");
      this.mnuMainDiskProtectOff.Click += new System.EventHandler(this.mnuMainDiskProtectOff_Click);
      // 
      // mnuMainDiskSep1
      // 
      this.mnuMainDiskSep1.Name = "mnuMainDiskSep1";
      resources.ApplyResources(this.mnuMainDiskSep1, "mnuMainDiskSep1");
      // 
      // mnuMainDiskUp
      // 
      this.mnuMainDiskUp.Name = "mnuMainDiskUp";
      resources.ApplyResources(this.mnuMainDiskUp, "mnuMainDiskUp");
      this.mnuMainDiskUp.Click += new System.EventHandler(this.mnuMainDiskUp_Click);
      // 
      // mnuMainDiskDown
      // 
      this.mnuMainDiskDown.Name = "mnuMainDiskDown";
      resources.ApplyResources(this.mnuMainDiskDown, "mnuMainDiskDown");
      this.mnuMainDiskDown.Click += new System.EventHandler(this.mnuMainDiskDown_Click);
      // 
      // mnuMainTool
      // 
      this.mnuMainTool.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainToolTextEditor,
            this.mnuMainToolBinaryEditor,
            this.mnuMainToolDiskEditor});
      this.mnuMainTool.Name = "mnuMainTool";
      resources.ApplyResources(this.mnuMainTool, "mnuMainTool");
      // 
      // mnuMainToolTextEditor
      // 
      this.mnuMainToolTextEditor.Name = "mnuMainToolTextEditor";
      resources.ApplyResources(this.mnuMainToolTextEditor, "mnuMainToolTextEditor");
      this.mnuMainToolTextEditor.Click += new System.EventHandler(this.mnuMainToolTextEditor_Click);
      // 
      // mnuMainToolBinaryEditor
      // 
      this.mnuMainToolBinaryEditor.Name = "mnuMainToolBinaryEditor";
      resources.ApplyResources(this.mnuMainToolBinaryEditor, "mnuMainToolBinaryEditor");
      this.mnuMainToolBinaryEditor.Click += new System.EventHandler(this.mnuMainToolBinaryEditor_Click);
      // 
      // mnuMainToolDiskEditor
      // 
      this.mnuMainToolDiskEditor.Name = "mnuMainToolDiskEditor";
      resources.ApplyResources(this.mnuMainToolDiskEditor, "mnuMainToolDiskEditor");
      this.mnuMainToolDiskEditor.Click += new System.EventHandler(this.mnuMainToolDiskEditor_Click);
      // 
      // mnuMainImport
      // 
      this.mnuMainImport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainImportDisk,
            this.mnuMainImportFile});
      this.mnuMainImport.Name = "mnuMainImport";
      resources.ApplyResources(this.mnuMainImport, "mnuMainImport");
      // 
      // mnuMainImportDisk
      // 
      this.mnuMainImportDisk.Name = "mnuMainImportDisk";
      resources.ApplyResources(this.mnuMainImportDisk, "mnuMainImportDisk");
      this.mnuMainImportDisk.Click += new System.EventHandler(this.mnuMainImportDisk_Click);
      // 
      // mnuMainImportFile
      // 
      this.mnuMainImportFile.Name = "mnuMainImportFile";
      resources.ApplyResources(this.mnuMainImportFile, "mnuMainImportFile");
      this.mnuMainImportFile.Click += new System.EventHandler(this.mnuMainImportFile_Click);
      // 
      // mnuMainExport
      // 
      this.mnuMainExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainExportDisk,
            this.mnuMainExportFile});
      this.mnuMainExport.Name = "mnuMainExport";
      resources.ApplyResources(this.mnuMainExport, "mnuMainExport");
      // 
      // mnuMainExportDisk
      // 
      this.mnuMainExportDisk.Name = "mnuMainExportDisk";
      resources.ApplyResources(this.mnuMainExportDisk, "mnuMainExportDisk");
      this.mnuMainExportDisk.Click += new System.EventHandler(this.mnuMainExportDisk_Click);
      // 
      // mnuMainExportFile
      // 
      this.mnuMainExportFile.Name = "mnuMainExportFile";
      resources.ApplyResources(this.mnuMainExportFile, "mnuMainExportFile");
      this.mnuMainExportFile.Click += new System.EventHandler(this.mnuMainExportFile_Click);
      // 
      // mnuMainOther
      // 
      this.mnuMainOther.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMainOtherEnvironment,
            this.mnuMainOtherSep1,
            this.mnuMainOtherHelp,
            this.mnuMainOtherVersion});
      this.mnuMainOther.Name = "mnuMainOther";
      resources.ApplyResources(this.mnuMainOther, "mnuMainOther");
      // 
      // mnuMainOtherEnvironment
      // 
      this.mnuMainOtherEnvironment.Name = "mnuMainOtherEnvironment";
      resources.ApplyResources(this.mnuMainOtherEnvironment, "mnuMainOtherEnvironment");
      this.mnuMainOtherEnvironment.Click += new System.EventHandler(this.mnuMainOtherEnvironment_Click);
      // 
      // mnuMainOtherSep1
      // 
      this.mnuMainOtherSep1.Name = "mnuMainOtherSep1";
      resources.ApplyResources(this.mnuMainOtherSep1, "mnuMainOtherSep1");
      // 
      // mnuMainOtherHelp
      // 
      this.mnuMainOtherHelp.Name = "mnuMainOtherHelp";
      resources.ApplyResources(this.mnuMainOtherHelp, "mnuMainOtherHelp");
      this.mnuMainOtherHelp.Click += new System.EventHandler(this.mnuMainOtherHelp_Click);
      // 
      // mnuMainOtherVersion
      // 
      this.mnuMainOtherVersion.Name = "mnuMainOtherVersion";
      resources.ApplyResources(this.mnuMainOtherVersion, "mnuMainOtherVersion");
      this.mnuMainOtherVersion.Click += new System.EventHandler(this.mnuMainOtherVersion_Click);
      // 
      // stsMain
      // 
      this.stsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stsMainDiskInfo,
            this.stsMainDirectoryInfo,
            this.stsMainFileInfo,
            this.stsMainMessage});
      resources.ApplyResources(this.stsMain, "stsMain");
      this.stsMain.Name = "stsMain";
      // 
      // stsMainDiskInfo
      // 
      this.stsMainDiskInfo.Name = "stsMainDiskInfo";
      resources.ApplyResources(this.stsMainDiskInfo, "stsMainDiskInfo");
      // 
      // stsMainDirectoryInfo
      // 
      this.stsMainDirectoryInfo.Name = "stsMainDirectoryInfo";
      resources.ApplyResources(this.stsMainDirectoryInfo, "stsMainDirectoryInfo");
      // 
      // stsMainFileInfo
      // 
      this.stsMainFileInfo.Name = "stsMainFileInfo";
      resources.ApplyResources(this.stsMainFileInfo, "stsMainFileInfo");
      // 
      // stsMainMessage
      // 
      this.stsMainMessage.Name = "stsMainMessage";
      resources.ApplyResources(this.stsMainMessage, "stsMainMessage");
      // 
      // tlsMain
      // 
      this.tlsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsMainNew,
            this.tlsMainOpen,
            this.tlsMainReload,
            this.tlsMainSave,
            this.tlsMainSep_1,
            this.tlsMainCopy,
            this.tlsMainMove,
            this.tlsMainDelete,
            this.tlsMainSep_2,
            this.tlsMainTextView,
            this.tlsMainDumpView,
            this.tlsMainSep_3,
            this.tlsMainDiskImport,
            this.tlsMainFileImport,
            this.tlsMainSep_4,
            this.tlsMainDiskExport,
            this.tlsMainFileExport});
      resources.ApplyResources(this.tlsMain, "tlsMain");
      this.tlsMain.Name = "tlsMain";
      // 
      // tlsMainNew
      // 
      this.tlsMainNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tlsMainNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsMainNewDisk,
            this.tlsMainNewTape});
      resources.ApplyResources(this.tlsMainNew, "tlsMainNew");
      this.tlsMainNew.Name = "tlsMainNew";
      this.tlsMainNew.ButtonClick += new System.EventHandler(this.tlsMainNew_ButtonClick);
      // 
      // tlsMainNewDisk
      // 
      this.tlsMainNewDisk.Image = global::D77Manager.Properties.Resources.disk16;
      this.tlsMainNewDisk.Name = "tlsMainNewDisk";
      resources.ApplyResources(this.tlsMainNewDisk, "tlsMainNewDisk");
      this.tlsMainNewDisk.Click += new System.EventHandler(this.tlsMainNewDisk_Click);
      // 
      // tlsMainNewTape
      // 
      this.tlsMainNewTape.Image = global::D77Manager.Properties.Resources.tape16;
      this.tlsMainNewTape.Name = "tlsMainNewTape";
      resources.ApplyResources(this.tlsMainNewTape, "tlsMainNewTape");
      this.tlsMainNewTape.Click += new System.EventHandler(this.tlsMainNewTape_Click);
      // 
      // tlsMainOpen
      // 
      this.tlsMainOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainOpen, "tlsMainOpen");
      this.tlsMainOpen.Name = "tlsMainOpen";
      this.tlsMainOpen.Click += new System.EventHandler(this.tlsMainOpen_Click);
      // 
      // tlsMainReload
      // 
      this.tlsMainReload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainReload, "tlsMainReload");
      this.tlsMainReload.Name = "tlsMainReload";
      this.tlsMainReload.Click += new System.EventHandler(this.tlsMainReload_Click);
      // 
      // tlsMainSave
      // 
      this.tlsMainSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainSave, "tlsMainSave");
      this.tlsMainSave.Name = "tlsMainSave";
      this.tlsMainSave.Click += new System.EventHandler(this.tlsMainSave_Click);
      // 
      // tlsMainSep_1
      // 
      this.tlsMainSep_1.Name = "tlsMainSep_1";
      resources.ApplyResources(this.tlsMainSep_1, "tlsMainSep_1");
      // 
      // tlsMainCopy
      // 
      this.tlsMainCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainCopy, "tlsMainCopy");
      this.tlsMainCopy.Name = "tlsMainCopy";
      this.tlsMainCopy.Click += new System.EventHandler(this.tlsMainCopy_Click);
      // 
      // tlsMainMove
      // 
      this.tlsMainMove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainMove, "tlsMainMove");
      this.tlsMainMove.Name = "tlsMainMove";
      this.tlsMainMove.Click += new System.EventHandler(this.tlsMainMove_Click);
      // 
      // tlsMainDelete
      // 
      this.tlsMainDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainDelete, "tlsMainDelete");
      this.tlsMainDelete.Name = "tlsMainDelete";
      this.tlsMainDelete.Click += new System.EventHandler(this.tlsMainDelete_Click);
      // 
      // tlsMainSep_2
      // 
      this.tlsMainSep_2.Name = "tlsMainSep_2";
      resources.ApplyResources(this.tlsMainSep_2, "tlsMainSep_2");
      // 
      // tlsMainTextView
      // 
      this.tlsMainTextView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainTextView, "tlsMainTextView");
      this.tlsMainTextView.Name = "tlsMainTextView";
      this.tlsMainTextView.Click += new System.EventHandler(this.tlsMainTextView_Click);
      // 
      // tlsMainDumpView
      // 
      this.tlsMainDumpView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainDumpView, "tlsMainDumpView");
      this.tlsMainDumpView.Name = "tlsMainDumpView";
      this.tlsMainDumpView.Click += new System.EventHandler(this.tlsMainDumpView_Click);
      // 
      // tlsMainSep_3
      // 
      this.tlsMainSep_3.Name = "tlsMainSep_3";
      resources.ApplyResources(this.tlsMainSep_3, "tlsMainSep_3");
      // 
      // tlsMainDiskImport
      // 
      this.tlsMainDiskImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainDiskImport, "tlsMainDiskImport");
      this.tlsMainDiskImport.Name = "tlsMainDiskImport";
      this.tlsMainDiskImport.Click += new System.EventHandler(this.tlsMainDiskImport_Click);
      // 
      // tlsMainFileImport
      // 
      this.tlsMainFileImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainFileImport, "tlsMainFileImport");
      this.tlsMainFileImport.Name = "tlsMainFileImport";
      this.tlsMainFileImport.Click += new System.EventHandler(this.tlsMainFileImport_Click);
      // 
      // tlsMainSep_4
      // 
      this.tlsMainSep_4.Name = "tlsMainSep_4";
      resources.ApplyResources(this.tlsMainSep_4, "tlsMainSep_4");
      // 
      // tlsMainDiskExport
      // 
      this.tlsMainDiskExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainDiskExport, "tlsMainDiskExport");
      this.tlsMainDiskExport.Name = "tlsMainDiskExport";
      this.tlsMainDiskExport.Click += new System.EventHandler(this.tlsMainDiskExport_Click);
      // 
      // tlsMainFileExport
      // 
      this.tlsMainFileExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tlsMainFileExport, "tlsMainFileExport");
      this.tlsMainFileExport.Name = "tlsMainFileExport";
      this.tlsMainFileExport.Click += new System.EventHandler(this.tlsMainFileExport_Click);
      // 
      // frmMain
      // 
      this.AllowDrop = true;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.spltMain);
      this.Controls.Add(this.tlsMain);
      this.Controls.Add(this.stsMain);
      this.Controls.Add(this.mnuMain);
      this.MainMenuStrip = this.mnuMain;
      this.Name = "frmMain";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
      this.Load += new System.EventHandler(this.frmMain_Load);
      this.spltMain.Panel1.ResumeLayout(false);
      this.spltMain.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.spltMain)).EndInit();
      this.spltMain.ResumeLayout(false);
      this.ctxMainDisk.ResumeLayout(false);
      this.ctxMainFile.ResumeLayout(false);
      this.mnuMain.ResumeLayout(false);
      this.mnuMain.PerformLayout();
      this.stsMain.ResumeLayout(false);
      this.stsMain.PerformLayout();
      this.tlsMain.ResumeLayout(false);
      this.tlsMain.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

  }
}
