/*
 * Moves files between the host file system and the open disk, tape or hard-disk image shown in the
 * main form. FileImport, TapeImport and HDDFileImport show the shared import dialog. They then
 * pass the host paths to a per-OS importer, which resolves name clashes, chooses binary, text or
 * hex writing from dialog flags and file content, and returns the image-side names so the list
 * view can reselect them. Export runs the other way: the list view's selected items go to the
 * dialog's target folder, with dispatch on image type and OS. The dialogs live in form fields and
 * are rebuilt only when missing or disposed, so their options persist between uses. OS-9 and
 * MS-DOS imports recurse into host folders and carry one prompt state across all levels.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using D77Library;
using Common;
using static Common.Encode;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace D77Manager
{
    partial class frmMain
    {
        #region イメージインポート・エクスポート

        /// <summary>
        /// ２Ｄ−６４０ｋ用ファイルインポートする
        /// </summary>
        private void FileImport(String[] fnames)
        {
            // The dialog object is reused across calls so its last options stay; a new one is made
            // only when none exists yet or the old one has been disposed.
            if (fileImportDlg == null || fileImportDlg.IsDisposed)
            {
                fileImportDlg = new frmFileImportDialog();
            }
            String[] outfiles = new String[0];
            // Retry stands for no overwrite answer yet. Os9Import and DosImport take it by
            // reference so one prompt state spans nested folders; the BASIC, CP/M and FLEX
            // importers keep their own answer and never read this one.
            DialogResult answer = DialogResult.Retry;

            fileImportDlg.OSType = disk.D77.OSType;
            fileImportDlg.Type = disk.Type;

            if (fileImportDlg.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    Cursor = Cursors.WaitCursor;

                    // Each branch returns only the image-side names it actually wrote; an OS type
                    // with no case leaves outfiles empty, so nothing gets reselected.
                    switch (disk.D77.OSType)
                    {
                        case OS.FBASIC:
                            outfiles = BasicImport(fnames);
                            break;
                        case OS.OS9:
                            outfiles = Os9Import(fnames, os9cd, ref answer);
                            break;
                        case OS.CPM:
                            outfiles = CpmImport(fnames);
                            break;
                        case OS.FLEX:
                            outfiles = FlexImport(fnames);
                            break;
                        case OS.MSDOS:
                            outfiles = DosImport(disk, fnames, doscd, ref answer);
                            break;
                    }
                    // The selection state is reset to the disk node and the file list rebuilt
                    // before SelectListItem runs, because the new names can only be found once the
                    // list has been refilled.
                    status = Selected.TreeDisk;
                    SetStatusInformation();
                    AddFileToList();

                    foreach (String fn in outfiles)
                    {
                        SelectListItem(fn, Selected.ListFile);
                    }
                    lstvMain.Select();
                    // When every file was skipped nothing is selected, and this check keeps
                    // EnsureVisible from indexing an empty selection.
                    if (lstvMain.SelectedItems.Count > 0)
                    {
                        lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);
                    }
                    SetTitle();
                }
                catch (Exception ex)
                {
                    // Files written before the exception stay on the image, so the list and title
                    // are still refreshed to show them before the error box appears.
                    AddFileToList();
                    SetTitle();
                    MessageBox.Show(ex.Message, D77Man.ImportFiles,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// ＢＡＳＩＣ用ファイルインポートする
        /// </summary>
        /// <param name="fnames">ファイル名リスト</param>
        private String[] BasicImport(String[] fnames)
        {
            String outfile = "";
            String diskFile = "";
            String ext = "";
            // With OverWrite on, the first Yes or No answer is reused for every later clash in
            // this call; with it off, first stays true and each clash shows its own prompt.
            bool overWrite = D77Manager.Properties.Settings.Default.OverWrite;
            bool first = true;
            DialogResult answer = DialogResult.No;
            String[] outfiles = new String[0];

            foreach (String fname in fnames)
            {
                // The host name, with or without its extension, is unescaped into the name used on
                // the disk; e.g. "01_GAME.bas" with DelExtension becomes "01_GAME", and DelOrder
                // then turns it into "GAME".
                outfile = diskFile = CommonCode.UnEscapeForbiddenChar(
                    fileImportDlg.DelExtension ? Path.GetFileNameWithoutExtension(fname) : Path.GetFileName(fname));
                // The pattern needs exactly two digits then an underscore at the start, so
                // Substring(3) drops that prefix only; "1_A" and "123_A" do not match and are kept
                // whole.
                if (fileImportDlg.DelOrder && Regex.IsMatch(diskFile, @"^\d\d_"))
                {
                    outfile = diskFile = diskFile.Substring(3);
                }
                ext = Path.GetExtension(fname).ToLower();

                // A non-empty result means a file with that name already exists on the disk.
                if (disk.D77.Files(diskFile).Length != 0)
                {
                    // Once first has been cleared, the previous answer is applied again without
                    // showing a dialog.
                    if (first)
                    {
                        answer = MessageBox.Show(
                            String.Format(D77Man.ConfirmOverwrite, diskFile), D77Man.ImportFiles,
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    if (overWrite)
                    {
                        first = false;
                    }
                    // Yes kills the old file so the save below writes a fresh one; No skips just
                    // this file; Cancel, which closing the box also returns, ends the loop and
                    // keeps the files imported so far.
                    if (answer == DialogResult.Yes)
                    {
                        disk.D77.Kill(diskFile);
                    }
                    else if (answer == DialogResult.No)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                // With AutoType off, every file is stored as binary whatever its content or
                // extension.
                if (!fileImportDlg.AutoType)
                {
                    // バイナリファイルとして処理
                    disk.D77.SaveBinary(diskFile, fname);
                }
                else
                {
                    // Content is tested before the extension, so a binary file is saved as binary
                    // even when it is named .txt or .mot.
                    if (CommonCode.IsBinary(fname))
                    {
                        // バイナリファイルとして処理
                        disk.D77.SaveBinary(diskFile, fname);
                    }
                    else if (CommonCode.IsMotorolaS(fname) && (ext.Equals("") || ext.Equals (".mot") || ext.Equals(".s19")))
                    {
                        // Motorola S形式ファイルを認識
                        disk.D77.Savem(diskFile, fname);
                    }
                    else
                    {
                        // Files that are neither binary nor accepted Motorola S end up here,
                        // including S-record files with another extension. A .txt file passes
                        // false as the last Save argument and any other extension passes true.
                        if (ext == ".txt")
                        {
                            // AddNumber reads the file as Shift-JIS text, adds line numbers, and
                            // passes the resulting text to Save instead of the host path.
                            if (fileImportDlg.AddNumber)
                            {
                                disk.D77.Save(diskFile, CommonCode.AddLineNumber(
                                    FileUtility.ReadText(fname, Encoding.SJIS)), false);
                            }
                            else
                            {
                                disk.D77.Save(diskFile, fname, false);
                            }
                        }
                        else
                        {
                            if (fileImportDlg.AddNumber)
                            {
                                disk.D77.Save(diskFile, CommonCode.AddLineNumber(
                                    FileUtility.ReadText(fname, Encoding.SJIS)), true);
                            }
                            else
                            {
                                disk.D77.Save(diskFile, fname, true);
                            }
                        }
                    }
                }
                // The array grows by one for each written file; skipped files never get here, so
                // the result holds the new names in import order.
                Array.Resize(ref outfiles, outfiles.Length + 1);
                outfiles[outfiles.Length - 1] = outfile;
                // The changed flag is set per file, so files already written before a later Cancel
                // or exception still count as pending changes.
                disk.Update = true;
            }

            return outfiles;
        }

        /// <summary>
        /// ＯＳ９用ファイルインポートする
        /// </summary>
        /// <param name="fnames">ファイル名リスト</param>
        /// <param name="basedir">カレントディレクトリ</param>
        private String[] Os9Import(String[] fnames, String basedir, ref DialogResult answer)
        {
            // For a folder, the folder's own name goes in first, followed by the names imported
            // from inside it.
            List<String> lfiles = new List<String>();
            // The cast relies on the caller: FileImport only calls this in its OS-9 case, and the
            // recursion reuses the same disk.
            D77Os9 os9 = (D77Os9)disk.D77;
            bool overWrite = D77Manager.Properties.Settings.Default.OverWrite;

            foreach (String fname in fnames)
            {
                // Plain files are written here; folders take the else branch and recurse.
                if ((File.GetAttributes(fname) & FileAttributes.Directory) == 0)
                {
                    String outfile = fileImportDlg.DelExtension ? Path.GetFileNameWithoutExtension(fname) : Path.GetFileName(fname);
                    if (fileImportDlg.DelOrder && Regex.IsMatch(outfile, @"^\d\d_"))
                    {
                        outfile = outfile.Substring(3);
                    }
                    // Recursive calls pass the parent directory plus '/' as basedir, so e.g.
                    // "X/SUB/" + "GAME" gives "X/SUB/GAME".
                    String osfilename = basedir + outfile;
                    String ext = Path.GetExtension(fname).ToLower();

                    if (os9.Dir(osfilename).Length != 0)
                    {
                        // Retry means not asked yet. After Yes or No with OverWrite off, the
                        // answer is set back to Retry so the next clash asks again; with OverWrite
                        // on it is kept and applied silently to all later clashes, nested folders
                        // included.
                        if (answer == DialogResult.Retry)
                        {
                            answer = MessageBox.Show(String.Format(D77Man.ConfirmOverwrite, osfilename), D77Man.ImportFiles,
                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                        if (answer == DialogResult.Yes)
                        {
                            os9.Del(osfilename);
                            if (!overWrite)
                            {
                                answer = DialogResult.Retry;
                            }
                        }
                        else if (answer == DialogResult.No)
                        {
                            if (!overWrite)
                            {
                                answer = DialogResult.Retry;
                            }
                            continue;
                        }
                        else
                        {
                            // Cancel stops this level and stays in answer, so every enclosing call
                            // also breaks after its recursive call returns.
                            break;
                        }
                    }

                    // Binary detection is done once because it also chooses the attribute written
                    // afterwards: 0x0F for binary content and 0x0B otherwise. This holds even when
                    // AutoType is off and the file is stored as binary anyway.
                    bool binary = CommonCode.IsBinary(fname);
                    byte mode = (byte)(binary ? 0x0F : 0x0B);
                    if (!fileImportDlg.AutoType)
                    {
                        // バイナリファイルとして処理
                        os9.WriteBinary(osfilename, fname);
                    }
                    else
                    {
                        if (binary)
                        {
                            // バイナリファイルとして処理
                            os9.WriteBinary(osfilename, fname);
                        }
                        else if (fileImportDlg.MotorolaS && CommonCode.IsMotorolaS(fname) &&
                                 (ext.Equals("") || ext.Equals(".mot") || ext.Equals(".s19")))
                        {
                            // Motorola S形式ファイルを認識
                            os9.WriteBinary(osfilename, fname, 0);
                        }
                        else
                        {
                            // Text writing is the fallback for all non-binary files, including
                            // Motorola S files when the MotorolaS option is off or the extension
                            // is not empty, .mot or .s19.
                            os9.WriteText(osfilename, fname);
                        }
                    }

                    // ファイル属性を設定
                    DateTime create = File.GetCreationTime(fname);
                    DateTime update = File.GetLastWriteTime(fname);
                    // The new entry is read back after writing so the attribute and host creation
                    // and write times can be stored with Attr. The times are kept as
                    // default-format strings, which Os9ExportSub later parses with DateTime.Parse.
                    D77Os9.FileInfo[] info = os9.Dir(osfilename, 0, false);
                    info[0].Attribute = mode;
                    info[0].CreateDate = create.ToString();
                    info[0].UpdateDate = update.ToString();
                    os9.Attr(osfilename, info[0]);
                    lfiles.Add(outfile);
                    disk.Update = true;
                }
                else
                {
                    // A host folder maps to an OS-9 directory of the same name under basedir.
                    String osdirectoryname = basedir + Path.GetFileName(fname);
                    D77Os9.FileInfo[] info = os9.Dir(osdirectoryname);
                    // An existing entry without bit 0x80, the bit Os9Export treats as a directory,
                    // cannot hold the folder's contents. The import then stops with an exception
                    // that FileImport reports.
                    if (info.Length != 0 && (info[0].Attribute & 0x80) == 0)
                    {
                        throw new D77Exception(String.Format(
                            D77Msg.BadFileMode, osdirectoryname));
                    }
                    else if (info.Length == 0)
                    {
                        // A missing directory is created; an existing directory is reused, and its
                        // contents are merged with the imported files.
                        os9.MakDir(osdirectoryname);
                        disk.Update = true;
                    }
                    // Files and subfolders are both listed, so the recursive call handles deeper
                    // levels the same way and shares the same answer variable.
                    String[] entries = Directory.GetFileSystemEntries(fname, "*.*");
                    String[] outfiles = Os9Import(entries, osdirectoryname + "/", ref answer);
                    // The folder name is added only when something inside it was imported, so
                    // empty or fully skipped folders are not reselected.
                    if (outfiles.Length != 0)
                    {
                        lfiles.Add(Path.GetFileName(fname));
                    }
                    lfiles.AddRange(outfiles);
                    if (answer == DialogResult.Cancel)
                    {
                        break;
                    }
                }
            }
            return lfiles.ToArray();
        }

        /// <summary>
        /// ＣＰ／Ｍ用ファイルインポートする
        /// </summary>
        /// <param name="fnames">ファイル名リスト</param>
        private String[] CpmImport(String[] fnames)
        {
            String outfile = "";
            String ext = "";
            // Clash handling matches BasicImport: with OverWrite on, the first answer covers every
            // later clash; with it off, each clash prompts.
            bool overWrite = D77Manager.Properties.Settings.Default.OverWrite;
            bool first = true;
            DialogResult answer = DialogResult.No;
            D77Cpm cpm = (D77Cpm)disk.D77;
            String[] outfiles = new String[0];

            foreach (String fname in fnames)
            {
                outfile = CommonCode.UnEscapeForbiddenChar(
                    fileImportDlg.DelExtension ? Path.GetFileNameWithoutExtension(fname) : Path.GetFileName(fname));
                if (fileImportDlg.DelOrder && Regex.IsMatch(outfile, @"^\d\d_"))
                {
                    outfile = outfile.Substring(3);
                }
                ext = Path.GetExtension(fname).ToLower();

                // A non-empty Dir result means the name is taken; Era removes the old file on Yes.
                if (cpm.Dir(outfile).Length != 0)
                {
                    if (first)
                    {
                        answer = MessageBox.Show(
                            String.Format(D77Man.ConfirmOverwrite, outfile), D77Man.ImportFiles,
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    if (overWrite)
                    {
                        first = false;
                    }
                    if (answer == DialogResult.Yes)
                    {
                        cpm.Era(outfile);
                    }
                    else if (answer == DialogResult.No)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                if (!fileImportDlg.AutoType)
                {
                    // バイナリファイルとして処理
                    cpm.WriteBinary(outfile, fname);
                }
                else
                {
                    // Binary content comes first. Intel HEX is decoded only with the IntelHex
                    // option and an empty or .hex extension, passing 1 as the format argument;
                    // everything else is written as text.
                    if (CommonCode.IsBinary(fname))
                    {
                        // バイナリファイルとして処理
                        cpm.WriteBinary(outfile, fname);
                    }
                    else if (fileImportDlg.IntelHex && CommonCode.IsIntelHex(fname) &&
                             (ext.Equals("") || ext.Equals(".hex")))
                    {
                        // Intel HEX形式ファイルを認識
                        cpm.WriteBinary(outfile, fname, 1);
                    }
                    else
                    {
                        cpm.WriteText(outfile, fname);
                    }
                }

                Array.Resize(ref outfiles, outfiles.Length + 1);
                outfiles[outfiles.Length - 1] = outfile;
                disk.Update = true;
            }
            return outfiles;
        }

        /// <summary>
        /// ＦＬＥＸ用ファイルインポートする
        /// </summary>
        /// <param name="fnames">ファイル名リスト</param>
        private String[] FlexImport(String[] fnames)
        {
            String outfile = "";
            bool overWrite = D77Manager.Properties.Settings.Default.OverWrite;
            bool first = true;
            DialogResult answer = DialogResult.No;
            D77Flex flex = (D77Flex)disk.D77;
            String[] outfiles = new String[0];

            foreach (String fname in fnames)
            {
                outfile = CommonCode.UnEscapeForbiddenChar(
                    fileImportDlg.DelExtension ? Path.GetFileNameWithoutExtension(fname) : Path.GetFileName(fname));
                if (fileImportDlg.DelOrder && Regex.IsMatch(outfile, @"^\d\d_"))
                {
                    outfile = outfile.Substring(3);
                }

                // A non-empty Cat result means the name exists; the prompt rules are those of
                // BasicImport, with Delete on Yes.
                if (flex.Cat(outfile).Length != 0)
                {
                    if (first)
                    {
                        answer = MessageBox.Show(
                            String.Format(D77Man.ConfirmOverwrite, outfile), D77Man.ImportFiles,
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    if (overWrite)
                    {
                        first = false;
                    }
                    if (answer == DialogResult.Yes)
                    {
                        flex.Delete(outfile);
                    }
                    else if (answer == DialogResult.No)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                if (!fileImportDlg.AutoType)
                {
                    // バイナリファイルとして処理
                    flex.WriteBinary(outfile, fname);
                }
                else
                {
                    if (CommonCode.IsBinary(fname))
                    {
                        // バイナリファイルとして処理
                        flex.WriteBinary(outfile, fname);
                    }
                    else
                    {
                        flex.WriteText(outfile, fname);
                    }
                }

                // ファイルの更新日時を取得
                D77Flex.FileInfo[] info = flex.Cat(outfile);
                // The entry is read back after writing, its CreateDate set from the host file's
                // last write time, and the change stored with Prot. Using info[0] relies on the
                // write having just created the entry.
                info[0].CreateDate = File.GetLastWriteTime(fname).ToString();
                flex.Prot(outfile, info[0]);
                Array.Resize(ref outfiles, outfiles.Length + 1);
                outfiles[outfiles.Length - 1] = outfile;
                disk.Update = true;
            }
            return outfiles;
        }

        /// <summary>
        /// ＤＯＳ用ファイルインポートする
        /// </summary>
        /// <param name="fnames">ファイル名リスト</param>
        /// <param name="basedir">カレントディレクトリ</param>
        private String[] DosImport(Disk dos, String[] fnames, String basedir, ref DialogResult answer)
        {
            List<String> lfiles = new List<String>();
            // Works like Os9Import but for MS-DOS images: '\' is the path separator, and bit 0x10,
            // the FAT directory attribute, marks directories.
            bool overWrite = D77Manager.Properties.Settings.Default.OverWrite;

            foreach (String fname in fnames)
            {
                if ((File.GetAttributes(fname) & FileAttributes.Directory) == 0)
                {
                    String outfile = fileImportDlg.DelExtension ? Path.GetFileNameWithoutExtension(fname) : Path.GetFileName(fname);
                    if (fileImportDlg.DelOrder && Regex.IsMatch(outfile, @"^\d\d_"))
                    {
                        outfile = outfile.Substring(3);
                    }
                    String dosfilename = basedir + outfile;

                    // A non-empty listing means a file of that name already exists under basedir.
                    if (dos.DosDir(dosfilename, -1, false).Length != 0)
                    {
                        // Retry means not asked yet; the Yes, No and Cancel handling and the reset
                        // to Retry when OverWrite is off match Os9Import.
                        if (answer == DialogResult.Retry)
                        {
                            answer = MessageBox.Show(String.Format(D77Man.ConfirmOverwrite, dosfilename), D77Man.ImportFiles,
                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                        if (answer == DialogResult.Yes)
                        {
                            dos.DosDel(dosfilename);
                            if (!overWrite)
                            {
                                answer = DialogResult.Retry;
                            }
                        }
                        else if (answer == DialogResult.No)
                        {
                            if (!overWrite)
                            {
                                answer = DialogResult.Retry;
                            }
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (!fileImportDlg.AutoType)
                    {
                        // バイナリファイルとして処理
                        dos.DosWriteBinary(dosfilename, fname);
                    }
                    else
                    {
                        if (CommonCode.IsBinary(fname))
                        {
                            // バイナリファイルとして処理
                            dos.DosWriteBinary(dosfilename, fname);
                        }
                        else
                        {
                            dos.DosWriteText(dosfilename, fname);
                        }
                    }
                    // ファイルの更新日時を設定
                    DateTime update = File.GetLastWriteTime(fname);
                    // Only the update time is copied back here, unlike Os9Import, which also sets
                    // the creation time and attribute.
                    Disk.DosFileInfo[] info = dos.DosDir(dosfilename, 0, false);
                    info[0].UpdateDate = update.ToString();
                    dos.DosAttr(dosfilename, info[0]);
                    lfiles.Add(outfile);
                    disk.Update = true;
                    // Each file name goes to the status bar, and DoEvents lets the form repaint
                    // during long recursive imports; HDDFileImport clears the text when it
                    // finishes.
                    stsMainMessage.Text = dosfilename;
                    Application.DoEvents();
                }
                else
                {
                    String dosdirectoryname = basedir + Path.GetFileName(fname);
                    Disk.DosFileInfo[] info = dos.DosDir(dosdirectoryname, -1, false);
                    // An existing entry with this name but without the directory bit ends the
                    // import with an exception.
                    if (info.Length != 0 && (info[0].Attribute & 0x10) == 0)
                    {
                        throw new D77Exception(String.Format(
                            D77Msg.BadFileMode, dosdirectoryname));
                    }
                    else if (info.Length == 0)
                    {
                        dos.DosMkDir(dosdirectoryname);
                        disk.Update = true;
                    }
                    String[] entries = Directory.GetFileSystemEntries(fname, "*.*");
                    // The recursion passes the same Disk and answer, with the folder path plus '\'
                    // as the new base.
                    String[] outfiles = DosImport(dos, entries, dosdirectoryname + "\\", ref answer);
                    if (outfiles.Length != 0)
                    {
                        lfiles.Add(Path.GetFileName(fname));
                    }
                    lfiles.AddRange(outfiles);
                    // A Cancel at any deeper level ends this level too.
                    if (answer == DialogResult.Cancel)
                    {
                        break;
                    }
                }
            }
            return lfiles.ToArray();
        }

        /// <summary>
        /// ＴＡＰＥ用ファイルインポートする
        /// </summary>
        /// <param name="fnames">ファイル名リスト</param>
        private void TapeImport(String[] fnames)
        {
            if (fileImportDlg == null || fileImportDlg.IsDisposed)
            {
                fileImportDlg = new frmFileImportDialog();
            }
            // Only Type is set here; the OSType that FileImport sets is left unchanged.
            fileImportDlg.Type = disk.Type;

            if (fileImportDlg.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    String outfile = "";
                    String ext = "";
                    // The entry count before importing; new entries follow it, so list items from
                    // this index onward are the ones selected afterwards.
                    int current = disk.T77.Files().Length;

                    foreach (String fname in fnames)
                    {
                        disk.T77.FastFoward();
                        outfile = CommonCode.UnEscapeForbiddenChar(
                            fileImportDlg.DelExtension ? Path.GetFileNameWithoutExtension(fname) : Path.GetFileName(fname));
                        ext = Path.GetExtension(fname).ToLower();
                        if (fileImportDlg.DelOrder && Regex.IsMatch(outfile, @"^\d\d_"))
                        {
                            outfile = outfile.Substring(3);
                        }

                        // Binary content is refused on tape: the whole import stops with an
                        // exception. Files saved before it remain, which the catch block shows by
                        // refreshing the list and setting Update.
                        if (CommonCode.IsBinary(fname))
                        {
                            throw new D77Exception(String.Format(D77Msg.BadFileFormat, fname));
                        }
                        else if (CommonCode.IsMotorolaS(fname) && (ext.Equals("") || ext.Equals(".mot") || ext.Equals(".s19")))
                        {
                            // Motorola S形式ファイルを認識
                            disk.T77.Savem(outfile, fname);
                            // Each saved file gets a tree node under the current tape, with image
                            // index 16 for Motorola S, 15 for .txt text and 14 for other text.
                            treeMain.Nodes[disk.Current].Nodes.Add(new TreeNode(outfile, 16, 16));
                            // continue only skips the remaining branches; the loop goes on to the
                            // next file.
                            continue;
                        }
                        else if (ext == ".txt")
                        {
                            if (fileImportDlg.AddNumber)
                            {
                                disk.T77.Save(outfile, CommonCode.AddLineNumber(
                                    FileUtility.ReadText(fname, Encoding.SJIS)), false);
                                treeMain.Nodes[disk.Current].Nodes.Add(new TreeNode(outfile, 15, 15));
                            }
                            else
                            {
                                disk.T77.Save(outfile, fname, false);
                                treeMain.Nodes[disk.Current].Nodes.Add(new TreeNode(outfile, 15, 15));
                            }
                        }
                        else
                        {
                            if (fileImportDlg.AddNumber)
                            {
                                disk.T77.Save(outfile, CommonCode.AddLineNumber(
                                    FileUtility.ReadText(fname, Encoding.SJIS)), true);
                                treeMain.Nodes[disk.Current].Nodes.Add(new TreeNode(outfile, 14, 14));
                            }
                            else
                            {
                                disk.T77.Save(outfile, fname, true);
                                treeMain.Nodes[disk.Current].Nodes.Add(new TreeNode(outfile, 14, 14));
                            }
                        }
                    }
                    AddTapeToList();
                    // Selects every list item from the old count to the end, which are the newly
                    // added files.
                    for (int i = current; i < lstvMain.Items.Count; i++)
                    {
                        SelectListItem(i, Selected.ListTape);
                    }
                    lstvMain.Select();
                    lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);
                    SetStatusInformation();
                    // Update is set once after the loop here, and also in the catch, because files
                    // may already be on the tape when an exception hits.
                    disk.Update = true;
                    SetTitle();
                }
                catch (Exception ex)
                {
                    AddTapeToList();
                    SetStatusInformation();
                    disk.Update = true;
                    SetTitle();
                    MessageBox.Show(ex.Message, D77Man.ImportFiles,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// ＨＤＤ用ファイルインポートする
        /// </summary>
        /// <param name="fnames">ファイル名リスト</param>
        private void HDDFileImport(String[] fnames)
        {
            if (fileImportDlg == null || fileImportDlg.IsDisposed)
            {
                fileImportDlg = new frmFileImportDialog();
            }
            String[] outfiles = new String[0];
            DialogResult answer = DialogResult.Retry;

            // Hard-disk import always goes through DosImport, so the dialog is set to MS-DOS with
            // Type 0, the same pair the HDD export branch uses.
            fileImportDlg.OSType = OS.MSDOS;
            fileImportDlg.Type = 0;

            if (fileImportDlg.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    Cursor = Cursors.WaitCursor;

                    // doscd is the current directory on the partition; answer starts as Retry so
                    // the first clash prompts.
                    outfiles = DosImport(disk, fnames, doscd, ref answer);

                    // Clears the last file name DosImport left in the status bar.
                    stsMainMessage.Text = "";
                    status = Selected.TreePartition;
                    SetStatusInformation();
                    AddHddFileToList();
                    foreach (String fn in outfiles)
                    {
                        SelectListItem(fn, Selected.ListHddFile);
                    }
                    lstvMain.Select();
                    if (lstvMain.SelectedItems.Count > 0)
                    {
                        lstvMain.EnsureVisible(lstvMain.SelectedItems[0].Index);
                    }
                    SetTitle();
                }
                catch (Exception ex)
                {
                    AddHddFileToList();
                    SetTitle();
                    MessageBox.Show(ex.Message, D77Man.ImportFiles,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// メニューメインのイメージエクスポートディスクを選択した時のイベントハンドラ
        /// </summary>
        private void mnuMainExportDisk_Click(object sender, EventArgs e)
        {
            if (diskExportDlg == null || diskExportDlg.IsDisposed)
            {
                diskExportDlg = new frmDiskExportDialog();
            }
            // The image is assigned each time the dialog opens, so it always works on the disk
            // loaded now.
            diskExportDlg.D77 = this.disk.D77;
            diskExportDlg.ShowDialog();
        }

        /// <summary>
        /// イメージエクスポートディスクボタンを押した時のイベントハンドラ
        /// </summary>
        private void tlsMainDiskExport_Click(object sender, EventArgs e)
        {
            // The toolbar button reuses the menu handler.
            mnuMainExportDisk_Click(sender, e);
        }

        /// <summary>
        /// メニューメインのイメージエクスポートファイルを選択した時のイベントハンドラ
        /// </summary>
        private void mnuMainExportFile_Click(object sender, EventArgs e)
        {
            if (fileExportDlg == null || fileExportDlg.IsDisposed)
            {
                fileExportDlg = new frmFileExportDialog();
            }

            // The image type picks the route: D77 dispatches on its OS like FileImport, T77 goes
            // to TapeExport, HDD always uses DosExport, and any other type does nothing.
            if (disk.Type == Disk.DiskType.D77)
            {
                fileExportDlg.OSType = disk.D77.OSType;
                fileExportDlg.Type = disk.Type;

                if (fileExportDlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;

                        switch (disk.D77.OSType)
                        {
                            case OS.FBASIC:
                                BasicExport();
                                break;
                            case OS.OS9:
                                Os9Export();
                                break;
                            case OS.CPM:
                                CpmExport();
                                break;
                            case OS.FLEX:
                                FlexExport();
                                break;
                            case OS.MSDOS:
                                DosExport();
                                break;
                        }

                        // The success box appears only when the exporter returns without throwing;
                        // otherwise the exception message is shown, and files already written stay
                        // in the folder.
                        MessageBox.Show(D77Man.NormalEnd, D77Man.ExportFiles,
                            MessageBoxButtons.OK, MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, D77Man.ExportFiles,
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }
                    finally
                    {
                        Cursor = Cursors.Default;
                    }
                }
            }
            else if (disk.Type == Disk.DiskType.T77)
            {
                fileExportDlg.Type = disk.Type;

                if (fileExportDlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;

                        TapeExport();

                        MessageBox.Show(D77Man.NormalEnd, D77Man.ExportFiles,
                            MessageBoxButtons.OK, MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, D77Man.ExportFiles,
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }
                    finally
                    {
                        Cursor = Cursors.Default;
                    }
                }
            }
            else if (disk.Type == Disk.DiskType.HDD)
            {
                fileExportDlg.OSType = OS.MSDOS;
                fileExportDlg.Type = 0;

                if (fileExportDlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;

                        DosExport();

                        MessageBox.Show(D77Man.NormalEnd, D77Man.ExportFiles,
                            MessageBoxButtons.OK, MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, D77Man.ExportFiles,
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }
                    finally
                    {
                        Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// イメージエクスポートファイルボタンを押した時のイベントハンドラ
        /// </summary>
        private void tlsMainFileExport_Click(object sender, EventArgs e)
        {
            mnuMainExportFile_Click(sender, e);
        }

        /// <summary>
        /// ＢＡＳＩＣファイルをエクスポートする
        /// </summary>
        private void BasicExport()
        {
            string infile = "";
            string outfile = "";

            // The V34 option is set on the image before any file is loaded, so it applies to every
            // file in this export.
            disk.D77.EnableV34Code = fileExportDlg.EnableV34;

            foreach (ListViewItem item in lstvMain.SelectedItems)
            {
                String path = fileExportDlg.Path;
                // A separator is added only when missing, e.g. "C:\out" becomes "C:\out\" while
                // "C:\out\" stays as is.
                path += path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? "" : Path.DirectorySeparatorChar.ToString();
                infile = item.Text;
                // Only the host name is escaped; the raw item text is still used as the name to
                // read from the disk.
                outfile = path + CommonCode.EscapeForbiddenChar(item.Text);
                // The list row's third column holds the attribute code that chooses the output
                // format.
                BasicExportSub(infile, outfile, item.SubItems[2].Text, fileExportDlg.AddExtension);
            }
        }

        /// <summary>
        /// Writes one disk file to the host. With AutoType off it is always raw binary (.bin when
        /// addext); otherwise the attribute code decides, and addext appends the matching
        /// extension.
        /// </summary>
        private void BasicExportSub(string infile, string outfile, string attr, bool addext)
        {
            if (!fileExportDlg.AutoType)
            {
                // バイナリファイルとして処理
                disk.D77.LoadBinary(infile, outfile + (addext ? ".bin" : ""));
            }
            else
            {
                // 0BS and 0AS share the .bas path, 1AS uses .txt, 2BS goes to Motorola S, and any
                // other code is written as binary. With DelNumber, Load(infile, false) returns the
                // text, which has its line numbers removed and is written as Shift-JIS; without
                // it, Load writes the file directly.
                switch (attr)
                {
                    case "0BS":
                    case "0AS":
                        // 拡張子なし（色デジタル＋標準）
                        if (fileExportDlg.DelNumber)
                        {
                            // 行番号を削除する
                            FileUtility.WriteText(outfile + (addext ? ".bas" : ""),
                                CommonCode.DelLineNumber(disk.D77.Load(infile, false)), Encoding.SJIS);
                        }
                        else
                        {
                            // 行番号を削除しない
                            disk.D77.Load(infile, outfile + (addext ? ".bas" : ""));
                        }
                        break;
                    case "1AS":
                        // 拡張子なし（ＡＳＣＩＩ）
                        if (fileExportDlg.DelNumber)
                        {
                            // 行番号を削除する
                            FileUtility.WriteText(outfile + (addext ? ".txt" : ""),
                                CommonCode.DelLineNumber(disk.D77.Load(infile, false)), Encoding.SJIS);
                        }
                        else
                        {
                            // 行番号を削除しない
                            disk.D77.Load(infile, outfile + (addext ? ".txt" : ""));
                        }
                        break;
                    case "2BS":
                        // 拡張子なし（Motorola S）
                        disk.D77.Loadm(infile, outfile + (addext ? ".mot" : ""));
                        break;
                    default:
                        // バイナリファイルとして処理
                        disk.D77.LoadBinary(infile, outfile + (addext ? ".bin" : ""));
                        break;
                }
            }
        }

        /// <summary>
        /// ＯＳ９ファイルをエクスポートする
        /// </summary>
        private void Os9Export()
        {
            String infile = "";
            String outfile = "";
            String path = "";
            // The cast relies on mnuMainExportFile_Click calling this only for OS-9 images.
            D77Os9 os9 = (D77Os9)this.disk.D77;
            D77Os9.FileInfo[] info = null;

            foreach (ListViewItem item in lstvMain.SelectedItems)
            {
                // Items with image index 7 are skipped; index 6 is exported as a directory tree
                // and any other index as a single file.
                if (item.ImageIndex != 7)
                {
                    path = fileExportDlg.Path;
                    path += path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? "" : Path.DirectorySeparatorChar.ToString();
                    if (item.ImageIndex == 6)
                    {
                        // Every host path is checked against the export folder before use; an
                        // image name that leads outside it, for example through "..", throws
                        // instead.
                        String dirpath = CheckExportPath(path, path + item.Text);
                        if (!Directory.Exists(dirpath))
                        {
                            Directory.CreateDirectory(dirpath);
                        }
                        // The directory's listing is walked as returned: directory entries are
                        // created on the host, and every other entry is exported to the matching
                        // subfolder.
                        info = os9.Dir(os9cd + item.Text + "/*", -1, true);
                        foreach (D77Os9.FileInfo entry in info)
                        {
                            // os9cd is cut from the front of each entry's path and '/' becomes the
                            // host separator; e.g. os9cd "/D0/", entry.Path "/D0/CMDS/SUB/" and
                            // path "C:\out\" give "C:\out\CMDS\SUB\".
                            String outDir = path + entry.Path.Substring(os9cd.Length).Replace('/', Path.DirectorySeparatorChar);
                            // Bit 0x80 marks a directory, the same bit Os9Import checks.
                            if ((entry.Attribute & 0x80) != 0)
                            {
                                // ディレクトリだったら処理
                                String subdir = CheckExportPath(path, outDir + entry.FileName);
                                if (!Directory.Exists(subdir))
                                {
                                    Directory.CreateDirectory(subdir);
                                }
                            }
                            else
                            {
                                // ディレクトリ以外だったら処理
                                infile = entry.Path + entry.FileName;
                                outfile = CheckExportPath(path, outDir + entry.FileName);
                                Os9ExportSub(infile, outfile, fileExportDlg.AddExtension);
                            }
                        }
                    }
                    else
                    {
                        // A plain file in the current directory is read by its OS-9 path and
                        // written straight into the export folder.
                        infile = os9cd + item.Text;
                        outfile = CheckExportPath(path, path + item.Text);
                        Os9ExportSub(infile, outfile, fileExportDlg.AddExtension);
                    }
                }
            }
        }

        /// <summary>
        /// 出力先がエクスポート先フォルダの中にあることを確認する
        /// </summary>
        private static String CheckExportPath(String basepath, String target)
        {
            // Both paths are made absolute, which resolves ".." and relative parts. The root gets
            // a trailing separator so that a sibling such as "C:\out2\x" does not pass as being
            // inside "C:\out".
            String root = Path.GetFullPath(basepath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            String full = Path.GetFullPath(target);
            // Case is ignored in the comparison; e.g. base "C:\out\" and target "C:\out\..\x"
            // resolve to "C:\x", which fails the test and throws.
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new D77Exception(String.Format(D77Msg.BadFileFormat, target));
            }
            // The caller gets target back unchanged, not the resolved full path.
            return target;
        }

        /// <summary>
        /// Writes one OS-9 file to the host and then copies its stored dates onto the new host
        /// file. With AutoType, the content decides binary or text; in both modes the MotorolaS
        /// option picks S-record output (format argument 0) over raw binary.
        /// </summary>
        private void Os9ExportSub(string infile, string outfile, bool addext)
        {
            D77Os9 os9 = (D77Os9)this.disk.D77;

            if (fileExportDlg.AutoType)
            {
                // The whole file is read into memory only to classify it; the write call below
                // reads it again.
                byte[] s = os9.ReadBinary(infile);
                if (CommonCode.IsBinary(s))
                {
                    // バイナリファイルとして処理
                    if (!fileExportDlg.MotorolaS)
                    {
                        // The += keeps the extension in outfile, so the date calls at the end
                        // target the file that was actually written.
                        os9.ReadBinary(infile, outfile += addext ? ".bin" : "");
                    }
                    else
                    {
                        // Motorola S形式
                        os9.ReadBinary(infile, outfile += addext ? ".mot" : "", 0);
                    }
                }
                else
                {
                    os9.ReadText(infile, outfile += addext ? ".txt" : "");
                }
            }
            else if (!fileExportDlg.MotorolaS)
            {
                //バイナリファイルとして処理
                os9.ReadBinary(infile, outfile += addext ? ".bin" : "");
            }
            else
            {
                // Motorola S形式
                os9.ReadBinary(infile, outfile += addext ? ".mot" : "", 0);
            }

            // 日付属性を設定
            D77Os9.FileInfo[] info = os9.Dir(infile, 0, false);
            // Os9Import stores these fields with DateTime.ToString, the format DateTime.Parse
            // reads back under the same culture. The last access and last write times both take
            // UpdateDate.
            File.SetCreationTime(outfile, DateTime.Parse(info[0].CreateDate));
            File.SetLastAccessTime(outfile, DateTime.Parse(info[0].UpdateDate));
            File.SetLastWriteTime(outfile, DateTime.Parse(info[0].UpdateDate));
        }

        #endregion
    }
}
