/*
 * Runs three D77Manager dialogs the way frmMain shows them. Each test writes .d77 files with
 * D77Basic in a temp folder and sets the dialog's public fields. Drive then shows the dialog
 * modally, fills its controls from the Shown event and clicks the OK button by name. Finally, the
 * test checks the disk objects or the written file. The class joins the non-parallel "D77Manager
 * GUI" collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D77Library;
using D77Manager;
using Xunit;

namespace D77Tests
{
    [Collection("D77Manager GUI")]
    public class D77ManagerDialogTests : IDisposable
    {
        /// <summary>
        /// One folder per test instance, deleted with all its contents in Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "d77dlg_" + Guid.NewGuid().ToString("N"));

        public D77ManagerDialogTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // a D77 file with one disk per name, made by the library
        string MakeD77(string file, params string[] names)
        {
            // The first name goes to image 0; each further name is added by AddDisk at index i
            // with type 0, so "A", "B", "C" give three images in that order.
            D77Basic d77 = new D77Basic();
            d77.DiskName = names[0];
            for (int i = 1; i < names.Length; i++)
                d77.AddDisk(names[i], 0, i);
            string path = Path.Combine(dir, file);
            d77.Write(path);
            return path;
        }

        // shows the dialog modally as frmMain does, fills it in when shown and presses OK
        static DialogResult Drive(Form dlg, string okButton, Action<Control> fill)
        {
            // The handler runs inside the modal loop. If fill or the click throws, or leaves the
            // dialog open with no result, setting Abort ends ShowDialog instead of waiting for a
            // user.
            dlg.Shown += (s, e) => {
                try {
                    fill(dlg);
                    ((Button)dlg.Controls.Find(okButton, true)[0]).PerformClick();
                }
                finally {
                    if (dlg.Visible && dlg.DialogResult == DialogResult.None)
                        dlg.DialogResult = DialogResult.Abort;
                }
            };
            return dlg.ShowDialog();
        }

        static string[] Names(D77Base d77)
        {
            return d77.DiskInfo.Select(i => i.DiskName).ToArray();
        }

        [Fact]
        public void DiskImportInsertsCheckedDisksAtImageNo()
        {
            string inPath = MakeD77("in.d77", "A", "B", "C");
            D77Basic outD77 = new D77Basic(MakeD77("out.d77", "X", "Y"));
            frmDiskImportDialog dlg = new frmDiskImportDialog();
            dlg.inD77 = new D77Basic(inPath);
            dlg.outD77 = outD77;
            dlg.imageNo = 1;

            // Unchecking item 1 drops B, and imageNo 1 inserts A and C between X and Y.
            DialogResult result = Drive(dlg, "btnImportOk",
                f => D77ManagerHarness.Find<CheckedListBox>(f, "clbDisk").SetItemChecked(1, false));

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(new[] { "X", "A", "C", "Y" }, Names(outD77));
        }

        [Fact]
        public void DiskExportWritesCheckedDisksToNewFile()
        {
            D77Basic d77 = new D77Basic(MakeD77("in.d77", "A", "B", "C"));
            string outPath = Path.Combine(dir, "out.d77");
            frmDiskExportDialog dlg = new frmDiskExportDialog();
            dlg.D77 = d77;

            // Only item 2 is changed, so the result A, C shows that A starts checked and B
            // unchecked.
            Drive(dlg, "btnExportOk", f => {
                D77ManagerHarness.Find<CheckedListBox>(f, "clbDisk").SetItemChecked(2, true);
                D77ManagerHarness.Find<TextBox>(f, "txtFile").Text = outPath;
            });

            D77Base written = new D77Base(outPath);
            Assert.Equal(new[] { "A", "C" }, Names(written));
            // An equal DiskSize shows the exported image was copied whole.
            Assert.Equal(d77.DiskInfo[2].DiskSize, written.DiskInfo[1].DiskSize);
        }

        [Fact]
        public void DiskPropertyWritesNameAndProtectIntoDisk()
        {
            string path = MakeD77("in.d77", "OLD");
            Disk disk = new Disk();
            // Disk wraps the opened image together with its path, as the main window holds it.
            disk.Add(new D77Basic(path), path);
            frmDiskPropertyDialog dlg = new frmDiskPropertyDialog();
            dlg.Disk = disk;

            DialogResult result = Drive(dlg, "btnPropertyOk", f => {
                D77ManagerHarness.Find<TextBox>(f, "txtDiskName").Text = "NEW NAME";
                D77ManagerHarness.Find<CheckBox>(f, "chkProtect").Checked = true;
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("NEW NAME", disk.D77.DiskName);
            Assert.True(disk.D77.Protect);
        }
    }
}
