/*
 * Keeps the main form's menus, context menus and toolbar in step with what the user has selected
 * in the tree or list view, and maintains the recent-files submenu. ChangeMenuOnOff picks, per
 * selection kind, an integer bit mask for each strip and hands it to the Enable/Disable helpers,
 * which map bit j to the j-th item whose Text is not empty. It also writes the resulting state
 * into the shared field status, refining list states by how many items lstvMain has selected.
 * SetRecentFiles has to run before UpdateRecentFiles, because the latter reads and rewrites the
 * menu-item array the former builds.
 */
namespace D77Manager {
    using D77Library;
    using DOSLibrary;
	using System;
    using System.IO;
	using System.Windows.Forms;
#pragma warning disable 1591
    
    public partial class frmMain : Form {

		#region ControlStripMenuItem状態変化

		/// <summary>
		/// Sets the enabled state of every main menu, both context menus and the toolbar for the
		/// selection kind sts, then records it in status. For the List* kinds the stored status can
		/// differ from sts: an empty selection gives the matching ListNo* value, and several
		/// selected items give the plural value (ListFiles, ListTapes, ListHddFiles). A value of
		/// sts that matches no case changes nothing, status included. The List* branches for an
		/// empty selection do not touch mnuMainFile, so it keeps its previous state.
		/// </summary>
		private void ChangeMenuOnOff(Selected sts) {
			switch (sts) {
			case Selected.Unread:
				// Flags are combined with +, so the mask equals a bitwise OR only while the summed
				// constants share no bits; adding the same flag twice would carry into the next
				// item's bit and enable the wrong entry.
				EnableMenuItem(mnuMainFile, GUI.Menu.File.New + GUI.Menu.File.Open + GUI.Menu.File.Recent + GUI.Menu.File.Exit);
				DisableMenuItem(mnuMainEdit);
				DisableMenuItem(mnuMainView);
				DisableMenuItem(mnuMainDisk);
				DisableMenuItem(mnuMainTool);
				DisableMenuItem(mnuMainImport);
				DisableMenuItem(mnuMainExport);
				DisableContextItem(ctxMainDisk);
				DisableContextItem(ctxMainFile);
				EnableToolButton(GUI.Tool.New + GUI.Tool.Open);
				status = Selected.Unread;
				break;
			case Selected.TreeD77:
				EnableMenuItem(mnuMainFile);
				DisableMenuItem(mnuMainEdit);
				EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort);
				EnableMenuItem(mnuMainDisk, GUI.Menu.Disk.Add);
				DisableMenuItem(mnuMainTool);
				EnableMenuItem(mnuMainImport, GUI.Menu.Import.Disk);
				EnableMenuItem(mnuMainExport, GUI.Menu.Export.Disk);
				EnableContextItem(ctxMainDisk, GUI.Context.Disk.Add + GUI.Context.Disk.Close);
				DisableContextItem(ctxMainFile);
				EnableToolButton(GUI.Tool.NewOpenReloadSave + GUI.Tool.DiskExp + GUI.Tool.DiskImp);
				status = Selected.TreeD77;
				break;
			case Selected.TreeT77:
				EnableMenuItem(mnuMainFile);
				EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.SelAll);
				EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort + GUI.Menu.View.Dump);
				DisableMenuItem(mnuMainDisk);
				DisableMenuItem(mnuMainTool);
				EnableMenuItem(mnuMainImport, GUI.Menu.Import.File);
				DisableMenuItem(mnuMainExport);
				EnableContextItem(ctxMainDisk, GUI.Context.Disk.Close);
				DisableContextItem(ctxMainFile);
				EnableToolButton(GUI.Tool.NewOpenReloadSave + GUI.Tool.DumpView + GUI.Tool.FileImp);
				status = Selected.TreeT77;
				break;
			case Selected.TreeHdd:
				EnableMenuItem(mnuMainFile);
				DisableMenuItem(mnuMainEdit);
				EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort);
				DisableMenuItem(mnuMainDisk);
				DisableMenuItem(mnuMainTool);
				DisableMenuItem(mnuMainImport);
				DisableMenuItem(mnuMainExport);
				EnableContextItem(ctxMainDisk, GUI.Context.Disk.Close);
				DisableContextItem(ctxMainFile);
				EnableToolButton(GUI.Tool.NewOpenReloadSave);
				status = Selected.TreeHdd;
				break;
			case Selected.TreeDisk:
				EnableMenuItem(mnuMainFile);
				// MkDir is offered only for OS9 and MSDOS disks; for any other OS type 0 is added
				// and the MkDir bit stays clear, so that item ends up disabled. This reads
				// disk.D77, so a disk must be loaded whenever this state is requested.
				EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.Rename + GUI.Menu.Edit.SelAll +
						((disk.D77.OSType == OS.OS9 || disk.D77.OSType == OS.MSDOS) ? GUI.Menu.Edit.MkDir : 0));
				EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort + GUI.Menu.View.Dump + GUI.Menu.View.Property);
				EnableMenuItem(mnuMainDisk);
				EnableMenuItem(mnuMainTool, GUI.Menu.Tool.Disk);
				EnableMenuItem(mnuMainImport);
				EnableMenuItem(mnuMainExport, GUI.Menu.Export.Disk);
				EnableContextItem(ctxMainDisk);
				DisableContextItem(ctxMainFile);
				EnableToolButton(GUI.Tool.NewOpenReloadSave + GUI.Tool.CopyMoveDel + GUI.Tool.DiskExp + GUI.Tool.DiskImp + GUI.Tool.DumpView + GUI.Tool.FileImp);
				status = Selected.TreeDisk;
				break;
			case Selected.TreeTape:
				EnableMenuItem(mnuMainFile);
				EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.Rename + GUI.Menu.Edit.SelAll);
				EnableMenuItem(mnuMainView);
				// For a tape node only Up and Down of the Disk menu are enabled, which the other
				// tree states never enable.
				EnableMenuItem(mnuMainDisk, GUI.Menu.Disk.Up + GUI.Menu.Disk.Down);
				DisableMenuItem(mnuMainTool);
				EnableMenuItem(mnuMainImport, GUI.Menu.Import.File);
				EnableMenuItem(mnuMainExport, GUI.Menu.Export.File);
				EnableContextItem(ctxMainDisk, GUI.Context.Disk.Close + GUI.Context.Disk.CopyMoveDel + GUI.Context.Disk.Down +
					GUI.Context.Disk.Up + GUI.Context.Disk.Rename + GUI.Context.Disk.Property);
				DisableContextItem(ctxMainFile);
                EnableToolButton(GUI.Tool.NewOpenReloadSave + GUI.Tool.CopyMoveDel + GUI.Tool.FileImp + GUI.Tool.FileExp + GUI.Tool.DumpView + GUI.Tool.TextView);
				status = Selected.TreeTape;
				break;
			case Selected.TreePartition:
                EnableMenuItem(mnuMainFile);
                EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.Rename +
						GUI.Menu.Edit.MkDir + GUI.Menu.Edit.SelAll);
				EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort + GUI.Menu.View.Property + GUI.Menu.View.Dump);
				DisableMenuItem(mnuMainDisk);
				EnableMenuItem(mnuMainTool, GUI.Menu.Tool.Disk);
				EnableMenuItem(mnuMainImport, GUI.Menu.Import.File);
				DisableMenuItem(mnuMainExport);
				EnableContextItem(ctxMainDisk, GUI.Context.Disk.Close + GUI.Context.Disk.Property + GUI.Context.Disk.Rename);
				DisableContextItem(ctxMainFile);
                EnableToolButton(GUI.Tool.FileImp + GUI.Tool.NewOpenReloadSave+ GUI.Tool.DumpView);
				status = Selected.TreePartition;
				break;
			case Selected.ListDisk:
				// With nothing selected in the disk list the state drops to ListNoDisk, which
				// keeps the tree-level disk actions but disables both context menus.
				if (lstvMain.SelectedItems.Count == 0) {
					DisableMenuItem(mnuMainEdit);
					EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort);
					EnableMenuItem(mnuMainDisk, GUI.Menu.Disk.Add);
					DisableMenuItem(mnuMainTool);
					EnableMenuItem(mnuMainImport, GUI.Menu.Import.Disk);
					EnableMenuItem(mnuMainExport, GUI.Menu.Export.Disk);
					DisableContextItem(ctxMainDisk);
					DisableContextItem(ctxMainFile);
					EnableToolButton(GUI.Tool.NewOpenReloadSave + GUI.Tool.DiskExp + GUI.Tool.DiskImp);
					status = Selected.ListNoDisk;
				} else {
					EnableMenuItem(mnuMainFile);
					EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.Rename);
					EnableMenuItem(mnuMainView, GUI.Menu.View.Dump + GUI.Menu.View.Layout + GUI.Menu.View.Property + GUI.Menu.View.Sort);
					EnableMenuItem(mnuMainDisk, GUI.Menu.Disk.Add + GUI.Menu.Disk.Format + GUI.Menu.Disk.Protect);
                    EnableMenuItem(mnuMainTool, GUI.Menu.Tool.Disk);
					EnableMenuItem(mnuMainImport, GUI.Menu.Import.Disk);
					EnableMenuItem(mnuMainExport, GUI.Menu.Export.Disk);
					DisableContextItem(ctxMainDisk);
					EnableContextItem(ctxMainFile, GUI.Context.File.CopyMoveDel + GUI.Context.File.Format + GUI.Context.File.Open +
						GUI.Context.File.Property + GUI.Context.File.Rename);
					EnableToolButton(GUI.Tool.CopyMoveDel + GUI.Tool.DiskExp + GUI.Tool.DiskImp +
                        GUI.Tool.DumpView + GUI.Tool.NewOpenReloadSave);
					status = Selected.ListDisk;
				}
				break;
			case Selected.ListPartition:
				// An empty partition list leaves only the toolbar's New, Open, Reload and Save
				// buttons and the view layout and sort items active.
				if (lstvMain.SelectedItems.Count == 0) {
					DisableMenuItem(mnuMainEdit);
					EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort);
					DisableMenuItem(mnuMainDisk);
					DisableMenuItem(mnuMainTool);
					DisableMenuItem(mnuMainImport);
					DisableMenuItem(mnuMainExport);
					DisableContextItem(ctxMainDisk);
					DisableContextItem(ctxMainFile);
                    EnableToolButton(GUI.Tool.New + GUI.Tool.Open + GUI.Tool.Reload + GUI.Tool.Save);
					status = Selected.ListNoPartition;
				} else {
					EnableMenuItem(mnuMainFile);
					EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.Rename);
					EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort + GUI.Menu.View.Property + GUI.Menu.View.Dump);
					DisableMenuItem(mnuMainDisk);
					EnableMenuItem(mnuMainTool, GUI.Menu.Tool.Disk);
					DisableMenuItem(mnuMainImport);
					DisableMenuItem(mnuMainExport);
					DisableContextItem(ctxMainDisk);
					EnableContextItem(ctxMainFile, GUI.Context.File.Open + GUI.Context.File.Property + GUI.Context.File.Rename);
                    EnableToolButton(GUI.Tool.NewOpenReloadSave  + GUI.Tool.DumpView);
					status = Selected.ListPartition;
				}
				break;
			case Selected.ListFile:
				// A single selected item whose ImageIndex is 7 is handled exactly like an empty
				// selection, so it gets no copy, rename or open actions.
				if (lstvMain.SelectedItems.Count == 0 || (lstvMain.SelectedItems.Count == 1 && lstvMain.SelectedItems[0].ImageIndex == 7)) {
					EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.SelAll +
						((disk.D77.OSType == OS.OS9 || disk.D77.OSType == OS.MSDOS) ? GUI.Menu.Edit.MkDir : 0));
					EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort);
					EnableMenuItem(mnuMainDisk);
					DisableMenuItem(mnuMainTool);
					EnableMenuItem(mnuMainImport);
					EnableMenuItem(mnuMainExport, GUI.Menu.Export.Disk);
					DisableContextItem(ctxMainDisk);
					// The file context menu enables only MkDir here, and only for OS9 or MSDOS
					// disks; for other OS types the mask is 0 and every item in it is disabled.
					EnableContextItem(ctxMainFile, ((disk.D77.OSType == OS.OS9 || disk.D77.OSType == OS.MSDOS )? GUI.Context.File.MkDir : 0));
					EnableToolButton(GUI.Tool.NewOpenReloadSave +  GUI.Tool.DiskExp + GUI.Tool.DiskImp + GUI.Tool.FileImp);
					status = Selected.ListNoFile;
				} else {
					EnableMenuItem(mnuMainFile);
					EnableMenuItem(mnuMainDisk);
					EnableMenuItem(mnuMainImport);
					EnableMenuItem(mnuMainExport);
					DisableContextItem(ctxMainDisk);
					// Enables every toolbar button first; the single-item branch keeps that, while
					// the multi-item branch below replaces it with a narrower mask.
					EnableToolButton();
					if (lstvMain.SelectedItems.Count == 1) {
						// Address change and F-BASIC conversion are offered only when exactly one
						// file on an FBASIC disk is selected.
						EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.Rename + GUI.Menu.Edit.SelAll +
							((disk.D77.OSType == OS.FBASIC) ? GUI.Menu.Edit.ChgAddr + GUI.Menu.Edit.CnvFBas : 0) +
							((disk.D77.OSType == OS.OS9 || disk.D77.OSType == OS.MSDOS) ? GUI.Menu.Edit.MkDir : 0));
						EnableMenuItem(mnuMainView);
						EnableMenuItem(mnuMainTool, GUI.Menu.Tool.Binary + GUI.Menu.Tool.Text);
						EnableContextItem(ctxMainFile, GUI.Context.File.CopyMoveDel + GUI.Context.File.Open +
							GUI.Context.File.Property + GUI.Context.File.Rename +((disk.D77.OSType == OS.OS9 || disk.D77.OSType == OS.MSDOS )? GUI.Context.File.MkDir : 0));
						status = Selected.ListFile;
					} else {
						// With several files selected, Rename and the Tool menu are withheld,
						// because those actions work on one file.
						EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.SelAll +
							((disk.D77.OSType == OS.OS9 || disk.D77.OSType == OS.MSDOS) ? GUI.Menu.Edit.MkDir : 0));
						EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Property + GUI.Menu.View.Sort);
						DisableMenuItem(mnuMainTool);
						EnableContextItem(ctxMainFile, GUI.Context.File.CopyMoveDel + GUI.Context.File.Property + ((disk.D77.OSType == OS.OS9 || disk.D77.OSType == OS.MSDOS )? GUI.Context.File.MkDir : 0));
						EnableToolButton(GUI.Tool.CopyMoveDel + GUI.Tool.DiskImp + GUI.Tool.DiskExp + GUI.Tool.FileExp + GUI.Tool.FileImp + GUI.Tool.NewOpenReloadSave);
						status = Selected.ListFiles;
					}
				}
				break;
			case Selected.ListTape:
				// Tape lists use no directory rules, so there is no MkDir and no ImageIndex test;
				// only the selection count chooses the branch.
				if (lstvMain.SelectedItems.Count == 0) {
					EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.SelAll);
					EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort);
					DisableMenuItem(mnuMainDisk);
					DisableMenuItem(mnuMainTool);
					EnableMenuItem(mnuMainImport, GUI.Menu.Import.File);
					DisableMenuItem(mnuMainExport);
					DisableContextItem(ctxMainDisk);
					DisableContextItem(ctxMainFile);
					EnableToolButton(GUI.Tool.NewOpenReloadSave + GUI.Tool.FileImp);
					status = Selected.ListNoTape;
				} else {
					EnableMenuItem(mnuMainFile);
					DisableMenuItem(mnuMainDisk);
					DisableMenuItem(mnuMainTool);
					EnableMenuItem(mnuMainImport, GUI.Menu.Import.File);
					EnableMenuItem(mnuMainExport, GUI.Menu.Export.File);
					DisableContextItem(ctxMainDisk);
					if (lstvMain.SelectedItems.Count == 1) {
						EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.Rename + GUI.Menu.Edit.SelAll);
						EnableMenuItem(mnuMainView);
						EnableContextItem(ctxMainFile, GUI.Context.File.CopyMoveDel + GUI.Context.File.Open + GUI.Context.File.Property + GUI.Context.File.Rename);
						EnableToolButton(GUI.Tool.CopyMoveDel + GUI.Tool.DumpView + GUI.Tool.FileExp + GUI.Tool.FileImp + GUI.Tool.NewOpenReloadSave + GUI.Tool.TextView);
						status = Selected.ListTape;
					} else {
						EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.SelAll);
						EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort + GUI.Menu.View.Property);
						EnableContextItem(ctxMainFile, GUI.Context.File.CopyMoveDel + GUI.Context.File.Property);
						EnableToolButton(GUI.Tool.CopyMoveDel + GUI.Tool.FileExp + GUI.Tool.FileImp + GUI.Tool.NewOpenReloadSave);
						status = Selected.ListTapes;
					}
				}
				break;
			case Selected.ListHddFile:
				// Same ImageIndex 7 rule as for disk files, but MkDir is always offered here, with
				// no OS type check.
				if (lstvMain.SelectedItems.Count == 0 || (lstvMain.SelectedItems.Count == 1 && lstvMain.SelectedItems[0].ImageIndex == 7)) {
					EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.MkDir + GUI.Menu.Edit.SelAll);
					EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Sort);
					DisableMenuItem(mnuMainDisk);
					DisableMenuItem(mnuMainTool);
					EnableMenuItem(mnuMainImport, GUI.Menu.Import.File);
					DisableMenuItem(mnuMainExport);
					DisableContextItem(ctxMainDisk);
					EnableContextItem(ctxMainFile, GUI.Context.File.MkDir);
					EnableToolButton(GUI.Tool.NewOpenReloadSave + GUI.Tool.FileImp);
					status = Selected.ListNoHddFile;
				} else {
					EnableMenuItem(mnuMainFile);
					DisableMenuItem(mnuMainDisk);
					EnableMenuItem(mnuMainImport, GUI.Menu.Import.File);
					EnableMenuItem(mnuMainExport, GUI.Menu.Export.File);
					DisableContextItem(ctxMainDisk);
					if (lstvMain.SelectedItems.Count == 1) {
						EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.MkDir + GUI.Menu.Edit.Rename + GUI.Menu.Edit.SelAll);
						EnableMenuItem(mnuMainView);
						EnableMenuItem(mnuMainTool, GUI.Menu.Tool.Binary + GUI.Menu.Tool.Text);
						EnableContextItem(ctxMainFile, GUI.Context.File.CopyMoveDel + GUI.Context.File.MkDir + GUI.Context.File.Open + GUI.Context.File.Property + GUI.Context.File.Rename);
						EnableToolButton(GUI.Tool.CopyMoveDel + GUI.Tool.DumpView + GUI.Tool.FileExp + GUI.Tool.FileImp + GUI.Tool.NewOpenReloadSave + GUI.Tool.TextView);
						status = Selected.ListHddFile;
					} else {
						EnableMenuItem(mnuMainEdit, GUI.Menu.Edit.CopyMoveDel + GUI.Menu.Edit.MkDir + GUI.Menu.Edit.SelAll);
						EnableMenuItem(mnuMainView, GUI.Menu.View.Layout + GUI.Menu.View.Property + GUI.Menu.View.Sort);
						DisableMenuItem(mnuMainTool);
						EnableContextItem(ctxMainFile, GUI.Context.File.CopyMoveDel + GUI.Context.File.MkDir + GUI.Context.File.Property);
						EnableToolButton(GUI.Tool.CopyMoveDel + GUI.Tool.FileExp + GUI.Tool.FileImp + GUI.Tool.NewOpenReloadSave);
						status = Selected.ListHddFiles;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Enables or disables the drop-down items of menu from the bit mask items. Bit j controls
		/// the j-th item with non-empty Text; items with empty Text are skipped and keep their
		/// state. Example: items New, Open, (empty), Exit with items = 5 (binary 101) gives New on
		/// (bit 0), Open off (bit 1), the empty one untouched and Exit on (bit 2). Since int shift
		/// counts are taken mod 32, a 33rd text item would reuse bit 0.
		/// </summary>
		private void EnableMenuItem(ToolStripMenuItem menu, int items) {
			int j = 0;
			for (int i = 0; i < menu.DropDownItems.Count; i++) {
				if (!menu.DropDownItems[i].Text.Equals("")) {
					// j advances only for text items, which keeps the bit positions aligned with
					// the GUI.Menu constants no matter where empty items sit.
					menu.DropDownItems[i].Enabled = ((items & ( 1 << j++ ) ) == 0 ? false : true);
				}
			}
		}

		/// <summary>
		/// Unlike the masked overload, this enables every drop-down item, including ones with empty
		/// Text.
		/// </summary>
		private void EnableMenuItem(ToolStripMenuItem menu) {
			for (int i = 0; i < menu.DropDownItems.Count; i++) {
				menu.DropDownItems[i].Enabled = true;
			}
		}

		private void DisableMenuItem(ToolStripMenuItem menu) {
			for (int i = 0; i < menu.DropDownItems.Count; i++) {
				menu.DropDownItems[i].Enabled = false;
			}
		}

		/// <summary>
		/// Same bit-to-item mapping as the masked EnableMenuItem, applied to the top-level items of
		/// a context menu.
		/// </summary>
		private void EnableContextItem(ContextMenuStrip context, int items) {
			int j = 0;
			for (int i = 0; i < context.Items.Count; i++) {
				if (!context.Items[i].Text.Equals("")) {
					context.Items[i].Enabled = ((items & (1 << j++)) == 0 ? false : true);
				}
			}
		}

		private void EnableContextItem(ContextMenuStrip context) {
			for (int i = 0; i < context.Items.Count; i++) {
				context.Items[i].Enabled = true;
			}
		}

		private void DisableContextItem(ContextMenuStrip context) {
			for (int i = 0; i < context.Items.Count; i++) {
				context.Items[i].Enabled = false;
			}
		}

		/// <summary>
		/// Applies the mask to tlsMain; bit j maps to the j-th toolbar item with non-empty Text, so
		/// empty-text items are neither counted nor changed.
		/// </summary>
		private void EnableToolButton(int items) {
			int j = 0;
			for (int i = 0; i < tlsMain.Items.Count; i++) {
				if (!tlsMain.Items[i].Text.Equals("")) {
					tlsMain.Items[i].Enabled = ((items & (1 << j++)) == 0 ? false : true);
				}
			}
		}

		/// <summary>
		/// Enables every toolbar item, empty-text ones included.
		/// </summary>
		private void EnableToolButton() {
			for (int i = 0; i < tlsMain.Items.Count; i++) {
				tlsMain.Items[i].Enabled = true;
			}
		}

		private void DisableToolButton() {
			for (int i = 0; i < tlsMain.Items.Count; i++) {
				tlsMain.Items[i].Enabled = false;
			}
		}

		#endregion

		/// <summary>
		/// Builds MaxRecentFiles menu items from recentFiles, labelled "n path" with n counting
		/// from 1, and appends them to mnuMainFileRecentFiles. Slots with no entry or an empty
		/// entry keep empty Text and are hidden, and UpdateRecentFiles relies on that empty Text to
		/// tell unused slots apart. Each call appends another full set of items to the submenu.
		/// </summary>
		private void SetRecentFiles() {
			mnuMainFileRecentFilesFile = new ToolStripMenuItem[MaxRecentFiles];
			for (int i = 0; i < MaxRecentFiles; i++) {
				mnuMainFileRecentFilesFile[i] = new ToolStripMenuItem("");
				// recentFiles may be shorter than MaxRecentFiles, so the length check comes before
				// the index.
				if (i < recentFiles.Length && !recentFiles[i].Equals("")) {
					mnuMainFileRecentFilesFile[i].Text = (i + 1).ToString() + " " + recentFiles[i];
					mnuMainFileRecentFilesFile[i].Visible = true;
				} else {
					mnuMainFileRecentFilesFile[i].Visible = false;
				}
				// Every slot gets the Click handler, including hidden ones, so a slot that
				// UpdateRecentFiles fills later works without more wiring.
				this.mnuMainFileRecentFilesFile[i].Click += new EventHandler(this.mnuMainFileRecentFilesFile_Click);
				this.mnuMainFileRecentFiles.DropDownItems.Add(this.mnuMainFileRecentFilesFile[i]);
			}
		}

		/// <summary>
		/// Moves path to the front of the recent list and keeps the other entries in order, with
		/// any earlier copy of path removed. Example: slots "1 a.d77" and "2 b.d77" with path b.d77
		/// gives others = "a.d77|", recentFiles = {"b.d77", "a.d77", ""}, and the slots become "1
		/// b.d77" and "2 a.d77".
		/// </summary>
		private void UpdateRecentFiles(string path) {
			string others = "";
			for (int i = 0; i < mnuMainFileRecentFilesFile.Length; i++) {
				ToolStripMenuItem item = mnuMainFileRecentFilesFile[i];
				if (!item.Text.Equals("")) {
					// Removes the "n " label prefix: 2 characters for numbers 1 to 9 (slot index
					// below 9), and 3 characters from "10 " on. The path comparison is exact and
					// case-sensitive.
					if (!item.Text.Substring((i < 9 ? 2 : 3)).Equals(path)) {
						others += item.Text.Substring((i < 9 ? 2 : 3)) + "|";
					}
				}
			}
			// The trailing "|" yields a final empty element; the loop below skips empty entries,
			// so slots past the new list's end keep their current text. recentFiles can hold
			// MaxRecentFiles + 1 entries, and the last one then gets no slot.
			recentFiles = (path + "|" + others).Split('|');
			for (int i = 0; i < MaxRecentFiles && i < recentFiles.Length; i++) {
				if (!recentFiles[i].Equals("")) {
					mnuMainFileRecentFilesFile[i].Text = (i + 1).ToString() + " " + recentFiles[i];
					mnuMainFileRecentFilesFile[i].Visible = true;
				}
			}
		}

		#region dispose
        /// <summary>
        /// components is released only on an explicit dispose (disposing true); base.Dispose runs
        /// in both cases.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion
    }
}
#pragma warning restore 1591
