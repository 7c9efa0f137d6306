/*
 * Fills the main form's tree view and list view from the image selected in the shared `disk`
 * object, and saves or asks to save edited images. The image can be a D77 disk image, a T77 tape
 * or an HDD image with DOS partitions. Several methods point `disk.Current` at each open image in
 * turn and put it back before returning, because every `disk` property reads the current image.
 * Top-level tree node i is assumed to belong to image i. Each list rebuild clears columns and
 * rows, detaches the sorter, adds rows whose int `Tag` identifies the entry, then reattaches a
 * `ListViewItemComparer`.
 */
namespace D77Manager
{
    using System;
    using System.IO;
    using D77Library;
    using DOSLibrary;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Linq;

    public partial class frmMain : Form
    {
        /// <summary>
        /// Asks for a target path and writes the current image there. Returns true only when the
        /// user confirmed the dialog, and false on cancel with nothing changed. D77 and T77 images
        /// are written from memory with their own `Write`. HDD images are copied file to file
        /// instead, so the copy source depends on whether a `TempPath` working copy exists.
        /// </summary>
        private bool SaveD77FileWithDialog()
        {
            string d77 = "d77 files (*.d77)|*.d77";
            string t77 = "t77 files (*.t77)|*.t77";
            string hdd = "towns hdd images (*.h0;*.h1;*.h2;*.h3)|*.h0;*.h1;*.h2;*.h3";
            string allfiles = D77Man.AllFiles + " (*.*)| *.*";
            SaveFileDialog filedialog = new SaveFileDialog();
            filedialog.RestoreDirectory = true;
            // The filter always has two pairs: a type-specific one chosen by `disk.Type`, followed
            // by all files. For example, a T77 image gives "t77 files (*.t77)|*.t77|" followed by
            // the all-files pair, with the first pair selected by default.
            filedialog.Filter = string.Format("{0}|{1}",
					disk.Type == Disk.DiskType.D77 ? d77 :
					disk.Type == Disk.DiskType.T77 ? t77 : hdd, allfiles
					);
            if (filedialog.ShowDialog() == DialogResult.OK)
            {
                if (disk.Type == Disk.DiskType.D77)
                {
                    disk.FilePath = filedialog.FileName;
                    disk.D77.Write(disk.FilePath);
                }
                else if (disk.Type == Disk.DiskType.T77)
                {
                    disk.FilePath = filedialog.FileName;
                    disk.T77.Write(disk.FilePath);
                }
                else if (disk.Type == Disk.DiskType.HDD)
                {
                    // With an empty `TempPath` the file at `FilePath` is the image in use, so it
                    // is the copy source. Otherwise `TempPath` holds the working copy and is
                    // copied instead.
                    if (disk.TempPath.Equals(""))
                    {
                        // Choosing the file's own current name copies nothing here. Deleting the
                        // target first would delete the source.
                        if (!disk.FilePath.Equals(filedialog.FileName))
                        {
                            // `File.Copy(source, dest)` without an overwrite flag throws if dest
                            // exists, so an existing target is removed first.
                            if (File.Exists(filedialog.FileName))
                            {
                                File.Delete(filedialog.FileName);
                            }
                            this.FileCopy(disk.FilePath, filedialog.FileName);
                            // `disk.DOS.FileName` is repointed to the new copy only in this
                            // branch. The `TempPath` branch leaves it unchanged.
                            disk.DOS.FileName = filedialog.FileName;
                        }
                    }
                    else
                    {
                        if (File.Exists(filedialog.FileName))
                        {
                            File.Delete(filedialog.FileName);
                        }
                        this.FileCopy(disk.TempPath, filedialog.FileName);
                    }
                    // `FilePath` is updated for every HDD case, even when nothing was copied
                    // because the name was unchanged.
                    disk.FilePath = filedialog.FileName;
                }
                this.UpdateRecentFiles(disk.FilePath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether the current image may be left. Returns false only when the user cancels
        /// or a chosen save fails. An HDD image without a `TempPath` returns true without asking.
        /// An unmodified image (`Update` false) also passes. A "No" answer passes without saving.
        /// </summary>
        private bool CheckEdited()
        {
            if ((disk.Type == Disk.DiskType.HDD) && disk.TempPath.Equals(""))
            {
                return true;
            }
            if (disk.Update)
            {
                DialogResult response = MessageBox.Show(string.Format(D77Man.ConfirmSave, disk.FilePath), "D77Man", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                if (response == DialogResult.Cancel)
                {
                    return false;
                }
                if (response == DialogResult.Yes)
                {
                    // The result of `SaveD77File` is returned as is, so a failed or abandoned save
                    // keeps the caller from going on.
                    return this.SaveD77File();
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the save prompt over every open image and restores `disk.Current` before each
        /// return. Cancel stops with false. Abort stops with true and leaves later images
        /// unchecked. Yes saves this image. Ignore saves this image and then every later modified
        /// image without asking again. Any other answer skips the image. A failed save stops with
        /// false.
        /// </summary>
        private bool CheckAllEdited()
        {
            // The confirmation dialog is kept in a field and reused. It is only recreated when it
            // was never made or has been disposed.
            if ((this.confirmDlg == null) || this.confirmDlg.IsDisposed)
            {
                this.confirmDlg = new frmConfirmSaveDialog();
            }
            DialogResult response;
            // `lastResponse` starts as OK so the first modified image is always prompted. Only a
            // stored Ignore changes the path taken for later images.
            DialogResult lastResponse = DialogResult.OK;
            // `org` is kept because the loop moves `disk.Current`, and the caller's selection must
            // come back unchanged on every exit path.
            int org = disk.Current;
            for (int i = 0; i < disk.Count; i++)
            {
                disk.Current = i;
                // The same in-place HDD rule as `CheckEdited` applies: an image with no `TempPath`
                // is never prompted or saved here.
                if (disk.Type == Disk.DiskType.HDD && disk.TempPath.Equals(""))
                {
                    continue;
                }
                if (disk.Update)
                {
                    // Trace with three images where the second and third are modified. Answering
                    // Ignore on the second saves it and stores Ignore. The third is then saved
                    // through `SaveD77File` here with no dialog.
                    if (lastResponse == DialogResult.Ignore)
                    {
                        if (!this.SaveD77File())
                        {
                            disk.Current = org;
                            return false;
                        }
                    }
                    else
                    {
                        this.confirmDlg.FilePath = disk.FilePath;
                        response = this.confirmDlg.ShowDialog();
                        if (response == DialogResult.Cancel)
                        {
                            disk.Current = org;
                            return false;
                        }
                        if (response == DialogResult.Abort)
                        {
                            disk.Current = org;
                            return true;
                        }
                        if ((response == DialogResult.Yes) || (response == DialogResult.Ignore))
                        {
                            // `Update` is cleared when the save succeeds and stays set when it
                            // fails. A failure ends the whole run with false.
                            disk.Update = !this.SaveD77File();
                            if (disk.Update)
                            {
                                disk.Current = org;
                                return false;
                            }
                            // Yes is stored too, but only a stored Ignore skips later prompts.
                            // After Yes, the next modified image is still asked about.
                            lastResponse = response;
                        }
                    }
                }
            }
            disk.Current = org;
            return true;
        }

        /// <summary>
        /// Copies a file under a wait cursor. `finally` restores the default cursor whether or not
        /// the copy throws, and the exception still reaches the caller. The destination must not
        /// exist; the callers above delete it first.
        /// </summary>
        private void FileCopy(string source, string dest)
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                File.Copy(source, dest);
            }
            catch {
                throw;
            }
            finally {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Adds a new top-level node for the current D77 image, labelled with its file name, with
        /// one child per entry in `DiskInfo`. It then selects child `node`, which must be a valid
        /// index into `DiskInfo`. `BeginUpdate`/`EndUpdate` keep the tree from redrawing for each
        /// node.
        /// </summary>
        private void AddDiskToTree(int node)
        {
            this.treeMain.BeginUpdate();
            TreeNode[] subNodes = new TreeNode[disk.D77.DiskInfo.Length];
            for (int i = 0; i < disk.D77.DiskInfo.Length; i++)
            {
                subNodes[i] = this.GetDiskNode(disk.D77.DiskInfo[i]);
            }
            TreeNode mainnode = new TreeNode(Path.GetFileName(disk.FilePath), 0, 0, subNodes);
            treeMain.Nodes.Add(mainnode);
            treeMain.SelectedNode = subNodes[node];
            treeMain.EndUpdate();
            this.ChangeMenuOnOff(Selected.TreeDisk);
        }

        /// <summary>
        /// Rebuilds the children of the existing top-level node at `disk.Current` instead of adding
        /// a new one. The node list is the same as in the other overload. The tree must already
        /// hold a top-level node at that index, and `node` must be a valid child index after the
        /// rebuild.
        /// </summary>
        private void AddDiskToTree(int parent, int node)
        {
            treeMain.BeginUpdate();
            treeMain.Nodes[disk.Current].Nodes.Clear();
            for (int i = 0; i < disk.D77.DiskInfo.Length; i++)
            {
                TreeNode subnode = this.GetDiskNode(disk.D77.DiskInfo[i]);
                treeMain.Nodes[disk.Current].Nodes.Add(subnode);
            }
            treeMain.SelectedNode = treeMain.Nodes[disk.Current].Nodes[node];
            treeMain.EndUpdate();
            this.ChangeMenuOnOff(Selected.TreeDisk);
        }

        /// <summary>
        /// Maps the entry's `OSType` to an image-list index and labels the node with `DiskName`.
        /// `OS.UNKNOWN` gets 5, and any OS value not listed falls to 4. `AddDiskToList` repeats the
        /// same mapping (0x12 is 18, 0x13 is 19), so a change here belongs there too.
        /// </summary>
        private TreeNode GetDiskNode(D77Library.D77Base.D77Info info)
        {
            int imageIndex = 0;
            switch (info.OSType)
            {
                case OS.FBASIC:
                    imageIndex = 1;
                    break;
                case OS.OS9:
                    imageIndex = 2;
                    break;
                case OS.CPM:
                    imageIndex = 3;
                    break;
                case OS.FLEX:
                    imageIndex = 0x12;
                    break;
                case OS.MSDOS:
                    imageIndex = 0x13;
                    break;
                case OS.UNKNOWN:
                    imageIndex = 5;
                    break;
                default:
                    imageIndex = 4;
                    break;
            }
            return new TreeNode(info.DiskName, imageIndex, imageIndex);
        }

        private TreeNode GetDiskNode()
        {
            // Uses the entry at `D77.CurrentImage`, so the result follows whichever disk inside
            // the image file is current.
            D77Library.D77Base.D77Info info = disk.D77.DiskInfo[disk.D77.CurrentImage];
            return this.GetDiskNode(info);
        }

        /// <summary>
        /// Adds a top-level node for the current tape with one child per file from `T77.Files()`.
        /// Each child's `Tag` holds the tape `FileNo`. An empty tape gets a node with no children.
        /// Unlike the disk tree, the top node itself is selected and expanded.
        /// </summary>
        private void AddTapeToTree()
        {
            this.treeMain.BeginUpdate();
            TreeNode mainnode;
            D77Library.T77Basic.FileInfo[] list = disk.T77.Files();
            int size = list.Length;
            if (size > 0)
            {
                TreeNode[] subNodes = new TreeNode[size];
                for (int i = 0; i < size; i++)
                {
                    int imageIndex = 0;
                    // The attribute-to-icon mapping is the same in `GetTapeNode` and
                    // `AddTapeToList`. Any attribute other than the four listed gets icon 8.
                    switch (CommonCode.GetFbasicAttr(list[i].FileType, list[i].BinaryType))
                    {
                        case "0B":
                            imageIndex = 13;
                            break;

                        case "0A":
                            imageIndex = 14;
                            break;

                        case "1A":
                            imageIndex = 15;
                            break;

                        case "2B":
                            imageIndex = 0x10;
                            break;

                        default:
                            imageIndex = 8;
                            break;
                    }
                    subNodes[i] = new TreeNode(list[i].FileName, imageIndex, imageIndex);
                    subNodes[i].Tag = list[i].FileNo;
                }
                mainnode = new TreeNode(Path.GetFileName(disk.FilePath), 0x15, 0x15, subNodes);
            }
            else
            {
                mainnode = new TreeNode(Path.GetFileName(disk.FilePath), 0x15, 0x15);
            }
            treeMain.Nodes.Add(mainnode);
            treeMain.SelectedNode = mainnode;
            treeMain.SelectedNode.Expand();
            treeMain.EndUpdate();
            this.ChangeMenuOnOff(Selected.TreeT77);
        }

        /// <summary>
        /// Builds a single tape file node with the same attribute-to-icon mapping as
        /// `AddTapeToTree`. Unlike `AddTapeToTree`, it sets no `Tag`.
        /// </summary>
        private TreeNode GetTapeNode(string filename, int fileType, int binaryType)
        {
            int imageIndex = 0;
            switch (CommonCode.GetFbasicAttr(fileType, binaryType))
            {
                case "0B":
                    imageIndex = 13;
                    break;

                case "0A":
                    imageIndex = 14;
                    break;

                case "1A":
                    imageIndex = 15;
                    break;

                case "2B":
                    imageIndex = 0x10;
                    break;

                default:
                    imageIndex = 8;
                    break;
            }
            return new TreeNode(filename, imageIndex, imageIndex);
        }

        /// <summary>
        /// Adds a top-level node for an HDD image with one child per entry in `DOS.PartitionTable`,
        /// all sharing icon 20. It selects child `node`, which must be a valid partition index.
        /// </summary>
        private void AddPartitionToTree(int node)
        {
            this.treeMain.BeginUpdate();
            TreeNode[] subNodes = new TreeNode[disk.DOS.PartitionTable.Length];
            for (int i = 0; i < disk.DOS.PartitionTable.Length; i++)
            {
                subNodes[i] = new TreeNode(disk.DOS.PartitionTable[i].PartitionName, 20, 20);
            }
            TreeNode mainnode = new TreeNode(Path.GetFileName(disk.FilePath), 0x16, 0x16, subNodes);
            treeMain.Nodes.Add(mainnode);
            treeMain.SelectedNode = subNodes[node];
            treeMain.EndUpdate();
            this.ChangeMenuOnOff(Selected.TreePartition);

        }

        /// <summary>
        /// Relabels every top-level node with the file name of its image, so the tree follows
        /// `FilePath` changes such as a save under a new name. It relies on node i belonging to
        /// image i, and it puts `disk.Current` back afterwards.
        /// </summary>
        private void UpdateTreeName()
        {
            int org = disk.Current;
            for (int i = 0; i < disk.Count; i++)
            {
                disk.Current = i;
                this.treeMain.Nodes[i].Text = Path.GetFileName(disk.FilePath);
            }
            disk.Current = org;
        }

        /// <summary>
        /// Lists the disks inside the current D77 image, one row each: name, format, media, write
        /// protect and size. Every row's `Tag` is its position in `DiskInfo`. The sorter is set to
        /// null while rows are added and reattached at the end, which sorts the finished list once.
        /// </summary>
        private void AddDiskToList()
        {
            this.lstvMain.BeginUpdate();
            this.lstvMain.Columns.Clear();
            this.lstvMain.Items.Clear();
            lstvMain.ListViewItemSorter = null;
            this.lstvMain.Columns.Add(D77Man.DiskName);
            this.lstvMain.Columns.Add(D77Man.Format);
            this.lstvMain.Columns.Add(D77Man.Media);
            this.lstvMain.Columns.Add(D77Man.WriteProtect);
            this.lstvMain.Columns.Add(D77Man.Size);
            this.lstvMain.Columns.Add("");
            this.lstvMain.Columns[4].Tag = "N";
            this.lstvMain.Columns[4].TextAlign = HorizontalAlignment.Right;
            int i = 0;
            // The explicit cast needs `disk.D77` to be a `D77Dos`; any other runtime type throws
            // `InvalidCastException`.
            D77Library.D77Base.D77Info[] info = ((D77Dos)disk.D77).DiskInfo;
            foreach (D77Library.D77Base.D77Info diskInfo in info)
            {
                ListViewItem item = new ListViewItem(diskInfo.DiskName);
                item.Tag = i++;
                switch (diskInfo.OSType)
                {
                    case OS.FBASIC:
                        item.ImageIndex = 1;
                        break;
                    case OS.OS9:
                        item.ImageIndex = 2;
                        break;
                    case OS.CPM:
                        item.ImageIndex = 3;
                        break;
                    case OS.FLEX:
                        item.ImageIndex = 18;
                        break;
                    case OS.MSDOS:
                        item.ImageIndex = 19;
                        break;
                    case OS.UNKNOWN:
                        item.ImageIndex = 5;
                        break;
                    default:
                        item.ImageIndex = 4;
                        break;
                }
                string format = CommonCode.GetFormatType(diskInfo.OSType);
                string media = CommonCode.GetDiskType(diskInfo.DiskType);
                // Trace: `FormatType` 0x20 with `DiskType` 0x10 appends " (2D FORMAT)". The same
                // `FormatType` with any other `DiskType` adds nothing. `FormatType` 0x31 appends "
                // (1D FORMAT)" whatever the `DiskType`.
                if ((diskInfo.FormatType == 0x00) || (diskInfo.FormatType == 0x10) || (diskInfo.FormatType == 0x20) || (diskInfo.FormatType == 0x30))
                {
                    if (diskInfo.DiskType == 0x10)
                    {
                        media += " (2D FORMAT)";
                    }
                }
                if (diskInfo.FormatType == 0x31)
                {
                    media += " (1D FORMAT)";
                }
                item.SubItems.Add(format);
                item.SubItems.Add(media);
                item.SubItems.Add(diskInfo.Protect ? "ON" : "OFF");
                // "###,##0" puts in group separators and always keeps at least one digit. For
                // example, 1261568 shows as "1,261,568" and 0 shows as "0".
                item.SubItems.Add(diskInfo.DiskSize.ToString("###,##0"));
                this.lstvMain.Items.Add(item);
            }
            // The column count changes between views (3 to 8 columns), so a `sortColumn` left over
            // from another view can be out of range. For example, `sortColumn` 5 in the 3-column
            // partition list passes a null tag instead of indexing past the end.
            this.lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? this.lstvMain.Columns[sortColumn].Tag : null, sortOrder);
            this.lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            this.lstvMain.EndUpdate();
            // Disk and partition lists allow a single selection only. File and tape lists turn
            // multiple selection back on.
            this.lstvMain.MultiSelect = false;
        }

        /// <summary>
        /// Lists the partitions of an HDD image: name, format name and byte size. Each row's `Tag`
        /// is its partition index. The size keeps its raw value through `SubItem`.
        /// </summary>
        private void AddPartitionToList()
        {
            this.lstvMain.BeginUpdate();
            this.lstvMain.Columns.Clear();
            this.lstvMain.Items.Clear();
            lstvMain.ListViewItemSorter = null;
            this.lstvMain.Columns.Add(D77Man.DiskName);
            this.lstvMain.Columns.Add(D77Man.Format);
            this.lstvMain.Columns.Add(D77Man.Size);
            this.lstvMain.Columns[2].Tag = "N";
            this.lstvMain.Columns[2].TextAlign = HorizontalAlignment.Right;
            for (int i = 0; i < disk.DOS.PartitionTable.Length; i++)
            {
                ListViewItem item = new ListViewItem(disk.DOS.PartitionTable[i].PartitionName);
                item.Tag = i;
                item.ImageIndex = 20;
                item.SubItems.Add(disk.DOS.PartitionTable[i].FormatName);
                item.SubItems.Add(this.SubItem(disk.DOS.PartitionTable[i].Bytes.ToString("###,##0"), disk.DOS.PartitionTable[i].Bytes));
                this.lstvMain.Items.Add(item);
            }
            this.lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? this.lstvMain.Columns[sortColumn].Tag : null, sortOrder);
            this.lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            this.lstvMain.EndUpdate();
            this.lstvMain.MultiSelect = false;
        }

        /// <summary>
        /// Lists the files of the current tape, with the tape `FileNo` as each row's `Tag`. Files
        /// whose attribute is "2B" are loaded so their start, end and entry addresses can be shown.
        /// Those three columns stay empty for every other file.
        /// </summary>
        private void AddTapeToList()
        {
            this.lstvMain.BeginUpdate();
            this.lstvMain.Columns.Clear();
            this.lstvMain.Items.Clear();
            lstvMain.ListViewItemSorter = null;
            this.lstvMain.Columns.Add(D77Man.FileName);
            this.lstvMain.Columns.Add(D77Man.Type);
            this.lstvMain.Columns.Add(D77Man.Attributes);
            this.lstvMain.Columns.Add(D77Man.Order);
            this.lstvMain.Columns.Add(D77Man.Size);
            this.lstvMain.Columns.Add(D77Man.Start);
            this.lstvMain.Columns.Add(D77Man.End);
            this.lstvMain.Columns.Add(D77Man.Entry);
            // Order (index 3) and Size (index 4) are the columns marked "N" and right-aligned.
            this.lstvMain.Columns[3].Tag = "N";
            this.lstvMain.Columns[3].TextAlign = HorizontalAlignment.Right;
            this.lstvMain.Columns[4].Tag = "N";
            this.lstvMain.Columns[4].TextAlign = HorizontalAlignment.Right;
            foreach (D77Library.T77Basic.FileInfo info in disk.T77.Files())
            {
                ListViewItem item = new ListViewItem(info.FileName);
                item.Tag = info.FileNo;
                string attr = CommonCode.GetFbasicAttr(info.FileType, info.BinaryType);
                switch (attr)
                {
                    case "0B":
                        item.ImageIndex = 13;
                        break;

                    case "0A":
                        item.ImageIndex = 14;
                        break;

                    case "1A":
                        item.ImageIndex = 15;
                        break;

                    case "2B":
                        item.ImageIndex = 0x10;
                        break;

                    default:
                        item.ImageIndex = 8;
                        break;
                }
                item.SubItems.Add(CommonCode.GetFbasicType(info.FileType, info.BinaryType));
                item.SubItems.Add(attr);
                // Order is shown one-based. For example, `FileNo` 0 shows as "1" and keeps 1 in
                // its `Tag`.
                item.SubItems.Add(this.SubItem((info.FileNo + 1).ToString("#,##0"), info.FileNo + 1));
                item.SubItems.Add(this.SubItem(info.Size.ToString("###,##0"), info.Size));
                try
                {
                    if (attr.Equals("2B"))
                    {
                        // `Loadm` leaves the addresses in `StartAddr`, `EndAddr` and `EntryAddr`
                        // on `disk.T77`, which are read right after. Each listed "2B" file
                        // overwrites the previous file's values.
                        disk.T77.Loadm(info.FileNo);
                        // "X4" gives four upper-case hex digits with leading zeros. For example,
                        // 0x1A0 shows as "01A0".
                        item.SubItems.Add(disk.T77.StartAddr.ToString("X4"));
                        item.SubItems.Add(disk.T77.EndAddr.ToString("X4"));
                        item.SubItems.Add(disk.T77.EntryAddr.ToString("X4"));
                    }
                }
                catch
                {
                    // A failed load still keeps the row. The Type text gets the `Broken` prefix
                    // and the icon becomes 9. The `StartsWith` check keeps the prefix from being
                    // added twice.
                    if (!item.SubItems[1].Text.StartsWith(D77Man.Broken))
                    {
                        item.SubItems[1].Text = D77Man.Broken + item.SubItems[1].Text;
                        item.ImageIndex = 9;
                    }
                }
                this.lstvMain.Items.Add(item);
            }
            this.lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? this.lstvMain.Columns[sortColumn].Tag : null, sortOrder);
            this.lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            this.lstvMain.EndUpdate();
            this.lstvMain.MultiSelect = true;
        }

        /// <summary>
        /// Makes a sub-item that pairs the display text with its raw integer in `Tag`. For example,
        /// the text "12,288" is kept with `Tag` 12288, so the number survives even though the text
        /// has separators.
        /// </summary>
        private ListViewItem.ListViewSubItem SubItem(string text, int value)
        {
            var sub = new ListViewItem.ListViewSubItem();
            sub.Text = text;
            sub.Tag = value;
            return sub;
        }

        /// <summary>
        /// Rebuilds the file list for the current D77 image, with columns and rows depending on its
        /// `OSType`. FBASIC, OS-9, CP/M and FLEX are listed here, and MS-DOS goes to
        /// `AddDosFileToList`. Any other OS value leaves the list with no columns or rows. The
        /// sorter and column sizing are reapplied after every case.
        /// </summary>
        private void AddFileToList()
        {
            int i = 0;
            this.lstvMain.BeginUpdate();
            this.lstvMain.Columns.Clear();
            this.lstvMain.Items.Clear();
            lstvMain.ListViewItemSorter = null;
            switch (disk.D77.OSType)
            {
                case OS.FBASIC:
                    {
                        this.lstvMain.Columns.Add(D77Man.FileName);
                        this.lstvMain.Columns.Add(D77Man.Type);
                        this.lstvMain.Columns.Add(D77Man.Attributes);
                        this.lstvMain.Columns.Add(D77Man.Clusters);
                        this.lstvMain.Columns.Add(D77Man.Size);
                        this.lstvMain.Columns.Add(D77Man.Start);
                        this.lstvMain.Columns.Add(D77Man.End);
                        this.lstvMain.Columns.Add(D77Man.Entry);
                        this.lstvMain.Columns[3].Tag = "N";
                        this.lstvMain.Columns[3].TextAlign = HorizontalAlignment.Right;
                        this.lstvMain.Columns[4].Tag = "N";
                        this.lstvMain.Columns[4].TextAlign = HorizontalAlignment.Right;
                        D77Library.D77Basic.FileInfo[] infoArray = disk.D77.Files();
                        foreach (D77Library.D77Basic.FileInfo info in infoArray)
                        {
                            ListViewItem item = new ListViewItem(info.FileName);
                            // `i` numbers the rows in listing order for the `Tag`.
                            // `SubItems[0].Tag` records the directory the listing came from:
                            // `basiccd`, `os9cd` or `doscd`, or an empty string for CP/M and FLEX.
                            item.Tag = i++;
                            item.SubItems[0].Tag = this.basiccd;
                            // The third argument adds a third character to the attribute string,
                            // so these cases are the tape codes with a suffix. "9AS" and "9BS"
                            // share icons with "1AS" and "2BS". "1AR" gets icon 0x11, which FLEX
                            // random files also use.
                            string attr = CommonCode.GetFbasicAttr(info.FileType, info.BinaryType, info.SeqType);
                            switch (attr)
                            {
                                case "0BS":
                                    item.ImageIndex = 13;
                                    break;

                                case "0AS":
                                    item.ImageIndex = 14;
                                    break;

                                case "1AS":
                                case "9AS":
                                    item.ImageIndex = 15;
                                    break;

                                case "2BS":
                                case "9BS":
                                    item.ImageIndex = 0x10;
                                    break;

                                case "1AR":
                                    item.ImageIndex = 0x11;
                                    break;

                                default:
                                    item.ImageIndex = 8;
                                    break;
                            }
                            item.SubItems.Add(CommonCode.GetFbasicType(info.FileType, info.BinaryType, info.SeqType));
                            item.SubItems.Add(attr);
                            item.SubItems.Add(this.SubItem(info.ClusterList.Length.ToString("###,##0"), info.ClusterList.Length));
                            try
                            {
                                // If the size cannot be worked out, the row is marked broken and a
                                // "0" size is added anyway. This keeps Start, End and Entry in
                                // their own columns.
                                int size = CommonCode.GetFbasicSize(disk.D77, info);
                                item.SubItems.Add(SubItem(size.ToString("###,##0"), size));
                            }
                            catch
                            {
                                item.SubItems[1].Text = D77Man.Broken + item.SubItems[1].Text;
                                item.ImageIndex = 9;
                                item.SubItems.Add(SubItem("0", 0));
                            }
                            try
                            {
                                // Only "2BS" and "9BS" files are loaded for addresses. A load
                                // failure adds the `Broken` prefix only if the size step has not
                                // already done so.
                                if (attr.Equals("2BS") || attr.Equals("9BS"))
                                {
                                    disk.D77.Loadm(info.FileName);
                                    item.SubItems.Add(disk.D77.StartAddr.ToString("X4"));
                                    item.SubItems.Add(disk.D77.EndAddr.ToString("X4"));
                                    item.SubItems.Add(disk.D77.EntryAddr.ToString("X4"));
                                }
                            }
                            catch
                            {
                                if (!item.SubItems[1].Text.StartsWith(D77Man.Broken))
                                {
                                    item.SubItems[1].Text = D77Man.Broken + item.SubItems[1].Text;
                                    item.ImageIndex = 9;
                                }
                            }
                            this.lstvMain.Items.Add(item);
                        }
                        break;
                    }
                case OS.OS9:
                    {
                        this.lstvMain.Columns.Add(D77Man.FileName);
                        this.lstvMain.Columns.Add(D77Man.Type);
                        this.lstvMain.Columns.Add(D77Man.Attributes);
                        this.lstvMain.Columns.Add(D77Man.Sectors);
                        this.lstvMain.Columns.Add(D77Man.Size);
                        this.lstvMain.Columns.Add(D77Man.ModifiedDate);
                        this.lstvMain.Columns[3].Tag = "N";
                        this.lstvMain.Columns[3].TextAlign = HorizontalAlignment.Right;
                        this.lstvMain.Columns[4].Tag = "N";
                        this.lstvMain.Columns[4].TextAlign = HorizontalAlignment.Right;
                        D77Library.D77Os9 os9 = (D77Library.D77Os9)disk.D77;
                        // Outside the root "/" a ".." row comes first. It takes `Tag` 0, so file
                        // rows start at 1, and it carries only a Type sub-item.
                        if (!os9cd.Equals("/"))
                        {
                            ListViewItem item = new ListViewItem("..");
                            item.Tag = i++;
                            item.SubItems.Add(D77Man.Directory);
                            item.ImageIndex = 7;
                            this.lstvMain.Items.Add(item);
                        }
                        foreach (D77Os9.FileInfo info in os9.Dir(os9cd + "*"))
                        {
                            // Entries with an empty name are skipped and use no `Tag` number.
                            if (!info.FileName.Equals(""))
                            {
                                ListViewItem item = new ListViewItem(info.FileName);
                                item.Tag = i++;
                                item.SubItems[0].Tag = os9cd;
                                // Attribute tests run in order. Bit 0x80 means Directory.
                                // Otherwise, any bit of 0x24 means Executable; for example,
                                // attribute 0x04 gives 0x04 & 0x24 = 0x04. Only if both tests fail
                                // is the file's content read to choose between binary and text.
                                if ((info.Attribute & 0x80) != 0)
                                {
                                    item.SubItems.Add(D77Man.Directory);
                                    item.ImageIndex = 6;
                                }
                                else if ((info.Attribute & 0x24) != 0)
                                {
                                    item.SubItems.Add(D77Man.ExecutableFile);
                                    item.ImageIndex = 12;
                                }
                                else if (CommonCode.IsBinary(os9.ReadBinary(info.Path + info.FileName)))
                                {
                                    item.SubItems.Add(D77Man.BinaryFile);
                                    item.ImageIndex = 11;
                                }
                                else
                                {
                                    item.SubItems.Add(D77Man.TextFile);
                                    item.ImageIndex = 10;
                                }
                                // The Sectors column is filled from `GetOs9Size(info)`, and the
                                // Size column from `FileSize`.
                                int size = CommonCode.GetOs9Size(info);
                                item.SubItems.Add(SubItem(CommonCode.GetOs9Attr(info.Attribute), info.Attribute));
                                item.SubItems.Add(SubItem(size.ToString("###,##0"), size));
                                item.SubItems.Add(SubItem(info.FileSize.ToString("###,##0"), info.FileSize));
                                item.SubItems.Add(info.UpdateDate);
                                this.lstvMain.Items.Add(item);
                            }
                        }
                        break;
                    }
                case OS.CPM:
                    {
                        this.lstvMain.Columns.Add(D77Man.FileName);
                        this.lstvMain.Columns.Add(D77Man.Type);
                        this.lstvMain.Columns.Add(D77Man.Attributes);
                        this.lstvMain.Columns.Add(D77Man.Clusters);
                        this.lstvMain.Columns.Add(D77Man.Size);
                        this.lstvMain.Columns.Add("");
                        this.lstvMain.Columns[3].Tag = "N";
                        this.lstvMain.Columns[3].TextAlign = HorizontalAlignment.Right;
                        this.lstvMain.Columns[4].Tag = "N";
                        this.lstvMain.Columns[4].TextAlign = HorizontalAlignment.Right;
                        // CP/M listings are flat, with no ".." row. Reading a file to classify it
                        // is wrapped in try, so an unreadable file becomes a `BrokenFile` row
                        // instead of ending the listing.
                        D77Library.D77Cpm cpm = (D77Library.D77Cpm)disk.D77;
                        D77Library.D77Cpm.FileInfo[] infoArray = cpm.Dir();
                        foreach (D77Library.D77Cpm.FileInfo info in infoArray)
                        {
                            ListViewItem item = new ListViewItem(info.FileName);
                            item.Tag = i++;
                            item.SubItems[0].Tag = "";
                            try
                            {
                                if (CommonCode.IsBinaryCpm(cpm.ReadBinary(info.FileName)))
                                {
                                    // `Path.GetExtension` keeps the dot, and `Equals` is
                                    // case-sensitive, so only an exact ".COM" ending counts as a
                                    // command file.
                                    if (Path.GetExtension(info.FileName).Equals(".COM"))
                                    {
                                        item.SubItems.Add(D77Man.CommandFile);
                                        item.ImageIndex = 12;
                                    }
                                    else
                                    {
                                        item.SubItems.Add(D77Man.BinaryFile);
                                        item.ImageIndex = 11;
                                    }
                                }
                                else
                                {
                                    item.SubItems.Add(D77Man.TextFile);
                                    item.ImageIndex = 10;
                                }
                            }
                            catch
                            {
                                item.SubItems.Add(D77Man.BrokenFile);
                                item.ImageIndex = 9;
                            }
                            // Two flags build the attribute text. For example, a read-only system
                            // file shows "$R/O $SYS", and a writable non-system file shows "$R/W
                            // $DIR".
                            string attr = (info.IsReadOnly ? "$R/O " : "$R/W ") + (info.IsSys ? "$SYS" : "$DIR");
                            item.SubItems.Add(attr);
                            item.SubItems.Add(this.SubItem(info.ClusterList.Length.ToString(), info.ClusterList.Length));
                            item.SubItems.Add(this.SubItem(info.Bytes.ToString("###,##0"), info.Bytes));
                            this.lstvMain.Items.Add(item);
                        }
                        this.stsMainDirectoryInfo.Text = "";
                        break;
                    }
                case OS.FLEX:
                    {
                        this.lstvMain.Columns.Add(D77Man.FileName);
                        this.lstvMain.Columns.Add(D77Man.Type);
                        this.lstvMain.Columns.Add(D77Man.Attributes);
                        this.lstvMain.Columns.Add(D77Man.Sectors);
                        this.lstvMain.Columns.Add(D77Man.Size);
                        this.lstvMain.Columns.Add(D77Man.CreatedDate);
                        this.lstvMain.Columns.Add("");
                        this.lstvMain.Columns[3].Tag = "N";
                        this.lstvMain.Columns[3].TextAlign = HorizontalAlignment.Right;
                        this.lstvMain.Columns[4].Tag = "N";
                        this.lstvMain.Columns[4].TextAlign = HorizontalAlignment.Right;
                        D77Library.D77Flex flex = (D77Library.D77Flex)disk.D77;
                        D77Library.D77Flex.FileInfo[] infoArray = flex.Cat();
                        foreach (D77Library.D77Flex.FileInfo info in infoArray)
                        {
                            ListViewItem item = new ListViewItem(info.FileName);
                            item.Tag = i++;
                            item.SubItems[0].Tag = "";
                            // FLEX random files are labelled from the directory entry alone,
                            // without reading their content. Other files are classified like CP/M
                            // files, with ".CMD" marking command files.
                            if (info.RandomFile != 0)
                            {
                                item.SubItems.Add(D77Man.RandomFile);
                                item.ImageIndex = 0x11;
                            }
                            else
                            {
                                try
                                {
                                    if (CommonCode.IsBinaryFlex(flex.ReadBinary(info.FileName)))
                                    {
                                        if (Path.GetExtension(info.FileName).Equals(".CMD"))
                                        {
                                            item.SubItems.Add(D77Man.CommandFile);
                                            item.ImageIndex = 12;
                                        }
                                        else
                                        {
                                            item.SubItems.Add(D77Man.BinaryFile);
                                            item.ImageIndex = 11;
                                        }
                                    }
                                    else
                                    {
                                        item.SubItems.Add(D77Man.TextFile);
                                        item.ImageIndex = 10;
                                    }
                                }
                                catch
                                {
                                    item.SubItems.Add(D77Man.BrokenFile);
                                    item.ImageIndex = 9;
                                }
                            }
                            // The raw `Protect` value goes into the sub-item `Tag` next to the
                            // text that `GetFlexAttr` builds.
                            string attr = CommonCode.GetFlexAttr(info.Protect);
                            item.SubItems.Add(SubItem(attr, info.Protect));
                            item.SubItems.Add(SubItem(info.Sectors.ToString("###,##0"), info.Sectors));
                            item.SubItems.Add(SubItem(info.Bytes.ToString("###,##0"), info.Bytes));
                            item.SubItems.Add(info.CreateDate);
                            this.lstvMain.Items.Add(item);
                        }
                        this.stsMainDirectoryInfo.Text = "";
                        break;
                    }
                case OS.MSDOS:
                    {
                        AddDosFileToList();
                        break;
                    }
            }
            this.lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? this.lstvMain.Columns[sortColumn].Tag : null, sortOrder);
            this.lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            this.lstvMain.EndUpdate();
            this.lstvMain.MultiSelect = true;
        }

        /// <summary>
        /// Adds MS-DOS columns and rows to a list the caller has already cleared. It does no
        /// `BeginUpdate`, clearing or sorter handling itself; `AddFileToList` and
        /// `AddHddFileToList` do that around it. It reads through `disk.DosDir` and
        /// `disk.DosReadBinary`, not through `disk.D77`.
        /// </summary>
        private void AddDosFileToList()
        {
            int i = 0;
            this.lstvMain.Columns.Add(D77Man.FileName);
            this.lstvMain.Columns.Add(D77Man.Type);
            this.lstvMain.Columns.Add(D77Man.Attributes);
            this.lstvMain.Columns.Add(D77Man.Clusters);
            this.lstvMain.Columns.Add(D77Man.Size);
            this.lstvMain.Columns.Add(D77Man.ModifiedDate);
            this.lstvMain.Columns[3].Tag = "N";
            this.lstvMain.Columns[3].TextAlign = HorizontalAlignment.Right;
            this.lstvMain.Columns[4].Tag = "N";
            this.lstvMain.Columns[4].TextAlign = HorizontalAlignment.Right;
            // Outside the root "\" a ".." row comes first with `Tag` 0. At the root the search
            // pattern becomes "\*.*".
            if (!doscd.Equals(@"\"))
            {
                ListViewItem item = new ListViewItem("..");
                item.Tag = i++;
                item.SubItems.Add(D77Man.Directory);
                item.ImageIndex = 7;
                this.lstvMain.Items.Add(item);
            }
            foreach (Disk.DosFileInfo info in disk.DosDir(doscd + "*.*", -1, false))
            {
                // Emptiness is checked on `FileName`, but the row shows `FullFileName`, and the
                // content read for a non-directory uses `Path` plus `FullFileName`.
                if (!info.FileName.Equals(""))
                {
                    ListViewItem item = new ListViewItem(info.FullFileName);
                    item.Tag = i++;
                    item.SubItems[0].Tag = doscd;
                    // Attribute bit 0x10 marks a directory. Any other entry is read in full to
                    // decide between binary and text.
                    if ((info.Attribute & 0x10) != 0)
                    {
                        item.SubItems.Add(D77Man.Directory);
                        item.ImageIndex = 6;
                    }
                    else if (CommonCode.IsBinary(disk.DosReadBinary(info.Path + info.FullFileName)))
                    {
                        item.SubItems.Add(D77Man.BinaryFile);
                        item.ImageIndex = 11;
                    }
                    else
                    {
                        item.SubItems.Add(D77Man.TextFile);
                        item.ImageIndex = 10;
                    }
                    item.SubItems.Add(SubItem(CommonCode.GetDosAttr(info.Attribute), info.Attribute));
                    item.SubItems.Add(SubItem(info.Clusters.Length.ToString("###,##0"), info.Clusters.Length));
                    item.SubItems.Add(SubItem(info.FileSize.ToString("###,##0"), info.FileSize));
                    item.SubItems.Add(info.UpdateDate);
                    this.lstvMain.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Lists the DOS files of an HDD image. It wraps `AddDosFileToList` in the same clear,
        /// sorter and resize steps that `AddFileToList` applies to D77 images.
        /// </summary>
        private void AddHddFileToList()
        {
            this.lstvMain.BeginUpdate();
            this.lstvMain.Columns.Clear();
            this.lstvMain.Items.Clear();
            lstvMain.ListViewItemSorter = null;
            AddDosFileToList();
            this.lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? this.lstvMain.Columns[sortColumn].Tag : null, sortOrder);
            this.lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            this.lstvMain.EndUpdate();
            this.lstvMain.MultiSelect = true;
        }

        /// <summary>
        /// Selects every row whose int `Tag` equals the `Tag` of any given item, then scrolls the
        /// last match into view. Both tags are cast to int, so every row and every given item must
        /// carry an int `Tag`. Existing selections are kept. For example, given items tagged 2 and
        /// 5, both rows are selected and the one with the higher index is scrolled to. With no
        /// match, row 0 is the one made visible.
        /// </summary>
        private void SelectListItems(List<ListViewItem> items, Selected sts)
        {
            int last = 0;
            for (int i = 0; i < lstvMain.Items.Count; i++)
            {
                if (items.Count(value => (int)value.Tag == (int)lstvMain.Items[i].Tag) > 0)
                {
                    lstvMain.Items[i].Selected = true;
                    lstvMain.Items[i].Focused = true;
                    last = i;
                }
            }
            lstvMain.EnsureVisible(last);
            ChangeMenuOnOff(sts);
        }

        /// <summary>
        /// An index outside the list, including -1, is silently ignored, and then the menu state is
        /// not updated either.
        /// </summary>
        private void SelectListItem(int index, Selected sts)
        {
            if (index >= 0 && index < lstvMain.Items.Count)
            {
                lstvMain.Items[index].Selected = true;
                lstvMain.Items[index].Focused = true;
                ChangeMenuOnOff(sts);
            }
        }

        /// <summary>
        /// Selects the first row whose text matches `item` and returns whether one was found. For
        /// FBASIC D77 images the match is case-sensitive. For every other image type both sides are
        /// lower-cased first, so "readme.txt" finds "README.TXT" on a CP/M disk but "prog" does not
        /// find "PROG" on an FBASIC disk.
        /// </summary>
        private bool SelectListItem(string item, Selected sts)
        {
            int index = -1;
            string target = (disk.Type == Disk.DiskType.D77 && disk.D77.OSType == OS.FBASIC) ? item : item.ToLower();
            foreach (ListViewItem lvitem in lstvMain.Items)
            {
                string text = (disk.Type == Disk.DiskType.D77 && disk.D77.OSType == OS.FBASIC) ? lvitem.Text : lvitem.Text.ToLower();
                if (target.Equals(text))
                {
                    index = lvitem.Index;
                    break;
                }
            }
            // A miss leaves `index` at -1, which `SelectListItem(int, Selected)` ignores. The
            // selection and menus stay as they were.
            SelectListItem(index, sts);
            return index != -1;
        }
    }
}
