/*
 * Exports files from the open disk, tape or hard-disk image to a host folder, and handles the
 * form's menu, tree view and list view events. The export routines join the dialog's target folder
 * with each selected name. In auto mode they read each file once to classify it and again to write
 * it. The shared fields disk.Current, status and the current-directory strings basiccd, os9cd and
 * doscd decide which image, partition and directory each handler works on. Opening an image goes
 * through ReadD77File, which replaces an already open copy and registers the new one in the tree.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Resources;
using Common;
using D77Manager.Properties;

namespace D77Manager
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		// エクスポート
		#region CPM エクスポート
		private void CpmExport()
		{
			// Exports every selected CP/M file in the list, naming the output after the list text
			// with forbidden characters escaped.
			string outfile;
			D77Library.D77Cpm fd = (D77Library.D77Cpm)disk.D77;
			foreach (ListViewItem li in this.lstvMain.SelectedItems)
			{
				// A separator is added only when the export path lacks one, so "C:\out" and
				// "C:\out\" both give "C:\out\NAME".
				outfile = fileExportDlg.Path + ((fileExportDlg.Path.EndsWith(Path.DirectorySeparatorChar.ToString())) ? "" : Path.DirectorySeparatorChar.ToString()) + CommonCode.EscapeForbiddenChar(li.Text);

				if (fileExportDlg.AutoType)
				{
					// Auto mode reads the whole file into memory just to classify it, then reads
					// it again below to write it. CP/M binaries can still be written as Intel HEX,
					// while text goes out as .txt.
					if (CommonCode.IsBinaryCpm(fd.ReadBinary(li.Text)))
					{
						if (!fileExportDlg.IntelHex)
						{
							fd.ReadBinary(li.Text, outfile + ((fileExportDlg.AddExtension) ? ".bin" : ""));
						}
						else
						{
							// The trailing 1 selects the HEX form of ReadBinary. The extension is
							// only appended when AddExtension is set.
							fd.ReadBinary(li.Text, outfile + ((fileExportDlg.AddExtension) ? ".hex" : ""), 1);
						}
					}
					else
					{
						fd.ReadText(li.Text, outfile + ((fileExportDlg.AddExtension) ? ".txt" : ""));
					}
				}
				else
				{
					// With auto typing off, every file is treated as binary, even text, so the
					// IntelHex choice alone decides the format.
					if (!fileExportDlg.IntelHex)
					{
						fd.ReadBinary(li.Text, outfile + ((fileExportDlg.AddExtension) ? ".bin" : ""));
					}
					else
					{
						fd.ReadBinary(li.Text, outfile + ((fileExportDlg.AddExtension) ? ".hex" : ""), 1);
					}
				}
			}
		}
		#endregion

		#region FLEX エクスポート
		/// <summary>
		/// Exports each selected FLEX file like CpmExport, without HEX output, and then stamps the
		/// host file with the date held in the FLEX catalog.
		/// </summary>
		private void FlexExport()
		{
			string outfile;
			D77Library.D77Flex fd = (D77Library.D77Flex)disk.D77;
			foreach (ListViewItem li in lstvMain.SelectedItems)
			{
				outfile = fileExportDlg.Path + ((fileExportDlg.Path.EndsWith(Path.DirectorySeparatorChar.ToString())) ? "" : Path.DirectorySeparatorChar.ToString()) + CommonCode.EscapeForbiddenChar(li.Text);

				if (fileExportDlg.AutoType)
				{
					if (CommonCode.IsBinaryFlex(fd.ReadBinary(li.Text)))
					{
						// The += keeps the extension in outfile, so the timestamp calls below
						// address the file that was actually written.
						fd.ReadBinary(li.Text, outfile += ((fileExportDlg.AddExtension) ? ".bin" : ""));
					}
					else
					{
						fd.ReadText(li.Text, outfile += ((fileExportDlg.AddExtension) ? ".txt" : ""));
					}
				}
				else
				{
					fd.ReadBinary(li.Text, outfile += ((fileExportDlg.AddExtension) ? ".bin" : ""));
				}
				// The catalog lookup for this name supplies the date; only the first returned
				// entry is used.
				D77Library.D77Flex.FileInfo[] fi = fd.Cat(li.Text);

				// DateTime.Parse reads the catalog date with the current culture's rules and
				// throws if the text cannot be parsed, which ends the whole export loop.
				File.SetCreationTime(outfile, DateTime.Parse(fi[0].CreateDate));
				File.SetLastAccessTime(outfile, DateTime.Parse(fi[0].CreateDate));
				File.SetLastWriteTime(outfile, DateTime.Parse(fi[0].CreateDate));
			}
		}
		#endregion

		#region DOS エクスポート
		/// <summary>
		/// Exports the selected DOS entries in the current directory doscd. Folders are copied with
		/// their full tree; other entries are copied one by one through DosExportSub.
		/// </summary>
		private void DosExport()
		{
			string infile = "";
			string outfile = "";
			string path = "";

			foreach (ListViewItem li in lstvMain.SelectedItems)
			{
				// The base path is rebuilt for each item; it always ends in a separator because
				// IsInsideFolder and the concatenations below rely on that.
				path = fileExportDlg.Path + ((fileExportDlg.Path.EndsWith(Path.DirectorySeparatorChar.ToString())) ? "" : Path.DirectorySeparatorChar.ToString());
				// Image index 6 marks a folder, as in OpenListItem.
				if (li.ImageIndex == /*フォルダ*/ 6)
				{
					// Entries whose resolved output path would land outside the chosen export
					// folder are skipped rather than written.
					if (!IsInsideFolder(path, path + li.Text))
					{
						continue;
					}
					if (!Directory.Exists(path + li.Text))
					{
						Directory.CreateDirectory(path + li.Text);
					}

					// The listing covers the folder's contents below the current directory. Each
					// entry's Path starts with doscd, and that prefix is cut off below to get its
					// relative location.
					Disk.DosFileInfo[] files = disk.DosDir(doscd + li.Text + @"\*.*", -1, true);
					foreach (Disk.DosFileInfo info in files)
					{
						// Example: doscd "\" and info.Path "\GAMES\DATA\" give the relative
						// "GAMES\DATA\", which is turned into a host path under the export folder.
						string outDir = path + FileUtility.DosPath(info.Path.Substring(doscd.Length));
						if (!IsInsideFolder(path, outDir + info.FullFileName))
						{
							continue;
						}
						// Bit 0x10 is the FAT directory attribute; directory entries only create
						// the matching host folder and are never read as files.
						if ((info.Attribute & 0x10) != 0)
						{
							if (!Directory.Exists(outDir + info.FullFileName))
							{
								Directory.CreateDirectory(outDir + info.FullFileName);
							}
							continue;
						}

						infile = info.Path + info.FullFileName;
						outfile = outDir + info.FullFileName;

						DosExportSub(disk, infile, outfile, fileExportDlg.AddExtension);
					}
				}
				else if (li.ImageIndex != 7)
				{
					infile = doscd + li.Text;
					outfile = path + li.Text;

					if (!IsInsideFolder(path, outfile))
					{
						continue;
					}

					DosExportSub(disk, infile, outfile, fileExportDlg.AddExtension);
				}
			}
			// Clears the file name that DosExportSub left in the status bar.
			this.stsMainMessage.Text = "";
		}

		/// <summary>
		/// Returns true when target, after full-path resolution, equals baseFolder or lies beneath
		/// it. Both paths get a trailing separator first, so base "C:\out" does not match
		/// "C:\outside". The comparison ignores case, and ".." segments are resolved, so
		/// "C:\out\..\win" is rejected.
		/// </summary>
		private static bool IsInsideFolder(string baseFolder, string target)
		{
			string sep = Path.DirectorySeparatorChar.ToString();
			string root = Path.GetFullPath(baseFolder);
			if (!root.EndsWith(sep))
			{
				root += sep;
			}
			string full = Path.GetFullPath(target);
			if (!full.EndsWith(sep))
			{
				full += sep;
			}
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Writes one DOS file from image dos to outfile, then copies its update date onto the host
		/// file's creation, access and write times.
		/// </summary>
		private void DosExportSub(Disk dos, string infile, string outfile, bool addext)
		{
			if (fileExportDlg.AutoType)
			{
				if (CommonCode.IsBinary(dos.DosReadBinary(infile)))
				{
					// As in FlexExport, the += makes the later timestamp calls use the name that
					// includes the extension.
					dos.DosReadBinary(infile, outfile += ((addext) ? ".bin" : ""));
				}
				else
				{
					dos.DosReadText(infile, outfile += ((addext) ? ".txt" : ""));
				}
			}
			else
			{
				dos.DosReadBinary(infile, outfile += ((addext) ? ".bin" : ""));
			}
			// タイムスタンプを設定する
			Disk.DosFileInfo[] fi = dos.DosDir(infile, 0, false);
			File.SetCreationTime(outfile, DateTime.Parse(fi[0].UpdateDate));
			File.SetLastAccessTime(outfile, DateTime.Parse(fi[0].UpdateDate));
			File.SetLastWriteTime(outfile, DateTime.Parse(fi[0].UpdateDate));

			// Shows the current file name and pumps the message loop so the window repaints during
			// long exports; the event handlers can run during this call.
			this.stsMainMessage.Text = infile;
			Application.DoEvents();
		}
		#endregion

		#region テープエクスポート

		/// <summary>
		/// Exports tape files either from the selected tree node or from every selected list row.
		/// Order prefixes and extensions depend on the export dialog.
		/// </summary>
		private void TapeExport()
		{
			string outfile = "";
			// The dialog's V34 option is applied to the tape object before any load, so it affects
			// every file in this run.
			disk.T77.EnableV34Code = this.fileExportDlg.EnableV34;

			if (status == Selected.TreeTape)
			{
				TreeNode selectedNode = treeMain.SelectedNode;

				// With AddOrder, the two-digit position comes first: node index 3 and text "GAME"
				// give "03_GAME".
				outfile = fileExportDlg.Path + ((fileExportDlg.Path.EndsWith(Path.DirectorySeparatorChar.ToString())) ? "" : Path.DirectorySeparatorChar.ToString()) + ((fileExportDlg.AddOrder) ? selectedNode.Index.ToString("00") + "_" : "") + CommonCode.EscapeForbiddenChar(selectedNode.Text);
				// The tree path uses the node index as the tape file number, while the list path
				// below uses the row's Tag.
				TapeExportSub(selectedNode.Index, outfile, (iconType)selectedNode.ImageIndex, fileExportDlg.AddExtension);
			}
			else if (status == Selected.ListTape || status == Selected.ListTapes)
			{
				foreach (ListViewItem li in lstvMain.SelectedItems)
				{
					outfile = fileExportDlg.Path + ((fileExportDlg.Path.EndsWith(Path.DirectorySeparatorChar.ToString())) ? "" : Path.DirectorySeparatorChar.ToString()) + ((fileExportDlg.AddOrder) ? li.Index.ToString("00") + "_" : "") + CommonCode.EscapeForbiddenChar(li.Text);
					// li.Index only sets the name prefix and follows the current list order; the
					// tape file number comes from Tag.
					TapeExportSub((int)li.Tag, outfile, (iconType)li.ImageIndex, fileExportDlg.AddExtension);
				}
			}
		}

		/// <summary>
		/// Picks the output form from the item's icon. BASIC goes to .bas, ASCII to .txt, machine
		/// code to .mot through Loadm, and any other icon writes nothing.
		/// </summary>
		private void TapeExportSub(int fileNo, string outfile, iconType icon, bool addext)
		{
			switch (icon)
			{
				case iconType.BasicBin:
				case iconType.BasicAsc:
					// With DelNumber set, the program is loaded as text, stripped of line numbers
					// and written as Shift-JIS; otherwise Load writes the file directly.
					if (this.fileExportDlg.DelNumber)
					{
						FileUtility.WriteText(outfile + ((addext) ? ".bas" : ""), CommonCode.DelLineNumber(disk.T77.Load(fileNo, false)), Encode.Encoding.SJIS);
					}
					else
					{
						disk.T77.Load(fileNo, outfile + ((addext) ? ".bas" : ""));
					}
					break;

				case iconType.Ascii:
					if (this.fileExportDlg.DelNumber)
					{
						FileUtility.WriteText(outfile + ((addext) ? ".txt" : ""), CommonCode.DelLineNumber(disk.T77.Load(fileNo, false)), Encode.Encoding.SJIS);
					}
					else
					{
						disk.T77.Load(fileNo, outfile + ((addext) ? ".txt" : ""));
					}
					break;

				case iconType.Machine:
					disk.T77.Loadm(fileNo, outfile + ((addext) ? ".mot" : ""));
					break;
			}
		}
		#endregion

		#region その他メニューイベントハンドラ
		/// <summary>
		/// Reuses one settings dialog while it is alive and makes a new one only if none exists or
		/// the last was disposed.
		/// </summary>
		private void mnuMainOtherEnvironment_Click(object sender, System.EventArgs e)
		{
			if ((this.settingDlg == null)||(this.settingDlg.IsDisposed))
			{
				this.settingDlg = new frmSettingDialog();
			}
			this.settingDlg.ShowDialog(this);
		}

		private void mnuMainOtherHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Any failure to open the help file is swallowed, so a missing help file only
				// means no help window.
				Help.ShowHelp(new Control(), "D77Man.chm", "101.index.htm");
			}
			catch
			{ }
		}

		private void mnuMainOtherVersion_Click(object sender, System.EventArgs e)
		{
			frmVersionDialog vd = new frmVersionDialog();
			// ShowDialog does not dispose the form when it closes, so it is disposed explicitly
			// here.
			vd.ShowDialog(this);
			vd.Dispose();
		}
		#endregion

		#region ツリービューイベントハンドラ
		/// <summary>
		/// When the tree gets focus, this only sets disk.Current and switches menus for the
		/// selected node; the list is not reloaded. Root nodes are image files; child nodes are
		/// disks, tapes or partitions inside them, so their parent's index picks the image.
		/// </summary>
		private void treeMain_Enter(object sender, System.EventArgs e)
		{
			if (treeMain.SelectedNode == null)
			{
				return;
			}
			if (treeMain.SelectedNode.Level == 0)
			{
				disk.Current = treeMain.SelectedNode.Index;
				if (disk.Type == Disk.DiskType.D77)
				{
					this.ChangeMenuOnOff(Selected.TreeD77);
				}
				else if (disk.Type == Disk.DiskType.T77)
				{
					this.ChangeMenuOnOff(Selected.TreeT77);
				}
				else
				{
					this.ChangeMenuOnOff(Selected.TreeHdd);
				}
			}
			else
			{
				disk.Current = treeMain.SelectedNode.Parent.Index;
				if (disk.Type == Disk.DiskType.D77)
				{
					this.ChangeMenuOnOff(Selected.TreeDisk);
				}
				else if (disk.Type == Disk.DiskType.T77)
				{
					this.ChangeMenuOnOff(Selected.TreeTape);
				}
				else
				{
					this.ChangeMenuOnOff(Selected.TreePartition);
				}
			}
			this.SetStatusInformation();
		}

		/// <summary>
		/// Makes the new tree selection current and refills the list. For a disk inside a D77 file
		/// it also selects that disk image and moves every directory string back to its root.
		/// </summary>
		private void treeMain_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (treeMain.SelectedNode.Level == 0)
			{
				disk.Current = treeMain.SelectedNode.Index;
				if (disk.Type == Disk.DiskType.D77)
				{
					AddDiskToList();
					this.ChangeMenuOnOff(Selected.TreeD77);
				}
				else if (disk.Type == Disk.DiskType.T77)
				{
					AddTapeToList();
					this.ChangeMenuOnOff(Selected.TreeT77);
				}
				else if (disk.Type == Disk.DiskType.HDD)
				{
					AddPartitionToList();
					this.ChangeMenuOnOff(Selected.TreeHdd);
				}
				this.SetTitle();
			}
			else
			{
				disk.Current = treeMain.SelectedNode.Parent.Index;
				if (disk.Type == Disk.DiskType.D77)
				{
					// All three current-directory strings reset because any of them may hold a
					// path from the previously shown disk.
					disk.D77.CurrentImage = treeMain.SelectedNode.Index;
					basiccd = "";
					os9cd = "/";
					doscd = "\\";

					// The protect check marks are kept in step on both the main menu and the
					// context menu.
					if (disk.D77.Protect)
					{
						mnuMainDiskProtectOn.Checked = true;
						mnuMainDiskProtectOff.Checked = false;

						ctxMainDiskProtectOn.Checked = true;
						ctxMainDiskProtectOff.Checked = false;
					}
					else
					{
						mnuMainDiskProtectOn.Checked = false;
						mnuMainDiskProtectOff.Checked = true;

						ctxMainDiskProtectOn.Checked = false;
						ctxMainDiskProtectOff.Checked = true;
					}

					AddFileToList();
					this.ChangeMenuOnOff(Selected.TreeDisk);
				}
				else if (disk.Type == Disk.DiskType.T77)
				{
					AddTapeToList();
					this.ChangeMenuOnOff(Selected.TreeTape);
				}
				else if (disk.Type == Disk.DiskType.HDD)
				{
					// For a hard-disk image, the child node index selects the partition, and the
					// DOS directory starts at the root.
					disk.DOS.Current = treeMain.SelectedNode.Index;
					doscd = "\\";

					AddHddFileToList();
					this.ChangeMenuOnOff(Selected.TreePartition);
				}
			}
			this.SetTitle();
			this.SetStatusInformation();
		}

		/// <summary>
		/// Acts only when a tape is selected in the tree: a machine-code node opens as binary, any
		/// other opens as text by node index.
		/// </summary>
		private void treeMain_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.status == Selected.TreeTape)
			{
				if (treeMain.SelectedNode.ImageIndex == (int)iconType.Machine)
				{
					this.OpenTapeBinary();
				}
				else
				{
					this.OpenTapeText(treeMain.SelectedNode.Index);
				}
			}
		}

		private void treeMain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter in the tree does the same as a double-click.
			if (e.KeyCode.Equals(System.Windows.Forms.Keys.Return))
			{
				this.treeMain_DoubleClick(sender, e);
			}
		}

		private void treeMain_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);

			try
			{
				// Only the first dropped file is opened. Parse and format errors from ReadD77File
				// appear in a message box.
				this.ReadD77File(files[0]);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, D77Man.ReadD77, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
		}

		private void treeMain_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect = (e.Data.GetDataPresent(DataFormats.FileDrop)) ? DragDropEffects.Copy : DragDropEffects.None;
		}
		#endregion

		#region ファイル一覧ビューイベントハンドラ
		/// <summary>
		/// Sets the list's menu mode from the image type and tree level: level 0 lists disks or
		/// partitions, deeper levels list files.
		/// </summary>
		private void lstvMain_Enter(object sender, System.EventArgs e)
		{
			if (treeMain.SelectedNode == null)
			{
				return;
			}

			if (disk.Type == Disk.DiskType.D77)
			{
				if (treeMain.SelectedNode.Level == 0)
				{
					this.ChangeMenuOnOff(Selected.ListDisk);
				}
				else
				{
					this.ChangeMenuOnOff(Selected.ListFile);
				}
			}
			else if (disk.Type == Disk.DiskType.T77)
			{
				this.ChangeMenuOnOff(Selected.ListTape);
			}
			else
			{
				if (treeMain.SelectedNode.Level == 0)
				{
					this.ChangeMenuOnOff(Selected.ListPartition);
				}
				else
				{
					this.ChangeMenuOnOff(Selected.ListHddFile);
				}
			}
		}

		/// <summary>
		/// Updates menus for the new list selection. At image level it also makes the selected disk
		/// or partition current, using the row's Tag, and resets the directories.
		/// </summary>
		private void lstvMain_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (disk.Type == Disk.DiskType.D77)
			{
				if (treeMain.SelectedNode.Level == 0)
				{
					this.ChangeMenuOnOff(Selected.ListDisk);
					// status is read after ChangeMenuOnOff has run, and the switch only happens
					// when status is then ListDisk; SelectedItems[0] is used right away.
					if (status == Selected.ListDisk)
					{
						disk.D77.CurrentImage = (int)lstvMain.SelectedItems[0].Tag;
						basiccd = "";
						os9cd = "/";
						doscd = "\\";

						if (disk.D77.Protect)
						{
							mnuMainDiskProtectOn.Checked = true;
							mnuMainDiskProtectOff.Checked = false;

							ctxMainDiskProtectOn.Checked = true;
							ctxMainDiskProtectOff.Checked = false;
						}
						else
						{
							mnuMainDiskProtectOn.Checked = false;
							mnuMainDiskProtectOff.Checked = true;

							ctxMainDiskProtectOn.Checked = false;
							ctxMainDiskProtectOff.Checked = true;
						}
					}
				}
				else
				{
					this.ChangeMenuOnOff(Selected.ListFile);
				}
			}
			else if (disk.Type == Disk.DiskType.T77)
			{
				this.ChangeMenuOnOff(Selected.ListTape);
			}
			else
			{
				if (treeMain.SelectedNode.Level == 0)
				{
					this.ChangeMenuOnOff(Selected.ListPartition);
					if (status == Selected.ListPartition)
					{
						disk.DOS.Current = (int)lstvMain.SelectedItems[0].Tag;
						basiccd = "";
						os9cd = "/";
						doscd = "\\";
					}
				}
				else
				{
					this.ChangeMenuOnOff(Selected.ListHddFile);
				}
			}
			this.SetStatusInformation();
		}

		private void lstvMain_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OpenListItem();
		}

		private void lstvMain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode.Equals(System.Windows.Forms.Keys.Return))
			{
				// Enter opens an item only when exactly one row is selected.
				if (lstvMain.SelectedItems.Count == 1)
				{
				this.OpenListItem();
			}
			}
			// This key jumps back to the root directory for OS-9 and MS-DOS disks and for
			// hard-disk partitions, reloads the list, selects the first row and swallows the key.
			if (e.KeyCode.Equals(System.Windows.Forms.Keys.OemPipe))
			{
				if (disk.Type == Disk.DiskType.D77)
				{
					D77Library.OS os = disk.D77.OSType;
					if (os == D77Library.OS.OS9
						|| os == D77Library.OS.MSDOS)
					{
						basiccd = "";
						os9cd = "/";
						doscd = "\\";

						AddFileToList();
						SelectListItem(0, Selected.ListFile);
						e.SuppressKeyPress = true;
					}
				}
				else if (disk.Type == Disk.DiskType.HDD)
				{
					doscd = "\\";
					AddHddFileToList();
					SelectListItem(0, Selected.ListHddFile);
					e.SuppressKeyPress = true;
				}
			}
		}
		#endregion

		private void ctxMainFileOpen_Click(object sender, System.EventArgs e)
		{
			this.OpenListItem();
		}

		/// <summary>
		/// Opens the first selected row according to the current view. Disk and partition rows move
		/// the tree selection, which runs treeMain_AfterSelect. Folder rows change the current
		/// directory, and file rows open as text or binary. Passing true to OpenText or OpenBinary
		/// means the user turned on external editors and set the matching editor path.
		/// </summary>
		private void OpenListItem()
		{
			ListViewItem li = this.lstvMain.SelectedItems[0];
			if (status == Selected.ListDisk || status == Selected.ListPartition)
			{
				// Setting SelectedNode raises AfterSelect, which does the actual loading.
				treeMain.SelectedNode = treeMain.Nodes[disk.Current].Nodes[(int)this.lstvMain.SelectedItems[0].Tag];
			}
			else if (status == Selected.ListFile || status == Selected.ListNoFile || status == Selected.ListFiles)
			{
				switch (disk.D77.OSType)
				{
					#region LEVEL3 BASIC
					case D77Library.OS.FBASIC:
						if (li.ImageIndex == (int)iconType.BasicBin
							|| li.ImageIndex == (int)iconType.BasicAsc
							|| li.ImageIndex == (int)iconType.Ascii)
						{
							OpenText((Settings.Default.OpenFileEditor && !Settings.Default.TextEditor.Equals("")));
						}
						else
						{
							OpenBinary((Settings.Default.OpenFileEditor && !Settings.Default.BinaryEditor.Equals("")));
						}
						break;
					#endregion

					#region OS-9
					case D77Library.OS.OS9:
						// Index 7 moves up one level. Example: os9cd "/CMDS/SYS/" gives dirName
						// "SYS", the first cut gives "/CMDS/SYS", and the second gives "/CMDS/".
						// "SYS" is then selected in the parent list.
						if (li.ImageIndex == 7)
						{
							string dirPath = os9cd.Substring(0, os9cd.Length - 1);
							string dirName = dirPath;
							dirName = dirPath.Substring(dirName.LastIndexOf("/") + 1);

							os9cd = os9cd.Substring(0, os9cd.LastIndexOf("/"));
							os9cd = os9cd.Substring(0, os9cd.LastIndexOf("/")) + "/";

							AddFileToList();
							this.SelectListItem(dirName, Selected.ListFile);
						}
						else if (li.ImageIndex == 6/*フォルダ*/)
						{
							// Entering a folder appends its name and a separator, keeping the
							// invariant that os9cd always ends in "/".
							os9cd = os9cd + li.Text + "/";
							AddFileToList();
							this.SelectListItem(0, Selected.ListFile);
						}
						else
						{
							if (li.ImageIndex == 10/*テキスト*/)
							{
								OpenText((Settings.Default.OpenFileEditor && !Settings.Default.TextEditor.Equals("")));
							}
							else
							{
								OpenBinary((Settings.Default.OpenFileEditor && !Settings.Default.BinaryEditor.Equals("")));
							}
						}
						break;
					#endregion

					#region FLEX
					case D77Library.OS.FLEX:
						if (li.ImageIndex == 10/*テキスト*/)
						{
							OpenText((Settings.Default.OpenFileEditor && !Settings.Default.TextEditor.Equals("")));
						}
						else
						{
							OpenBinary((Settings.Default.OpenFileEditor && !Settings.Default.BinaryEditor.Equals("")));
						}
						break;
					#endregion

					#region CP/M
					case D77Library.OS.CPM:
						if (li.ImageIndex == 10/*テキスト*/)
						{
							OpenText((Settings.Default.OpenFileEditor && !Settings.Default.TextEditor.Equals("")));
						}
						else
						{
							OpenBinary((Settings.Default.OpenFileEditor && !Settings.Default.BinaryEditor.Equals("")));
						}
						break;
					#endregion

					#region DOS
					case D77Library.OS.MSDOS:
						// Same parent step as OS-9 with backslashes: "\GAMES\DATA\" becomes
						// "\GAMES\" and reselects "DATA".
						if (li.ImageIndex == 7)
						{
							string dirPath = doscd.Substring(0, doscd.Length - 1);
							string dirName = dirPath;
							dirName = dirPath.Substring(dirName.LastIndexOf(@"\") + 1);

							doscd = doscd.Substring(0, doscd.LastIndexOf(@"\"));
							doscd = doscd.Substring(0, doscd.LastIndexOf(@"\")) + @"\";

							AddFileToList();
							this.SelectListItem(dirName, Selected.ListFile);
						}
						else if (li.ImageIndex == 6/*フォルダ*/)
						{
							doscd = doscd + li.Text + @"\";
							AddFileToList();
							this.SelectListItem(0, Selected.ListFile);
						}
						else
						{
							if (li.ImageIndex == 10/*テキスト*/)
							{
								OpenText((Settings.Default.OpenFileEditor && !Settings.Default.TextEditor.Equals("")));
							}
							else
							{
								OpenBinary((Settings.Default.OpenFileEditor && !Settings.Default.BinaryEditor.Equals("")));
							}
						}
						break;
					#endregion
					default:
						break;
				}
			}
			else if (status == Selected.ListTape || status == Selected.ListTapes || status == Selected.ListNoTape)
			{
				// A tape row whose third column reads "2B" opens as binary; every other row opens
				// as text by its Tag file number.
				if (this.lstvMain.SelectedItems[0].SubItems[2].Text.Equals("2B"))
				{
					this.OpenTapeBinary();
				}
				else
				{
					this.OpenTapeText((int)lstvMain.SelectedItems[0].Tag);
				}
			}
			else if (status == Selected.ListHddFile || status == Selected.ListHddFiles || status == Selected.ListNoHddFile)
			{
				// Parent and folder navigation for hard-disk partitions keeps doscd ending in "\",
				// as on D77 MS-DOS disks.
				if (li.ImageIndex == 7)
				{
					string dirPath = doscd.Substring(0, doscd.Length - 1);
					string dirName = dirPath;
					dirName = dirPath.Substring(dirName.LastIndexOf(@"\") + 1);

					doscd = doscd.Substring(0, doscd.LastIndexOf(@"\"));
					doscd = doscd.Substring(0, doscd.LastIndexOf(@"\")) + @"\";

					AddHddFileToList();
					this.SelectListItem(dirName, Selected.ListHddFile);
				}
				else if (li.ImageIndex == 6/*フォルダ*/)
				{
					doscd = doscd + li.Text + @"\";
					AddHddFileToList();

					// After entering a folder, the first row is selected and focused directly,
					// instead of through SelectListItem.
					lstvMain.Items[0].Selected = true;
					lstvMain.Items[0].Focused = true;

					this.ChangeMenuOnOff(Selected.ListHddFile);
				}
				else
				{
					if (li.ImageIndex == 10/*テキスト*/)
					{
						OpenHddText((Settings.Default.OpenFileEditor && !Settings.Default.TextEditor.Equals("")));
					}
					else
					{
						OpenHddBinary((Settings.Default.OpenFileEditor && !Settings.Default.BinaryEditor.Equals("")));
					}
				}
			}
		}

		/// <summary>
		/// Clicking a new column, or any column while unsorted, sorts ascending; clicking the same
		/// column again flips the order. Example: Name, Name, Size gives ascending, descending,
		/// ascending. The column's Tag is passed to the comparer, and the view-menu sort items are
		/// unchecked because the column sort replaces them.
		/// </summary>
		private void lstvMain_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// ソートの降順、昇順を決定

			if ((sortColumn != e.Column) || (sortOrder == SortOrder.None))
			{
				sortOrder = SortOrder.Ascending;
			}
			else
			{
				if (sortOrder == SortOrder.Ascending)
				{
					sortOrder = SortOrder.Descending;
				}
				else
				{
					sortOrder = SortOrder.Ascending;
				}
			}

			// メニューを設定
			SetMenuSortOrder();

			// ソートを行う
			lstvMain.ListViewItemSorter =
				new ListViewItemComparer(e.Column, lstvMain.Columns[e.Column].Tag, this.sortOrder);

			// 他のメニューをオフ
			mnuMainViewSortName.Checked = false;
			// The view-menu sort checks are cleared because the column sort now overrides them.
			mnuMainViewSortType.Checked = false;
			mnuMainViewSortSize.Checked = false;
			mnuMainViewSortUnsort.Checked = false;

			// The column is stored only after the comparison above, which needs the previous
			// column.
			sortColumn = e.Column;
		}

		/// <summary>
		/// Imports dropped files into whatever is selected. Unknown or unformatted D77 disks are
		/// refused with an error, and D77 and hard-disk imports run only when a disk or partition
		/// is open, not the list of disks or partitions. Tape imports accept any selection other
		/// than None.
		/// </summary>
		private void lstvMain_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);

			if (this.status == Selected.None)
			{
				return;
			}
			if (disk.Type == Disk.DiskType.D77)
			{
				if (disk.D77.OSType == D77Library.OS.UNKNOWN
					|| disk.D77.OSType == D77Library.OS.UNFORMAT)
				{
					MessageBox.Show(D77Library.D77Msg.DeviceIOError, D77Man.ImportFiles, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					return;
				}
				if (this.status != Selected.TreeD77 && this.status != Selected.ListDisk && this.status != Selected.ListNoDisk)
				{
					FileImport(files);
				}
			}
			else if (disk.Type == Disk.DiskType.T77)
			{
				TapeImport(files);
			}
			else if (disk.Type == Disk.DiskType.HDD)
			{
				if (this.status != Selected.TreeHdd && this.status != Selected.ListPartition && this.status != Selected.ListNoPartition)
				{
					HDDFileImport(files);
				}
			}
		}

		private void lstvMain_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect = (e.Data.GetDataPresent(DataFormats.FileDrop)) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// D77ファイルを開く
		/// </summary>
		private bool OpenD77FileWithDialog()
		{
			OpenFileDialog ofd = new OpenFileDialog();

			// The dialog starts in the last folder used and stores the chosen folder back into
			// settings.
			ofd.InitialDirectory = Settings.Default.DiskInOutPath;

			ofd.Filter = "supported files (*.d77;*d88;*.t77;*.h0;*.h1;*.h2;*.h3;)|*.d77;*d88;*.t77;*.h0;*.h1;*.h2;*.h3" +
						"|" + "d77 files (*.d77)|*.d77" +
						"|" + "t77 files (*.t77)|*.t77" +
						"|" + "towns hdd images (*.h0;*.h1;*.h2;*.h3)|*.h0;*.h1;*.h2;*.h3" +
						"|" + D77Man.AllFiles + " (*.*)| *.*";

			if (ofd.ShowDialog() == DialogResult.OK)
			{
				Settings.Default["DiskInOutPath"] = Path.GetDirectoryName(ofd.FileName);
				// Exceptions from ReadD77File are not caught here, so they reach the caller; true
				// is returned only when the file was read.
				this.ReadD77File(ofd.FileName);
				return true;
			}

			return false;
		}

		/// <summary>
		/// D77ファイルを読み込む
		/// </summary>
		/// <param path="path">D77ファイル名</param>
		private void ReadD77File(string path)
		{
			int index = 0;
			int current = disk.Current;

			// 既に開いているかどうか
			if ((index = this.IsFileAlreadyOpen(path)) >= 0)
			{
				disk.Current = index;
				// Unsaved changes in the open copy need confirmation; Cancel restores the previous
				// disk.Current and opens nothing.
				if (disk.Update)
				{
					if (MessageBox.Show(String.Format(D77Man.FileAlreadyOpen, path), D77Man.ReadD77, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
					{
						disk.Current = current;
						return;
					}
				}
			}

			// ファイルを解析
			int type = CommonCode.GetFileType(path);

			switch(type)
			{
				case Disk.DiskType.D77:	// d77ファイル
					D77Library.D77Basic d77 = new D77Library.D77Basic(path);
					if (index >= 0)
					{
						// disk.Current still points at the old copy here, so its entry is closed
						// and its tree node removed before the clone is added.
						disk.Close();
						treeMain.Nodes[disk.Current].Remove();
					}
					disk.Add((D77Library.D77Basic)d77.Clone(), path);
					this.AddDiskToTree(0);
					break;

				case Disk.DiskType.T77:	// t77ファイル
					D77Library.T77Basic t77 = new D77Library.T77Basic(path);
					if (index >= 0)
					{
						disk.Close();
						treeMain.Nodes[disk.Current].Remove();
					}
					disk.Add((D77Library.T77Basic)t77.Clone(), path);
					this.AddTapeToTree();
					break;

				case Disk.DiskType.HDD:	// TOWNSのD77ファイル
					string tempFile;

					// In direct-edit mode the image is opened in place with an empty temp path.
					// Otherwise a copy goes to a temp file, which is recorded in tempFiles, and
					// edits apply to the copy until SaveD77File copies it back.
					if(Settings.Default.EditDirect)
					{
						tempFile = "";
					}
					else
					{
						tempFile = Path.GetTempFileName();
					
						if (!this.tempFiles.Contains(tempFile))
						{
							this.tempFiles.Add(tempFile);
						}
						
						// GetTempFileName creates an empty file, so it is deleted before the image
						// is copied over it.
						if (File.Exists(tempFile))
						{
							File.Delete(tempFile);
						}
						FileCopy(path, tempFile);
					}
					DOSLibrary.HDFM hdfm = new DOSLibrary.HDFM((tempFile.Equals("") ? path : tempFile));
					
					if (index >= 0)
					{
						disk.Close();
						treeMain.Nodes[disk.Current].Remove();
					}
					disk.Add((DOSLibrary.HDFM)hdfm.Clone(), path, tempFile);
					this.AddPartitionToTree(0);
					break;

				default:// 解析に失敗
					// An unrecognized format throws; the drag-drop handler shows it to the user.
					throw new D77Library.D77Exception(String.Format(D77Library.D77Msg.BadFileFormat, path));
			}
			SetTitle();
			UpdateRecentFiles(path);
		}

		/// <summary>
		/// ファイルが既に開かれているかどうか
		/// </summary>
		private int IsFileAlreadyOpen(string path)
		{
			int bak = disk.Current;
			int index = -1;
			for (int i = 0; i < disk.Count; i++)
			{
				disk.Current = i;
				if(disk.FilePath.ToUpper().Equals(path.ToUpper()))
				{
					index = i;
					break;
				}
			}
			disk.Current = bak;
			return index;
		}

		/// <summary>
		/// D77ファイルを保存
		/// </summary>
		private bool SaveD77File()
		{
			// Images still named with the Untitled prefix have no file yet, so the save goes
			// through the dialog instead.
			if (disk.FilePath.StartsWith(D77Man.Untitled))
			{
				return this.SaveD77FileWithDialog();
			}
			else
			{
				if (disk.Type == Disk.DiskType.D77)
				{
					disk.D77.Write(disk.FilePath);
				}
				else if (disk.Type == Disk.DiskType.T77)
				{
					if (Settings.Default.CreateBackUp)
					{
						T77Backup();
					}
					disk.T77.Write(disk.FilePath);
				}
				else if (disk.Type == Disk.DiskType.HDD)
				{
					// A hard-disk image with an empty TempPath was edited directly and needs no
					// copy. Otherwise the temp working copy replaces the original file.
					if (!disk.TempPath.Equals(""))
					{
						if (File.Exists(disk.FilePath))
						{
							File.Delete(disk.FilePath);
						}
						FileCopy(disk.TempPath, disk.FilePath);
					}
				}
				UpdateRecentFiles(disk.FilePath);
				return true;
			}
		}

		/// <summary>
		/// T77ファイルのバックアップをとる
		/// </summary>
		private void T77Backup()
		{
			string filename;
			int i = 0;

			// 3桁のバックアップファイル名が作れなくなるまでループ
			do
			{
				// The "00#" format pads to three digits: i=0 gives ".bak000" and i=12 gives
				// ".bak012".
				filename = disk.FilePath + ".bak" + (i++).ToString("00#");
				if (!File.Exists(filename))
				{
					break;
				}
			} while (i < 1000);

			File.Move(disk.FilePath, filename);
		}

	} // class frmMain

} // namespace D77Manager
