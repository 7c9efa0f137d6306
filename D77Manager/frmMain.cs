/*
 * Main window that manages loaded disk and tape images. On load it restores window size, splitter,
 * font, list view mode, sort state and recent files from application settings, then opens any
 * images named on the command line; on close it writes the same settings back. All loaded images
 * live in the single disk field, whose Current index lines up with the root nodes of treeMain,
 * while child nodes and list items are addressed by image, partition or tape-file index. The Edit
 * menu handlers branch on the status field to act on a disk, partition, tape file, disk file or
 * HDD file; toolbar and context-menu handlers forward to the matching main-menu handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D77Lib = D77Library;
using DOSLib = DOSLibrary;

namespace D77Manager
{
    /// <summary>
    /// メインフォーム
    /// </summary>
    public partial class frmMain : Form
    {
        // ファイルサブメニュー
        private ToolStripMenuItem[] mnuMainFileRecentFilesFile;

        // 選択状態の列挙・文字列配列
        private enum Selected { Unread, TreeDisk, ListDisk, TreePartition, ListPartition,
            TreeTape, ListTape, ListTapes, ListFile, ListFiles, ListHddFile, ListHddFiles,
            TreeD77, TreeT77, TreeHdd, ListNoDisk, ListNoPartition, ListNoFile, ListNoTape, ListNoHddFile, None }
        /// <summary>
        /// Number of recent-file menu items that the closing handler reads back, indexes 0 to 9, so
        /// mnuMainFileRecentFilesFile must hold at least this many entries.
        /// </summary>
        private const int MaxRecentFiles = 10;
        /// <summary>
        /// Filled on load by splitting the saved setting on '|'. The setting is written as each
        /// path followed by '|', so "a|b|" splits into "a", "b" and a trailing empty string.
        /// </summary>
        private string[] recentFiles;   // 最近使ったファイル

        // ダイアログ変数
        private frmRenameDialog     renameDlg;      // リネームダイアログ
        private frmFormatDialog     formatDlg;      // フォーマットダイアログ
        private frmDiskPropertyDialog diskPropertyDlg; // ディスクプロパティダイアログ
        private frmFilePropertyDialog filePropertyDlg; // ファイルプロパティダイアログ
        private frmCopyDialog       copyDlg;        // コピーダイアログ
        private frmDiskImportDialog diskImportDlg;  // ディスクイメージインポートダイアログ
        private frmDiskExportDialog diskExportDlg;  // ディスクイメージエクスポートダイアログ
        private frmFileExportDialog fileExportDlg;  // ファイルエクスポートダイアログ
        private frmFileImportDialog fileImportDlg;  // ファイルインポートダイアログ
        private frmSettingDialog    settingDlg;     // 設定ダイアログ
        private frmConfirmSaveDialog confirmDlg;    // 確認ダイアログ
        private frmChangeAddressDialog addressDlg; // アドレス変更ダイアログ

        // コントロール
        private System.ComponentModel.IContainer components;
        private MenuStrip mnuMain;
        private ToolStripMenuItem mnuMainFile;
        private ToolStripMenuItem mnuMainFileNew;
        private ToolStripMenuItem mnuMainFileOpen;
        private ToolStripMenuItem mnuMainFileSave;
        private ToolStripMenuItem mnuMainFileSaveAs;
        private ToolStripSeparator mnuMainFileSep1;
        private ToolStripMenuItem mnuMainFileExit;
        private ToolStripMenuItem mnuMainEdit;
        private ToolStripMenuItem mnuMainEditRename;
        private ToolStripSeparator mnuMainEditSep1;
        private ToolStripMenuItem mnuMainEditCopy;
        private ToolStripMenuItem mnuMainEditMove;
        private ToolStripMenuItem mnuMainEditDelete;
        private ToolStripMenuItem mnuMainEditMake;
        private ToolStripSeparator mnuMainEditSep2;
        private ToolStripMenuItem mnuMainEditSelectAll;
        private ToolStripMenuItem mnuMainView;
        private ToolStripMenuItem mnuMainViewChange;
        private ToolStripMenuItem mnuMainViewChangeLarge;
        private ToolStripMenuItem mnuMainViewChangeSmall;
        private ToolStripMenuItem mnuMainViewChangeDetail;
        private ToolStripMenuItem mnuMainViewSort;
        private ToolStripMenuItem mnuMainViewSortName;
        private ToolStripMenuItem mnuMainViewSortType;
        private ToolStripMenuItem mnuMainViewSortSize;
        private ToolStripMenuItem mnuMainViewSortUnsort;
        private ToolStripSeparator mnuMainViewSortSep1;
        private ToolStripMenuItem mnuMainViewSortAscending;
        private ToolStripMenuItem mnuMainViewSortDesending;
        private ToolStripSeparator mnuMainViewSep1;
        private ToolStripMenuItem mnuMainViewText;
        private ToolStripMenuItem mnuMainViewBinary;
        private ToolStripSeparator mnuMainViewSep2;
        private ToolStripMenuItem mnuMainViewProperty;
        private ToolStripMenuItem mnuMainDisk;
        private ToolStripMenuItem mnuMainDiskAdd;
        private ToolStripMenuItem mnuMainDiskFormat;
        private ToolStripMenuItem mnuMainDiskProtect;
        private ToolStripMenuItem mnuMainDiskProtectOn;
        private ToolStripMenuItem mnuMainDiskProtectOff;
        private ToolStripSeparator mnuMainDiskSep1;
        private ToolStripMenuItem mnuMainDiskUp;
        private ToolStripMenuItem mnuMainDiskDown;
        private ToolStripMenuItem mnuMainImport;
        private ToolStripMenuItem mnuMainImportDisk;
        private ToolStripMenuItem mnuMainImportFile;
        private ToolStripMenuItem mnuMainExport;
        private ToolStripMenuItem mnuMainExportDisk;
        private ToolStripMenuItem mnuMainExportFile;
        private ToolStripMenuItem mnuMainOther;
        private ToolStripMenuItem mnuMainOtherEnvironment;
        private ToolStripSeparator mnuMainOtherSep1;
        private ToolStripMenuItem mnuMainOtherHelp;
        private ToolStripMenuItem mnuMainOtherVersion;
        private StatusStrip stsMain;
        private ToolStripStatusLabel stsMainDiskInfo;
        private ToolStripStatusLabel stsMainDirectoryInfo;
        private ToolStripStatusLabel stsMainFileInfo;
        private ToolStripStatusLabel stsMainMessage;
        private ImageList imgMainLarge;
        private ImageList imgMainSmall;
        private ContextMenuStrip ctxMainDisk;
        private ToolStripMenuItem ctxMainDiskAdd;
        private ToolStripSeparator ctxMainDiskSep1;
        private ToolStripMenuItem ctxMainDiskCopy;
        private ToolStripMenuItem ctxMainDiskMove;
        private ToolStripMenuItem ctxMainDiskDelete;
        private ToolStripSeparator ctxMainDiskSep2;
        private ToolStripMenuItem ctxMainDiskRename;
        private ToolStripMenuItem ctxMainDiskFormat;
        private ToolStripMenuItem ctxMainDiskProtect;
        private ToolStripMenuItem ctxMainDiskProtectOn;
        private ToolStripMenuItem ctxMainDiskProtectOff;
        private ToolStripSeparator ctxMainDiskSep3;
        private ToolStripMenuItem ctxMainDiskUp;
        private ToolStripMenuItem ctxMainDiskDown;
        private ToolStripSeparator ctxMainDiskSep4;
        private ToolStripMenuItem ctxMainDiskProperty;
        private ContextMenuStrip ctxMainFile;
        private ToolStripMenuItem ctxMainFileOpen;
        private ToolStripSeparator ctxMainFileSep1;
        private ToolStripMenuItem ctxMainFileCopy;
        private ToolStripMenuItem ctxMainFileMove;
        private ToolStripMenuItem ctxMainFileDelete;
        private ToolStripSeparator ctxMainFileSep2;
        private ToolStripMenuItem ctxMainFileRename;
        private ToolStripMenuItem ctxMainFileFormat;
        private ToolStripMenuItem ctxMainFileMake;
        private ToolStripSeparator ctxMainFileSep3;
        private ToolStripMenuItem ctxMainFileProperty;
        private ToolStrip tlsMain;
        private SplitContainer spltMain;
        /// <summary>
        /// Root nodes are indexed by disk.Current, so their order must stay in step with the loaded
        /// images. Child nodes are indexed by disk.D77.CurrentImage, disk.DOS.Current or a tape
        /// file number, depending on the image.
        /// </summary>
        private TreeView treeMain;
        /// <summary>
        /// Items carry an int index in Tag, which the rename and copy handlers cast back to pick
        /// the image, partition or tape file to act on.
        /// </summary>
        private ListView lstvMain;
        private ToolStripButton tlsMainOpen;
        private ToolStripButton tlsMainSave;
        private ToolStripSeparator tlsMainSep_1;
        private ToolStripButton tlsMainCopy;
        private ToolStripButton tlsMainMove;
        private ToolStripButton tlsMainDelete;
        private ToolStripSeparator tlsMainSep_2;
        private ToolStripButton tlsMainFileImport;
        private ToolStripButton tlsMainFileExport;
        private ToolStripButton tlsMainDiskImport;
        private ToolStripSeparator tlsMainSep_3;
        private ToolStripButton tlsMainDiskExport;
        private ToolStripButton tlsMainTextView;
        private ToolStripButton tlsMainDumpView;
        private ToolStripSeparator tlsMainSep_4;
        private ToolStripMenuItem mnuMainFileRecentFiles;
        private ToolStripSeparator mnuMainFileSep2;
        private ToolStripMenuItem mnuMainFileClose;
        private ToolStripSplitButton tlsMainNew;
        private ToolStripMenuItem tlsMainNewDisk;
        private ToolStripMenuItem tlsMainNewTape;
        private ToolStripMenuItem mnuMainFileNewDisk;
        private ToolStripMenuItem mnuMainFileNewTape;
        private ToolStripMenuItem mnuMainTool;
        private ToolStripMenuItem mnuMainToolTextEditor;
        private ToolStripMenuItem ctxMainDiskClose;
        private ToolStripSeparator ctxMainDiskSep5;
        private ToolStripButton tlsMainReload;
        private ToolStripMenuItem mnuMainFileReload;
        private ToolStripMenuItem mnuMainToolBinaryEditor;
        private ToolStripMenuItem mnuMainEditConvFile;
        private ToolStripMenuItem mnuMainEditChangeAddress;
        private ToolStripSeparator mnuMainEditSep3;
        private ToolStripMenuItem mnuMainToolDiskEditor;

        /// <summary>
        /// The Edit menu handlers dispatch on this value; starting as Unread means none of their
        /// branches apply until something is selected.
        /// </summary>
        private Selected status = Selected.Unread;  // 状態
        private string basiccd  = "";               // BASICディレクトリ
        /// <summary>
        /// Prefixed to both the old and the new name when an OS-9 file is renamed, so the rename
        /// happens inside the directory currently shown.
        /// </summary>
        private string os9cd    = "";               // OS-9ディレクトリ
        /// <summary>
        /// Prefixed to both names in MS-DOS and HDD file renames in the same way as os9cd.
        /// </summary>
        private string doscd    = "";               // DOSディレクトリ
        /// <summary>
        /// Holds every opened image; its Current, D77, DOS, T77 and FilePath members are read by
        /// the handlers below, and Update marks unsaved edits.
        /// </summary>
        private Disk disk       = new Disk();       // 読み込んだイメージ
        /// <summary>
        /// Saved to and restored from the SortType setting; on load it is also mapped to
        /// sortColumn.
        /// </summary>
        private int sortType;                       // 並べ替えた時の種類
        private int sortColumn;                     // 並べ替えた時の列
        private SortOrder sortOrder =               // 並べ替え順序
            SortOrder.Ascending;
        /// <summary>
        /// Post-incremented each time a new disk or tape is created, so untitled images get 1, 2, 3
        /// and so on; nothing shown resets it.
        /// </summary>
        private int titleNo = 1;                    // ファイルを開かない時のタイトルナンバー
        /// <summary>
        /// Paths in this list are deleted when the form closes, but only when the EditDirect
        /// setting is false.
        /// </summary>
        private List<string> tempFiles =
            new List<string>();                     // テンポラリファイルのパス

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
        }

        #region メインフォームイベント
        /// <summary>
        /// ロードイベント
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">イベントデータ</param>
        private void frmMain_Load(object sender, EventArgs e)
        {
            // メインフォームの状態
            Width = Properties.Settings.Default.MainWidth;
            // Window size, splitter and fonts are applied before the menus are synced so the
            // restored view mode and sort state can be reflected in the menu checks.
            Height = Properties.Settings.Default.MainHeight;
            spltMain.SplitterDistance = Properties.Settings.Default.MainSplitter;
            treeMain.Font = Properties.Settings.Default.MainFont;
            // The setting stores the View enum as an int, and the closing handler writes it back
            // the same way.
            lstvMain.View = (View)Properties.Settings.Default.ListView;
            lstvMain.Font = Properties.Settings.Default.MainFont;
            sortType = Properties.Settings.Default.SortType;
            // Maps sortType to a list column: 0 and 1 give column 0, 2 gives column 1, and 3 or
            // more gives column 4. For example, sortType 3 gives sortColumn 4.
            sortColumn = sortType > 0 ? (sortType < 3 ? sortType - 1 : 4) : 0;
            sortOrder = (SortOrder)Properties.Settings.Default.SortOrder;
            // Setting values are kept as one '|'-separated string, matching how the closing
            // handler writes them.
            recentFiles = Properties.Settings.Default.RecentFiles.Split('|');

            // メニューの状態復帰
            SetMenuListView(lstvMain.View);
            // Menu check states are derived from the fields just restored, so these calls must
            // come after those assignments.
            SetMenuSortOrder();
            SetMenuSortType();

            // 最後に開いていたファイル一覧を復帰
            SetRecentFiles();

            // 起動パラメータがある時はそのファイルを開く、無い時は選択不可にする
            String[] args = System.Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the executable path at index 0, so real arguments start at
            // index 1. Files are read in order, and the first exception stops the loop and shows
            // one message under the ReadD77 caption.
            try
            {
                // An empty first argument is treated the same as no argument, and the menus are
                // left in the Unread state.
                if (args.Length > 1 && !args[1].Equals(""))
                {
                    for (int i = 1; i < args.Length; i++)
                    {
                        ReadD77File(args[i]);
                    }
                }
                else
                {
                    ChangeMenuOnOff(Selected.Unread);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, D77Man.ReadD77, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Formが閉じる直前のイベント処理（プログラム終了処理）
        /// </summary>
        /// <param name="sender">イベント実行者</param>
        /// <param name="e">イベントデータ</param>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user-initiated close asks about unsaved images. If CheckAllEdited returns
            // false, tree names, title and status are refreshed and the close is cancelled. The
            // Exit menu runs the same sequence before it calls Application.Exit.
            if (e.CloseReason.Equals(CloseReason.UserClosing) == true && CheckAllEdited() == false)
            {
                UpdateTreeName();
                SetTitle();
                SetStatusInformation();
                e.Cancel = true;
                return;
            }

            // テンポラリファイルがあれば削除
            if (Properties.Settings.Default.EditDirect == false)
            {
                // Only listed paths that still exist are deleted, so a file already removed does
                // not make File.Delete run on a missing path.
                foreach (string file in tempFiles)
                {
                    if (File.Exists(file) == true)
                    {
                        File.Delete(file);
                    }
                }
            }

            // メインフォームの状態を保存
            if (WindowState == FormWindowState.Normal)
            {
                // These values, including the list view mode and sort settings, are stored only
                // while the window is in the Normal state; a maximized or minimized window leaves
                // the previous values in place.
                Properties.Settings.Default["MainHeight"] = Height;
                Properties.Settings.Default["MainWidth"] = Width;
                Properties.Settings.Default["MainSplitter"] = spltMain.SplitterDistance;
                Properties.Settings.Default["ListView"] = (int)lstvMain.View;
                Properties.Settings.Default["SortType"] = sortType;
                Properties.Settings.Default["SortOrder"] = (int)sortOrder;
            }

            // 最近使ったファイル一覧を保存
            String recentFilesString = "";
            // Rebuilds the '|'-separated string from the menu texts. A fixed-width prefix is cut
            // off: two characters for items 0 to 8 and three for item 9, where the leading number
            // gains a digit. Empty items are skipped.
            for (int i = 0; i < MaxRecentFiles; i++)
            {
                if (mnuMainFileRecentFilesFile[i].Text.Equals("") == false)
                {
                    recentFilesString = recentFilesString +
                        mnuMainFileRecentFilesFile[i].Text.Substring(i < 9 ? 2 : 3) + "|";
                }
            }
            Properties.Settings.Default["RecentFiles"] = recentFilesString;
            // Save persists all settings changed above in one call; without it, the values
            // assigned through the indexer would not be kept.
            Properties.Settings.Default.Save();

            // Application.Exit raises this event again with ApplicationExitCall, so calling it
            // only for other reasons avoids repeating it when closing already came from
            // Application.Exit, such as from the Exit menu.
            if (e.CloseReason != CloseReason.ApplicationExitCall) Application.Exit();
        }
        #endregion

        #region メニュー未分類処理
        /// <summary>
        /// 新規ディスクメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileNewDisk_Click(object sender, EventArgs e)
        {
            // 新規ディスクを読込
            disk.Add(new D77Lib.D77Basic(), D77Man.Untitled + titleNo++ + ")");
            // The new image is added before the title is refreshed, so the title already reflects
            // the untitled name built from D77Man.Untitled, the counter and a closing parenthesis.
            SetTitle();

            // ディスクノードを作成
            AddDiskToTree(0);
        }

        /// <summary>
        /// 新規テープメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileNewTape_Click(object sender, EventArgs e)
        {
            // 新規テープを読込
            disk.Add(new D77Lib.T77Basic(), D77Man.Untitled + titleNo++ + ")");
            // Same as for a new disk, but a T77Basic image is added and a tape node is built
            // instead.
            SetTitle();

            // テープノードを作成
            AddTapeToTree();
        }

        /// <summary>
        /// 新規ディスクボタン処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void tlsMainNew_ButtonClick(object sender, EventArgs e)
        {
            // The main part of the split button always creates a disk; a tape is only created from
            // its drop-down item.
            mnuMainFileNewDisk_Click(sender, e);
        }

        /// <summary>
        /// 新規ディスクメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void tlsMainNewDisk_Click(object sender, EventArgs e)
        {
            mnuMainFileNewDisk_Click(sender, e);
        }

        /// <summary>
        /// 新規テープメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void tlsMainNewTape_Click(object sender, EventArgs e)
        {
            mnuMainFileNewTape_Click(sender, e);
        }

        /// <summary>
        /// ファイルを開くメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileOpen_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception raised while choosing or reading the file is shown under the
                // OpenFile caption instead of leaving the handler.
                OpenD77FileWithDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, D77Man.OpenFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// 開くボタン処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void tlsMainOpen_Click(object sender, EventArgs e)
        {
            mnuMainFileOpen_Click(sender, e);
        }

        /// <summary>
        /// 再読込メニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileReload_Click(object sender, EventArgs e)
        {
            // 編集していても確認ダイアログを出さずに読込みなおす

            try
            {
                // Re-reads the current image from disk.FilePath; an exception is reported under
                // the OpenFile caption.
                ReadD77File(disk.FilePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, D77Man.OpenFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// 再読込ボタン処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void tlsMainReload_Click(object sender, EventArgs e)
        {
            mnuMainFileReload_Click(sender, e);
        }

        /// <summary>
        /// 上書き保存メニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileSave_Click(object sender, EventArgs e)
        {
            // 保存中にエラー等で止まった場合は保存失敗とみなす

            try
            {
                // 保存に成功した場合
                if (SaveD77File() == true)
                {
                    // 保存したパスをディスクノードに設定
                    treeMain.Nodes[disk.Current].Text = Path.GetFileName(disk.FilePath);

                    // 未編集としてマーク
                    disk.Update = false;

                    // タイトル・情報更新
                    SetTitle();
                    // disk.Update is cleared before SetTitle and SetStatusInformation run, so the
                    // refreshed title no longer shows the image as edited. If SaveD77File returns
                    // false, none of this happens.
                    SetStatusInformation();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, D77Man.SaveFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// 上書きボタン処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void tlsMainSave_Click(object sender, EventArgs e)
        {
            mnuMainFileSave_Click(sender, e);
        }

        /// <summary>
        /// 名前を付けて保存処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileSaveAs_Click(object sender, EventArgs e)
        {
            // 保存中にエラー等で止まった場合は保存失敗とみなす

            try
            {
                // 保存に成功した場合
                if (SaveD77FileWithDialog() == true)
                {
                    // 保存したパスをディスクノードに設定
                    treeMain.Nodes[disk.Current].Text = Path.GetFileName(disk.FilePath);

                    // 未編集としてマーク
                    disk.Update = false;

                    // タイトル・情報更新
                    SetTitle();
                    // Same sequence as overwrite save; the tree node takes the file name from the
                    // path chosen in the dialog, since it reads disk.FilePath after the save.
                    SetStatusInformation();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, D77Man.SaveFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// ファイルを閉じるメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileClose_Click(object sender, EventArgs e)
        {
            // When CheckEdited returns false, the image stays open and the tree and list are
            // untouched.
            if (CheckEdited() == false)
            {
                return;
            }

            // イメージを閉じる
            disk.Close();

            // ディスクノードを削除
            treeMain.Nodes[disk.Current].Remove();

            // ノードがまだある場合、選択中のディスクをカレントにする
            if (treeMain.Nodes.Count > 0)
            {
                // While other images remain, the first root node is selected and the method
                // returns early, so the list and status labels are not cleared.
                treeMain.SelectedNode = treeMain.Nodes[0];
                return;
            }

            // ノードが一つも無ければ情報をクリアする
            lstvMain.Clear();
            // With no images left, the list, menus, window title and all four status labels are
            // reset to their unloaded state.
            ChangeMenuOnOff(Selected.Unread);
            Text = "D77Man";
            stsMainDiskInfo.Text = "";
            stsMainDirectoryInfo.Text = "";
            stsMainFileInfo.Text = "";
            stsMainMessage.Text = "";
        }

        /// <summary>
        /// 閉じるメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void ctxMainDiskClose_Click(object sender, EventArgs e)
        {
            // The disk context menu closes the current image through the same path as File >
            // Close, including the unsaved-edit check.
            mnuMainFileClose_Click(sender, e);
        }

        /// <summary>
        /// 最近使ったファイルファイルメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileRecentFilesFile_Click(object sender, EventArgs e)
        {
            // "&"を取り除く
            try
            {
                // Takes the text after the first space as the path. If the text has no space,
                // IndexOf returns -1, so Substring(0) passes the whole text.
                ReadD77File(((ToolStripMenuItem)sender).Text.Substring(((ToolStripMenuItem)sender).Text.IndexOf(' ') + 1));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, D77Man.OpenFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// 終了メニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainFileExit_Click(object sender, EventArgs e)
        {
            // 終了確認
            if (CheckAllEdited() == false)
            {
                UpdateTreeName();
                SetTitle();
                SetStatusInformation();
                return;
            }

            // Exiting this way raises FormClosing with ApplicationExitCall, so the unsaved-edit
            // check just done here is not asked a second time.
            Application.Exit();
        }
        #endregion

        #region 編集メニュー
        // 編集メニュー（リネーム、移動、コピー、削除等）を説明する

        /// <summary>
        /// リネームメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainEditRename_Click(object sender, EventArgs e)
        {
            // The rename dialog is created on first use and reused afterwards; it is only
            // recreated once it has been disposed.
            if (renameDlg == null || renameDlg.IsDisposed == true)
            {
                renameDlg = new frmRenameDialog();
            }

            // ディスクをリネームする場合
            if (status == Selected.TreeDisk)
            {
                // RenameDisk first sets disk.D77.CurrentImage to the given index, so the child
                // node updated here is the one for the renamed image. The list branch below also
                // updates the list text and resizes the columns.
                if (RenameDisk(treeMain.SelectedNode.Index) == true)
                {
                    treeMain.Nodes[disk.Current].Nodes[disk.D77.CurrentImage].Text = renameDlg.RenameText;
                    SetStatusInformation();
                }
            }
            else if (status == Selected.ListDisk)
            {
                if (RenameDisk((int)lstvMain.SelectedItems[0].Tag) == true)
                {
                    treeMain.Nodes[disk.Current].Nodes[disk.D77.CurrentImage].Text = renameDlg.RenameText;
                    lstvMain.SelectedItems[0].Text = renameDlg.RenameText;
                    lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                    SetStatusInformation();
                }
            }

            // パーティションをリネームする場合
            else if (status == Selected.TreePartition)
            {
                // RenamePartition sets disk.DOS.Current, which then picks the partition child node
                // under the current root.
                if (RenamePartition(treeMain.SelectedNode.Index) == true)
                {
                    treeMain.Nodes[disk.Current].Nodes[disk.DOS.Current].Text = renameDlg.RenameText;
                    SetStatusInformation();
                }
            }
            else if (status == Selected.ListPartition)
            {
                if (RenamePartition((int)lstvMain.SelectedItems[0].Tag) == true)
                {
                    treeMain.Nodes[disk.Current].Nodes[disk.DOS.Current].Text = renameDlg.RenameText;
                    lstvMain.SelectedItems[0].Text = renameDlg.RenameText;
                    lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                    SetStatusInformation();
                }
            }

            // テープをリネームする場合
            else if (status == Selected.TreeTape)
            {
                try
                {
                    // Tape renames run inside try, so an exception is shown under the RenameFile
                    // caption. After a tree rename, the list is rebuilt with AddTapeToList so it
                    // shows the new name.
                    if (RenameTape(treeMain.SelectedNode.Index) == true)
                    {
                        treeMain.SelectedNode.Text = renameDlg.RenameText;
                        AddTapeToList();
                        SetStatusInformation();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, D77Man.RenameFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                }
            }
            else if (status == Selected.ListTape || status == Selected.ListTapes)
            {
                try
                {
                    // The Tag of the first selected item is both the tape file number passed to
                    // RenameTape and the child node index updated afterwards. Only that item is
                    // renamed when several are selected.
                    if (RenameTape((int)lstvMain.SelectedItems[0].Tag) == true)
                    {
                        treeMain.Nodes[disk.Current].Nodes[(int)lstvMain.SelectedItems[0].Tag].Text
                            = renameDlg.RenameText;
                        lstvMain.SelectedItems[0].Text = renameDlg.RenameText;
                        lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                        SetStatusInformation();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, D77Man.RenameFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
                }
            }

            // ファイルをリネームする場合 (Cpm／Flexは大文字に変換しないとエラーになるので変換する)
            else if (status == Selected.ListFile || status == Selected.ListFiles)
            {
                try
                {
                    // The returned bool is ignored here because RenameFile refreshes the list,
                    // selection and title itself.
                    RenameFile();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, D77Man.RenameFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
                }
            }
            else if (status == Selected.ListHddFile || status == Selected.ListHddFiles)
            {
                try
                {
                    RenameHddFile();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, D77Man.RenameFile, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// リネームメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void ctxMainDiskRename_Click(object sender, EventArgs e)
        {
            mnuMainEditRename_Click(sender, e);
        }

        /// <summary>
        /// リネームメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void ctxMainFileRename_Click(object sender, EventArgs e)
        {
            mnuMainEditRename_Click(sender, e);
        }

        /// <summary>
        /// ディスクのリネーム処理
        /// </summary>
        /// <param name="imageNo">イメージ番号</param>
        /// <returns>true:リネーム成功, false:リネーム失敗</returns>
        private bool RenameDisk(int imageNo)
        {
            // Setting CurrentImage first makes DiskName read and write the chosen image rather
            // than the one that was current before.
            disk.D77.CurrentImage = imageNo;
            renameDlg.Text = D77Man.RenameDisk;
            renameDlg.RenameText = disk.D77.DiskName;
            if (renameDlg.ShowDialog(this) == DialogResult.OK)
            {
                // ディスク名をイメージにセット
                disk.D77.DiskName = renameDlg.RenameText;

                // 編集したので更新
                disk.Update = true;
                SetTitle();
                return true;
            }
            return false;
        }

        /// <summary>
        /// パーティションのリネーム処理
        /// </summary>
        /// <param name="imageNo">イメージ番号</param>
        /// <returns>true:リネーム成功, false:リネーム失敗</returns>
        private bool RenamePartition(int imageNo)
        {
            // Setting DOS.Current first makes PartitionName refer to the chosen partition.
            disk.DOS.Current = imageNo;
            renameDlg.Text = D77Man.RenamePartition;
            renameDlg.RenameText = disk.DOS.PartitionName;
            if (renameDlg.ShowDialog(this) == DialogResult.OK)
            {
                // パーティション名をイメージにセット
                disk.DOS.PartitionName = renameDlg.RenameText;

                // 編集したので更新
                disk.Update = true;
                SetTitle();
                return true;
            }
            return false;
        }

        /// <summary>
        /// テープのリネーム処理
        /// </summary>
        /// <param name="fileNo">ファイル番号</param>
        /// <returns>true:リネーム成功, false:リネーム失敗</returns>
        private bool RenameTape(int fileNo)
        {
            renameDlg.Text = D77Man.RenameFile;
            // The dialog starts with the file's current name from T77.Files(); cancelling leaves
            // the image and disk.Update unchanged.
            renameDlg.RenameText = disk.T77.Files()[fileNo].FileName;
            if (renameDlg.ShowDialog(this) == DialogResult.OK)
            {
                disk.T77.Name(fileNo, renameDlg.RenameText);

                // 編集したので更新
                disk.Update = true;
                SetTitle();
                return true;
            }
            return false;
        }

        /// <summary>
        /// ファイルのリネーム処理
        /// </summary>
        /// <returns>true:リネーム成功, false:リネーム失敗</returns>
        private bool RenameFile()
        {
            // リネームするファイルをバックアップ
            String beforeFile = lstvMain.SelectedItems[0].Text;

            renameDlg.Text = D77Man.RenameFile;
            renameDlg.RenameText = beforeFile;

            // DIR、パーティションが選ばれていたら終了
            if (lstvMain.SelectedItems[0].ImageIndex == 7)
            {
                return false;
            }

            if (renameDlg.ShowDialog(this) == DialogResult.OK)
            {
                String afterFile = renameDlg.RenameText;

                // Picks the rename call for the image's OS type. OS-9 and MS-DOS get the current
                // directory prefixed to both names, while FBASIC, CP/M and Flex use the bare
                // names. An OS type not listed returns false without marking the image edited.
                switch (disk.D77.OSType)
                {
                    // N88-BASIC
                    case D77Lib.OS.FBASIC:
                        disk.D77.Name(beforeFile, afterFile);
                        break;

                    // OS-9
                    case D77Lib.OS.OS9:
                        ((D77Lib.D77Os9)disk.D77).Rename(os9cd + beforeFile, os9cd + afterFile);
                        break;

                    // CP/M
                    case D77Lib.OS.CPM:
                        D77Lib.D77Cpm cpm = (D77Lib.D77Cpm)(disk.D77);
                        // The new name is upper-cased before renaming, and the same upper-cased
                        // value is later used to find the item in the rebuilt list. For example,
                        // "game.com" becomes "GAME.COM".
                        afterFile = afterFile.ToUpper();
                        cpm.Ren(beforeFile, afterFile);
                        break;

                    // Flex
                    case D77Lib.OS.FLEX:
                        D77Lib.D77Flex flex = (D77Lib.D77Flex)(disk.D77);
                        afterFile = afterFile.ToUpper();
                        flex.Rename(beforeFile, afterFile);
                        break;

                    // N88-DOS
                    case D77Lib.OS.MSDOS:
                        ((D77Lib.D77Dos)disk.D77).Ren(doscd + beforeFile, doscd + afterFile);
                        break;

                    default:
                        return false;
                }

                // The list is rebuilt from the image, then the renamed item is selected by its new
                // name. If it cannot be found, status and menus fall back to the single-file
                // state; otherwise the list scrolls to the selected item.
                AddFileToList();
                if (SelectListItem(afterFile, Selected.ListFile) == false)
                {
                    status = Selected.ListFile;
                    ChangeMenuOnOff(Selected.ListFile);
                    SetStatusInformation();
                }
                else
                {
                    lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);
                }

                // リネームしたので更新
                disk.Update = true;
                SetTitle();
                return true;
            }
            return false;
        }

        /// <summary>
        /// HDDファイルのリネーム処理
        /// </summary>
        /// <returns>true:リネーム成功, false:リネーム失敗</returns>
        private bool RenameHddFile()
        {
            // リネームするファイルをバックアップ
            String beforeFile = lstvMain.SelectedItems[0].Text;

            renameDlg.Text = D77Man.RenameFile;
            renameDlg.RenameText = beforeFile;

            // DIR、パーティションが選ばれていたら終了
            if (lstvMain.SelectedItems[0].ImageIndex == 7)
            {
                return false;
            }

            if (renameDlg.ShowDialog(this) == DialogResult.OK)
            {
                String afterFile = renameDlg.RenameText;

                // HDD renames go through disk.DOS with the current DOS directory prefixed to both
                // names; no case conversion is applied.
                disk.DOS.Ren(doscd + beforeFile, doscd + afterFile);

                AddHddFileToList();
                // Unlike RenameFile, a failed reselection here updates the menus and status bar
                // but leaves the status field unchanged.
                if (SelectListItem(afterFile, Selected.ListHddFile) == false)
                {
                    ChangeMenuOnOff(Selected.ListHddFile);
                    SetStatusInformation();
                }
                else
                {
                    lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);
                }

                // リネームしたので更新
                disk.Update = true;
                SetTitle();
                return true;
            }
            return false;
        }

        /// <summary>
        /// コピーメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void mnuMainEditCopy_Click(object sender, EventArgs e)
        {
            // ディスクをコピーする場合
            if (status == Selected.TreeDisk)
            {
                // A tree selection copies the image at the selected root-child index; a list
                // selection uses the index stored in the item's Tag.
                CopyDisk(treeMain.SelectedNode.Index);
            }
            else if (status == Selected.ListDisk)
            {
                CopyDisk((int)lstvMain.SelectedItems[0].Tag);
            }

            // テープをコピーする場合
            else if (status == Selected.TreeTape)
            {
                // A single tree node is wrapped in a one-element array so tree and list selections
                // share the same CopyTape call.
                int[] copyItem = { treeMain.SelectedNode.Index };
                CopyTape(copyItem, true);
            }
            else if (status == Selected.ListTape || status == Selected.ListTapes)
            {
                // Gathers the Tag index of every selected list item, so several tape files can be
                // copied in one call. For example, with items tagged 2 and 5 selected, the array
                // is {2, 5}.
                int[] copyItem = new int[lstvMain.SelectedItems.Count];
                for (int i = 0; i < copyItem.Length; i++)
                {
                    copyItem[i] = (int)lstvMain.SelectedItems[i].Tag;
                }
                CopyTape(copyItem, true);
            }

            // ファイルをコピーする場合
            else if (status == Selected.ListFile || status == Selected.ListFiles)
            {
                // Disk files and HDD files are copied by separate methods; both are passed true,
                // as the tape copy is.
                CopyFile(true);
            }

            // HDDファイルをコピーする場合
            else if (status == Selected.ListHddFile || status == Selected.ListHddFiles)
            {
                CopyHddFile(true);
            }
        }

        /// <summary>
        /// ディスクコピーメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void ctxMainDiskCopy_Click(object sender, EventArgs e)
        {
            mnuMainEditCopy_Click(sender, e);
        }

        /// <summary>
        /// ファイルコピーメニュー処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void ctxMainFileCopy_Click(object sender, EventArgs e)
        {
            mnuMainEditCopy_Click(sender, e);
        }

        /// <summary>
        /// コピーボタン処理
        /// </summary>
        /// <param name="sender">送信したオブジェクト</param>
        /// <param name="e">オブジェクトのイベント</param>
        private void tlsMainCopy_Click(object sender, EventArgs e)
        {
            // Toolbar and context-menu copy commands all run the same status-based dispatch as
            // Edit > Copy.
            mnuMainEditCopy_Click(sender, e);
        }
        #endregion
    }
}
