/*
 * Carries out the disk-level commands of the main form: formatting an image, switching write
 * protection, moving disk images or tape files up and down, opening external text, binary and
 * sector editors, and importing whole disk images or host files. The handlers work on this.disk,
 * whose D77, T77 or DOS member holds the container shown under treeMain, and the handlers that
 * change data set disk.Update and call SetTitle so the title reflects unsaved changes. Menu,
 * context-menu and toolbar handlers forward to one shared method, and this.status, which records
 * what is selected in the tree or list, decides which branch runs. The image importers pick a
 * slot, add a disk there with AddDisk, fill it, then insert a tree node from GetDiskNode at the
 * same index.
 */
namespace D77Manager
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Windows.Forms;
  using DOSLibrary;
  using D77Library;

  /// <summary>
  /// メインフォーム
  /// </summary>
  public partial class frmMain : System.Windows.Forms.Form
  {
    #region イベントハンドラ

    /// <summary>
    /// D-メニュー F-フォーマット
    /// D-ファイルメニュー F-フォーマット
    /// </summary>
    private void mnuMainDiskFormat_Click(object sender, EventArgs e)
    {
      // フォーマットダイアログの生成
      if (this.formatDlg == null || this.formatDlg.IsDisposed)
      {
        // The dialog is kept between calls and is recreated only when it was never built or has
        // been closed and disposed.
        this.formatDlg = new frmFormatDialog();
      }
      // The dialog is filled from the current image, so it opens showing that image's name, media,
      // OS and protection choices.
      this.formatDlg.Format = true;
      this.formatDlg.DiskName = this.disk.D77.DiskName;
      this.formatDlg.VolumeName = "";
      this.formatDlg.Media = ((D77Dos)this.disk.D77).DiskType;
      this.formatDlg.OSType = this.disk.D77.OSType;

      // ボリューム名を取得
      if (this.disk.D77.OSType == OS.OS9)
      {
        D77Os9 os9 = (D77Os9)this.disk.D77;
        this.formatDlg.VolumeName = os9.VolumeInfo.VolumeName;
      }
      if (this.disk.D77.OSType == OS.FLEX)
      {
        D77Flex flex = (D77Flex)this.disk.D77;
        this.formatDlg.VolumeName = flex.VolumeInfo.VolumeName;
      }
      if (this.disk.D77.OSType == OS.MSDOS)
      {
        D77Dos dos = (D77Dos)this.disk.D77;
        this.formatDlg.VolumeName = dos.VolumeInfo.VolumeName;
      }

      // Nothing is changed unless the dialog returns OK and the user also answers Yes to the
      // confirmation.
      if (DialogResult.OK == this.formatDlg.ShowDialog(this))
      {
        if (!this.ConfirmFormat(this.disk.D77.DiskName))
        {
          return;
        }

        try
        {
          // The switch uses the OS picked in the dialog, not the image's current OS, so an image
          // can be reformatted for another system. Each case formats, then sets the matching icon
          // on the tree node and, when the list shows disks, on the selected list row.
          switch (this.formatDlg.OSType)
          {
            // BASIC
            case OS.FBASIC:
              // F-BASIC images use the plain Format call; the system copy below is optional.
              this.disk.D77.Format();
              // BASICシステムディスクのコピー
              if (this.formatDlg.SysFBASICv3)
              {
                D77Basic d77 = new D77Basic(Properties.Settings.Default.SysFBASICv3);
                // Thirty-two sectors of track 0 are copied from the system disk image set in the
                // settings: s / 16 gives the side and s % 16 + 1 the sector, so s = 17 maps to
                // side 1, sector 2.
                for (int s = 0; s < 32; s++)
                {
                  byte[] b = d77.Diskin(0, s / 16, s % 16 + 1);
                  this.disk.D77.Diskout(0, s / 16, s % 16 + 1, b);
                }
              }
              // ディスクツリー＆ファイルリストのアイコン変更
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].SelectedImageIndex = 1;
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].ImageIndex = 1;
              // The list row is touched only when the list shows disks, because only then is
              // SelectedItems[0] the row of this image.
              if (this.status == Selected.ListDisk)
              {
                this.lstvMain.SelectedItems[0].ImageIndex = 1;
              }
              break;
            // OS-9
            case OS.OS9:
              ((D77Os9)this.disk.D77).Format(this.formatDlg.VolumeName);
              // ディスクツリー＆ファイルリストのアイコン変更
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].SelectedImageIndex = 2;
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].ImageIndex = 2;
              if (this.status == Selected.ListDisk)
              {
                this.lstvMain.SelectedItems[0].ImageIndex = 2;
              }
              // Assigning CurrentImage to itself runs its setter again, the same refresh that the
              // FLEX and MS-DOS cases label as bringing the properties up to date.
              this.disk.D77.CurrentImage = this.disk.D77.CurrentImage;
              break;
            // CP/M
            case OS.CPM:
              ((D77Cpm)this.disk.D77).Format();
              // ディスクツリー＆ファイルリストのアイコン変更
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].SelectedImageIndex = 3;
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].ImageIndex = 3;
              if (this.status == Selected.ListDisk)
              {
                this.lstvMain.SelectedItems[0].ImageIndex = 3;
              }
              this.disk.D77.CurrentImage = this.disk.D77.CurrentImage;
              break;
            // FLEX
            case OS.FLEX:
              ((D77Flex)this.disk.D77).Format(this.formatDlg.VolumeName, 1);
              // ディスクツリー＆ファイルリストのアイコン変更
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].SelectedImageIndex = 18;
              // FLEX images are formatted with volume number 1.
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].ImageIndex = 18;
              if (this.status == Selected.ListDisk)
              {
                this.lstvMain.SelectedItems[0].ImageIndex = 18;
              }
              // プロパティを最新にする
              this.disk.D77.CurrentImage = this.disk.D77.CurrentImage;
              break;
            // MS-DOS
            case OS.MSDOS:
              ((D77Dos)this.disk.D77).Format(this.formatDlg.VolumeName);
              // ディスクツリー＆ファイルリストのアイコン変更
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].SelectedImageIndex = 19;
              this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].ImageIndex = 19;
              if (this.status == Selected.ListDisk)
              {
                this.lstvMain.SelectedItems[0].ImageIndex = 19;
              }
              // プロパティを最新にする
              this.disk.D77.CurrentImage = this.disk.D77.CurrentImage;
              break;
          }
        }
        catch (Exception ex)
        {
          // A format error is reported here, and the name, protection and list updates below still
          // run afterwards.
          MessageBox.Show(
            ex.Message,
            D77Man.FormatDisk,
            MessageBoxButtons.OK,
            MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
        }
        // D77・ファイルリストのディスク名を更新
        this.disk.D77.DiskName = this.formatDlg.DiskName;
        // The disk name and write protection from the dialog are written to the image even when
        // Format threw.
        this.disk.D77.Protect = this.formatDlg.Protect;
        this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage].Text = this.formatDlg.DiskName;
        if (this.status == Selected.ListDisk)
        {
          this.lstvMain.SelectedItems[0].Text = this.formatDlg.DiskName;
        }
        // Marking the container as changed makes SetTitle show unsaved state.
        this.disk.Update = true;
        this.SetTitle();
        // ファイルリストを更新
        if (this.status == Selected.TreeDisk
        || this.status == Selected.ListFile
        || this.status == Selected.ListFiles
        || this.status == Selected.ListNoFile)
        {
          // When the view shows the disk's files, the file list is rebuilt and status is reset to
          // TreeDisk so the menus and status bar match the tree selection.
          this.AddFileToList();
          this.status = Selected.TreeDisk;
          this.ChangeMenuOnOff(this.status);
          this.SetStatusInformation();
        }
        else
        {
          // 選択位置を維持
          int selected = (int)this.lstvMain.SelectedItems[0].Tag;
          // Rebuilding the disk list drops the selection, so the row whose Tag equals the saved
          // Tag is selected again.
          this.AddDiskToList();
          for (int i = 0; i < this.lstvMain.Items.Count; i++)
          {
            if ((int)this.lstvMain.Items[i].Tag == selected)
            {
              this.lstvMain.Items[i].Selected = true;
              break;
            }
          }
          // Scrolls the reselected row into view; this uses SelectedItems[0], so it depends on the
          // loop above having found the row.
          this.lstvMain.EnsureVisible(this.lstvMain.SelectedItems[0].Index);
        }
      }
    }

    /// <summary>
    /// コンテキストメニューD-フォーマット
    /// コンテキストメニューF-フォーマット
    /// </summary>
    private void ctxMainDiskFormat_Click(object sender, EventArgs e)
    {
      // The context-menu entry shares the menu handler unchanged.
      this.mnuMainDiskFormat_Click(sender, e);
    }

    /// <summary>
    /// コンテキストメニューD-フォーマット
    /// コンテキストメニューF-フォーマット
    /// </summary>
    private void ctxMainFileFormat_Click(object sender, EventArgs e)
    {
      // The file context menu reaches the same format handler.
      this.mnuMainDiskFormat_Click(sender, e);
    }

    /// <summary>
    /// フォーマット確認
    /// </summary>
    private bool ConfirmFormat(string diskname)
    {
      // Button2 (No) is the default, so pressing Enter does not start a format.
      if (DialogResult.Yes == MessageBox.Show(
        string.Format(D77Man.ConfirmFormat, diskname),
        D77Man.FormatDisk,
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button2))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// D-メニュー
    /// P-プロテクト
    /// N-オン
    /// </summary>
    private void mnuMainDiskProtectOn_Click(object sender, EventArgs e)
    {
      // The menu bar and context menu check marks are kept in step whichever one was clicked.
      this.mnuMainDiskProtectOn.Checked = true;
      this.mnuMainDiskProtectOff.Checked = false;
      this.ctxMainDiskProtectOn.Checked = true;
      this.ctxMainDiskProtectOff.Checked = false;
      // The container is marked changed only when the flag really flips, so choosing On while
      // already on leaves the title alone.
      if (this.disk.D77.Protect == false)
      {
        this.disk.D77.Protect = true;
        this.disk.Update = true;
        this.SetTitle();
        if (this.status == Selected.ListDisk)
        {
          // Column 3 of a disk row shows the protection state.
          this.lstvMain.SelectedItems[0].SubItems[3].Text = "ON";
        }
      }
    }

    /// <summary>
    /// コンテキストメニューP-プロテクト
    /// N-オン
    /// </summary>
    private void ctxMainDiskProtectOn_Click(object sender, EventArgs e)
    {
      this.mnuMainDiskProtectOn_Click(sender, e);
    }

    /// <summary>
    /// D-メニュー
    /// P-プロテクト
    /// F-オフ
    /// </summary>
    private void mnuMainDiskProtectOff_Click(object sender, EventArgs e)
    {
      this.mnuMainDiskProtectOn.Checked = false;
      this.mnuMainDiskProtectOff.Checked = true;
      this.ctxMainDiskProtectOn.Checked = false;
      this.ctxMainDiskProtectOff.Checked = true;
      // Mirror of the On handler: flags flip and the change is recorded only when protection was
      // on.
      if (this.disk.D77.Protect == true)
      {
        this.disk.D77.Protect = false;
        this.disk.Update = true;
        this.SetTitle();
        if (this.status == Selected.ListDisk)
        {
          this.lstvMain.SelectedItems[0].SubItems[3].Text = "OFF";
        }
      }
    }

    /// <summary>
    /// コンテキストメニューP-プロテクト
    /// F-オフ
    /// </summary>
    private void ctxMainDiskProtectOff_Click(object sender, EventArgs e)
    {
      // The context-menu entry shares the menu handler.
      this.mnuMainDiskProtectOff_Click(sender, e);
    }

    /// <summary>
    /// D-メニュー U-アップ
    /// </summary>
    private void mnuMainDiskUp_Click(object sender, EventArgs e)
    {
      // Moving acts only when a disk image or a tape file is selected in the tree; the node's
      // index within its parent is the image or file number.
      if (this.status == Selected.TreeDisk)
      {
        this.DiskUp(this.treeMain.SelectedNode.Index);
      }
      else if (this.status == Selected.TreeTape)
      {
        this.TapeUp(this.treeMain.SelectedNode.Index);
      }
    }

    /// <summary>
    /// コンテキストメニュー U-アップ
    /// </summary>
    private void ctxMainDiskUp_Click(object sender, EventArgs e)
    {
      // The context-menu entry shares the menu handler.
      this.mnuMainDiskUp_Click(sender, e);
    }

    /// <summary>
    /// D-メニュー D-ダウン
    /// </summary>
    private void mnuMainDiskDown_Click(object sender, EventArgs e)
    {
      // Same selection rule as moving up.
      if (this.status == Selected.TreeDisk)
      {
        this.DiskDown(this.treeMain.SelectedNode.Index);
      }
      else if (this.status == Selected.TreeTape)
      {
        this.TapeDown(this.treeMain.SelectedNode.Index);
      }
      
    }

    /// <summary>
    /// コンテキストメニュー D-ダウン
    /// </summary>
    private void ctxMainDiskDown_Click(object sender, EventArgs e)
    {
      // The context-menu entry shares the menu handler.
      this.mnuMainDiskDown_Click(sender, e);
    }

    /// <summary>
    /// D管理の場合、D77インスタンスを変更
    /// </summary>
    private void DiskUp(int imageNo)
    {
      // The first image cannot move further up.
      if (imageNo == 0)
      {
        return;
      }
      // The image is moved by copying it into slot 0 of a scratch D77Base, deleting it, then
      // copying it back one place earlier. With imageNo = 2 the image is removed, old image 1
      // stays at 1, and the copy inserted at 1 pushes old image 1 to 2, swapping the two.
      D77Base temp = new D77Base();
      temp.DiskCopy(this.disk.D77, imageNo, 0);
      this.disk.D77.DelDisk(imageNo);
      this.disk.D77.DiskCopy(temp, 0, imageNo - 1);
      // Selection moves to the parent node first so the node about to be removed is not the
      // selected one.
      this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current]; // 削除するノードの選択を外す
      this.treeMain.Nodes[this.disk.Current].Nodes[imageNo].Remove();
      // CurrentImage is set to the new position before GetDiskNode is called, and the selection
      // below is taken from it.
      this.disk.D77.CurrentImage = imageNo - 1;
      this.treeMain.Nodes[this.disk.Current].Nodes.Insert(imageNo - 1, this.GetDiskNode());
      this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage];
      this.disk.Update = true;
      this.SetTitle();
    }

    /// <summary>
    /// D管理の場合、D77インスタンスを変更
    /// </summary>
    private void DiskDown(int imageNo)
    {
      // DiskInfo.Length is the image count, so the last image cannot move further down.
      if (imageNo == this.disk.D77.DiskInfo.Length - 1)
      {
        return;
      }
      // Same copy, delete, reinsert steps as DiskUp. With imageNo = 1, deleting leaves old image 2
      // at index 1, and inserting at 2 places the moved image after it.
      D77Base temp = new D77Base();
      temp.DiskCopy(this.disk.D77, imageNo, 0);
      this.disk.D77.DelDisk(imageNo);
      this.disk.D77.DiskCopy(temp, 0, imageNo + 1);
      this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current]; // 削除するノードの選択を外す
      this.treeMain.Nodes[this.disk.Current].Nodes[imageNo].Remove();
      // CurrentImage points at the new slot before GetDiskNode builds the replacement node.
      this.disk.D77.CurrentImage = imageNo + 1;
      this.treeMain.Nodes[this.disk.Current].Nodes.Insert(imageNo + 1, this.GetDiskNode());
      this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage];
      this.disk.Update = true;
      this.SetTitle();
    }

    /// <summary>
    /// T管理の場合、T77インスタンスを変更
    /// </summary>
    private void TapeUp(int fileNo)
    {
      // The first tape file cannot move further up.
      if (fileNo == 0)
      {
        return;
      }
      // The node's text and icon are saved before removal, because the tree node is rebuilt by
      // hand while T77.MoveUp reorders the tape data.
      string text = this.treeMain.SelectedNode.Text;
      int image = this.treeMain.SelectedNode.ImageIndex;
      this.disk.T77.MoveUp(fileNo);
      this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current]; // 削除するノードの選択を外す
      this.treeMain.Nodes[this.disk.Current].Nodes[fileNo].Remove();
      // The rebuilt node uses the saved icon for both normal and selected state.
      this.treeMain.Nodes[this.disk.Current].Nodes.Insert(fileNo - 1, new TreeNode(text, image, image));
      this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[fileNo - 1];
      this.disk.Update = true;
      this.SetTitle();
    }

    /// <summary>
    /// T管理の場合、T77インスタンスを変更
    /// </summary>
    private void TapeDown(int fileNo)
    {
      // Files().Length is the number of tape files, so the last one cannot move further down.
      if (fileNo == this.disk.T77.Files().Length - 1)
      {
        return;
      }
      string text = this.treeMain.SelectedNode.Text;
      int image = this.treeMain.SelectedNode.ImageIndex;
      // Tape data and tree node are moved separately, the same way as TapeUp but one place later.
      this.disk.T77.MoveDown(fileNo);
      this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current]; // 削除するノードの選択を外す
      this.treeMain.Nodes[this.disk.Current].Nodes[fileNo].Remove();
      this.treeMain.Nodes[this.disk.Current].Nodes.Insert(fileNo + 1, new TreeNode(text, image, image));
      this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[fileNo + 1];
      this.disk.Update = true;
      this.SetTitle();
    }

    /// <summary>
    /// Tools-メニュー
    /// T-編集
    /// </summary>
    private void mnuMainToolTextEditor_Click(object sender, EventArgs e)
    {
      // The file to edit comes from the list selection for disk and HDD files; a tape file is
      // identified by the tree node index or by the list row Tag. Other selections do nothing.
      if (this.status == Selected.ListFile || this.status == Selected.ListFiles)
      {
        this.OpenText(true);
      }
      else if (this.status == Selected.TreeTape)
      {
        this.OpenTapeText(this.treeMain.SelectedNode.Index);
      }
      else if (this.status == Selected.ListTape || this.status == Selected.ListTapes)
      {
        this.OpenTapeText((int)this.lstvMain.SelectedItems[0].Tag);
      }
      else if (this.status == Selected.ListHddFile || this.status == Selected.ListHddFiles)
      {
        this.OpenHddText(true);
      }
    }

    /// <summary>
    /// Tools-メニュー T-バイナリー
    /// </summary>
    private void mnuMainToolBinaryEditor_Click(object sender, EventArgs e)
    {
      // Only disk files and HDD files can be opened in the binary editor; other selections do
      // nothing.
      if (this.status == Selected.ListFile || this.status == Selected.ListFiles)
      {
        this.OpenBinary(true);
      }
      else if (this.status == Selected.ListHddFile || this.status == Selected.ListHddFiles)
      {
        this.OpenHddBinary(true);
      }
    }

    /// <summary>
    /// Tools-メニュー ディスクエディタ
    /// </summary>
    private void mnuMainToolDiskEditor_Click(object sender, EventArgs e)
    {
      // セクタ選択ダイアログ
      frmSelectSectorDialog dlg = new frmSelectSectorDialog();
      // When no external binary editor is configured the command stops here with an error, before
      // the sector dialog is shown.
      dlg.Disk = this.disk;
      string editor = Properties.Settings.Default.BinaryEditor;
      if (editor.Equals(""))
      {
        MessageBox.Show(D77Man.NoEditor, D77Man.BinaryDump, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        return;
      }
      // セクタの編集
      if (DialogResult.OK == dlg.ShowDialog(this))
      {
        int track = dlg.Track;
        int side = dlg.Side;
        int sector = dlg.Sector;
        // One sector is written to a temporary file, and the editor is started with that file's
        // quoted path followed by the configured extra parameters.
        string temp = Path.GetTempFileName();
        string parameter = string.Format("\"{0}\"", temp) + " " + Properties.Settings.Default.BinaryEditorParameter;
        try
        {
          if (this.disk.Type == Disk.DiskType.D77)
          {
            // The sector is read through a clone cast to D77Basic, while any write-back below goes
            // to the live image.
            byte[] b = ((D77Basic)this.disk.D77.Clone()).Diskin(track, side, sector);
            File.WriteAllBytes(temp, b);
            DateTime lastwrite = File.GetLastWriteTime(temp);
            // WaitForExit blocks the form until the external editor closes.
            Process proc = Process.Start(editor, parameter);
            proc.WaitForExit();
            // A change is detected only by the file's last-write time; if the editor did not save,
            // nothing is written back.
            if (!File.GetLastWriteTime(temp).Equals(lastwrite))
            {
              // The OverwriteEditor setting skips the confirmation and writes back at once.
              if (Properties.Settings.Default.OverwriteEditor ||
                MessageBox.Show(
                string.Format(D77Man.ConfirmOverwrite, this.Text),
                D77Man.BinaryDump,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
              {
                b = File.ReadAllBytes(temp);
                // Sector size is the MS-DOS volume's bytes-per-sector, otherwise 256. Resize cuts
                // longer data and pads shorter data with zeros, so a 300-byte saved file writes
                // its first 256 bytes.
                int sectorSize = this.disk.D77.OSType == OS.MSDOS ? ((D77Dos)this.disk.D77).VolumeInfo.BytesPerSector : 256;
                Array.Resize<byte>(ref b, sectorSize);
                this.disk.D77.Diskout(track, side, sector, b);
                // After the file list is rebuilt, status is set to TreeDisk briefly so
                // SetStatusInformation refreshes the disk summary, then restored and refreshed
                // again for the real selection.
                this.AddFileToList();
                Selected sel = this.status;
                this.status = Selected.TreeDisk;
                this.SetStatusInformation();
                this.status = sel;
                this.SetStatusInformation();
                this.disk.Update = true;
                this.SetTitle();
              }
            }
          }
          else if (this.disk.Type == Disk.DiskType.HDD)
          {
            // For HDD containers the sector is addressed only by the sector number from the
            // dialog; track and side are not used.
            byte[] b = ((HDFM)this.disk.DOS.Clone()).Diskin(sector);
            File.WriteAllBytes(temp, b);
            DateTime lastwrite = File.GetLastWriteTime(temp);
            Process proc = Process.Start(editor, parameter);
            proc.WaitForExit();
            if (!File.GetLastWriteTime(temp).Equals(lastwrite))
            {
              if (Properties.Settings.Default.OverwriteEditor ||
                MessageBox.Show(
                string.Format(D77Man.ConfirmOverwrite, this.Text),
                D77Man.BinaryDump,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
              {
                b = File.ReadAllBytes(temp);
                // Write-back is padded or cut to the partition's bytes-per-sector.
                Array.Resize<byte>(ref b, this.disk.DOS.VolumeInfo.BytesPerSector);
                this.disk.DOS.Diskout(sector, b);
                this.AddHddFileToList();
                // Same refresh as the D77 path, with TreePartition as the temporary status.
                Selected sel = this.status;
                this.status = Selected.TreePartition;
                this.SetStatusInformation();
                this.status = sel;
                this.SetStatusInformation();
                this.disk.Update = true;
                this.SetTitle();
              }
            }
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, D77Man.BinaryDump, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }
        finally
        {
          // The temporary file is deleted in every case, including after an exception.
          File.Delete(temp);
        }
      }
    }

    /// <summary>
    /// Disk-メニュー I-インポート、
    /// ツールバーDisk Ime インポート
    /// </summary>
    private void mnuMainImportDisk_Click(object sender, EventArgs e)
    {
      // ディスクインポートダイアログの生成
      if (this.diskImportDlg == null || this.diskImportDlg.IsDisposed)
      {
        // The import dialog is kept between calls and rebuilt only when missing or disposed.
        this.diskImportDlg = new frmDiskImportDialog();
      }
      // ダイアログの設定
      OpenFileDialog dlg = new OpenFileDialog();
      dlg.InitialDirectory = Properties.Settings.Default.DiskInOutPath;
      string solidFilter = "dos solid images (*.bin;*.hdm)|*.bin;*.hdm";
      string cocoFilter = "coco os-9/flex disks (*.dsk;*.os9)|*.dsk;*.os9";
      // Filter order: D77 images, solid DOS images, CoCo OS-9/FLEX disks, then all files.
      dlg.Filter = string.Format("d77 files (*.d77)|*.d77|{0}|{1}|{2}(*.*)|*.*",
        solidFilter, cocoFilter, D77Man.AllFiles);
      if (dlg.ShowDialog() == DialogResult.OK)
      {
        // The chosen folder becomes the starting folder next time.
        Properties.Settings.Default["DiskInOutPath"] = Path.GetDirectoryName(dlg.FileName);
        // The lowercased extension picks the importer; any extension other than the solid and CoCo
        // ones is read as a D77 image.
        string ext = Path.GetExtension(dlg.FileName).ToLower();
        // ソリッドイメージからのインポート
        if (ext.Equals(".bin") || ext.Equals(".hdm"))
        {
          this.SolidDosImport(dlg.FileName);
        }
        // CoCoDisk形式からのインポート
        else if (ext.Equals(".dsk") || ext.Equals(".os9"))
        {
          this.CoCoImport(dlg.FileName);
        }
        else
          try
          {
            // The source D77 is opened and handed to the dialog together with the target
            // container.
            D77Basic inD77 = new D77Basic(dlg.FileName);
            // DiskImportへD77のインスタンスを設定
            this.diskImportDlg.inD77 = inD77;
            this.diskImportDlg.outD77 = this.disk.D77;
            // クリックしたノードの位置にD77イメージを挿入
            int imageNo = 0;
            // With the container node or an empty list selected, the new image is appended after
            // the last one; otherwise it goes at the current image's position.
            if (this.status == Selected.TreeD77 || this.status == Selected.ListNoDisk)
            {
              imageNo = this.disk.D77.DiskInfo.Length;
            }
            else
            {
              imageNo = this.disk.D77.CurrentImage;
            }
            this.diskImportDlg.imageNo = imageNo;
            if (DialogResult.OK == this.diskImportDlg.ShowDialog())
            {
              // ツリーにディスクを追加
              this.AddDiskToTree(this.disk.Current, imageNo);
              // Focus returns to the tree after the node has been added.
              this.treeMain.Select();
              this.disk.Update = true;
              this.SetTitle();
            }
          }
          catch (Exception ex)
          {
            MessageBox.Show(
              ex.Message, D77Man.ImportDisk,
              MessageBoxButtons.OK,
              MessageBoxIcon.Error,
              MessageBoxDefaultButton.Button1);
          }
      }
    }

    /// <summary>
    /// Toolbar import button, forwarding to the menu handler.
    /// </summary>
    private void tlsMainDiskImport_Click(object sender, EventArgs e)
    {
      this.mnuMainImportDisk_Click(sender, e);
    }

    /// <summary>
    /// ソリッドイメージからのインポート
    /// </summary>
    private void SolidDosImport(string fileName)
    {
      try
      {
        // D77に空き容量を確保
        int imageNo = 0;
        // Same slot rule as the D77 import: append, or insert at the current image.
        if (this.status == Selected.TreeD77 || this.status == Selected.ListNoDisk)
        {
          imageNo = this.disk.D77.DiskInfo.Length;
        }
        else
        {
          imageNo = this.disk.D77.CurrentImage;
        }
        // ソリッドイメージの読み込み
        byte[] buf = File.ReadAllBytes(fileName);
        // Files shorter than 655360 bytes are rejected before any header field is read.
        if (buf.Length < 655360)
        {
          throw new D77Exception(string.Format(D77Msg.BadFileFormat, fileName));
        }
        // Geometry is read little-endian from boot-sector fields: bytes 11-12 hold bytes per
        // sector, 19-20 total sectors, 21 the media descriptor, and 24-25 sectors per track. For
        // example buf[11] = 0x00 and buf[12] = 0x02 give 512.
        int BytesPerSector = (buf[12] << 8) + buf[11];
        int SectorsPerDisk = (buf[20] << 8) + buf[19];
        int media = buf[21];
        int SectorsPerTrack = (buf[25] << 8) + buf[24];
        // The file must hold every sector the header declares.
        if (buf.Length < BytesPerSector * SectorsPerDisk)
        {
          throw new D77Exception(string.Format(D77Msg.BadFileFormat, fileName));
        }
        // Only four media bytes are accepted, and each must come with its exact sector size,
        // sector count and sectors-per-track; the matching type code is passed to AddDisk. Any
        // other media byte or mismatch raises BadFileFormat.
        switch (media)
        {
          case 0xF0:
            if (BytesPerSector != 512 || SectorsPerDisk != 2880 || SectorsPerTrack != 18)
            {
              throw new D77Exception(string.Format(D77Msg.BadFileFormat, fileName));
            }
            this.disk.D77.AddDisk("MS-DOS", 0x22, imageNo);
            break;
          case 0xF9:
            if (BytesPerSector != 512 || SectorsPerDisk != 1440 || SectorsPerTrack != 9)
            {
              throw new D77Exception(string.Format(D77Msg.BadFileFormat, fileName));
            }
            this.disk.D77.AddDisk("MS-DOS", 0x12, imageNo);
            break;
          case 0xFB:
            if (BytesPerSector != 512 || SectorsPerDisk != 1280 || SectorsPerTrack != 8)
            {
              throw new D77Exception(string.Format(D77Msg.BadFileFormat, fileName));
            }
            this.disk.D77.AddDisk("MS-DOS", 0x11, imageNo);
            break;
          case 0xFE:
            if (BytesPerSector != 1024 || SectorsPerDisk != 1232 || SectorsPerTrack != 8)
            {
              throw new D77Exception(string.Format(D77Msg.BadFileFormat, fileName));
            }
            this.disk.D77.AddDisk("MS-DOS", 0x21, imageNo);
            break;
          default:
            throw new D77Exception(string.Format(D77Msg.BadFileFormat, fileName));

        }
        // The new image is made current before the cast so the writes below go to it.
        this.disk.D77.CurrentImage = imageNo;
        D77Dos d77 = (D77Dos)this.disk.D77;
        byte[] data = new byte[BytesPerSector];
        int track = 0;
        int head = 0;
        int sector = 1;
        // Linear sectors are mapped to track, head and sector: sector runs 1..SectorsPerTrack,
        // then head 0..1, then the next track. With 9 sectors per track, index 9 goes to track 0
        // head 1 sector 1 and index 18 to track 1 head 0 sector 1.
        for (int sectorIndex = 0; sectorIndex < SectorsPerDisk; sectorIndex++)
        {
          // One sector-sized buffer is reused, filled from the file slice at sectorIndex *
          // BytesPerSector.
          Buffer.BlockCopy(buf, sectorIndex*BytesPerSector, data, 0, BytesPerSector);
          d77.Diskout(track, head, sector, data);
          if (++sector > SectorsPerTrack)
          {
            if (++head > 1)
            {
              track++;
              head = 0;
            }
            sector = 1;
          }
        }
        // ボリューム名があれば、それをディスク名に設定(上書き)
        D77Dos.DosInfo info = d77.VolumeInfo;
        // A non-empty volume label replaces the disk name given to AddDisk.
        if (!info.VolumeName.Equals(""))
        {
          d77.DiskName = info.VolumeName;
        }
        this.disk.D77.CurrentImage = imageNo;
        // ディスクツリー＆ファイルリストを更新
        this.treeMain.Nodes[this.disk.Current].Nodes.Insert(this.disk.D77.CurrentImage, this.GetDiskNode());
        // The new node is selected and the tree gets focus.
        this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage];
        this.treeMain.Select();
        // タイトル表示
        this.disk.Update = true;
        this.SetTitle();
      }
      catch (Exception ex)
      {
        // Any failure, including the format checks above, is reported as an import error.
        MessageBox.Show(
          ex.Message, D77Man.ImportDisk,
          MessageBoxButtons.OK,
          MessageBoxIcon.Error,
          MessageBoxDefaultButton.Button1);
      }
    }

    /// <summary>
    /// CoCoOs9Osからのインポート
    /// </summary>
    private void CoCoImport(string fileName)
    {
      try
      {
        // D77に空き容量を確保
        int imageNo = 0;
        // Same slot rule as the other importers.
        if (this.status == Selected.TreeD77 || this.status == Selected.ListNoDisk)
        {
          imageNo = this.disk.D77.DiskInfo.Length;
        }
        else
        {
          imageNo = this.disk.D77.CurrentImage;
        }

        // CoCoOs9クラスからCoCoOs9を取得
        CoCoOs9 coCoOs9 = new CoCoOs9(fileName);
        // The OS reported by the CoCo reader picks the branch; types other than OS-9 and FLEX
        // raise DeviceIOError.
        switch (coCoOs9.OSType)
        {
          case OS.OS9:
            // The image is added, made current, and formatted with the source disk name before
            // files are copied into it.
            this.disk.D77.AddDisk(coCoOs9.VolumeInfo.DiskName, (int)OS.OS9, imageNo);
            D77Os9 d7Os9 = (D77Os9)this.disk.D77;
            d7Os9.CurrentImage = imageNo;
            d7Os9.Format(coCoOs9.VolumeInfo.DiskName);
            foreach (CoCoOs9.FileInfo info in coCoOs9.Dir())
            {
              // The root "/" is skipped, since formatting has already created it.
              if (!(info.Path + info.FileName).Equals("/"))
              {
                // Attribute bit 0x80 marks a directory, which is created instead of copied; both
                // kinds get the source attributes and date.
                if ((info.Attribute & 0x80) != 0)
                {
                  // ディレクトリ
                  d7Os9.MakDir(info.Path + info.FileName);
                  d7Os9.Attr(info.Path + info.FileName, info.Attribute);
                  UpdateDate(d7Os9, info);
                }
                else
                {
                  // バイナリファイルのコピー
                  byte[] ba = coCoOs9.ReadBinary(info.Path + info.FileName);
                  d7Os9.WriteBinary(info.Path + info.FileName, ba);
                  d7Os9.Attr(info.Path + info.FileName, info.Attribute);
                  UpdateDate(d7Os9, info);
                }
              }
            }
            break;
          case OS.FLEX:
            // The FLEX reader is the same object cast to CoCoFlex.
            CoCoFlex cocoFlex = (CoCoFlex)coCoOs9;
            this.disk.D77.AddDisk(cocoFlex.VolumeInfo.VolumeName, 0, imageNo);
            D77Flex d7Flex = (D77Flex)this.disk.D77;
            d7Flex.CurrentImage = imageNo;
            // The target is formatted with the source volume name and number.
            d7Flex.Format(cocoFlex.VolumeInfo.VolumeName, cocoFlex.VolumeInfo.VolumeNo);
            foreach (CoCoFlex.FileInfo info in cocoFlex.Cat())
            {
              // ファイル名
              byte[] ba = cocoFlex.ReadBinary(info.FileName);
              d7Flex.WriteBinary(info.FileName, ba);
              // ファイルステータス
              D77Flex.FileInfo fi = d7Flex.Cat(info.FileName)[0];
              // The new file's directory entry is found through Cat, its sector read, and fields
              // at fixed offsets from dirPosition set from the source: protection, random-file
              // flag, then month, day and year. The sector is then written back.
              ba = d7Flex.Diskin(fi.dirTrack, fi.dirSide, fi.dirSector);
              ba[fi.dirPosition + 11] = info.Protect;
              ba[fi.dirPosition + 19] = info.RandomFile;
              ba[fi.dirPosition + 21] = info.Month;
              ba[fi.dirPosition + 22] = info.Day;
              ba[fi.dirPosition + 23] = info.Year;
              d7Flex.Diskout(fi.dirTrack, fi.dirSide, fi.dirSector, ba);
            }
            break;
          default:
            throw new D77Exception(D77Msg.DeviceIOError);
        }
        // CurrentImage is set again to the new slot before the tree node is built.
        this.disk.D77.CurrentImage = imageNo;
        // ディスクツリー＆ファイルリストを更新
        this.treeMain.Nodes[this.disk.Current].Nodes.Insert(this.disk.D77.CurrentImage, this.GetDiskNode());
        this.treeMain.SelectedNode = this.treeMain.Nodes[this.disk.Current].Nodes[this.disk.D77.CurrentImage];
        this.treeMain.Select();
        // タイトル表示
        this.disk.Update = true;
        this.SetTitle();
      }
      catch (Exception ex)
      {
        // Failures here use the CoCo import title.
        MessageBox.Show(
          ex.Message, D77Man.ImportCoco,
          MessageBoxButtons.OK,
          MessageBoxIcon.Error,
          MessageBoxDefaultButton.Button1);
      }
    }

    /// <summary>
    /// CoCoファイルの日時をOS9ファイルに反映
    /// </summary>
    private void UpdateDate(D77Os9 os9, CoCoOs9.FileInfo info)
    {
      // The file's descriptor sector number is converted to a position, 32 per track and 16 per
      // side: FdSector = 50 gives track 50 / 32 + 1 = 2, head (50 & 16) / 16 = 1, sector (50 & 15)
      // + 1 = 3.
      D77Os9.FileInfo[] fi = os9.Dir(info.Path + info.FileName);
      int trackNo = fi[0].FdSector / 32 + 1;
      int headNo = (fi[0].FdSector & 16) / 16;
      int sectorNo = (fi[0].FdSector & 15) + 1;
      byte[] ba = os9.Diskin(trackNo, headNo, sectorNo);
      // Five two-digit fields are cut from UpdateDate at character positions 2, 5, 8, 11 and 14,
      // which fits a four-digit year followed by separated two-digit fields, and stored in
      // descriptor bytes 3-7. A non-numeric field makes byte.Parse throw, which CoCoImport
      // reports.
      ba[3] = byte.Parse(info.UpdateDate.Substring(2, 2));
      ba[4] = byte.Parse(info.UpdateDate.Substring(5, 2));
      ba[5] = byte.Parse(info.UpdateDate.Substring(8, 2));
      ba[6] = byte.Parse(info.UpdateDate.Substring(11, 2));
      ba[7] = byte.Parse(info.UpdateDate.Substring(14, 2));
      os9.Diskout(trackNo, headNo, sectorNo, ba);
    }
    
    /// <summary>
    /// Opens host files chosen by the user and imports them into the active D77, T77 or HDD
    /// container.
    /// </summary>
    private void mnuMainImportFile_Click(object sender, EventArgs e)
    {
      // 不明・未フォーマットのディスクにはインポートできない
      if (this.disk.Type == Disk.DiskType.D77)
      {
        // D77 images with an unknown or unformatted OS cannot take files, so the command stops
        // with an error.
        if (this.disk.D77.OSType == OS.UNKNOWN ||
          this.disk.D77.OSType == OS.UNFORMAT)
        {
          MessageBox.Show(
            D77Msg.DeviceIOError,
            D77Man.ImportFiles,
            MessageBoxButtons.OK,
            MessageBoxIcon.Error,
            MessageBoxDefaultButton.Button1);
          return;
        }
      }
      OpenFileDialog dlg = new OpenFileDialog();
      dlg.InitialDirectory = Properties.Settings.Default.FileInOutPath;
      // Several files can be picked and are imported together.
      dlg.Multiselect = true;
      // ダイアログを表示してファイル名が指定されていれば
      if (dlg.ShowDialog() == DialogResult.OK)
      {
        // The remembered folder is taken from the first selected file.
        Properties.Settings.Default["FileInOutPath"] = Path.GetDirectoryName(dlg.FileName);
        // The container type picks the importer; other types do nothing.
        if (this.disk.Type == Disk.DiskType.D77)
        {
          this.FileImport(dlg.FileNames);
        }
        else if (this.disk.Type == Disk.DiskType.T77)
        {
          this.TapeImport(dlg.FileNames);
        }
        else if (this.disk.Type == Disk.DiskType.HDD)
        {
          this.HDDFileImport(dlg.FileNames);
        }
      }
    }

    /// <summary>
    /// Toolbar import button, forwarding to the menu handler.
    /// </summary>
    private void tlsMainFileImport_Click(object sender, EventArgs e)
    {
      this.mnuMainImportFile_Click(sender, e);
    }
    #endregion
  }
}
