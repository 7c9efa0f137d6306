/*
 * Handles the main window's binary and text viewing, editing through external programs, property
 * dialogs and new-disk creation for whatever is currently selected in the tree or list. The menu
 * and toolbar handlers branch on the shared status field. They route to OpenBinary, OpenHddBinary,
 * OpenHddText or OpenTapeBinary, or open a viewer dialog directly on the disk, tape or partition.
 * Editing goes through a temporary file: the current data is written out, an external program is
 * run and waited on, and a changed last-write time triggers a delete-and-rewrite inside the image,
 * with a clone taken before the edit put back if that rewrite throws. After a change the list is
 * rebuilt, the item reselected, status information refreshed, disk.Update set and the title
 * redrawn, with doscd or os9cd prefixing names for MS-DOS, hard disk and OS-9 paths.
 */
using DOSLibrary;
using D77Library;
using System;
using System.IO;
using System.Diagnostics;
using D77Manager.Properties;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using Common;

namespace D77Manager
{
    public partial class frmMain : Form
    {
        #region 付属ルーチン

        #region OpenHddText
        /// <summary>
        /// テキストを表示または編集する
        /// </summary>
        private void OpenHddText(bool isEdit)
        {
            #region 宣言・初期化
            // Only the first selected item is used, even when several are selected; this runs
            // before the try block, so an exception here is not reported by the message boxes
            // below.
            ListViewItem lvItem = lstvMain.SelectedItems[0];
            #endregion
            #region 処理

            try
            {
                #region 宣言・初期化
                // Both arrays start empty so they are assigned even when the item is not a text
                // file and nothing is read.
                string[] lines = new string[0];
                string[] linesSjis = new string[0];
                string file = lvItem.Text;
                // opened is the only thing that decides between showing or editing and the
                // BadFileMode warning at the end.
                bool opened = false;
                #endregion
                #region テキストを読み込む
                // Reads go through the current partition's HDFM object; the same object is later
                // cloned as the restore point and written to.
                HDFM hddFormat = disk.DOS;
                // Only items shown with the text-file icon are read; any other icon, folders
                // included, falls through to the BadFileMode warning.
                if (lvItem.ImageIndex == (int)iconType.TextFile)
                {
                    // The file is read twice, with the flag true and false, and both results are
                    // kept so the viewer receives both and the editor path can pick one by the
                    // TextKanji setting.
                    linesSjis = hddFormat.ReadText(doscd + file, true);
                    lines
                        = hddFormat.ReadText(doscd + file, false);
                    opened = true;
                }
                #endregion
                #region 読み込み成功時にはテキストを表示・編集
                if (opened)
                {

                    // With isEdit false a modeless viewer titled with the bare file name is opened
                    // and nothing is written back.
                    if (!isEdit)
                    {
                        // 表示
                        new frmTextViewerDialog(linesSjis, lines)
                        {
                            Text = file
                        }.Show();
                    }
                    else
                    {
                        // 外部テキストエディタで編集
                        #region 宣言・初期化
                        string textSoft = Settings.Default.TextEditor;
                        // An empty editor setting throws D77Exception, which the outer catch shows
                        // as an error before any temporary file is created.
                        if (textSoft.Equals("")) throw new
                            D77Exception(
                            D77Man.NoEditor);
                        // GetTempFileName creates an empty, uniquely named file; the finally block
                        // below removes it however the edit ends.
                        string tempfile = System.IO.Path.GetTempFileName();
                        // The temp path is wrapped in double quotes so spaces in it survive, and
                        // the user's extra parameters follow after one space; for temp file
                        // tmp1.tmp and parameter -r the arguments are "tmp1.tmp" in quotes, then a
                        // space, then -r.
                        string editArg = string.Format(@"""{0}""",
                                           tempfile) + " " +
                            Settings.Default.TextEditorParameter;
                        // TextKanji chooses both the array and the encoding: true writes the first
                        // read result as Shift JIS, false writes the second as ASCII.
                        bool kanjiMode = Settings.Default.TextKanji;
                        #endregion
                        try
                        {
                            #region テキストを一時ファイルに保存して、外部テキストエディタを起動する
                            FileUtility.WriteText(tempfile,
                                kanjiMode ? linesSjis : lines,
                                kanjiMode ? Common.Encode.Encoding.SJIS :
                                Common.Encode.Encoding.ASCII);
                            // The write time is taken after the temp file is filled, so only a
                            // save by the editor changes it; an editor closed without saving
                            // leaves it equal and nothing is written back.
                            DateTime editTime = File.GetLastWriteTime(tempfile);
                            // The clone is taken before the editor runs and is what gets assigned
                            // back to disk.DOS if the delete-and-rewrite below throws.
                            HDFM savedDisk = (HDFM)hddFormat.Clone();
                            // WaitForExit blocks the window until the editor process ends, so the
                            // timestamp check below sees the final file.
                            Process.Start(textSoft, editArg).WaitForExit();
                            #endregion 
                            #region 編集されていたらディスクに書き込む
                            if (!File.GetLastWriteTime(tempfile).Equals(editTime))
                            {
                                // With OverwriteEditor set the confirmation is skipped; otherwise
                                // only a Yes answer writes back.
                                if (Settings.Default.OverwriteEditor ||
                                                MessageBox.Show(string.Format(
                                        D77Man.ConfirmOverwrite, file),
                                    D77Man.DisplayText,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1) ==
                                    DialogResult.Yes)
                                {
                                    try
                                    {
                                        // The old file is deleted before the edited text is
                                        // written under the same path; a failure in either step
                                        // lands in the catch that restores the clone.
                                        hddFormat.Del(doscd + file);
                                        // WriteText is given the temp file path rather than the
                                        // lines, so the disk receives exactly what the editor
                                        // saved.
                                        hddFormat.WriteText(doscd + file,
                                            tempfile);
                                        // Rebuilding the list replaces its rows, so lvItem is only
                                        // used afterwards for its name, to find and reselect the
                                        // new row.
                                        AddHddFileToList();
                                        SelectListItem(lvItem.Text,
                                            Selected.ListHddFile);
                                        // SelectedItems[0] here relies on SelectListItem having
                                        // found and selected the rewritten file.
                                        lstvMain.EnsureVisible(
                                            lstvMain.SelectedItems[0].Index);
                                        // Status is set to the partition view and back to the file
                                        // view with a refresh after each, so both sets of status
                                        // information are redrawn; status ends as ListHddFile.
                                        status = Selected.TreePartition;
                                        SetStatusInformation();
                                        status = Selected.ListHddFile;
                                        SetStatusInformation();
                                        // Update marks the image as modified, and SetTitle shows
                                        // that in the window title.
                                        disk.Update = true;
                                        SetTitle();
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message, D77Man.DisplayText,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1);
                                        // Puts back the clone from before the edit, so a failed
                                        // rewrite does not leave the partition with the file
                                        // deleted.
                                        disk.DOS = savedDisk;
                                    }
                                }
                            }
                            #endregion
                        }
                        finally
                        {
                            // Removes the temp file on every path out of the try, including when
                            // the editor could not be started.
                            File.Delete(tempfile);
                        }
                    }
                }
                #endregion
                #region それ以外はエラー
                else
                    MessageBox.Show(string.Format(D77Msg.BadFileMode, file), D77Man.DisplayText,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                #endregion
            }
            catch (Exception e)
            {
                // Errors from reading, the missing-editor check or starting the editor end up
                // here, and the method returns without having written to the disk.
                MessageBox.Show(e.Message, D77Man.DisplayText,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
            #endregion
        }
        #endregion
        #region mnuMainViewBinary_Click
        /// <summary>
        /// [メイン] - [ファイル] - [バイナリダンプ表示]メニューをクリック
        /// </summary>
        private void mnuMainViewBinary_Click(object sender, EventArgs e)
        {
            // Dispatches on status; this menu always views, while the toolbar handler below may
            // edit instead. Files on a floppy image go to OpenBinary with isEdit false.
            if (status == Selected.ListFile ||
                status == Selected.ListFiles)
                OpenBinary(false);
            else if (status == Selected.TreeDisk || status == Selected.ListDisk)
            {
                // A whole floppy image is dumped only when its OS type is recognised; an unknown
                // type shows DeviceIOError instead.
                if (disk.D77.OSType != OS.UNKNOWN)
                {
                    // The viewer receives the result of disk.D77.Clone() rather than disk.D77
                    // itself, titled with the disk name.
                    new frmBinaryViewerDialog((D77Basic)
                        (disk.D77.Clone()))
                    {
                        Text = disk.D77.DiskName
                    }.Show();
                }
                else
                {
                    MessageBox.Show(D77Msg.DeviceIOError,
                        D77Man.BinaryDump,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                }
            }
            else if (status == Selected.TreeT77)
            {
                // A tape selected in the tree passes disk.T77 itself, titled with the node's text.
                new frmBinaryViewerDialog(disk.T77)
                    {Text = treeMain.SelectedNode.Text}.Show();
            }
            else if (status == Selected.TreeTape ||
                     status == Selected.ListTape ||
                     status == Selected.ListTapes)
            {
                // Single tape files, from either tree or list, have their index resolved inside
                // OpenTapeBinary.
                OpenTapeBinary();
            }
            else if (status == Selected.TreePartition ||
                     status == Selected.ListPartition)
            {
                // A partition is dumped from disk.DOS.Clone(), titled with the name held in the
                // partition table at index Current.
                new frmBinaryViewerDialog((HDFM)
                    (disk.DOS.Clone()))
                {
                    Text = disk.DOS.PartitionTable[
                        disk.DOS.Current].PartitionName
                }.Show();
            }
            else if (status == Selected.ListHddFile ||
                     status == Selected.ListHddFiles)
                OpenHddBinary(false);
        }
        #endregion
        #region tlsMainDumpView_Click
        /// <summary>
        /// [ツール] - [バイナリダンプ表示]ボタンをクリック
        /// </summary>
        private void tlsMainDumpView_Click(object sender, EventArgs e)
        {
            // Same dispatch as the menu handler, except that image and hard-disk files are edited
            // instead of viewed when OpenFileEditor is on and a binary editor is set; if either is
            // missing they are only viewed, so the NoEditor error cannot come from this button.
            if (status == Selected.ListFile ||
                status == Selected.ListFiles)
                OpenBinary(Settings.Default.OpenFileEditor
                          && !Settings.Default.BinaryEditor.Equals(""));
            else if (status == Selected.TreeDisk || status == Selected.ListDisk)
            {
                if (disk.D77.OSType != OS.UNKNOWN)
                {
                    new frmBinaryViewerDialog((D77Basic)(disk.D77.Clone()))
                    {
                        Text = disk.D77.DiskName
                    }.Show();
                }
                else
                {
                    MessageBox.Show(D77Msg.DeviceIOError,
                        D77Man.BinaryDump,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                }
            }
            else if (status == Selected.TreeT77)
                new frmBinaryViewerDialog(disk.T77)
                    {Text = treeMain.SelectedNode.Text}.Show();
            else if (status == Selected.TreeTape ||
                     status == Selected.ListTape ||
                     status == Selected.ListTapes)
            {
                OpenTapeBinary();
            }
            else if (status == Selected.TreePartition ||
                     status == Selected.ListPartition)
            {
                new frmBinaryViewerDialog((HDFM)
                    (disk.DOS.Clone()))
                {
                    Text = disk.DOS.PartitionTable[
                        disk.DOS.Current].PartitionName
                }.Show();
            }
            else if (status == Selected.ListHddFile ||
                     status == Selected.ListHddFiles)
                OpenHddBinary(Settings.Default.OpenFileEditor
                              && !Settings.Default.BinaryEditor.Equals(""));
        }
        #endregion
        #region OpenBinary
        /// <summary>
        /// バイナリを表示または編集する
        /// </summary>
        private void OpenBinary(bool isEdit)
        {
            #region 宣言・初期化
            // Only the first selected item is used, and it is read before the try block.
            ListViewItem lvItem = lstvMain.SelectedItems[0];
            #endregion
            #region 処理
            try
            {
                #region 宣言・初期化
                // data and opened start empty and false, so an OS type not handled below leaves
                // opened false and shows BadFileMode.
                byte[] data = new byte[0];
                string file = lvItem.Text;
                bool opened = false;
                #endregion
                #region バイナリを読み込む
                // How the file is read depends on the image's OS type; each library is reached by
                // casting disk.D77 to its class.
                switch (disk.D77.OSType)
                {
                    case OS.FBASIC:
                        // F-BASIC files are loaded by their plain list name, with no folder check
                        // on this branch.
                        data = disk.D77.LoadBinary(file);
                        opened = true;
                        break;
                    case OS.OS9:
                        // OS-9 folders are skipped, so selecting a directory ends in the
                        // BadFileMode warning.
                        if (lvItem.ImageIndex != (int)iconType.Folder)
                        {
                            data = ((D77Os9)disk.D77).ReadBinary(os9cd + file);
                            // file becomes the os9cd-prefixed path, and that path is what the
                            // viewer title, the overwrite prompt and the write-back below use.
                            file = os9cd + file;
                            opened = true;
                        }
                        break;
                    case OS.CPM:
                        // CP/M and FLEX files are read by plain name, with no directory prefix and
                        // no folder check.
                        data = ((D77Cpm)disk.D77).ReadBinary(file);
                        opened = true;
                        break;
                    case OS.FLEX:
                        data = ((D77Flex)disk.D77).ReadBinary(file);
                        opened = true;
                        break;
                    case OS.MSDOS:
                        if (lvItem.ImageIndex
                            != (int)iconType.Folder)
                        {
                            // MS-DOS mirrors the OS-9 branch, using doscd as the prefix.
                            data = ((D77Dos)disk.D77).ReadBinary(doscd + file);
                            file = doscd + file;
                            opened = true;
                        }
                        break;
                }
                #endregion
                #region 読み込み成功時にはバイナリを表示
                if (opened)
                {
                    if (!isEdit)
                    {
                        // 表示
                        new frmBinaryViewerDialog(disk.D77, file)
                        {
                            // The viewer is given disk.D77 and the name, not the bytes already
                            // read, so data only feeds the edit path.
                            Text = file
                        }.Show();
                    }
                    else
                    {
                        // 外部バイナリエディタで編集
                        #region 宣言・初期化
                        string binSoft = Settings.Default.BinaryEditor;
                        // An empty binary editor setting throws before the temp file exists, and
                        // the outer catch reports it.
                        if (binSoft.Equals("")) throw new
                            D77Exception(
                            D77Man.NoEditor);
                        string tempfile = System.IO.Path.GetTempFileName();
                        string editArg = string.Format(@"""{0}""",
                                           tempfile) + " " +
                            Settings.Default.BinaryEditorParameter;
                        #endregion
                        try
                        {
                            #region バイナリを一時ファイルに保存して、外部バイナリエディタを起動する
                            // The bytes read above are written out, so the editor starts from the
                            // file's current contents.
                            File.WriteAllBytes(tempfile, data);
                            DateTime editTime = File.GetLastWriteTime(tempfile);
                            // Restore point assigned back to disk.D77 if the rewrite below fails.
                            D77Basic savedDisk = (D77Basic)disk.D77.Clone();
                            Process.Start(binSoft, editArg).WaitForExit();
                            #endregion 
                            #region 編集されていたらディスクに書き込む
                            // Only a changed write time, meaning the editor saved, leads to
                            // writing back.
                            if (!File.GetLastWriteTime(tempfile).Equals(editTime))
                            {
                                if (Settings.Default.OverwriteEditor ||
                                                MessageBox.Show(string.Format(
                                        D77Man.ConfirmOverwrite, file),
                                    D77Man.DisplayText,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1) ==
                                    DialogResult.Yes)
                                {
                                    try
                                    {
                                        // Each OS branch deletes the old file with its library's
                                        // own delete call, then writes the new contents under the
                                        // same name.
                                        switch (disk.D77.OSType)
                                        {
                                            case OS.FBASIC:
                                                // For F-BASIC the edited bytes are read back from
                                                // the temp file and saved with the text of the
                                                // selected row's third column; that row is read
                                                // before AddFileToList rebuilds the list.
                                                disk.D77.Kill(file);
                                                data = File.ReadAllBytes(tempfile);
                                                disk.D77.SaveBinary(file, data,
                                                    lstvMain.SelectedItems[0].SubItems[2].Text);
                                                break;
                                            case OS.OS9:
                                                D77Os9 os9 = (D77Os9)disk.D77;
                                                os9.Del(file);
                                                // The OS-9, CP/M, FLEX and MS-DOS branches give
                                                // WriteBinary the temp file path instead of the
                                                // bytes.
                                                os9.WriteBinary(file, tempfile);
                                                break;
                                            case OS.CPM:
                                                D77Cpm cpm = (D77Cpm)disk.D77;
                                                cpm.Era(file);
                                                cpm.WriteBinary(file, tempfile);
                                                break;
                                            case OS.FLEX:
                                                D77Flex flex = (D77Flex)disk.D77;
                                                flex.Delete(file);
                                                flex.WriteBinary(file, tempfile);
                                                break;
                                            case OS.MSDOS:
                                                D77Dos dos = (D77Dos)disk.D77;
                                                dos.Del(file);
                                                dos.WriteBinary(file, tempfile);
                                                break;
                                        }
                                        // Reselection uses lvItem.Text, the bare list name, not
                                        // the prefixed path held in file.
                                        AddFileToList();
                                        SelectListItem(lvItem.Text, Selected.ListFile);
                                        lstvMain.EnsureVisible(
                                            lstvMain.SelectedItems[0].Index);
                                        // Refreshes the disk and then the file status information,
                                        // leaving status as ListFile.
                                        status = Selected.TreeDisk;
                                        SetStatusInformation();
                                        status = Selected.ListFile;
                                        SetStatusInformation();
                                        disk.Update = true;
                                        SetTitle();
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message, D77Man.BinaryDump,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1);
                                        // Puts back the pre-edit clone, so a failed rewrite does
                                        // not leave the image with the file deleted.
                                        disk.D77 = savedDisk;
                                    }
                                }
                            }
                            #endregion
                        }
                        finally
                        {
                            // Removes the temp file whether or not the edit was written back.
                            File.Delete(tempfile);
                        }
                    }
                }
                #endregion
                #region それ以外はエラー
                else
                    MessageBox.Show(string.Format(D77Msg.BadFileMode, file),
                        D77Man.BinaryDump,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                #endregion
            }
            catch (Exception e)
            {
                // Errors from reading, the editor check or starting the editor are shown under the
                // BinaryDump caption, and the disk is left unchanged.
                MessageBox.Show(e.Message, D77Man.BinaryDump,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
            #endregion
        }
        #endregion
        #region OpenTapeBinary
        /// <summary>
        /// テープのバイナリを表示する
        /// </summary>
        private void OpenTapeBinary()
        {
            #region 表示
            try
            {
                // For a tree selection the node's Index is the file index; for a list selection it
                // is stored in the first selected row's Tag and cast to int.
                int selectedFile = (status == Selected.TreeTape)
                                       ? treeMain.SelectedNode.Index
                                       : (int)lstvMain.SelectedItems[0].Tag;
                // An index outside Files() throws, and the catch below reports it.
                T77Basic.FileInfo fileInf =
                    disk.T77.Files()[selectedFile];
                // バイナリダンプ表示
                new frmBinaryViewerDialog(disk.T77, fileInf.FileNo)
                {
                    // The viewer is opened on the whole tape and told the entry's FileNo, titled
                    // with its FileName.
                    Text = fileInf.FileName
                }.Show();
            }
            catch (Exception e)
            {
                // Any failure, including a Tag that is not an int, is shown as a message and no
                // viewer opens.
                MessageBox.Show(e.Message, D77Man.BinaryDump,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
            #endregion
        }
        #endregion
        #region OpenHddBinary
        /// <summary>
        /// ハードディスクのバイナリを編集する
        /// </summary>
        private void OpenHddBinary(bool isEdit)
        {
            #region 宣言・初期化
            // Only the first selected item is used, read before the try block.
            ListViewItem lvItem = lstvMain.SelectedItems[0];
            #endregion
            #region 処理
            try
            {
                #region 宣言・初期化
                byte[] data = new byte[0];
                string file = lvItem.Text;
                bool opened = false;
                #endregion
                #region バイナリを読み込む
                // Any item other than a folder is read here, unlike OpenHddText, which requires
                // the text-file icon.
                if (lvItem.ImageIndex
                    != (int)iconType.Folder)
                {
                    // Disk calls use doscd plus the name, while file keeps the bare name for the
                    // title and the overwrite prompt.
                    data = disk.DOS.ReadBinary(doscd + file);
                    opened = true;
                }
                #endregion
                #region 読み込み成功時にはバイナリを表示
                if (opened)
                {
                    if (!isEdit)
                    {
                        // 表示
                        new frmBinaryViewerDialog(disk.DOS, doscd + file)
                        {
                            // The viewer gets disk.DOS and the full path, but is titled with the
                            // short name.
                            Text = file
                        }.Show();
                    }
                    else
                    {
                        // 外部バイナリエディタで編集
                        #region 宣言・初期化
                        string binSoft = Settings.Default.BinaryEditor;
                        // An empty binary editor setting throws before the temp file exists.
                        if (binSoft.Equals("")) throw new
                            D77Exception(
                            D77Man.NoEditor);
                        string tempfile = System.IO.Path.GetTempFileName();
                        string editArg = string.Format(@"""{0}""",
                                           tempfile) + " " +
                            Settings.Default.BinaryEditorParameter;
                        #endregion
                        try
                        {
                            #region バイナリを一時ファイルに保存して、外部バイナリエディタを起動する
                            // The current bytes are written out so the editor starts from the
                            // file's contents.
                            File.WriteAllBytes(tempfile, data);
                            DateTime editTime = File.GetLastWriteTime(tempfile);
                            // Restore point assigned back to disk.DOS if the rewrite below fails.
                            HDFM savedDisk = (HDFM)disk.DOS.Clone();
                            Process.Start(binSoft, editArg).WaitForExit();
                            #endregion 
                            #region 編集されていたらディスクに書き込む
                            // Nothing is written back unless the editor changed the temp file's
                            // write time.
                            if (!File.GetLastWriteTime(tempfile).Equals(editTime))
                            {
                                if (Settings.Default.OverwriteEditor ||
                                                MessageBox.Show(string.Format(
                                        D77Man.ConfirmOverwrite, file),
                                    D77Man.BinaryDump,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1) ==
                                    DialogResult.Yes)
                                {
                                    try
                                    {
                                        HDFM dos = disk.DOS;
                                        // The old file is deleted and the temp file's contents are
                                        // written under the same full path.
                                        dos.Del(doscd + file);
                                        dos.WriteBinary(doscd + file, tempfile);
                                        // The list is rebuilt and the file reselected by its bare
                                        // name before scrolling to it.
                                        AddHddFileToList();
                                        SelectListItem(lvItem.Text, Selected.ListHddFile);
                                        lstvMain.EnsureVisible(
                                            lstvMain.SelectedItems[0].Index);
                                        // Redraws partition and file status information in turn,
                                        // leaving status as ListHddFile.
                                        status = Selected.TreePartition;
                                        SetStatusInformation();
                                        status = Selected.ListHddFile;
                                        SetStatusInformation();
                                        disk.Update = true;
                                        SetTitle();
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message, D77Man.BinaryDump,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1);
                                        // Restores the clone so a failed rewrite does not leave
                                        // the partition with the file deleted.
                                        disk.DOS = savedDisk;
                                    }
                                }
                            }
                            #endregion
                        }
                        finally
                        {
                            // Removes the temp file on every path out of the try.
                            File.Delete(tempfile);
                        }
                    }
                }
                #endregion
                #region それ以外はエラー
                else
                    MessageBox.Show(string.Format(D77Msg.BadFileMode, file),
                        D77Man.BinaryDump,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                #endregion
            }
            catch (Exception e)
            {
                // Errors before or while launching the editor are reported here, and the partition
                // is left unchanged.
                MessageBox.Show(e.Message, D77Man.BinaryDump,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
            #endregion
        }
        #endregion
        #region mnuMainViewProperty_Click
        /// <summary>
        /// [メイン] - [プロパティ]メニューをクリック
        /// </summary>
        private void mnuMainViewProperty_Click(object sender, EventArgs e)
        {
            // Each branch opens the matching property dialog and only updates the tree, list and
            // menus when it returns true, which happens when OK is pressed.
            if (status == Selected.TreeDisk)
            {
                // ディスクのプロパティダイアログを開く
                if (DiskProperty(treeMain.SelectedNode.Index))
                {
                    // The tree node takes the possibly renamed disk name, and the four protect
                    // check marks in the main and context menus are kept in step with Protect, one
                    // on and one off in each pair.
                    treeMain.SelectedNode.Text = disk.D77.DiskName;
                    mnuMainDiskProtectOn.Checked = disk.D77.Protect;
                    mnuMainDiskProtectOff.Checked = !disk.D77.Protect;
                    ctxMainDiskProtectOn.Checked = disk.D77.Protect;
                    ctxMainDiskProtectOff.Checked = !disk.D77.Protect;
                    SetStatusInformation();
                }
            }
            else if (status == Selected.ListDisk)
            {
                // ディスクのプロパティダイアログを開く
                if (DiskProperty((int)lstvMain.SelectedItems[0].Tag))
                {

                    // From the list, the tree node to rename is found through disk.Current and
                    // CurrentImage rather than the tree's selection, and the row's fourth column
                    // is rewritten as ON or OFF.
                    treeMain.Nodes[disk.Current].
                        Nodes[disk.D77.CurrentImage].Text
                        = disk.D77.DiskName;
                    lstvMain.SelectedItems[0].Text = disk.D77.DiskName;
                    lstvMain.SelectedItems[0].SubItems[3].Text
                        = disk.D77.Protect ? "ON" : "OFF";
                    mnuMainDiskProtectOn.Checked = disk.D77.Protect;
                    mnuMainDiskProtectOff.Checked = !disk.D77.Protect;
                    ctxMainDiskProtectOn.Checked = disk.D77.Protect;
                    ctxMainDiskProtectOff.Checked = !disk.D77.Protect;
                    SetStatusInformation();
                }
            }
            else if (status == Selected.TreePartition)
            {
                // パーティションのプロパティダイアログを開く
                if (DiskProperty(treeMain.SelectedNode.Index))
                {
                    // A partition selected in the tree gets the possibly renamed partition name.
                    treeMain.SelectedNode.Text = disk.DOS.PartitionName;
                    SetStatusInformation();
                }
            }
            else if (status == Selected.ListPartition)
            {
                // パーティションのプロパティダイアログを開く
                if (DiskProperty((int)lstvMain.SelectedItems[0].Tag))
                {
                    // From the list, the partition's tree node is found through disk.Current and
                    // disk.DOS.Current.
                    treeMain.Nodes[disk.Current].
                        Nodes[disk.DOS.Current].Text
                        = disk.DOS.PartitionName;
                    lstvMain.SelectedItems[0].Text = disk.DOS.PartitionName;
                    SetStatusInformation();
                }
            }
            else if (status == Selected.TreeTape)
            {
                // テープのプロパティダイアログを開く
                List<ListViewItem> items
                    = new List<ListViewItem>();
                // Every list row whose Tag equals the selected tape node's index is gathered, so
                // the dialog edits the rows belonging to that tape entry.
                foreach (ListViewItem item in lstvMain.Items)
                    if ((int)item.Tag == treeMain.SelectedNode.Index)
                        items.Add(item);
                if (FileProperty(items))
                {
                    // The new tree text comes from the dialog's first item, then AddTapeToList
                    // rebuilds the list.
                    treeMain.SelectedNode.Text
                        = filePropertyDlg.Items[0].Text;
                    AddTapeToList();
                    SetStatusInformation();
                }
            }
            else if (status == Selected.ListTape ||
                     status == Selected.ListTapes)
            {
                // テープのプロパティダイアログを開く
                List<ListViewItem> items
                    = GetSelectedItems();
                if (FileProperty(items))
                {
                    // The tree node to rename is found through the Tag of the first gathered row.
                    treeMain.Nodes[disk.Current].
                        Nodes[(int)items[0].Tag].Text
                        = filePropertyDlg.Items[0].Text;
                    AddTapeToList();
                    // After the rebuild the same rows are reselected by SelectListItems.
                    SelectListItems(items, Selected.ListTape);
                    SetStatusInformation();
                }
            }
            else if (status == Selected.ListFile ||
                     status == Selected.ListFiles)
            {
                // ファイルのプロパティダイアログを開く
                List<ListViewItem> items
                    = GetSelectedItems();
                if (FileProperty(items))
                {
                    // For floppy-image files the list is rebuilt and the edited rows reselected.
                    AddFileToList();
                    SelectListItems(items, Selected.ListFile);
                    SetStatusInformation();
                }
            }
            else if (status == Selected.ListHddFile ||
                     status == Selected.ListHddFiles)
            {
                // ファイルのプロパティダイアログを開く
                List<ListViewItem> items
                    = GetSelectedItems();
                if (FileProperty(items))
                {
                    // For hard-disk files the same refresh uses the hard-disk list.
                    AddHddFileToList();
                    SelectListItems(items, Selected.ListHddFile);
                    SetStatusInformation();
                }
            }
        }
        #endregion
        #region GetSelectedItems
        /// <summary>
        /// Returns the selected rows in selection order, minus the parent-folder entry; it is empty
        /// when nothing else is selected.
        /// </summary>
        private List<ListViewItem> GetSelectedItems()
        {
            List<ListViewItem> items
                    = new List<ListViewItem>();
            foreach (ListViewItem item in lstvMain.SelectedItems)
                if (item.ImageIndex != (int)iconType.ParentFolder)
                    items.Add(item);
            return items;
        }
        #endregion
        #region ctxMainDiskProperty_Click
        /// <summary>
        /// [ディスク>プロパティ]コンテキストメニュー - [メイン] - [プロパティ]メニューをクリック
        /// </summary>
        private void ctxMainDiskProperty_Click(object sender, EventArgs e)
        {
            // The context menu reuses the main handler, so status, not the clicked menu, decides
            // which dialog opens.
            mnuMainViewProperty_Click(sender, e);
        }
        #endregion
        #region ctxMainFileProperty_Click
        /// <summary>
        /// [ファイル>プロパティ]コンテキストメニュー - [メイン] - [プロパティ]メニューをクリック
        /// </summary>
        private void ctxMainFileProperty_Click(object sender, EventArgs e)
        {
            // Same delegation as the disk context menu; the file branches are chosen from status.
            mnuMainViewProperty_Click(sender, e);
        }
        #endregion
        #region DiskProperty
        /// <summary>
        /// ディスクのプロパティダイアログを表示する
        /// </summary>
        private bool DiskProperty(int imageNo)
        {
            #region 宣言
            // The dialog is created on first use and again only after it has been disposed, so one
            // instance is reused across calls.
            if (diskPropertyDlg == null ||
                diskPropertyDlg.IsDisposed)
            {
                diskPropertyDlg = new frmDiskPropertyDialog();
            }
            #endregion
            #region メイン処理
            // The dialog is handed the whole disk object each time before it is shown.
            diskPropertyDlg.Disk = disk;
            // Only OK marks the image modified, updates the title and returns true; any other
            // result returns false with no change here.
            if (diskPropertyDlg.ShowDialog() == DialogResult.OK)
            {
                disk.Update = true;
                SetTitle();
                return true;
            }
            else return false;
            #endregion
        }
        #endregion
        #region FileProperty
        /// <summary>
        /// ファイルのプロパティダイアログを表示する
        /// </summary>
        /// <param name="items">ファイルの一覧</param>
        /// <returns>変更があれば、true</returns>
        private bool FileProperty(List<ListViewItem> items)
        {
            #region 宣言
            // Created lazily and recreated only after disposal, so one dialog instance is reused.
            if (filePropertyDlg == null ||
                filePropertyDlg.IsDisposed)
            {
                filePropertyDlg = new frmFilePropertyDialog();
            }
            #endregion
            #region メイン処理
            filePropertyDlg.Disk = disk;
            // The dialog receives the rows chosen by the caller.
            filePropertyDlg.Items = items;
            // Directory is set to doscd for hard disks and MS-DOS images and to os9cd for OS-9
            // images; for other types it is not assigned here.
            if (disk.Type == Disk.DiskType.HDD ||
                (disk.Type == Disk.DiskType.D77 && disk.D77.OSType == OS.MSDOS))
                filePropertyDlg.Directory = doscd;
            if (disk.Type == Disk.DiskType.D77 && disk.D77.OSType == OS.OS9)
                filePropertyDlg.Directory = os9cd;
            // OK marks the image modified and returns true, which makes the caller rebuild its
            // list.
            if (filePropertyDlg.ShowDialog() == DialogResult.OK)
            {
                disk.Update = true;
                SetTitle();
                return true;
            }
            else return false;
            #endregion
        }
        #endregion

        #region mnuMainDiskAdd_Click
        /// <summary>
        /// [メイン] - [ディスク] - [ディスク新規作成]メニューをクリック
        /// </summary>
        private void mnuMainDiskAdd_Click(object sender, EventArgs e)
        {
            // The format dialog is created on first use and after disposal, and AddDisk expects it
            // to exist.
            if (formatDlg == null || formatDlg.IsDisposed)
            {
                formatDlg = new frmFormatDialog();
            }
            // With the image list or an empty list selected, the new disk goes at DiskInfo.Length,
            // after the last image; with three images it gets position 3. Otherwise it goes at the
            // current image's index.
            if (status == Selected.TreeD77 ||
                status == Selected.ListNoDisk)
                AddDisk(disk.D77.DiskInfo.Length);
            else
                AddDisk(disk.D77.CurrentImage);
        }
        #endregion
        #region ctxMainDiskAdd_Click
        /// <summary>
        /// [所属ディスクに新規作成]コンテキストメニュー
        /// </summary>
        private void ctxMainDiskAdd_Click(object sender, EventArgs e)
        {
            // The context menu uses the same placement rule as the main menu.
            mnuMainDiskAdd_Click(sender, e);
        }
        #endregion
        #region AddDisk
        /// <summary>
        /// 新規ディスクを作成する
        /// </summary>
        /// <param name="imageNo">作成する場所</param>
        /// <returns>成功時はtrue、失敗時はfalse</returns>
        private bool AddDisk(int imageNo)
        {
            // Format is set false before every showing, since the reused dialog may hold an
            // earlier value.
            formatDlg.Format = false;
            if (formatDlg.ShowDialog(this) == DialogResult.OK)
            {
                // The image is created with the chosen name and media at imageNo.
                disk.D77.AddDisk(formatDlg.DiskName,
                    formatDlg.Media,
                    imageNo);
                // CurrentImage moves to the new image so the formatting, Protect and tree update
                // below act on it.
                disk.D77.CurrentImage = imageNo;
                // The new image is formatted according to the OS chosen in the dialog.
                switch (formatDlg.OSType)
                {
                    case OS.FBASIC:
                        disk.D77.Format();
                        // With the F-BASIC v3 option, sectors are copied from a D77Basic built
                        // from the SysFBASICv3 setting.
                        if (formatDlg.SysFBASICv3)
                        {
                            D77Basic sys = new D77Basic(
                                Settings.Default.SysFBASICv3);
                            // Thirty-two sectors are copied: the first argument is 0, the second
                            // i/16 and the third i%16+1, so i=0 to 15 gives (0,0,1) to (0,0,16)
                            // and i=17 gives (0,1,2).
                            for (int i = 0; i < 32; i++)
                            {
                                byte[] buffer = sys.Diskin(0, i / 16,
                                    i % 16 + 1);
                                disk.D77.Diskout(0, i / 16,
                                    i % 16 + 1, buffer);
                            }

                        }
                        break;
                    case OS.OS9:
                        ((D77Os9)disk.D77).Format(formatDlg.VolumeName);
                        break;
                    case OS.CPM:
                        ((D77Cpm)disk.D77).Format();
                        break;
                    // FLEX formatting takes the volume name and a fixed 1.
                    case OS.FLEX:
                        ((D77Flex)disk.D77).Format(
                            formatDlg.VolumeName, 1);
                        break;
                    case OS.MSDOS:
                        ((D77Dos)disk.D77).Format(formatDlg.VolumeName);
                        break;
                }
                // Protect is applied after formatting.
                disk.D77.Protect = formatDlg.Protect;
                // The tree node goes in at the same index as the image, is selected, and the tree
                // is given focus.
                treeMain.Nodes[disk.Current].Nodes.Insert(
                    disk.D77.CurrentImage,
                    GetDiskNode());
                treeMain.SelectedNode =
                    treeMain.Nodes[disk.Current].Nodes[
                        disk.D77.CurrentImage];
                treeMain.Select();
                // The image is marked modified and the title redrawn before returning true.
                disk.Update = true;
                SetTitle();
                return true;
            }
            // Cancelling returns false without creating an image.
            return false;
        }
        #endregion
        #endregion
    }
}
