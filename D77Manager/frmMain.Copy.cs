/*
 * Implements the main form's copy, move and delete commands for whole disk images, tape files, and
 * files inside disk images of several OS formats. Each command shows the shared copy dialog and
 * reads the destination file, image and path from it. It then calls an OS-specific helper that
 * reads the source, checks the destination for a name clash, writes the data and, for a move,
 * deletes the source. The tape and F-BASIC helpers switch disk.Current directly and restore it
 * afterwards. The other helpers reach each side through the named "source" and "dest" commits
 * created before the copy and cleared at the end. Overwrite prompts share one rule: when the
 * OverWrite setting is on, the user's first answer is reused for later clashes in the same
 * command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using D77Manager.Properties;

namespace D77Manager
{
    /// <summary>
    /// frmMain
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// CopyDisk
        /// </summary>
        /// <param name="imageNo">imageNo</param>
        /// <returns>bool</returns>
        private bool CopyDisk(int imageNo)
        {
            string title = D77Man.CopyDisk;

            // The dialog is created once and reused until it is disposed, so Mode and Disk are set
            // again before every showing.
            if (this.copyDlg == null || this.copyDlg.IsDisposed)
                this.copyDlg = new frmCopyDialog();
            // Mode 16 is the value this form sets for copying a whole image; MoveDisk sets 17, and
            // the file commands set 0 for copy and 1 for move.
            this.copyDlg.Mode = 16        ;
            this.copyDlg.Disk = this.disk;
            if (this.copyDlg.ShowDialog() == DialogResult.OK)
            {
                // The current file and image are saved so the catch block can put the view back if
                // any step after the dialog fails.
                int fileNo = this.disk.Current;
                int imageCurNo = this.disk.D77.CurrentImage;
                try
                {
                    // The image is staged in a fresh D77Base: it is copied there as image 0, then
                    // copied from that image 0 into the destination at the image number chosen in
                    // the dialog.
                    D77Library.D77Base otherDisk = new D77Library.D77Base();

                    otherDisk.DiskCopy(this.disk.D77, imageNo, 0);
                    // Current is switched before the second DiskCopy so that this.disk.D77 refers
                    // to the destination file for the copy and for the CurrentImage change.
                    this.disk.Current = this.copyDlg.DestFileNo;
                    this.disk.D77.DiskCopy(otherDisk, 0, this.copyDlg.ImageNo);
                    this.disk.D77.CurrentImage = this.copyDlg.ImageNo;
                    // The tree node is inserted at the same index as the new image, so the
                    // children of a file node keep matching the image numbers; GetDiskNode is
                    // called after CurrentImage already points at the new image.
                    this.treeMain.Nodes[this.disk.Current].Nodes.Insert(this.copyDlg.ImageNo , this.GetDiskNode());
                    this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[this.copyDlg.ImageNo];
                    this.treeMain.Update();

                    // Update is set only on success; the catch path leaves it as it was.
                    this.disk.Update = true;
                    this.SetTitle();
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    this.disk.Current = fileNo;
                    this.disk.D77.CurrentImage = imageCurNo;
                }
            }
            // False means the dialog was not accepted or the copy raised an error.
            return false;
        }

        /// <summary>
        /// CopyTape
        /// </summary>
        /// <param name="files">files</param>
        /// <param name="isCopy">isCopy</param>
        /// <returns>bool</returns>
        private bool CopyTape(int[] files, bool isCopy)
        {
            // The title is used as the caption of the error box.
            string title = isCopy ? D77Man.CopyFiles : D77Man.MoveFiles;

            if (this.copyDlg == null || this.copyDlg.IsDisposed)
                this.copyDlg = new frmCopyDialog();
            this.copyDlg.Mode = isCopy ? 0 : 1;
            this.copyDlg.Disk = this.disk;
            if (this.copyDlg.ShowDialog() == DialogResult.OK)
            {
                // Only Current is saved, because tape files are addressed by file index and not by
                // image.
                int fileCurNo = this.disk.Current;
                string outFile = "";
                // confirm holds the OverWrite setting, and overWrite decides whether the next
                // clash prompts. Both start so that the first clash always asks; see the loop
                // below for how later clashes reuse the answer.
                bool confirm = Settings.Default.OverWrite;
                bool overWrite = true ;    // overwrite confirm
                DialogResult result = DialogResult.No ;

                // delete check
                DialogResult deleteResult = DialogResult.No;
                // realDelFile collects the indexes of the source files that were actually written,
                // meaning TapeFileCopy returned OK or Yes. Only these are deleted on a move, so
                // files the user skipped stay on the source tape.
                int[] realDelFile = new int[0] ;    // delete file number
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    foreach (int i in files)
                    {
                        // The destination name is the text of the source file's tree node under
                        // the current file.
                        outFile = this.treeMain.Nodes[this.disk.Current].Nodes[i].Text;
                        deleteResult = this.TapeFileCopy(i, outFile, isCopy, overWrite, result);
                        // Cancel stops the remaining files. Files already written are still
                        // removed on a move, because deletion happens after the loop.
                        if (deleteResult == DialogResult.Cancel) break;
                        if (deleteResult == DialogResult.OK || deleteResult == DialogResult.Yes)
                        {
                            Array.Resize(ref realDelFile, realDelFile.Length + 1);
                            realDelFile[realDelFile.Length - 1] = i;
                        }
                        // A non-OK result means the user answered a clash prompt. With the setting
                        // on, that answer is stored and prompting is switched off. Example: the
                        // user answers Yes on the first clash, so result becomes Yes and overWrite
                        // becomes false, and every later clash is overwritten silently. With the
                        // setting off, overWrite stays true and every clash prompts.
                        if (deleteResult != DialogResult.OK && confirm)
                        {
                            overWrite = false;
                            result = deleteResult;
                        }
                    }

                    // move files -> delete
                    if (!isCopy)
                    {
                        // Indexes are deleted from highest to lowest so each removal leaves the
                        // lower indexes valid. For example, with indexes 2 and 5, file 5 is killed
                        // first and index 2 still names the right file.
                        Array.Sort(realDelFile);
                        Array.Reverse(realDelFile);
                        this.disk.Update = true;
                        for (int i = 0; i < realDelFile.Length; i++)
                        {
                            this.disk.T77.Kill(realDelFile[i]);
                            // The tree child is removed by the same index, keeping the tree
                            // aligned with the tape's file list.
                            this.treeMain.Nodes[this.disk.Current].Nodes[realDelFile[i]].Remove();
                        }
                        // After the moved files are removed, the list, menus, status and status
                        // bar are rebuilt.
                        this.AddTapeToList();
                        this.ChangeMenuOnOff(Selected.ListTape);
                        this.status = Selected.ListNoTape;
                        this.SetStatusInformation();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    // An error from any file restores Current, since TapeFileCopy can leave it on
                    // the destination when it throws.
                    this.disk.Current = fileCurNo;
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
                this.SetTitle();
                // True is returned whenever the dialog was accepted, even if an error was shown.
                return true;
            }
            return false;
        }

        /// <summary>
        /// TapeFileCopy
        /// </summary>
        /// <param name="fileNo">fileNo</param>
        /// <param name="outfile">outFile</param>
        /// <param name="isCopy">isCopy</param>
        /// <param name="confirm">confirm</param>
        /// <param name="result">result</param>
        /// <returns>DialogResult</returns>
        private DialogResult TapeFileCopy(int fileNo, string outfile, bool isCopy, bool confirm,
            DialogResult result)
        {
            int fileCurNo = this.disk.Current;
            // The data and file info are read before Current changes, because both must come from
            // the source tape.
            byte[] data = this.disk.T77.LoadBinary(fileNo);
            // deleteResult starts as the caller's earlier answer, so a clash with confirm false
            // reuses that answer without a prompt.
            DialogResult deleteResult = result ;
            D77Library.T77Basic.FileInfo info = this.disk.T77.Files()[fileNo];

            // From here this.disk refers to the destination file until Current is restored.
            this.disk.Current = this.copyDlg.DestFileNo;
            // A D77 destination needs the tape data converted and the image selected, while a tape
            // destination takes the data as is.
            if (this.disk.Type == Disk.DiskType.D77)
            {
                this.disk.D77.CurrentImage = this.copyDlg.ImageNo;
                // A non-empty Files result means a file with this name already exists in the
                // destination image.
                if (this.disk.D77.Files(outfile).Length != 0)
                {
                    if (confirm)
                        deleteResult = MessageBox.Show(string.Format(D77Man.ConfirmOverwrite, outfile),
                            isCopy ? D77Man.CopyFiles : D77Man.MoveFiles,
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    // Yes kills the existing file and falls through to save. No and Cancel restore
                    // Current and return at once, so nothing is written.
                    if (deleteResult == DialogResult.Yes)
                        this.disk.D77.Kill(outfile);
                    else if (deleteResult == DialogResult.No)
                    {
                        this.disk.Current = fileCurNo;
                        return DialogResult.No ;
                    }
                    else
                    {
                        this.disk.Current = fileCurNo;
                        return DialogResult.Cancel;
                    }
                }
                else
                    deleteResult = DialogResult.OK;
                // Tape data is converted to the disk layout for its file type and binary type, and
                // the attribute is built from the same types with 0 as the third argument.
                byte[] basicData = CommonCode.ConvertTapeToDisk(data, info.FileType, info.BinaryType);
                this.disk.D77.SaveBinary(outfile, basicData, CommonCode.GetFbasicAttr(info.FileType, info.BinaryType, 0));
            }
            else
            {
                // FastFoward runs before SaveBinary so the file is added after the files already
                // on the destination tape; a matching tree node is then appended.
                this.disk.T77.FastFoward();
                this.disk.T77.SaveBinary(info.FileName, data, info.FileType, info.BinaryType, info.FileMode);
                this.treeMain.Nodes[this.disk.Current].Nodes.Add(this.GetTapeNode(info.FileName, info.FileType, info.BinaryType));
                // When the destination is the tape being viewed, the list and selection are
                // rebuilt so the new file appears at once.
                if (this.disk.Current == fileCurNo)
                {
                    this.AddTapeToList();
                    this.status = Selected.TreeT77;
                    this.ChangeMenuOnOff(this.status);
                    this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current];
                    this.SetStatusInformation();
                }
                deleteResult = DialogResult.OK ;
            }

            this.disk.Update = true;
            // Current is restored on every return path, so the caller's loop keeps reading from
            // the source.
            this.disk.Current = fileCurNo;
            return deleteResult;
        }

        /// <summary>
        /// CopyFile
        /// </summary>
        /// <param name="isCopy">isCopy</param>
        /// <returns>bool</returns>
        private bool CopyFile(bool isCopy)
        {
            string title = isCopy ? D77Man.CopyFiles : D77Man.MoveFiles;

            // This follows the same dialog reuse pattern as the other commands.
            if (this.copyDlg == null || this.copyDlg.IsDisposed)
                this.copyDlg = new frmCopyDialog();
            this.copyDlg.Mode = isCopy ? 0 : 1;
            this.copyDlg.Disk = this.disk;
            if (this.copyDlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string inFile = "";
                    string outFile = "";
                    bool confirm = Settings.Default.OverWrite;
                    bool overWrite = true;    // overwrite confirm
                    DialogResult result = DialogResult.No ;
                    DialogResult deleteResult = DialogResult.No;

                    this.Cursor = Cursors.WaitCursor;
                    // Pending changes are committed and old commits cleared. Two named positions
                    // are then recorded: "source" for the current location and "dest" for the
                    // dialog's file and image. The OS helpers call RollBack with these names to
                    // obtain the disk at either side.
                    this.disk.Commit();
                    this.disk.ClearCommits();
                    this.disk.CreateCommit("source");
                    this.disk.CreateCommit("dest", this.copyDlg.DestFileNo, this.copyDlg.ImageNo);

                    // Each OS branch first refuses a copy onto the source location, then loops
                    // over the selected list items.
                    switch(this.disk.D77.OSType)
                    {
                        // N60
                        case D77Library.OS.FBASIC:
                            // For F-BASIC, the same file and image means the same location,
                            // because there are no directories.
                            if (this.disk.D77.CurrentImage ==
                                this.copyDlg.ImageNo && this.disk.Current == this.copyDlg.DestFileNo)
                                throw new D77Library.D77Exception(
                                    string.Format(D77Man.ErrorSameLocation, isCopy ? D77Man.Copy : D77Man.Move));
                            foreach (ListViewItem item in this.lstvMain.SelectedItems)
                            {
                                inFile = outFile = item.Text;

                                // BasicFileCopy switches Current and CurrentImage itself instead
                                // of using the commits, and puts both back before returning.
                                deleteResult = this.BasicFileCopy(inFile, outFile,
                                    isCopy, overWrite, result);
                                if (deleteResult == DialogResult.Cancel) break;
                                // This uses the same answer-reuse rule as CopyTape: a prompted
                                // answer is kept and prompting stops when the setting is on.
                                if (deleteResult != DialogResult.OK && confirm)
                                {
                                    overWrite = false;
                                    result = deleteResult;
                                }
                            }
                            // The view is returned to the source location so the list refresh
                            // after the switch shows the source.
                            this.disk.RollBack("source");
                            break;

                        // OS-9
                        case D77Library.OS.OS9:
                            // os9
                            if (this.disk.D77.CurrentImage == this.copyDlg.ImageNo &&
                                this.os9cd.Equals(this.copyDlg.CopyPath) && this.disk.Current == this.copyDlg.DestFileNo)
                                throw new D77Library.D77Exception(
                                    string.Format(D77Man.ErrorSameLocation, isCopy ? D77Man.Copy : D77Man.Move));
                            foreach (ListViewItem item in this.lstvMain.SelectedItems)
                            {
                                // Items with image index 7 are skipped, and image index 6 marks a
                                // directory.
                                if (item.ImageIndex == 7) continue;
                                // directory
                                if (item.ImageIndex == 6)
                                {
                                    // The source disk is fetched again for each directory, because
                                    // the previous file copy may have left the view on the
                                    // destination.
                                    D77Library.D77Os9 diskBase =
                                        (D77Library.D77Os9)this.disk.RollBack("source").D77;
                                    // A directory cannot be copied into itself or its subtree. For
                                    // example, with os9cd "/" and item "CMDS", a destination
                                    // "/CMDS/SUB/" in the same image starts with "/CMDS/" and is
                                    // rejected.
                                    if (diskBase.CurrentImage == this.copyDlg.ImageNo &&
                                        this.copyDlg.CopyPath.StartsWith(this.os9cd + item.Text + "/"))
                                        throw new D77Library.D77Exception(
                                            string.Format(D77Man.ErrorSubDirectory, isCopy ? D77Man.Copy : D77Man.Move));

                                    foreach (D77Library.D77Os9.FileInfo fileInfo in diskBase.Dir(this.os9cd + item.Text , -1, true))
                                    {
                                        // Entries with attribute bit 128 are recreated with
                                        // Os9MakDir; all other entries are copied as files.
                                        if ((fileInfo.Attribute & 128) != 0)
                                                this.Os9MakDir(this.copyDlg.CopyPath + fileInfo.Path.Substring(this.os9cd.Length) + fileInfo.FileName, fileInfo);
                                        else
                                        {
                                            inFile = fileInfo.Path + fileInfo.FileName;
                                            // The destination path swaps the os9cd prefix for the
                                            // chosen path. For example, os9cd "/A/", entry path
                                            // "/A/CMDS/", name "X" and CopyPath "/B/" give
                                            // "/B/CMDS/X".
                                            outFile = this.copyDlg.CopyPath + fileInfo.Path.Substring(this.os9cd.Length) + fileInfo.FileName;

                                            deleteResult = this.Os9FileCopy(inFile, outFile,
                                                isCopy, overWrite, result);
                                            if (deleteResult == DialogResult.Cancel) break;
                                            if (deleteResult != DialogResult.OK && confirm)
                                            {
                                                overWrite = false;
                                                result = deleteResult;
                                            }
                                        }
                                    }
                                }
                                // file
                                else
                                {
                                    inFile = this.os9cd + item.Text;
                                    // A single file keeps its name under the chosen destination
                                    // path.
                                    outFile = this.copyDlg.CopyPath + item.Text;
                                    
                                    deleteResult = this.Os9FileCopy(inFile, outFile,
                                        isCopy, overWrite, result);
                                    if (deleteResult == DialogResult.Cancel) break;
                                    if (deleteResult != DialogResult.OK && confirm)
                                    {
                                        overWrite = false;
                                        result = deleteResult;
                                    }
                                }
                            }
                            this.disk.RollBack("source");
                            // On a move, files were already deleted one by one in Os9FileCopy, so
                            // only the selected directories are removed here.
                            if (!isCopy)
                                foreach (ListViewItem item in this.lstvMain.SelectedItems)
                                {
                                    if (item.ImageIndex == 6)
                                    {
                                        this.DelOs9Dir(this.os9cd + item.Text);
                                        this.disk.Update = true;
                                    }
                                }
                            break;

                        // CP/M
                        case D77Library.OS.CPM:
                            if (this.disk.D77.CurrentImage ==
                                this.copyDlg.ImageNo && this.disk.Current == this.copyDlg.DestFileNo)
                                throw new D77Library.D77Exception(
                                    string.Format(D77Man.ErrorSameLocation, isCopy ? D77Man.Copy : D77Man.Move));
                            foreach (ListViewItem item in this.lstvMain.SelectedItems)
                            {
                                // The source is read first, then RollBack("dest") switches to the
                                // destination. The disk is cast again after each switch.
                                D77Library.D77Cpm cpmDisk = (D77Library.D77Cpm)this.disk.RollBack("source").D77;
                                byte[] data = cpmDisk.ReadBinary(item.Text);

                                // dest
                                cpmDisk = (D77Library.D77Cpm)this.disk.RollBack("dest").D77;
                                // Only the first clash prompts when the setting is on: overWrite
                                // turns false and later clashes reuse result. Yes erases the old
                                // file, No skips this item, and anything else stops the loop.
                                if (cpmDisk.Dir(item.Text).Length != 0)
                                {
                                    if (overWrite)
                                        result = MessageBox.Show(string.Format(D77Man.ConfirmOverwrite, item.Text),
                                            title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                    if (confirm) overWrite = false;
                                    if (result == DialogResult.Yes) cpmDisk.Era(item.Text);
                                    else if(result == DialogResult.No) continue ;
                                    else break;
                                }
                                cpmDisk.WriteBinary(item.Text, data);
                                // Update is set per written file, so an early break still records
                                // the files already copied.
                                this.disk.Update = true;
                                
                                // move
                                if (!isCopy)
                                {
                                    cpmDisk = (D77Library.D77Cpm)this.disk.RollBack("source").D77;
                                    // On a move, the source file is erased only after the
                                    // destination write succeeded.
                                    cpmDisk.Era(item.Text);
                                }
                            }
                            this.disk.RollBack("source");
                            break;
                            
                        // FLEX
                        case D77Library.OS.FLEX:
                            if (this.disk.D77.CurrentImage ==
                                this.copyDlg.ImageNo && this.disk.Current == this.copyDlg.DestFileNo)
                                throw new D77Library.D77Exception(
                                    string.Format(D77Man.ErrorSameLocation, isCopy ? D77Man.Copy : D77Man.Move));
                            foreach (ListViewItem item in this.lstvMain.SelectedItems)
                            {
                                // src
                                D77Library.D77Flex flexDisk;
                                flexDisk = (D77Library.D77Flex)this.disk.RollBack("source").D77;
                                byte[] data = flexDisk.ReadBinary(item.Text);
                                // The source catalog entry is read before switching, so its info
                                // can be applied to the new file.
                                D77Library.D77Flex.FileInfo info = flexDisk.Cat(item.Text)[0];
                                
                                // dest
                                flexDisk = (D77Library.D77Flex)this.disk.RollBack("dest").D77;
                                if (flexDisk.Cat(item.Text).Length != 0)
                                {
                                    if (overWrite)
                                        result = MessageBox.Show(string.Format(D77Man.ConfirmOverwrite, item.Text),
                                            title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                    if (confirm) overWrite = false;
                                    if (result == DialogResult.Yes) flexDisk.Delete(item.Text);
                                    else if(result == DialogResult.No) continue ;
                                    else break;
                                }
                                flexDisk.WriteBinary(item.Text, data);
                                // Prot applies the source entry's info to the freshly written
                                // destination file.
                                flexDisk.Prot(item.Text, info);
                                this.disk.Update = true;
                                
                                // move
                                if (!isCopy)
                                {
                                    flexDisk = (D77Library.D77Flex)this.disk.RollBack("source").D77;
                                    flexDisk.Delete(item.Text);
                                }
                            }
                            this.disk.RollBack("source");
                            break;
                            
                        // MS-DOS
                        case D77Library.OS.MSDOS:
                            // MS-DOS has directories, so the same-location test also compares the
                            // current directory with the chosen path before the work goes to
                            // DosCopy.
                            if (this.disk.D77.CurrentImage ==
                                this.copyDlg.ImageNo && this.doscd.Equals(this.copyDlg.CopyPath)
                                && this.disk.Current == this.copyDlg.DestFileNo)
                                throw new D77Library.D77Exception(
                                    string.Format(D77Man.ErrorSameLocation, isCopy ? D77Man.Copy : D77Man.Move));
                                    
                            this.DosCopy(isCopy);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Every exception lands here, including the same-location and subdirectory
                    // checks thrown above.
                    MessageBox.Show(ex.Message, title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    this.disk.RollBack();
                }
                finally
                {
                    // The commits are cleared whether the copy succeeded or not, so they never
                    // outlive one command.
                    this.disk.ClearCommits();
                    this.Cursor = Cursors.Default;
                }
            
                // Only a move changes the visible source list, so only a move rebuilds it.
                if (! isCopy)
                {
                    this.AddFileToList();
                    this.status = Selected.ListFile;
                    this.ChangeMenuOnOff(Selected.ListFile);
                    this.SetStatusInformation();
                }
                this.SetTitle();
                return true;
            }
            return false;
        }

        /// <summary>
        /// BasicFileCopy
        /// </summary>
        /// <param name="infile">infile</param>
        /// <param name="outfile">outfile</param>
        /// <param name="isCopy">isCopy</param>
        /// <param name="confirm">confirm</param>
        /// <param name="result">result</param>
        /// <returns>DialogResult</returns>
        private DialogResult BasicFileCopy(string infile, string outfile, bool isCopy, bool confirm,
            DialogResult result)
        {
            int fileCurNo = this.disk.Current;
            // Both the file and the image are saved, since the destination may be another image of
            // the same file.
            int imageCurNo = this.disk.D77.CurrentImage;
            // The data and catalog info come from the source before any switch.
            byte[] data = this.disk.D77.LoadBinary(infile);
            DialogResult deleteResult = result;
            D77Library.D77Basic.FileInfo info = this.disk.D77.Files(infile)[0];

            this.disk.Current = this.copyDlg.DestFileNo;
            if (this.disk.Type == Disk.DiskType.D77)
            {
                // The destination image must be selected before the clash check, because Files
                // looks in the current image.
                this.disk.D77.CurrentImage = this.copyDlg.ImageNo;
                if (this.disk.D77.Files(outfile).Length != 0)
                {
                    if (confirm)
                        deleteResult = MessageBox.Show(string.Format(D77Man.ConfirmOverwrite, outfile),
                            isCopy ? D77Man.CopyFiles : D77Man.MoveFiles,
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    // This uses the same Yes/No/Cancel handling as TapeFileCopy, but restores
                    // CurrentImage as well on the early returns.
                    if (deleteResult == DialogResult.Yes)
                        this.disk.D77.Kill(outfile);
                    else if (deleteResult == DialogResult.No)
                    {
                        this.disk.Current = fileCurNo;
                        this.disk.D77.CurrentImage = imageCurNo;
                        return DialogResult.No ;
                    }
                    else
                    {
                        this.disk.Current = fileCurNo;
                        this.disk.D77.CurrentImage = imageCurNo;
                        return DialogResult.Cancel;
                    }
                }
                else
                    deleteResult = DialogResult.OK;
                // The attribute is rebuilt from the source's file type, binary type and sequential
                // type.
                this.disk.D77.SaveBinary(outfile, data, CommonCode.GetFbasicAttr(info.FileType, info.BinaryType,
                    info.SeqType));
            }
            else
            {
                // A null result from ConvertDiskToTape means the file cannot be put on tape. The
                // exception is caught and shown by CopyFile.
                byte[] tapeData = CommonCode.ConvertDiskToTape(data, info.FileType, info.BinaryType, info.SeqType);
                if (tapeData == null)
                    throw new D77Library.D77Exception(
                        string.Format(D77Library.D77Msg.BadFileMode, info.FileName));
                this.disk.T77.FastFoward();
                this.disk.T77.SaveBinary(info.FileName, tapeData, info.FileType, info.BinaryType, info.BinaryType);
                this.treeMain.Nodes[this.disk.Current].Nodes.Add(this.GetTapeNode(info.FileName, info.FileType, info.BinaryType));
            }
            this.disk.Update = true;
            this.disk.Current = fileCurNo;
            // The source location is restored before Kill, so the move deletes the source file and
            // not the copy.
            this.disk.D77.CurrentImage = imageCurNo;

            // src logical file delete
            if (!isCopy)
            {
                this.disk.D77.Kill(infile);
                this.disk.Update = true;
            }
            return deleteResult;
        }

        /// <summary>
        /// Os9FileCopy
        /// </summary>
        /// <param name="infile">infile</param>
        /// <param name="outfile">outfile</param>
        /// <param name="isCopy">isCopy</param>
        /// <param name="confirm">confirm</param>
        /// <param name="result">result</param>
        /// <returns>DialogResult</returns>
        private DialogResult Os9FileCopy(string infile, string outfile, bool isCopy, bool confirm,
            DialogResult result)
        {
            // The source data and entry info are read through the "source" commit, and then the
            // disk is switched to "dest" for the write.
            D77Library.D77Os9 diskBase = (D77Library.D77Os9)this.disk.RollBack("source").D77;
            byte[] data = diskBase.ReadBinary(infile);
            D77Library.D77Os9.FileInfo fileInfo = diskBase.Dir(infile)[0];
            DialogResult deleteResult = result;

            diskBase = (D77Library.D77Os9)this.disk.RollBack("dest").D77;
            if (diskBase.Dir(outfile).Length != 0)
            {
                if (confirm)
                    deleteResult = MessageBox.Show(string.Format(D77Man.ConfirmOverwrite, outfile),
                        isCopy ? D77Man.CopyFiles : D77Man.MoveFiles,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                if (deleteResult == DialogResult.Yes)
                    diskBase.Del(outfile);
                else if (deleteResult == DialogResult.No)
                    return DialogResult.No ;
                else
                    return DialogResult.Cancel;
            }
            else
                deleteResult = DialogResult.OK;
            diskBase.WriteBinary(outfile, data);
            // Attr gives the new file the source entry's attributes.
            diskBase.Attr(outfile, fileInfo);
            this.disk.Update = true;

            // src logical file delete
            if (!isCopy)
                ((D77Library.D77Os9)this.disk.RollBack("source").D77).Del(infile);
            return deleteResult;
        }

        /// <summary>
        /// Os9MakDir
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="info">info</param>
        private void Os9MakDir(string path, D77Library.D77Os9.FileInfo info)
        {
            D77Library.D77Os9 diskBase = (D77Library.D77Os9)this.disk.RollBack("dest").D77;
            // A directory is created only if it is missing, so copying into an existing tree
            // merges into it. When it already exists, its attributes are left unchanged.
            if (diskBase.Dir(path).Length == 0)
            {
                diskBase.MakDir(path);
                diskBase.Attr(path, info);
                this.disk.Update = true;
            }
        }

        /// <summary>
        /// CopyHddFile
        /// </summary>
        /// <param name="isCopy">isCopy</param>
        /// <returns>bool</returns>
        private bool CopyHddFile(bool isCopy)
        {
            string title = isCopy ? D77Man.CopyFiles : D77Man.MoveFiles;

            if (copyDlg == null || copyDlg.IsDisposed)
                copyDlg = new frmCopyDialog();
            this.copyDlg.Mode = isCopy ? 0 : 1;
            // This command passes the dialog a Clone of the disk rather than the disk itself.
            copyDlg.Disk = this.disk.Clone();
            if (this.copyDlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The same-location test uses DOS.Current as the image number and compares the
                    // current DOS directory with the chosen path.
                    if (this.disk.DOS.Current == this.copyDlg.ImageNo &&
                        this.doscd.Equals(this.copyDlg.CopyPath)
                        && this.disk.Current == this.copyDlg.DestFileNo)
                        throw new D77Library.D77Exception(
                            string.Format(D77Man.ErrorSameLocation, isCopy ? D77Man.Copy : D77Man.Move));

                    this.Cursor = Cursors.WaitCursor;
                    // The same commit setup as CopyFile lets DosCopy and its helpers reach
                    // "source" and "dest".
                    this.disk.Commit();
                    this.disk.ClearCommits();
                    this.disk.CreateCommit("source");
                    this.disk.CreateCommit("dest", this.copyDlg.DestFileNo, this.copyDlg.ImageNo);
                    this.DosCopy(isCopy);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    this.disk.RollBack();
                }
                finally
                {
                    this.disk.ClearCommits();
                    this.Cursor = Cursors.Default;
                }
                            
                if (! isCopy)
                {
                    this.AddHddFileToList();
                    this.status = Selected.ListHddFile;
                    this.ChangeMenuOnOff(Selected.ListHddFile);
                    this.SetStatusInformation();
                }
                this.SetTitle();
                return true;
            }
            return false;
        }

        /// <summary>
        /// DosCopy
        /// </summary>
        /// <param name="isCopy">isCopy</param>
        private void DosCopy(bool isCopy)
        {
            string inFile = "";
            string outFile = "";
            // This uses the same overwrite answer-reuse state as CopyFile, kept local to one call.
            bool confirm = Settings.Default.OverWrite;
            bool overWrite = true;    // overwrite confirm
            DialogResult result = DialogResult.No ;
            DialogResult deleteResult = DialogResult.No;

            foreach (ListViewItem item in this.lstvMain.SelectedItems)
            {
                if (item.ImageIndex == 7) continue;
                // directory
                if (item.ImageIndex == 6)
                {
                    Disk diskBase = this.disk.RollBack("source");
                    // Copying a directory into its own subtree is refused. For example, doscd "\"
                    // and item "DATA" reject a destination that starts with "\DATA\" in the same
                    // image.
                    if (diskBase.Current == this.copyDlg.ImageNo &&
                        this.copyDlg.CopyPath.StartsWith(this.doscd + item.Text + "\\"))
                        throw new D77Library.D77Exception(
                            string.Format(D77Man.ErrorSubDirectory, isCopy ? D77Man.Copy : D77Man.Move));

                    foreach (Disk.DosFileInfo fileInfo in diskBase.DosDir(this.doscd + item.Text, -1, true))
                    {
                        // Entries with attribute bit 0x10 are directories and are created with
                        // DosMkDir; all others are copied using FullFileName.
                        if ((fileInfo.Attribute & 0x10) != 0)
                            this.DosMkDir(this.copyDlg.CopyPath + fileInfo.Path.Substring(this.doscd.Length) + fileInfo.FileName, fileInfo);
                        else
                        {
                            inFile = fileInfo.Path + fileInfo.FullFileName;
                            // The destination path swaps the doscd prefix of the entry path for
                            // the chosen path, in the same way as the OS-9 branch.
                            outFile = this.copyDlg.CopyPath + fileInfo.Path.Substring(this.doscd.Length) + fileInfo.FullFileName;
    
                            deleteResult = this.DosFileCopy(inFile, outFile,
                                isCopy, overWrite, result);
                            if (deleteResult == DialogResult.Cancel) break;
                            if (deleteResult != DialogResult.OK && confirm)
                            {
                                overWrite = false;
                                result = deleteResult;
                            }
                        }
                    }
                }
                // file
                else
                {
                    inFile = this.doscd + item.Text;
                    outFile = this.copyDlg.CopyPath + item.Text;
                    
                    deleteResult = this.DosFileCopy(inFile, outFile,
                        isCopy, overWrite, result);
                    if (deleteResult == DialogResult.Cancel) break;
                    if (deleteResult != DialogResult.OK && confirm)
                    {
                        overWrite = false;
                        result = deleteResult;
                    }
                }
            }
            // This returns to the source location before a move removes the selected directories,
            // whose files DosFileCopy already deleted.
            this.disk.RollBack("source");
            if (!isCopy)
                foreach (ListViewItem item in this.lstvMain.SelectedItems)
                    if (item.ImageIndex == 6)
                    {
                        this.disk.DosRmDir(this.doscd + item.Text);
                        this.disk.Update = true;
                    }
            // The status bar text set per file by DosFileCopy is cleared at the end.
            this.stsMainMessage.Text = "" ;
        }

        /// <summary>
        /// DosMkDir
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="info">info</param>
        private void DosMkDir(string path, Disk.DosFileInfo info)
        {
            Disk diskBase = this.disk.RollBack("dest");
            // A directory is created only when DosDir finds nothing at that path, so existing
            // destination directories are reused.
            if (diskBase.DosDir(path, -1, false).Length == 0)
            {
                diskBase.DosMkDir(path);
                diskBase.DosAttr(path, info);
                this.disk.Update = true;
            }
        }

        /// <summary>
        /// DosFileCopy
        /// </summary>
        /// <param name="infile">infile</param>
        /// <param name="outfile">outfile</param>
        /// <param name="isCopy">isCopy</param>
        /// <param name="confirm">confirm</param>
        /// <param name="result">result</param>
        /// <returns>DialogResult</returns>
        private DialogResult DosFileCopy(string infile, string outfile, bool isCopy, bool confirm,
            DialogResult result)
        {
            Disk diskBase = this.disk.RollBack("source");
            byte[] data = diskBase.DosReadBinary(infile);
            // The source entry is looked up by full path, and the first match supplies the
            // attributes copied below.
            Disk.DosFileInfo fileInfo = diskBase.DosDir(infile, -1, false)[0];
            DialogResult deleteResult = result;

            diskBase = this.disk.RollBack("dest");
            // If the destination already holds the name, the same Yes/No/Cancel rule as the other
            // helpers applies; No and Cancel return before any write.
            if (diskBase.DosDir(outfile, -1, false).Length != 0)
            {
                if (confirm)
                    deleteResult = MessageBox.Show(string.Format(D77Man.ConfirmOverwrite, outfile),
                        isCopy ? D77Man.CopyFiles : D77Man.MoveFiles,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                if (deleteResult == DialogResult.Yes)
                    diskBase.DosDel(outfile);
                else if (deleteResult == DialogResult.No)
                    return DialogResult.No ;
                else
                    return DialogResult.Cancel;
            }
            else
                deleteResult = DialogResult.OK;
            diskBase.DosWriteBinary(outfile, data);
            diskBase.DosAttr(outfile, fileInfo);
                
            this.disk.Update = true;

            // src logical file delete
            if (!isCopy)
                this.disk.RollBack("source").DosDel(infile);

            // The status bar shows the file just handled, and DoEvents lets the form repaint
            // during a long copy.
            this.stsMainMessage.Text = infile;
            Application.DoEvents();

            return deleteResult;
        }

        /// <summary>
        /// Move dispatches on the current selection status: images use MoveDisk, tape files use
        /// CopyTape, and disk or hard disk files use the copy routines with isCopy false.
        /// </summary>
        private void mnuMainEditMove_Click(object sender, EventArgs e)
        {
            if (this.status == Selected.TreeDisk)
                this.MoveDisk(this.treeMain.SelectedNode.Index);
            else if (this.status == Selected.ListDisk)
                this.MoveDisk((int)this.lstvMain.SelectedItems[0].Tag);
            else if (this.status == Selected.TreeTape)
            {
                int[] files = new int[1];
                // A tape file selected in the tree is wrapped into a one-item index array.
                files[0] = this.treeMain.SelectedNode.Index;
                this.CopyTape(files, false);
                // If the selected node is still a tape file node, the menus and status bar are
                // reset for it.
                if (this.treeMain.SelectedNode.Level == 1)
                {
                    this.ChangeMenuOnOff(Selected.TreeTape);
                    this.status = Selected.TreeTape;
                    this.SetStatusInformation();
                }
            }
            else if (this.status == Selected.ListTape || this.status == Selected.ListTapes)
            {
                int[] files = new int[this.lstvMain.SelectedItems.Count];
                for (int i = 0; i < files.Length; i++)
                    files[i] = (int)this.lstvMain.SelectedItems[i].Tag;
                this.CopyTape(files, false);
            }
            else if (this.status == Selected.ListFile || this.status == Selected.ListFiles)
                this.CopyFile(false);
            else if (this.status == Selected.ListHddFile || this.status == Selected.ListHddFiles)
                this.CopyHddFile(false);
        }

        private void ctxMainDiskMove_Click(object sender, EventArgs e)
        {
            // The context menu and toolbar move commands share the menu handler.
            this.mnuMainEditMove_Click(sender, e);
        }

        private void ctxMainFileMove_Click(object sender, EventArgs e)
        {
            this.mnuMainEditMove_Click(sender, e);
        }
        
        private void tlsMainMove_Click(object sender, EventArgs e)
        {
            this.mnuMainEditMove_Click(sender, e);
        }
        
        /// <summary>
        /// MoveDisk
        /// </summary>
        /// <param name="imageNo">imageNo</param>
        /// <returns>bool</returns>
        private bool MoveDisk(int imageNo)
        {
            string title = D77Man.MoveDisk;

            if (this.copyDlg == null || this.copyDlg.IsDisposed)
                this.copyDlg = new frmCopyDialog();
            // Mode 17 is set for a move; the image is only moved when the current file holds more
            // than one image.
            this.copyDlg.Mode = 17;
            this.copyDlg.Disk = this.disk;
            if (this.copyDlg.ShowDialog() == DialogResult.OK &&
                this.disk.D77.DiskInfo.Length > 1)
            {
                int fileNo = this.disk.Current;
                int imageCurNo = this.disk.D77.CurrentImage;
                try
                {
                    D77Library.D77Base otherDisk = new D77Library.D77Base();

                    // The image is staged in a fresh D77Base and deleted from the source before it
                    // is inserted at the destination.
                    otherDisk.DiskCopy(this.disk.D77, imageNo, 0);
                    this.disk.D77.DelDisk(imageNo);
                    this.treeMain.Nodes[this.disk.Current].Nodes[imageNo].Remove();
                    // Deleting the source shifts later images in the same file down by one. If the
                    // source was before the target, the target index is reduced by one. For
                    // example, moving image 1 to position 3 in the same file inserts it at 2.
                    if (this.disk.Current != this.copyDlg.DestFileNo || imageNo >= this.copyDlg.ImageNo)
                    {
                        this.disk.Current = this.copyDlg.DestFileNo;
                        this.disk.D77.DiskCopy(otherDisk, 0, this.copyDlg.ImageNo);
                        this.disk.D77.CurrentImage = this.copyDlg.ImageNo;
                        this.treeMain.Nodes[this.disk.Current].Nodes.Insert(this.copyDlg.ImageNo , this.GetDiskNode());
                        this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[this.copyDlg.ImageNo];
                    }
                    else
                    {
                        this.disk.Current = this.copyDlg.DestFileNo;
                        this.disk.D77.DiskCopy(otherDisk, 0, this.copyDlg.ImageNo - 1);
                        this.disk.D77.CurrentImage = this.copyDlg.ImageNo - 1;
                        this.treeMain.Nodes[this.disk.Current].Nodes.Insert(this.copyDlg.ImageNo - 1, this.GetDiskNode());
                        this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[this.copyDlg.ImageNo - 1];
                    }
                    this.treeMain.Update();

                    this.disk.Update = true;
                    this.SetTitle();
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    // On failure the saved file and image are restored.
                    this.disk.Current = fileNo;
                    this.disk.D77.CurrentImage = imageCurNo;
                }
            }
            return false;
        }

        /// <summary>
        /// mnuMainEditDelete_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void mnuMainEditDelete_Click(object sender, EventArgs e)
        {
            // Delete dispatches on the selection status, like the move handler.
            if (this.status == Selected.TreeDisk)
                this.DelDisk(this.treeMain.SelectedNode.Index);
            else if (this.status == Selected.ListDisk)
            {
                // When an image is deleted from the list view, its row is removed only if DelDisk
                // reports success.
                if (this.DelDisk((int)this.lstvMain.SelectedItems[0].Tag))
                    this.lstvMain.SelectedItems[0].Remove();
            }
            // A tape file selected in the tree is deleted by its node index.
            if (this.status == Selected.TreeTape)
                this.DelTape(this.treeMain.SelectedNode.Index);
            if (this.status == Selected.ListTape || this.status == Selected.ListTapes)
                this.DelTapes();
            else if (this.status == Selected.ListFile || this.status == Selected.ListFiles)
                this.DelFile();
            else if (this.status == Selected.ListHddFile || this.status == Selected.ListHddFiles)
                this.DelHddFile();
        }
    }
}
