/*
 * Builds a tree of possible destinations for copying or moving files or whole disk images, lets
 * the user pick one node, and reports the choice through DestFileNo, ImageNo and CopyPath. The
 * caller sets Mode and Disk before showing the form, because the Load handler reads both. Load
 * walks every entry of the disk object by setting disk.Current, adds nodes that suit the entry
 * type and the source OS, and ends with RollBack. Each node carries the disk entry index in
 * ImageIndex and the image or partition index in Tag. SetTreePath reads those two values back when
 * OK is pressed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using D77Library;

namespace D77Manager
{
	/// <summary>
	/// ファイルコピー先選択
	/// </summary>
	public class frmCopyDialog : System.Windows.Forms.Form
	{
		private Disk disk;
		private System.ComponentModel.IContainer components;
		private D77Library.OS ostype;
		/// <summary>
		/// Tape entries count as this OS type, so the ostype checks in Load and SetTreePath also
		/// match T77 entries.
		/// </summary>
		private const D77Library.OS CMT = D77Library.OS.FBASIC;	// テープ (F-BASICのファイル)
		private int destno;
		private int imageno;
		private System.Windows.Forms.Button btnFileCopyOK;
		private System.Windows.Forms.Button btnFileCopyCancel;
		private System.Windows.Forms.Label lblFileCopy;
		/// <summary>
		/// 0 and 1 build file-destination trees (copy or move), 16 and 17 build disk-image trees;
		/// any other value leaves the tree empty.
		/// </summary>
		private int mode;
		private System.Windows.Forms.TreeView treeFileCopy;
		private string path = "";

		public int DestFileNo { get { return destno; } }
		public int ImageNo { get { return imageno; } }
		public string CopyPath { get { return path; } }
		public int Mode { set { mode = value; } }
		public Disk Disk { set { disk = value; } }

		//--------------------
		// コンストラクタ
		//--------------------
		public frmCopyDialog()
		{
			InitializeComponent();
		}

		//--------------------
		// ファイルコピーダイアログロード
		//--------------------
		private void frmFileCopyDialog_Load(object sender, System.EventArgs e)
		{
			// Paired with RollBack at the end of Load; the loop below changes disk.Current and the
			// per-image current index while it builds the tree.
			disk.Commit();
		
			switch(this.mode)
			{
				case 0:
					this.Text = D77Man.CopyFiles;
					this.lblFileCopy.Text = D77Man.CopyTo;
					// The source OS comes from the D77 image, is CMT for a tape, and is MSDOS for
					// anything else. Only destinations with this same type are listed. Modes 16
					// and 17 leave ostype unset.
					ostype = disk.Type==Disk.DiskType.D77 ? (disk.D77.OSType) : disk.Type==Disk.DiskType.T77 ? CMT : OS.MSDOS;
					break;

				case 1:
					this.Text = D77Man.MoveFiles;
					this.lblFileCopy.Text = D77Man.MoveTo;
					ostype = disk.Type==Disk.DiskType.D77 ? (disk.D77.OSType) : disk.Type==Disk.DiskType.T77 ? CMT : OS.MSDOS;
					break;

				case 16:
					this.Text = D77Man.CopyDisk;
					this.lblFileCopy.Text = D77Man.CopyTo;
					break;

				case 17:
					this.Text = D77Man.MoveDisk;
					this.lblFileCopy.Text = D77Man.MoveTo;
					break;

			}
			this.treeFileCopy.BeginUpdate();
			this.treeFileCopy.Nodes.Clear();

			for(int i=0; i<disk.Count; i++)
			{
				switch(this.mode)
				{
					case 0:
					case 1:
					{
						disk.Current = i;

						// D77プロジェクト
						if( disk.Type == Disk.DiskType.D77 )
						{
							TreeNode[] nodes = new TreeNode[0];

							for(int j=0; j<disk.D77.DiskInfo.Length; j++)
							{
								// Only images whose OS matches the source are offered as targets.
								if( ostype == disk.D77.DiskInfo[j].OSType )
								{
									Array.Resize(ref nodes, nodes.Length+1);
									nodes[nodes.Length-1] = new TreeNode(disk.D77.DiskInfo[j].DiskName);
									// ImageIndex holds the disk entry index i rather than an icon,
									// and Tag holds the image index j; SetTreePath relies on both.
									nodes[nodes.Length-1].ImageIndex = i;
									nodes[nodes.Length-1].Tag = j;

									// OS-9
									if( ostype == OS.OS9 )
									{
										nodes[nodes.Length-1] = AddOs9DirTree(nodes[nodes.Length-1], j, "/*");
									}
									// FM
									if( ostype == OS.MSDOS )
									{
										nodes[nodes.Length-1] = this.AddDosDirTree(nodes[nodes.Length-1], j, "\\*.*");
									}
								}
							}
							if( nodes.Length > 0 )
							{
								// The file's root node uses image 0, and the select handlers
								// disable OK for a level-0 node with ImageIndex 0, so this
								// container cannot be picked itself.
								TreeNode DnNode = new TreeNode(
									Path.GetFileName(disk.FilePath),
									0,
									0,
									nodes );
								DnNode.Tag = i;
								this.treeFileCopy.Nodes.Add( DnNode );
							}
						}
						if( disk.Type == Disk.DiskType.T77 && ostype == CMT )
						{
							// A tape root uses ImageIndex 1, so it stays selectable at level 0;
							// SetTreePath then takes the disk index from its Tag.
							TreeNode DriveNode = new TreeNode(
								Path.GetFileName(disk.FilePath),
								1,
								1 );
							DriveNode.Tag = i;
							this.treeFileCopy.Nodes.Add( DriveNode );
						}
						if( disk.Type == Disk.DiskType.HDD && ostype == OS.MSDOS )
						{
							TreeNode[] nodes = new TreeNode[0];
							
							// Every partition is listed, with its DOS directories nested beneath
							// it.
							for(int j=0; j<disk.DOS.PartitionTable.Length; j++)
							{
								Array.Resize(ref nodes, nodes.Length+1);
								nodes[nodes.Length-1] = new TreeNode(disk.DOS.PartitionTable[j].PartitionName);
								nodes[nodes.Length-1].ImageIndex = i;
								nodes[nodes.Length-1].Tag = j;
								nodes[nodes.Length-1] = AddDosDirTree(nodes[nodes.Length-1], j, "\\*.*");
							}
							if( nodes.Length > 0 )
							{
								TreeNode DnNode = new TreeNode(
									Path.GetFileName(disk.FilePath),
									0,
									0,
									nodes );
								DnNode.Tag = i;
								this.treeFileCopy.Nodes.Add( DnNode );
							}
						}
						break;
					}

					case 16:
					case 17:
					{
						disk.Current = i;

						if( disk.Type == Disk.DiskType.D77 )
						{
							TreeNode[] nodes = new TreeNode[0];
							
							for(int j=0; j<disk.D77.DiskInfo.Length; j++)
							{
								Array.Resize(ref nodes, nodes.Length+1);
								nodes[nodes.Length-1] = new TreeNode(disk.D77.DiskInfo[j].DiskName);
								nodes[nodes.Length-1].ImageIndex = i;
								nodes[nodes.Length-1].Tag = j;
							}
							// An extra end entry whose Tag is DiskInfo.Length; picking it gives an
							// image index one past the last image.
							Array.Resize(ref nodes, nodes.Length+1);
							nodes[nodes.Length-1] = new TreeNode(this.mode==16 ? D77Man.CopyEnd : D77Man.MoveEnd);
							nodes[nodes.Length-1].ImageIndex = i;
							nodes[nodes.Length-1].Tag = disk.D77.DiskInfo.Length;

							if( nodes.Length>0 )
							{
								TreeNode DnNode = new TreeNode(
									Path.GetFileName(disk.FilePath),
									0,
									0,
									nodes );
								DnNode.Tag = i;
								this.treeFileCopy.Nodes.Add( DnNode );
							}
						}
						break;
					}
				}
			}

			// Nodes[0] needs at least one root node to have been added above.
			this.treeFileCopy.SelectedNode = this.treeFileCopy.Nodes[0];
			this.treeFileCopy.ExpandAll();
			this.treeFileCopy.EndUpdate();

			disk.RollBack();
			// OK stays off until Enter or AfterSelect checks the selection.
			this.btnFileCopyOK.Enabled = false;
		}

		//--------------------
		// OK ボタン
		//--------------------
		private void btnFileCopyOK_Click(object sender, System.EventArgs e)
		{
			SetTreePath();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		//--------------------
		// フォーカス取得
		//--------------------
		private void treeFileCopy_Enter(object sender, System.EventArgs e)
		{
			// Level-0 roots with ImageIndex 0 are disk or HDD containers. Deeper nodes and tape
			// roots enable OK.
			if( treeFileCopy.SelectedNode.Level==0 &&
				treeFileCopy.SelectedNode.ImageIndex==0)
			{
				this.btnFileCopyOK.Enabled = false;
			}
			else
			{
				this.btnFileCopyOK.Enabled = true;
			}
		}

		//--------------------
		// ノード変更
		//--------------------
		private void treeFileCopy_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if( treeFileCopy.SelectedNode.Level==0 &&
				treeFileCopy.SelectedNode.ImageIndex==0)
			{
				this.btnFileCopyOK.Enabled = false;
			}
			else
			{
				this.btnFileCopyOK.Enabled = true;
			}
		}

		//--------------------
		// ツリーからパス名作成
		//--------------------
		private void SetTreePath()
		{
			switch(this.mode)
			{
				case 0:
				case 1:
					// Level 0 can only be a tape root here; deeper nodes are images, partitions or
					// folders.
					if( treeFileCopy.SelectedNode.Level > 0 )
					{
						string PathChar;
						int level = treeFileCopy.SelectedNode.Level;
						TreeNode node;

						if( disk.Type != Disk.DiskType.HDD )
						{
							PathChar = ostype==OS.OS9 ? "/" : "\\";
							destno = treeFileCopy.SelectedNode.ImageIndex;
							imageno = (int)treeFileCopy.SelectedNode.Tag;

							// The OS-specific start value is replaced below, because level is
							// always at least 1 in this branch.
							switch(ostype)
							{
								case CMT:
									path = "";
									break;

								case OS.OS9:
									path = PathChar;
									break;

								case OS.CPM:
								case OS.FLEX:
									path = "";
									break;

								case OS.MSDOS:
									path = PathChar;
									break;
							}

							if( level > 0 )
							{
								path = "";
								node = treeFileCopy.SelectedNode;
								// Walks up from the selected node, prepending each name, and stops
								// before the level-1 image node. Example: BIN under SUB under an
								// OS-9 image (level 3) gives "BIN/", then "SUB/BIN/", and finally
								// "/SUB/BIN/" after the prefix below.
								while( level-- > 1 )
								{
									path = node.Text + PathChar + path;
									node = node.Parent;
								}
							}
							// OS-9 and DOS paths are rooted; CPM, FLEX and tape paths stay
							// relative, so they are empty for an image node.
							if( ostype==OS.OS9 || ostype==OS.MSDOS)
							{
								path = PathChar + path;
							}
						}
						else if( disk.Type == Disk.DiskType.HDD )
						{
							PathChar = "\\";
							level = treeFileCopy.SelectedNode.Level;

							destno = treeFileCopy.SelectedNode.ImageIndex;
							imageno = (int)treeFileCopy.SelectedNode.Tag;

							path = PathChar;

							if( level > 0 )
							{
								path = "";
								node = treeFileCopy.SelectedNode;
								while( level-- > 1 )
								{
									path = node.Text + PathChar + path;
									node = node.Parent;
								}
							}
							path = PathChar + path;
						}
					}
					else
					{
						// Tape root: its Tag is the disk index, the image index is 0 and there is
						// no path.
						destno = (int)treeFileCopy.SelectedNode.Tag;
						imageno = 0;
						path = "";
					}
					break;

				case 16:
				case 17:
					// The image index may equal the image count when the end entry is chosen.
					destno = treeFileCopy.SelectedNode.ImageIndex;
					imageno = (int)treeFileCopy.SelectedNode.Tag;
					break;
			}
		}

		//--------------------
		// OS-9フォルダーツリー作成
		//--------------------
		private TreeNode AddOs9DirTree(TreeNode tree, int imageno, string path)
		{
			D77Os9 d77 = (D77Os9)this.disk.D77;

			d77.CurrentImage = imageno;

			// Entries with an empty FileName are skipped; each named entry gets a child node and a
			// recursive listing of its own contents.
			D77Os9.FileInfo[] List = d77.Dir(path, 1, false);

			foreach(D77Os9.FileInfo f in List)
			{
				if( !f.FileName.Equals("") )
				{
					TreeNode node = new TreeNode(f.FileName);
					node.ImageIndex = disk.Current;
					node.Tag = d77.CurrentImage;
					node = AddOs9DirTree(node, imageno, path.Substring(0, path.Length-1) + f.FileName + "/*");
					tree.Nodes.Add(node);
				}
			}

			return tree;
		}

		//--------------------
		// DOSフォルダーツリー作成
		//--------------------
		private TreeNode AddDosDirTree(TreeNode tree, int imageno, string path)
		{
			// Selects the partition or image that DosDir lists from; the recursion keeps passing
			// the same index.
			disk.DosCurrent = imageno;

			Disk.DosFileInfo[] f = disk.DosDir(path, 1, false);

			foreach(Disk.DosFileInfo fInfo in f)
			{
				if( !fInfo.FullFileName.Equals("") )
				{
					TreeNode node = new TreeNode(fInfo.FullFileName);
					node.ImageIndex = disk.Current;
					node.Tag = this.disk.DosCurrent;
					// Removes "*.*" (3 chars) and appends the short FileName, e.g. "\*.*" and SUB
					// give "\SUB\*.*"; the node label uses FullFileName instead.
					node = this.AddDosDirTree(node, imageno, path.Substring(0, path.Length-3) + fInfo.FileName + "\\*.*");
					tree.Nodes.Add(node);
				}
			}

			return tree;
		}

		//--------------------
		// 終了処理
		//--------------------
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//--------------------
		// 呪文
		//--------------------
		#region Windows フォーム デザイナで生成されたコード 
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCopyDialog));
			this.btnFileCopyOK = new System.Windows.Forms.Button();
			this.btnFileCopyCancel = new System.Windows.Forms.Button();
			this.lblFileCopy = new System.Windows.Forms.Label();
			this.treeFileCopy = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// btnFileCopyOK
			// 
			resources.ApplyResources(this.btnFileCopyOK, "btnFileCopyOK");
			this.btnFileCopyOK.Name = "btnFileCopyOK";
			this.btnFileCopyOK.UseVisualStyleBackColor = true;
			this.btnFileCopyOK.Click += new System.EventHandler(this.btnFileCopyOK_Click);
			// 
			// btnFileCopyCancel
			// 
			resources.ApplyResources(this.btnFileCopyCancel, "btnFileCopyCancel");
			this.btnFileCopyCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnFileCopyCancel.Name = "btnFileCopyCancel";
			this.btnFileCopyCancel.UseVisualStyleBackColor = true;
			// 
			// lblFileCopy
			// 
			resources.ApplyResources(this.lblFileCopy, "lblFileCopy");
			this.lblFileCopy.Name = "lblFileCopy";
			// 
			// treeFileCopy
			// 
			resources.ApplyResources(this.treeFileCopy, "treeFileCopy");
			this.treeFileCopy.Name = "treeFileCopy";
			this.treeFileCopy.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeFileCopy_AfterSelect);
			this.treeFileCopy.Enter += new System.EventHandler(this.treeFileCopy_Enter);
			// 
			// frmCopyDialog
			// 
			this.AcceptButton = this.btnFileCopyOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnFileCopyCancel;
			this.Controls.Add(this.treeFileCopy);
			this.Controls.Add(this.lblFileCopy);
			this.Controls.Add(this.btnFileCopyCancel);
			this.Controls.Add(this.btnFileCopyOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCopyDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.frmFileCopyDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


	}
}
