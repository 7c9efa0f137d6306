using System;
using System.Windows.Forms;

using D77Library;
using DOSLibrary;

namespace D77Manager
{
    /// <summary>
    /// Main form
    /// </summary>
    public partial class frmMain : Form
    {
        #region Private methods

        /// <summary> Set on a form title.</summary>
        private void SetTitle()
        {
            string strTitle = string.Format("{0} - D77Man", disk.FilePath);

            // Updated
            if (disk.Update) strTitle += D77Man.Updated;
            // D77Man.Updated is appended only while disk.Update is set, so the title changes when
            // unsaved edits exist.
            Text = strTitle;
        }

        /// <summary> Set a message of the status bar.</summary>
        private void SetStatusInformation()
        {
			// These start at zero because several branches never assign them but they are still
			// formatted. FLEX leaves intClusters at 0, and an unformatted disk leaves
			// intFreeClusters at 0. Every "+=" loop below also relies on the zero start.
			int intClusters = 0;
			int intUseClusters = 0;
			int intFreeClusters = 0;
			string strFreeBytes = "";
			// This four-placeholder layout is reset on every call. The unformatted branch swaps in
			// a two-placeholder version.
			string diskFormat = "{0} [{1}] {2} {3}";
			string strCurrentDir = "";

			// Format for file
			string fileFormat1 = "{0}  {1}{2}";
			// The layout is the file count, the D77Man.Files2 word, the size, and then the unit
			// text passed as {2}.
			string fileFormat2 = "{0} " + D77Man.Files2 + " {1}{2}";

            // Each case writes only the status labels it owns. The file-level cases (ListFile,
            // ListFiles, ListNoFile and the HDD file cases) never set stsMainDiskInfo, so it keeps
            // whatever the last tree or container selection wrote.
            switch (status)
            {
				// Selected a tree or a list(D77)
                case Selected.TreeD77:
                case Selected.ListNoDisk:
				case Selected.TreeT77:
                case Selected.ListNoTape:
				case Selected.TreeHdd:
				case Selected.ListNoPartition:
                    // Anything that is neither D77 nor T77 is treated as a hard disk image, and
                    // disk.DOS is read without a further check.
                    if (disk.Type == Disk.DiskType.D77)
                    {
                        // D77
                        stsMainDiskInfo.Text = string.Format("{0} ({1} {2})",
                            System.IO.Path.GetFileName(disk.FilePath),
                            // get a count of disks
                            disk.D77.DiskInfo.Length,
                            (disk.D77.DiskInfo.Length < 2) ? D77Man.Disk : D77Man.Disks);

                    }
					else if (disk.Type == Disk.DiskType.T77)
                    {
                        // T77
                        stsMainDiskInfo.Text = GetT77DiskInfoText();
                    }
					else
					{
						// Partition
						stsMainDiskInfo.Text = string.Format("{0} ({1} {2})",
							System.IO.Path.GetFileName(disk.FilePath),
							// get a count of disks
							disk.DOS.PartitionTable.Length,
							(disk.DOS.PartitionTable.Length < 2) ? D77Man.Partition : D77Man.Partitions);

					}
                    // At container level no directory or file is current, so both labels are
                    // cleared.
                    stsMainDirectoryInfo.Text = stsMainFileInfo.Text = "";
                    break;

                // Selected a tree or a list(Disk)
                case Selected.TreeDisk:
                case Selected.ListDisk:
                    // Only the OS types listed below get free-space figures. Any other type falls
                    // through to the short unformatted layout.
                    switch (disk.D77.OSType)
                    {
                        // N60
                        case OS.FBASIC:
                            // Get a total of clusters
                            intClusters = disk.D77.TotalClusters;

                            // Get a used count of fBASIC file
                            intUseClusters = CommonCode.GetFbasicUsedClusters(disk.D77);

                            // Get a free count
                            intFreeClusters = intClusters - intUseClusters;

                            // Free bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of free clusters
                                (intFreeClusters < 2) ? D77Man.FreeCluster : D77Man.FreeClusters,
                                // get free bytes
                                CommonCode.ConvertUnit (intFreeClusters * disk.D77.SectorsPerCluster * 256));
                            break;

                        // OS-9
                        case OS.OS9:
                            // Get the os-9 disk
                            D77Os9 os9 = (D77Os9)disk.D77;

                            // Get a total of sectors
                            intClusters = os9.VolumeInfo.Sectors;

                            // Get a used count of a file
                            intUseClusters = CommonCode.GetOs9UsedSectors(os9);

                            // Get a free count
                            intFreeClusters = intClusters - intUseClusters;

                            // Free bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of free clusters
                                (intFreeClusters < 2) ? D77Man.FreeSector : D77Man.FreeSectors,
                                // get free bytes
                                CommonCode.ConvertUnit (intFreeClusters * 256));

                            // Set a tool bar for OS-9
                            strCurrentDir = os9cd;
                            break;

						// CP/M
						case OS.CPM:
							// Get the cpm disk
							D77Cpm cpm = (D77Cpm)disk.D77;

							// Get a used count of a file
							foreach (D77Cpm.FileInfo fInfo in cpm.Dir())
							{
								// Used space is the total length of every directory entry's
								// cluster list. The free count then also subtracts 2 clusters when
								// FormatType is 0x20 and 1 otherwise. A negative result is not
								// clamped.
								intUseClusters += fInfo.ClusterList.Length;
							}

							// Get a free count
							intFreeClusters = cpm.TotalClusters - intUseClusters - ((cpm.FormatType == 0x20) ? 2 : 1);

							// Free bytes
							strFreeBytes = string.Format(" {0} ({1})",
								// get a count of free clusters
								(intFreeClusters < 2) ? D77Man.FreeCluster : D77Man.FreeClusters,
								// get free bytes
								CommonCode.ConvertUnit (intFreeClusters * cpm.SectorsPerCluster * 256));
							break;

                        // FLEX
                        case OS.FLEX:
                            // Get the flex disk
                            D77Flex flex = (D77Flex)disk.D77;

                            // Get a free count
                            intFreeClusters = flex.VolumeInfo.EmptySectors;

                            // Free bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of free sectors
                                (intFreeClusters < 2) ? D77Man.FreeSector : D77Man.FreeSectors,
                                // get free bytes
                                CommonCode.ConvertUnit(intFreeClusters * 256));
                            break;

                        // HuDisk
                        case OS.MSDOS:
                            // Get the dos disk
                            D77Dos dosDisk = (D77Dos)disk.D77;

                            // Get a total of clusters
                            intClusters = dosDisk.VolumeInfo.TotalClusters;

                            // Get a used count of a file
                            foreach (D77Dos.FileInfo fInfo in dosDisk.Dir())
                            {
                                // Besides the clusters used by files, 2 more are taken off the
                                // total before the free count is shown. The partition case below
                                // applies the same rule.
                                intUseClusters += fInfo.Clusters.Length;
                            }

                            // Get a free count
                            intFreeClusters = intClusters - intUseClusters - 2;

                            // Free bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of free sectors
                                (intFreeClusters < 2) ? D77Man.FreeCluster : D77Man.FreeClusters,
                                // get free bytes
                                CommonCode.ConvertUnit (intFreeClusters * dosDisk.VolumeInfo.SectorsPerCluster * dosDisk.VolumeInfo.BytesPerSector));

                            // Set a tool bar for HuDisk
                            strCurrentDir = doscd;
                            break;

						// Not a formatted
						default:
							// Without the {2} and {3} placeholders, the zero free count and the
							// empty strFreeBytes are still passed but never shown. string.Format
							// ignores unused arguments.
							diskFormat = "{0} [{1}]";
							break;
                    }

                    // Disk information format
                    stsMainDiskInfo.Text = string.Format(diskFormat,
                        // Display a disk name
                        disk.D77.DiskName,
                        // Format type
                        CommonCode.GetFormatType (disk.D77.OSType),
                        intFreeClusters.ToString ("#,##0"),
                        strFreeBytes);
                    // Only OS-9 and HuDisk set a current directory. For every other format this
                    // clears the label.
                    stsMainDirectoryInfo.Text = strCurrentDir;
                    

                    // No select a file
                    if (lstvMain.SelectedItems.Count == 0) stsMainFileInfo.Text = ""; 
                    // The file label is cleared only when nothing is selected, so an existing file
                    // line survives a disk-level refresh.
                    break;

				// Selected a tree(T77)
                case Selected.TreeTape:
                    stsMainDiskInfo.Text = GetT77DiskInfoText();
                    stsMainDirectoryInfo.Text = "";
                    // The selected node's Index is used directly as an index into T77.Files(), so
                    // the tape's tree children must stay in the same order as Files().
                    stsMainFileInfo.Text = string.Format ("{0} {1} {2}",
                        // file name
                        treeMain.SelectedNode.Text,
                        // size
                        disk.T77.Files()[treeMain.SelectedNode.Index].Size.ToString("#,##0"),
                        D77Man.Bytes);
                    break;

				// Selected a tree or a list(Partition)
				case Selected.TreePartition:
				case Selected.ListPartition:
					// Get the dos disk
					HDFM hdfm = disk.DOS;

					// Get a total of clusters
					intClusters = hdfm.VolumeInfo.TotalClusters;

					// Get a used count of a file
					foreach (FileInfo fInfo in hdfm.Dir("\\*.*", -1, true))
					{
						// Every entry returned by this Dir call is counted. The free count then
						// drops 2 more clusters, as for HuDisk disks.
						intUseClusters += fInfo.Clusters.Length;
					}

					// Get a free count
					intFreeClusters = intClusters - intUseClusters - 2;

					// Free bytes
					strFreeBytes = string.Format(" {0} ({1})",
						// get a count of free sectors
						(intFreeClusters < 2) ? D77Man.FreeCluster : D77Man.FreeClusters,
						// get free bytes
						CommonCode.ConvertUnit(intFreeClusters * hdfm.VolumeInfo.SectorsPerCluster * hdfm.VolumeInfo.BytesPerSector));

					// Set a tool bar for HuDisk
					strCurrentDir = doscd;

					// Disk information format
					stsMainDiskInfo.Text = string.Format(diskFormat,
						// Display a disk name
						disk.DOS.PartitionName,
						// Format type
						disk.DOS.FormatName,
						intFreeClusters.ToString("#,##0"),
						strFreeBytes);
					stsMainDirectoryInfo.Text = strCurrentDir;

					// No select a file
					if (lstvMain.SelectedItems.Count == 0) stsMainFileInfo.Text = "";
					break;

                // Selected a list(file) 
                case Selected.ListFile:
                    switch (disk.D77.OSType)
                    {
                        // N60
                        case OS.FBASIC:
                            // Directory rows are skipped. For them intClusters stays 0 and
                            // strFreeBytes stays empty, so the file line shows the name and "0"
                            // with no unit.
                            if (!lstvMain.SelectedItems[0].SubItems[1].Text.Equals(D77Man.Directory))
                            {
                                // This parse uses the default integer style, so column 3 must hold
                                // plain digits here. A thousands separator would throw
                                // FormatException. CP/M and FLEX rows below have the same
                                // requirement.
                                intClusters = int.Parse(lstvMain.SelectedItems[0].SubItems[3].Text);

                                strFreeBytes = string.Format(" {0} ({1})",
                                    // get a count of used clusters
                                    (intClusters < 2) ? D77Man.Cluster : D77Man.Clusters,
                                    // get used bytes
                                    CommonCode.ConvertUnit (intClusters * disk.D77.SectorsPerCluster * 256));
                            }
                            break;

                        // OS-9
                        case OS.OS9:
                            // Set a tool bar for OS-9
                            strCurrentDir = os9cd;

                            // Get a count of sectors
                            intClusters = int.Parse(lstvMain.SelectedItems[0].SubItems[3].Text, System.Globalization.NumberStyles.AllowThousands);

                            // Used bytes are the sector count × 256. For example, 12 sectors →
                            // 3,072 bytes.
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of used sectors
                                (intClusters < 2) ? D77Man.Sector : D77Man.Sectors,
                                // get used bytes
                                CommonCode.ConvertUnit (intClusters * 256));
                            break;

						// CP/M
						case OS.CPM:
							// Get the disk
							D77Cpm cpm = (D77Cpm)disk.D77;

							// Get a count of clusters
							intClusters = int.Parse(lstvMain.SelectedItems[0].SubItems[3].Text);

							// Used bytes
							strFreeBytes = string.Format(" {0} ({1})",
								// get a count of used clusters
								(intClusters < 2) ? D77Man.Cluster : D77Man.Clusters,
								// get used bytes
								CommonCode.ConvertUnit(intClusters * cpm.SectorsPerCluster * 256));
							break;
                        
                        // FLEX
                        case OS.FLEX:
                            // Get a count of sectors
                            intClusters = int.Parse(lstvMain.SelectedItems[0].SubItems[3].Text, System.Globalization.NumberStyles.AllowThousands);

                            // Used bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of used sectors
                                (intClusters < 2) ? D77Man.Sector : D77Man.Sectors,
                                // get used bytes
                                CommonCode.ConvertUnit(intClusters * 252));
                            // FLEX file sizes use 252 bytes per sector, while the FLEX free space
                            // above uses 256. For example, 10 sectors → 2,520 bytes here.
                            break;

                        // HuDisk
                        case OS.MSDOS:
                            // Set a tool bar for HuDisk
                            strCurrentDir = doscd;

                            // Get a count of clusters
                            intClusters = int.Parse(lstvMain.SelectedItems[0].SubItems[3].Text, System.Globalization.NumberStyles.AllowThousands);

                            D77Dos dosDisk = (D77Dos)disk.D77;

                            // Bytes are clusters × sectors per cluster × bytes per sector, all in
                            // int. For example, 5 × 2 × 256 = 2,560.
                            int intBytes = intClusters * dosDisk.VolumeInfo.SectorsPerCluster * dosDisk.VolumeInfo.BytesPerSector;

                            // Used bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of used clusters
                                (intClusters < 2) ? D77Man.Cluster : D77Man.Clusters,
                                // get used bytes
                                CommonCode.ConvertUnit(intBytes));
                            break;
                    }

                    // Set the current directory
                    stsMainDirectoryInfo.Text = strCurrentDir;

                    // File information format
                    stsMainFileInfo.Text = string.Format (fileFormat1,
                        // Display a file name
                        lstvMain.SelectedItems[0].Text,
                        // get a count of clusters
                        intClusters.ToString ("#,##0"),
                        // used bytes
                        strFreeBytes);
                    // SelectedItems[0] requires at least one selected row when status is ListFile.
                    // For an OS type with no case above, this shows the name with "0" and no unit.
                    break;

				// Selected a list(multi file)
                case Selected.ListFiles:
                    switch (disk.D77.OSType)
                    {
                        // N60
                        case OS.FBASIC:
                            // Get a total of clusters
                            foreach (ListViewItem lvi in lstvMain.SelectedItems)
                            {
                                // FBASIC drops directory rows by their type text. OS-9 and HuDisk
                                // drop rows whose ImageIndex is 7. CP/M and FLEX count every
                                // selected row.
                                if (!lvi.SubItems[1].Text.Equals(D77Man.Directory)) intUseClusters += int.Parse(lvi.SubItems[3].Text);
                            }
                            // Copying the sum into intClusters lets the singular/plural test look
                            // at the whole selection. For example, two files of 1 and 0 clusters
                            // together give 1 and so read as singular.
                            intClusters = intUseClusters; 

                            // Used bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of used clusters
                                (intClusters < 2) ? D77Man.Cluster : D77Man.Clusters,
                                // get used bytes
                                CommonCode.ConvertUnit(intUseClusters * disk.D77.SectorsPerCluster * 256));

                            break;

                        // OS-9
                        case OS.OS9:
                            // Set a tool bar for OS-9
                            strCurrentDir = os9cd;

                            // Get a total of sectors
                            foreach (ListViewItem lvi in lstvMain.SelectedItems)
                            {
                                // Rows with ImageIndex 7 add nothing to the sector total, but they
                                // still count toward SelectedItems.Count in the file count.
                                if (lvi.ImageIndex != 7) intUseClusters += int.Parse(lvi.SubItems[3].Text, System.Globalization.NumberStyles.AllowThousands);
                            }
                            intClusters = intUseClusters;

                            // Used bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of used sectors
                                (intClusters < 2) ? D77Man.Sector : D77Man.Sectors,
                                // get used bytes
                                CommonCode.ConvertUnit(intUseClusters * 256));

                            break;

						// CP/M
						case OS.CPM:
							// Get the disk
							D77Cpm cpm = (D77Cpm)disk.D77;

							// Get a total of clusters
							foreach (ListViewItem lvi in lstvMain.SelectedItems)
							{
								intUseClusters += int.Parse(lvi.SubItems[3].Text);
							}
                            intClusters = intUseClusters;

							// Used bytes
							strFreeBytes = string.Format(" {0} ({1})",
								// get a count of used clusters
								(intClusters < 2) ? D77Man.Cluster : D77Man.Clusters,
								// get used bytes
								CommonCode.ConvertUnit(intClusters * cpm.SectorsPerCluster * 256));
							break;

                        // FLEX
                        case OS.FLEX:
                            // Get a total of sectors
                            foreach (ListViewItem lvi in lstvMain.SelectedItems)
                            {
                                intUseClusters += int.Parse(lvi.SubItems[3].Text);
                            }
                            intClusters = intUseClusters;

                            // Used bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of used sectors
                                (intClusters < 2) ? D77Man.Sector : D77Man.Sectors,
                                // get used bytes
                                CommonCode.ConvertUnit(intClusters * 252));
                            break;

                        // HuDisk
                        case OS.MSDOS:
                            // Set a tool bar for HuDisk
                            strCurrentDir = doscd;

                            // Get disk information
                            D77Dos dosDisk = (D77Dos)disk.D77;

                            // Get a total of clusters
                            foreach (ListViewItem lvi in lstvMain.SelectedItems)
                            {
                                if (lvi.ImageIndex != 7) intUseClusters += int.Parse(lvi.SubItems[3].Text, System.Globalization.NumberStyles.AllowThousands);
                            }
                            intClusters = intUseClusters;

                            int intBytes = intClusters * dosDisk.VolumeInfo.SectorsPerCluster * dosDisk.VolumeInfo.BytesPerSector;

                            // Used bytes
                            strFreeBytes = string.Format(" {0} ({1})",
                                // get a count of used clusters
                                (intClusters < 2) ? D77Man.Cluster : D77Man.Clusters,
                                // get used bytes
                                CommonCode.ConvertUnit(intBytes));
                            break;
                    }

                    // Set the current directory
                    stsMainDirectoryInfo.Text = strCurrentDir;

                    // File information format
                    stsMainFileInfo.Text = string.Format (fileFormat2,
                        // get a count of files
                        lstvMain.SelectedItems.Count,
                        // get a count of clusters
                        intUseClusters.ToString ("#,##0"),
                        // used bytes
                        strFreeBytes);
                    break;

				// Not selected a list(file)
				case Selected.ListNoFile:
					// Check a format type
                    switch (disk.D77.OSType)
                    {
						// OS-9
                        case OS.OS9:
                            // Set a tool bar for OS-9
                            strCurrentDir = os9cd;
                            // Only OS-9 and HuDisk keep a current directory. Other formats get an
                            // empty directory label.
                            break;

						// HuDisk
                        case OS.MSDOS:
                            // Set a tool bar for HuDisk
                            strCurrentDir = doscd;
                            break;
                    }

                    // Set the current directory
                    stsMainDirectoryInfo.Text = strCurrentDir;
					// With no file selected, the previous file line must not linger.
					stsMainFileInfo.Text = "";
					break;

				// Selected a list(T77)
				case Selected.ListTape:
                    stsMainDiskInfo.Text = GetT77DiskInfoText();
                    stsMainDirectoryInfo.Text = "";
                    // Column 4 text is shown exactly as the list formatted it, with no re-parsing.
                    stsMainFileInfo.Text = string.Format ("{0} {1} {2}",
                        // file name
                        lstvMain.SelectedItems[0].Text,
                        // size
                        lstvMain.SelectedItems[0].SubItems[4].Text,
                        D77Man.Bytes);
					break;

				// Selected a list(multi tape)
                case Selected.ListTapes:
                    // Calc size
                    foreach (ListViewItem lvi in lstvMain.SelectedItems)
                    {
                        // Column 4 holds byte sizes that may carry thousands separators. Here
                        // intClusters holds a byte total rather than clusters.
                        intClusters += int.Parse(lvi.SubItems[4].Text, System.Globalization.NumberStyles.AllowThousands);
                    }

                    stsMainDiskInfo.Text = GetT77DiskInfoText();
                    stsMainDirectoryInfo.Text = "";
                    stsMainFileInfo.Text = string.Format(fileFormat2,
                        // get a count of files
                        lstvMain.SelectedItems.Count,
                        // size
                        intClusters.ToString("#,##0"),
                        D77Man.Bytes);
                    break;

				// Selected a list(HDD file) 
				case Selected.ListHddFile:
					// Set a tool bar for HuDisk
					strCurrentDir = doscd;

					// Get a count of clusters
					intClusters = int.Parse(lstvMain.SelectedItems[0].SubItems[3].Text, System.Globalization.NumberStyles.AllowThousands);

					HDFM hdfmFile = disk.DOS;

					int intHddBytes = intClusters * hdfmFile.VolumeInfo.SectorsPerCluster * hdfmFile.VolumeInfo.BytesPerSector;

					// Used bytes
					strFreeBytes = string.Format(" {0} ({1})",
						// get a count of used clusters
						(intClusters < 2) ? D77Man.Cluster : D77Man.Clusters,
						// get used bytes
						CommonCode.ConvertUnit(intHddBytes));

					// Set the current directory
					stsMainDirectoryInfo.Text = strCurrentDir;

					// File information format
					stsMainFileInfo.Text = string.Format(fileFormat1,
						// Display a file name
						lstvMain.SelectedItems[0].Text,
						// get a count of clusters
						intClusters.ToString("#,##0"),
						// used bytes
						strFreeBytes);
					break;

				// Selected a list(multi HDD file)
				case Selected.ListHddFiles:
					// Set a tool bar for HuDisk
					strCurrentDir = doscd;

					// Get a total of clusters
					foreach (ListViewItem lvi in lstvMain.SelectedItems)
					{
						if (lvi.ImageIndex != 7) intUseClusters += int.Parse(lvi.SubItems[3].Text, System.Globalization.NumberStyles.AllowThousands);
					}
					intClusters = intUseClusters;

					HDFM hdfmFiles = disk.DOS;

					// For example, 100 clusters × 4 sectors × 512 bytes = 204,800 bytes. The count
					// already excludes rows with ImageIndex 7.
					int intHddBytesFiles = intClusters * hdfmFiles.VolumeInfo.SectorsPerCluster * hdfmFiles.VolumeInfo.BytesPerSector;

					// Used bytes
					strFreeBytes = string.Format(" {0} ({1})",
						// get a count of used clusters
						(intClusters < 2) ? D77Man.Cluster : D77Man.Clusters,
						// get used bytes
						CommonCode.ConvertUnit(intHddBytesFiles));

					// Set the current directory
					stsMainDirectoryInfo.Text = strCurrentDir;

					// File information format
					stsMainFileInfo.Text = string.Format(fileFormat2,
						// get a count of files
						lstvMain.SelectedItems.Count,
						// get a count of clusters
						intUseClusters.ToString("#,##0"),
						// used bytes
						strFreeBytes);
					break;

				// Not selected a list(HDD file)
				case Selected.ListNoHddFile:
					// Set a tool bar for HuDisk
					strCurrentDir = doscd;

					// Set the current directory
					stsMainDirectoryInfo.Text = strCurrentDir;
					// Clears any file line left from an earlier HDD file selection.
					stsMainFileInfo.Text = "";
					break;
			}
        }

        /// <summary>
        /// Builds the tape summary. The clock marker appears only when T77.Clock is non-zero, and
        /// the word is singular for 0 or 1 files.
        /// </summary>
        private string GetT77DiskInfoText()
        {
            // Files() is called once so that the same count drives both the number and the
            // singular/plural choice.
            int fileCount = disk.T77.Files().Length;
            return string.Format("{0}{1} ({2} {3})", 
                System.IO.Path.GetFileName(disk.FilePath), 
                disk.T77.Clock != 0 ? " [FM-8 2MHz]" : "",
                fileCount,
                fileCount < 2 ? D77Man.File : D77Man.Files2
                );
        }

        #endregion
    }
}
