/*
 * Runs the main window's Edit and View actions on the loaded image: deleting disk images, tape
 * files and files on D77 disks or hard-disk partitions, making directories, converting a file,
 * changing load addresses, selecting all, switching list view style and sort order, and opening
 * text files in a viewer or an external editor. Each editing action asks for confirmation, calls
 * disk.D77, disk.T77 or disk.DOS, rebuilds the list with AddFileToList, AddTapeToList or
 * AddHddFileToList, then sets disk.Update and calls SetTitle. The shared status field picks which
 * branch a handler takes, and it is rewritten just before SetStatusInformation so the matching
 * status text is refreshed. Sorting state is held in sortType, sortColumn and sortOrder, and takes
 * effect only when a new ListViewItemComparer is assigned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using static Common.Encode;
using DOSLibrary;
using D77Library;

namespace D77Manager {
    public partial class frmMain : Form {
        /// <summary>
        /// The context-menu and toolbar delete handlers below all forward to
        /// mnuMainEditDelete_Click, so the three entry points share one delete path.
        /// </summary>
        private void ctxMainDiskDelete_Click(object sender, EventArgs e) {
            mnuMainEditDelete_Click(sender, e);
        }

        private void ctxMainFileDelete_Click(object sender, EventArgs e) {
            mnuMainEditDelete_Click(sender, e);
        }

        private void tlsMainDelete_Click(object sender, EventArgs e) {
            mnuMainEditDelete_Click(sender, e);
        }

        /// <summary>
        /// Returns true only when the user confirms and the library deletion succeeds. It returns
        /// false on No, or after showing the exception message, and in both cases the tree is left
        /// untouched.
        /// </summary>
        private bool DelDisk(int imageNo) {
            // CurrentImage is set first so that DiskName in the prompt is the name of the image
            // about to be deleted.
            disk.D77.CurrentImage = imageNo;

            if (MessageBox.Show(string.Format(D77Man.ConfirmDelete, disk.D77.DiskName), D77Man.DeleteDisk, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1).Equals(DialogResult.Yes)) {
                try {
                    disk.D77.DelDisk(imageNo);
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, D77Man.DeleteDisk, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }
                // 選択中のノードを消すと次のファイルが選ばれることがあるので先に更新する
                disk.Update = true;
                // The tree child index is the image number, so child imageNo under node
                // disk.Current is the one removed.
                treeMain.Nodes[disk.Current].Nodes[imageNo].Remove();

                treeMain.Update();

                SetTitle();

                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// The prompt uses the selected tree node's text as the file name, so this is meant for a
        /// tape file selected in the tree. On a Kill failure the error is shown and false is
        /// returned with no UI change.
        /// </summary>
        private bool DelTape(int fileNo) {
            if (MessageBox.Show(string.Format(D77Man.ConfirmDelete, treeMain.SelectedNode.Text), D77Man.DeleteFiles, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1).Equals(DialogResult.Yes)) {
                try {
                    disk.T77.Kill(fileNo);
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, D77Man.DeleteFiles, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }
                // 選択中のノードを消すと次のファイルが選ばれることがあるので先に更新する
                AddTapeToList();

                disk.Update = true;
                // Tree children under the tape node are indexed by file number, the same as the
                // argument to Kill.
                treeMain.Nodes[disk.Current].Nodes[fileNo].Remove();

                treeMain.Update();

                SetTitle();

                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Deletes every tape file selected in the list view. It returns false when nothing is
        /// selected or the user answers No. File numbers come from each item's Tag.
        /// </summary>
        private bool DelTapes() {
            int cnt = lstvMain.SelectedItems.Count;
            int[] fileNos = new int[cnt];
            DialogResult ret;

            if (cnt == 0) {
                return false;
            }

            // A single selection names the file in the prompt. A larger one shows only the count,
            // passed to ConfirmDeleteFiles.
            if (cnt == 1) {
                ret = MessageBox.Show(string.Format(D77Man.ConfirmDelete, lstvMain.SelectedItems[0].Text), D77Man.DeleteFiles, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            } else {
                ret = MessageBox.Show(string.Format(D77Man.ConfirmDeleteFiles, cnt), D77Man.DeleteFiles, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }

            if (ret.Equals(DialogResult.No)) {
                return false;
            }

            for (int i = 0; i < cnt; i++) {
                fileNos[i] = (int)lstvMain.SelectedItems[i].Tag;
            }

            // さかさまに削除する
            Array.Sort(fileNos);
            // Deleting from the highest number down keeps the remaining indexes valid. Tags 2, 5,
            // 3 become 5, 3, 2 here. Removing tree child 2 first would shift later children down,
            // so index 5 would then name a different node or none.
            Array.Reverse(fileNos);

            for (int i = 0; i < cnt; i++) {
                // Kill is not wrapped in a try here. An exception propagates out of this method
                // and leaves the files already removed in place.
                disk.T77.Kill(fileNos[i]);
                treeMain.Nodes[disk.Current].Nodes[fileNos[i]].Remove();
            }

            // The list is rebuilt once, after all deletions, rather than per file.
            AddTapeToList();

            ChangeMenuOnOff(Selected.ListTape);

            disk.Update = true;
            SetTitle();

            // With the selection gone, the status pane is refreshed as for a tape list with
            // nothing selected.
            status = Selected.ListNoTape;
            SetStatusInformation();

            return true;
        }

        /// <summary>
        /// Deletes the selected list items on a D77 disk according to its OS type. Items with
        /// ImageIndex 7 are never deleted: item 0 is deselected when the first selected item has
        /// that icon, and the loop skips any such item.
        /// </summary>
        private bool DelFile() {
            if (lstvMain.SelectedItems[0].ImageIndex == 7) {
                lstvMain.Items[0].Selected = false;
            }
            DialogResult ret;
            int cnt = lstvMain.SelectedItems.Count;
            if (cnt == 0) {
                return false;
            }

            if (cnt == 1) {
                ret = MessageBox.Show(string.Format(D77Man.ConfirmDelete, lstvMain.SelectedItems[0].Text), D77Man.DeleteFiles, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            } else {
                ret = MessageBox.Show(string.Format(D77Man.ConfirmDeleteFiles, cnt), D77Man.DeleteFiles, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }

            if (ret.Equals(DialogResult.No)) {
                return false;
            }

            foreach (ListViewItem item in lstvMain.SelectedItems) {
                if (item.ImageIndex != 7) {
                    // Each OS has its own library call. OS-9 and MS-DOS names are prefixed with
                    // the current directory (os9cd, doscd), while F-BASIC, CP/M and FLEX use the
                    // bare name.
                    OS os = disk.D77.OSType;
                    switch (os) {
                    case OS.FBASIC: {
                            disk.D77.Kill(item.Text);
                            break;
                        }
                    case OS.OS9: {
                            D77Os9 os9Disk = (D77Os9)disk.D77;
                            // An item with ImageIndex 6 is removed as a directory. On OS-9 it is
                            // emptied recursively first by DelOs9Dir.
                            if (item.ImageIndex != 6) {
                                os9Disk.Del(os9cd + item.Text);
                            } else {
                                DelOs9Dir(os9cd + item.Text);
                            }
                            break;
                        }
                    case OS.CPM: {
                            ((D77Cpm)disk.D77).Era(item.Text);
                            break;
                        }
                    case OS.FLEX: {
                            ((D77Flex)disk.D77).Delete(item.Text);
                            break;
                        }
                    case OS.MSDOS: {
                            D77Dos dosDisk = (D77Dos)disk.D77;
                            if (item.ImageIndex != 6) {
                                dosDisk.Del(doscd + item.Text);
                            } else {
                                // On MS-DOS a directory is removed with RmDir directly, without
                                // the recursive emptying done for OS-9.
                                dosDisk.RmDir(doscd + item.Text);
                            }
                            break;
                        }
                    default:
                        // An unlisted OS type returns false at once, before the list rebuild and
                        // title update below.
                        return false;
                    }
                }
            }

            AddFileToList();

            ChangeMenuOnOff(Selected.ListFile);

            disk.Update = true;
            SetTitle();

            // status is set to TreeDisk and then ListNoFile, each followed by
            // SetStatusInformation, so both kinds of status text are refreshed. status ends as
            // ListNoFile.
            status = Selected.TreeDisk;
            SetStatusInformation();

            status = Selected.ListNoFile;
            SetStatusInformation();

            return true;
        }

        private void DelOs9Dir(string dirname) {
            D77Os9 drive = (D77Os9)disk.D77;
            D77Os9.FileInfo[] fileInfo;
            fileInfo = drive.Dir(dirname + "/*");
            foreach (D77Os9.FileInfo info in fileInfo) {
                if ((info.Attribute & 0x80) == 0) {
                    drive.Del(info.Path + info.FileName);
                } else {
                    DelOs9Dir(info.Path + info.FileName);
                }
            }
            drive.DelDir(dirname);
        }

        /// <summary>
        /// Works like DelFile but on the hard-disk partition through disk.DOS. Every name gets the
        /// doscd prefix, and ImageIndex 6 items go to RmDir. ImageIndex 7 items are excluded the
        /// same way.
        /// </summary>
        private bool DelHddFile() {
            if (lstvMain.SelectedItems[0].ImageIndex == 7) {
                lstvMain.Items[0].Selected = false;
            }
            DialogResult ret;
            int cnt = lstvMain.SelectedItems.Count;
            if (cnt == 0) {
                return false;
            }

            if (cnt == 1) {
                ret = MessageBox.Show(string.Format(D77Man.ConfirmDelete, lstvMain.SelectedItems[0].Text), D77Man.DeleteFiles, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            } else {
                ret = MessageBox.Show(string.Format(D77Man.ConfirmDeleteFiles, cnt), D77Man.DeleteFiles, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }

            if (ret.Equals(DialogResult.No)) {
                return false;
            }

            foreach (ListViewItem item in lstvMain.SelectedItems) {
                if (item.ImageIndex != 7) {
                    if (item.ImageIndex != 6) {
                        disk.DOS.Del(doscd + item.Text);
                    } else {
                        disk.DOS.RmDir(doscd + item.Text);
                    }
                }
            }

            AddHddFileToList();

            ChangeMenuOnOff(Selected.ListHddFile);

            disk.Update = true;
            SetTitle();

            // The partition status text is refreshed first, then the list status with no file
            // selected. status ends as ListNoHddFile.
            status = Selected.TreePartition;
            SetStatusInformation();

            status = Selected.ListNoHddFile;
            SetStatusInformation();

            return true;
        }

        /// <summary>
        /// Reuses the single rename dialog as a name prompt, creating it only if it was never made
        /// or has been disposed, and clears its text each time. On a D77 image, OS-9 uses MakDir
        /// under os9cd. Every other OS is cast to D77Dos, so a non-DOS image throws there and the
        /// catch shows the message. Disk types other than D77 and HDD do nothing.
        /// </summary>
        private void mnuMainEditMake_Click(object sender, EventArgs e) {
            OS os;
            if (((renameDlg == null) || renameDlg.IsDisposed)) {
                renameDlg = new frmRenameDialog();
            }

            renameDlg.Text = D77Man.MakeDirectory;
            renameDlg.RenameText = "";

            if (renameDlg.ShowDialog(this).Equals(DialogResult.OK)) {
                try {
                    if (disk.Type == Disk.DiskType.D77) {
                        string newName = renameDlg.RenameText;
                        os = disk.D77.OSType;
                        if (os == OS.OS9) {
                            ((D77Os9)disk.D77).MakDir(os9cd + renameDlg.RenameText);
                        } else {
                            ((D77Dos)disk.D77).MkDir(doscd + renameDlg.RenameText);
                            // Only the DOS path uppercases newName, so the search below matches
                            // the uppercased name there and the name as typed on OS-9.
                            newName = newName.ToUpper();
                        }

                        AddFileToList();

                        disk.Update = true;
                        SetTitle();

                        // Focus moves to the list first so the new selection is visible. The loop
                        // selects, focuses and scrolls to the first item whose text equals the
                        // name exactly. If none matches, nothing is selected.
                        lstvMain.Select();
                        for (int i = 0; i < lstvMain.Items.Count; i++) {
                            if (lstvMain.Items[i].Text.Equals(newName)) {
                                lstvMain.Items[i].Selected = true;
                                lstvMain.Items[i].Focused = true;
                                lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);
                                break;
                            }
                        }

                        ChangeMenuOnOff(Selected.ListFile);
                    } else if (disk.Type == Disk.DiskType.HDD) {
                        // On the hard disk, the new directory goes under doscd and is looked up by
                        // its uppercased name after the list rebuild.
                        disk.DOS.MkDir(doscd + renameDlg.RenameText);

                        AddHddFileToList();

                        disk.Update = true;
                        SetTitle();

                        lstvMain.Select();
                        for (int i = 0; i < lstvMain.Items.Count; i++) {
                            if (lstvMain.Items[i].Text.Equals(renameDlg.RenameText.ToUpper())) {
                                lstvMain.Items[i].Selected = true;
                                lstvMain.Items[i].Focused = true;
                                lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);
                                break;
                            }
                        }

                        ChangeMenuOnOff(Selected.ListHddFile);
                    }
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, D77Man.MakeDirectory, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
        }

        private void ctxMainFileMake_Click(object sender, EventArgs e) {
            mnuMainEditMake_Click(sender, e);
        }

        /// <summary>
        /// Rewrites the selected file through LoadBinary, Kill and then Savem with the same name,
        /// passing 4096 as Savem's third argument. A file whose third list column reads "2BS" is
        /// refused with BadFileMode before anything is read.
        /// </summary>
        private void mnuMainEditConvFile_Click(object sender, EventArgs e) {
            string name = lstvMain.SelectedItems[0].Text;
            DialogResult ret;

            ret = MessageBox.Show(string.Format(D77Man.ConfirmConvert, name), D77Man.ConvertFile, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            if (ret.Equals(DialogResult.Yes)) {
                try {
                    if (lstvMain.SelectedItems[0].SubItems[2].Text.Equals("2BS")) {
                        throw new D77Exception(string.Format(D77Msg.BadFileMode, name));
                    }
                    byte[] data = disk.D77.LoadBinary(name);
                    disk.D77.Kill(name);
                    disk.D77.Savem(name, data, 4096);

                    AddFileToList();

                    // The list is rebuilt, so the converted file is found again by name, selected
                    // and scrolled into view.
                    SelectListItem(name, Selected.ListFile);
                    lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);

                    SetStatusInformation();

                    disk.Update = true;
                    SetTitle();
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, D77Man.DeleteDisk, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Acts only when status is ListFile or ListFiles. Loadm on the first selected file fills
        /// StartAddr, EndAddr and EntryAddr on disk.D77, and those values seed the dialog, which is
        /// created lazily.
        /// </summary>
        private void mnuMainEditChangeAddress_Click(object sender, EventArgs e) {
            if ((addressDlg == null) || addressDlg.IsDisposed) {
                addressDlg = new frmChangeAddressDialog();
            }

            if (status.Equals(Selected.ListFile) || status.Equals(Selected.ListFiles)) {
                try {
                    string name = lstvMain.SelectedItems[0].Text;
                    disk.D77.Loadm(name);
                    addressDlg.Start = disk.D77.StartAddr;
                    addressDlg.Entry = disk.D77.EntryAddr;
                    // The end address is inclusive. Start 0x1000 and end 0x1FFF give 0x1000, that
                    // is 4096 bytes.
                    addressDlg.Bytes = (disk.D77.EndAddr - disk.D77.StartAddr) + 1;
                    if (addressDlg.ShowDialog(this).Equals(DialogResult.OK)) {
                        disk.D77.Change(name, addressDlg.Start, addressDlg.Entry);

                        // After Change, columns 5 to 7 are rewritten from the values disk.D77 now
                        // holds as four-digit uppercase hex, so a start of 4096 shows as "1000".
                        lstvMain.SelectedItems[0].SubItems[5].Text = disk.D77.StartAddr.ToString("X4");
                        lstvMain.SelectedItems[0].SubItems[6].Text = disk.D77.EndAddr.ToString("X4");
                        lstvMain.SelectedItems[0].SubItems[7].Text = disk.D77.EntryAddr.ToString("X4");

                        disk.Update = true;
                        SetTitle();
                    }
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, D77Man.RenameFile, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Focuses the list, then selects every item except those with ImageIndex 7, which are
        /// explicitly deselected. The same items are skipped by the delete routines.
        /// </summary>
        private void mnuMainEditSelectAll_Click(object sender, EventArgs e) {
            lstvMain.Select();
            foreach (ListViewItem item in lstvMain.Items) {
                if (item.ImageIndex != 7) {
                    item.Selected = true;
                } else {
                    item.Selected = false;
                }
            }
        }

        /// <summary>
        /// BeginUpdate and EndUpdate hold off redrawing while the view changes, and SetMenuListView
        /// then moves the check mark to the matching menu item.
        /// </summary>
        private void mnuMainViewChangeLarge_Click(object sender, EventArgs e) {
            lstvMain.BeginUpdate();
            lstvMain.View = View.LargeIcon;
            lstvMain.EndUpdate();
            SetMenuListView(lstvMain.View);
        }

        private void mnuMainViewChangeSmall_Click(object sender, EventArgs e) {
            lstvMain.BeginUpdate();
            lstvMain.View = View.SmallIcon;
            lstvMain.EndUpdate();
            SetMenuListView(lstvMain.View);
        }

        private void mnuMainViewChangeDetail_Click(object sender, EventArgs e) {
            lstvMain.BeginUpdate();
            lstvMain.View = View.Details;
            // In Details view the columns are resized to fit their header text.
            lstvMain.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            lstvMain.EndUpdate();
            SetMenuListView(lstvMain.View);
        }

        /// <summary>
        /// Keeps exactly one of the three view menu items checked. Any other View value leaves the
        /// check marks as they are.
        /// </summary>
        private void SetMenuListView(View view) {
            switch (view) {
            case View.LargeIcon:
                mnuMainViewChangeLarge.Checked = true;
                mnuMainViewChangeSmall.Checked = false;
                mnuMainViewChangeDetail.Checked = false;
                break;
            case View.SmallIcon:
                mnuMainViewChangeLarge.Checked = false;
                mnuMainViewChangeSmall.Checked = true;
                mnuMainViewChangeDetail.Checked = false;
                break;
            case View.Details:
                mnuMainViewChangeLarge.Checked = false;
                mnuMainViewChangeSmall.Checked = false;
                mnuMainViewChangeDetail.Checked = true;
                break;
            }
        }

        /// <summary>
        /// Each sort handler records sortType, then calls SetMenuSortType before building the
        /// comparer, because that call can change sortOrder from None to Ascending. Name sorting
        /// uses column 0, type column 1 and size column 4, and the column's Tag goes to the
        /// comparer.
        /// </summary>
        private void mnuMainViewSortName_Click(object sender, EventArgs e) {
            sortType = 1;
            SetMenuSortType();

            sortColumn = 0;
            lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, lstvMain.Columns[sortColumn].Tag, sortOrder);
        }

        private void mnuMainViewSortType_Click(object sender, EventArgs e) {
            sortType = 2;
            SetMenuSortType();

            sortColumn = 1;
            lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, lstvMain.Columns[sortColumn].Tag, sortOrder);
        }

        private void mnuMainViewSortSize_Click(object sender, EventArgs e) {
            sortType = 3;
            SetMenuSortType();

            sortColumn = 4;
            // The size column may not exist in every list layout, so an index past Columns.Count
            // passes a null tag instead of throwing.
            lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? lstvMain.Columns[sortColumn].Tag : null, sortOrder);
        }

        private void mnuMainViewSortUnsort_Click(object sender, EventArgs e) {
            sortType = 0;
            SetMenuSortType();

            // Unsorted keeps the last sortColumn but passes SortOrder.None to the comparer.
            lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? lstvMain.Columns[sortColumn].Tag : null, SortOrder.None);
        }

        /// <summary>
        /// Switching from unsorted (order None) to name, type or size starts in ascending order,
        /// while an existing ascending or descending order is kept. Choosing unsorted forces None.
        /// Each case ends with SetMenuSortOrder so the order check marks match sortOrder.
        /// </summary>
        private void SetMenuSortType() {
            switch (sortType) {
            case 1: // 名前
                mnuMainViewSortName.Checked = true;
                mnuMainViewSortType.Checked = false;
                mnuMainViewSortSize.Checked = false;
                mnuMainViewSortUnsort.Checked = false;
                if (sortOrder == SortOrder.None) {
                    sortOrder = SortOrder.Ascending;
                }
                SetMenuSortOrder();
                break;
            case 2: // 種類
                mnuMainViewSortName.Checked = false;
                mnuMainViewSortType.Checked = true;
                mnuMainViewSortSize.Checked = false;
                mnuMainViewSortUnsort.Checked = false;
                if (sortOrder == SortOrder.None) {
                    sortOrder = SortOrder.Ascending;
                }
                SetMenuSortOrder();
                break;
            case 3: // サイズ
                mnuMainViewSortName.Checked = false;
                mnuMainViewSortType.Checked = false;
                mnuMainViewSortSize.Checked = true;
                mnuMainViewSortUnsort.Checked = false;
                if (sortOrder == SortOrder.None) {
                    sortOrder = SortOrder.Ascending;
                }
                SetMenuSortOrder();
                break;
            case 0: // なし
                mnuMainViewSortName.Checked = false;
                mnuMainViewSortType.Checked = false;
                mnuMainViewSortSize.Checked = false;
                mnuMainViewSortUnsort.Checked = true;
                sortOrder = SortOrder.None;
                SetMenuSortOrder();
                break;
            }
        }

        /// <summary>
        /// Sets the order and reapplies the comparer on the current sortColumn. sortType and its
        /// check marks are left unchanged.
        /// </summary>
        private void mnuMainViewSortAscending_Click(object sender, EventArgs e) {
            sortOrder = SortOrder.Ascending;
            SetMenuSortOrder();

            lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? lstvMain.Columns[sortColumn].Tag : null, sortOrder);
        }

        private void mnuMainViewSortDesending_Click(object sender, EventArgs e) {
            sortOrder = SortOrder.Descending;
            SetMenuSortOrder();

            lstvMain.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortColumn < lstvMain.Columns.Count ? lstvMain.Columns[sortColumn].Tag : null, sortOrder);
        }

        /// <summary>
        /// With order None, neither the ascending nor the descending item is checked.
        /// </summary>
        private void SetMenuSortOrder() {
            switch (sortOrder) {
            case SortOrder.Ascending:
                mnuMainViewSortAscending.Checked = true;
                mnuMainViewSortDesending.Checked = false;
                break;
            case SortOrder.Descending:
                mnuMainViewSortAscending.Checked = false;
                mnuMainViewSortDesending.Checked = true;
                break;
            case SortOrder.None:
                mnuMainViewSortAscending.Checked = false;
                mnuMainViewSortDesending.Checked = false;
                break;
            }
        }

        /// <summary>
        /// The menu command always opens the read-only viewer. A tape selected in the tree uses the
        /// node index as the file number, while one selected in the list uses the item's Tag.
        /// </summary>
        private void mnuMainViewText_Click(object sender, EventArgs e) {
            if (this.status.Equals(Selected.ListFile) || status.Equals(Selected.ListFiles)) {
                OpenText(false);
            } else if (this.status.Equals(Selected.TreeTape)) {
                OpenTapeText(treeMain.SelectedNode.Index);
            } else if (this.status.Equals(Selected.ListTape) || status.Equals(Selected.ListTapes)) {
                OpenTapeText((int)lstvMain.SelectedItems[0].Tag);
            } else if (this.status.Equals(Selected.ListHddFile) || status.Equals(Selected.ListHddFiles)) {
                OpenHddText(false);
            }
        }

        /// <summary>
        /// The toolbar button opens the external editor only when OpenFileEditor is on and a
        /// TextEditor path is set. Otherwise it falls back to the viewer.
        /// </summary>
        private void tlsMainTextView_Click(object sender, EventArgs e) {
            if (this.status.Equals(Selected.ListFile) || status.Equals(Selected.ListFiles)) {
                OpenText(D77Manager.Properties.Settings.Default.OpenFileEditor && !D77Manager.Properties.Settings.Default.TextEditor.Equals(""));
            } else if (this.status.Equals(Selected.TreeTape)) {
                OpenTapeText(treeMain.SelectedNode.Index);
            } else if (this.status.Equals(Selected.ListTape) || status.Equals(Selected.ListTapes)) {
                OpenTapeText((int)lstvMain.SelectedItems[0].Tag);
            } else if (this.status.Equals(Selected.ListHddFile) || status.Equals(Selected.ListHddFiles)) {
                OpenHddText(D77Manager.Properties.Settings.Default.OpenFileEditor && !D77Manager.Properties.Settings.Default.TextEditor.Equals(""));
            }
        }

        /// <summary>
        /// Text is read twice, once with kanji handling and once without, and both line arrays go
        /// to the viewer. On F-BASIC only ImageIndex 13, 14 and 15 count as text, and on the other
        /// OS types only ImageIndex 10. Any other item gets a BadFileMode warning.
        /// </summary>
        private void OpenText(bool isEdit) {
            string[] plainLines = new string[0];
            string[] kanjiLines = new string[0];

            ListViewItem item = lstvMain.SelectedItems[0];
            try {
                string fileName = item.Text;
                bool outFlag = false;
                switch (disk.D77.OSType) {
                case OS.FBASIC:
                    if (item.ImageIndex == 14 || item.ImageIndex == 15 || item.ImageIndex == 13) {
                        // The EnableV34Code setting is copied onto the disk object before Load so
                        // it affects the text read.
                        disk.D77.EnableV34Code = D77Manager.Properties.Settings.Default.EnableV34Code;
                        kanjiLines = disk.D77.Load(fileName, true);
                        plainLines = disk.D77.Load(fileName, false);
                        outFlag = true;
                    }
                    break;
                case OS.OS9:
                    if (item.ImageIndex == 10) {
                        D77Os9 os9Disk = (D77Os9)disk.D77;
                        kanjiLines = os9Disk.ReadText(os9cd + fileName, true);
                        plainLines = os9Disk.ReadText(os9cd + fileName, false);
                        outFlag = true;
                    }
                    break;
                case OS.CPM:
                    if (item.ImageIndex == 10) {
                        D77Cpm cpmDisk = (D77Cpm)disk.D77;
                        kanjiLines = cpmDisk.ReadText(fileName, true);
                        plainLines = cpmDisk.ReadText(fileName, false);
                        outFlag = true;
                    }
                    break;
                case OS.FLEX:
                    if (item.ImageIndex == 10) {
                        D77Flex flxDisk = (D77Flex)disk.D77;
                        kanjiLines = flxDisk.ReadText(fileName, true);
                        plainLines = flxDisk.ReadText(fileName, false);
                        outFlag = true;
                    }
                    break;
                case OS.MSDOS:
                    if (item.ImageIndex == 10) {
                        D77Dos dosDisk = (D77Dos)disk.D77;
                        kanjiLines = dosDisk.ReadText(doscd + fileName, true);
                        plainLines = dosDisk.ReadText(doscd + fileName, false);
                        outFlag = true;
                    }
                    break;
                }

                if (outFlag) {
                    // An ImageIndex 13 item always opens in the viewer, even when editing was
                    // requested.
                    if (!isEdit || item.ImageIndex == 13) {
                        // ビューワで表示
                        frmTextViewerDialog dlg;
                        dlg = new frmTextViewerDialog(kanjiLines, plainLines);
                        dlg.Text = fileName;
                        dlg.Show();
                    } else {
                        // エディタで表示
                        string editor = D77Manager.Properties.Settings.Default.TextEditor;
                        if (editor.Equals("")) {
                            throw new D77Exception(D77Man.NoEditor);
                        }
                        // The edit path writes the text to a temporary file and records its write
                        // time. It then runs the editor and waits for it to exit. Only if the
                        // write time changed is the file written back, after OverwriteEditor or a
                        // Yes to the prompt.
                        string path = Path.GetTempFileName();
                        // The temp path is quoted and the configured parameters follow it: path
                        // a.tmp with parameter -r gives "a.tmp" -r.
                        string param = string.Format("\"{0}\"", path) + " " + D77Manager.Properties.Settings.Default.TextEditorParameter;
                        bool isKanji = D77Manager.Properties.Settings.Default.TextKanji;
                        try {
                            // TextKanji chooses both the line set and the encoding: the kanji
                            // lines in Shift-JIS, or the plain lines in ASCII.
                            Common.FileUtility.WriteText(path, isKanji ? kanjiLines : plainLines, isKanji ? Encoding.SJIS : Encoding.ASCII);
                            DateTime updated = File.GetLastWriteTime(path);
                        
                            // The clone is taken before the editor runs, so the catch below can
                            // restore it if the delete-then-write back to the disk fails partway.
                            D77Basic backup = (D77Basic)disk.D77.Clone();

                            using (Process process = Process.Start(editor, param)) {
                                // The UI thread blocks here until the editor process exits.
                                process.WaitForExit();
                            }

                            if (!File.GetLastWriteTime(path).Equals(updated)) {
                                if (D77Manager.Properties.Settings.Default.OverwriteEditor || MessageBox.Show(string.Format(D77Man.ConfirmOverwrite, fileName), D77Man.DisplayText, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                                    try {
                                        switch (disk.D77.OSType) {
                                        case OS.FBASIC:
                                            disk.D77.Kill(fileName);
                                            // F-BASIC saves the edited file from the temp path,
                                            // passing false as the third argument only for
                                            // ImageIndex 15.
                                            disk.D77.Save(fileName, path, (!item.ImageIndex.Equals(15)));
                                            break;
                                        case OS.OS9:
                                            D77Os9 os9Disk = (D77Os9)disk.D77;
                                            os9Disk.Del(os9cd + fileName);
                                            os9Disk.WriteText(os9cd + fileName, path);
                                            break;
                                        case OS.CPM:
                                            D77Cpm cpmDisk = (D77Cpm)disk.D77;
                                            cpmDisk.Era(fileName);
                                            cpmDisk.WriteText(fileName, path);
                                            break;
                                        case OS.FLEX:
                                            D77Flex flxDisk = (D77Flex)disk.D77;
                                            flxDisk.Delete(fileName);
                                            flxDisk.WriteText(fileName, path);
                                            break;
                                        case OS.MSDOS:
                                            D77Dos dosDisk = (D77Dos)disk.D77;
                                            dosDisk.Del(doscd + fileName);
                                            dosDisk.WriteText(doscd + fileName, path);
                                            break;
                                        }

                                        AddFileToList();

                                        // The list is rebuilt, so the file is selected again by
                                        // its name and scrolled into view.
                                        SelectListItem(item.Text, Selected.ListFile);
                                        lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);

                                        status = Selected.TreeDisk;
                                        SetStatusInformation();
                                        status = Selected.ListFile;
                                        SetStatusInformation();

                                        disk.Update = true;
                                        SetTitle();
                                    } catch (Exception ex) {
                                        MessageBox.Show(ex.Message, D77Man.DisplayText, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                        // On failure disk.D77 is replaced by the backup clone,
                                        // undoing any partial deletion or write.
                                        disk.D77 = backup;
                                    }
                                }
                            }
                        } finally {
                            // The temp file is deleted whether or not the editor changed it or the
                            // write back succeeded.
                            File.Delete(path);
                        }
                    }
                } else {
                    MessageBox.Show(string.Format(D77Msg.BadFileMode, fileName), D77Man.DisplayText, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, D77Man.DisplayText, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// fileNo indexes the array returned by Files(), and Load is then called with that entry's
        /// own FileNo. Tape text is shown only in the viewer, in kanji and plain forms. Any
        /// exception is shown in a message box.
        /// </summary>
        private void OpenTapeText(int fileNo) {
            string[] plainLines = new string[0];
            string[] kanjiLines = new string[0];

            try {
                T77Basic.FileInfo info = disk.T77.Files()[fileNo];

                CommonCode.GetFbasicAttr(info.FileType, info.BinaryType);

                disk.T77.EnableV34Code = D77Manager.Properties.Settings.Default.EnableV34Code;
                kanjiLines = disk.T77.Load(info.FileNo, true);
                plainLines = disk.T77.Load(info.FileNo, false);

                // ビューワで表示
                frmTextViewerDialog dlg;
                dlg = new frmTextViewerDialog(kanjiLines, plainLines);
                dlg.Text = info.FileName;
                dlg.Show();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, D77Man.DisplayText, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }
    }
}
