/*
 * Builds forms without showing them and checks what their resources supply. The theory constructs
 * each dialog, requires a non-empty title, and walks the control tree recursively. Every button,
 * group box and tab page must have a caption, and no two controls under the same parent may
 * overlap. The fact checks frmMain's two image-list counts, and that each menu, context-menu and
 * toolbar item has text exactly when it is not a separator.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using D77Library;
using D77Manager;
using Xunit;

namespace D77Tests
{
    // The existing forms are Localizable: captions, layout and image lists come only from their .resx.
    [Collection("D77Manager GUI")]
    public class D77ManagerResxTests
    {
        [Theory]
        [InlineData(typeof(frmCopyDialog))]
        [InlineData(typeof(frmFileAttrDialog))]
        [InlineData(typeof(frmSelectSectorDialog))]
        [InlineData(typeof(frmFilePropertyDialog))]
        [InlineData(typeof(frmSettingDialog))]
        [InlineData(typeof(frmBinaryViewerDialog))]
        [InlineData(typeof(frmFormatDialog))]
        public void DialogHasItsCaptionsAndNoOverlappingControls(Type type)
        {
            // Only frmBinaryViewerDialog takes a constructor argument, a D77Basic; every other
            // form uses its parameterless constructor.
            object[] args = type == typeof(frmBinaryViewerDialog) ? new object[] { new D77Basic() } : new object[0];
            using (Form f = (Form)Activator.CreateInstance(type, args))
            {
                Assert.NotEqual("", f.Text);
                CheckChildren(f);
            }
        }

        /// <summary>
        /// Only siblings are compared with each other; each pair is checked from both sides, and
        /// the walk then descends into every child, tab pages included.
        /// </summary>
        static void CheckChildren(Control parent)
        {
            Control[] cs = parent.Controls.Cast<Control>().ToArray();
            foreach (Control c in cs)
            {
                // the attribute bit boxes have their captions in one label above them
                if ((c is ButtonBase || c is GroupBox || c is TabPage) && !Regex.IsMatch(c.Name, @"^cbxAttr\d$"))
                    Assert.True(c.Text != "", parent.FindForm().Name + "." + c.Name + " has no caption");
                // Tab pages of one TabControl all share the same bounds, so they are left out of
                // the overlap check.
                if (!(c is TabPage))
                    foreach (Control d in cs)
                        Assert.False(d != c && c.Bounds.IntersectsWith(d.Bounds), c.Name + " overlaps " + d.Name);
                CheckChildren(c);
            }
        }

        [Fact]
        public void MainWindowItemsThatTheEnableMasksCountHaveTextAndTheImageListsTheirIcons()
        {
            using (frmMain f = new frmMain())
            {
                // Single fails unless exactly one split container sits directly on the form; the
                // tree and the list are taken as the first control of each panel.
                SplitContainer split = f.Controls.OfType<SplitContainer>().Single();
                TreeView tree = (TreeView)split.Panel1.Controls[0];
                ListView list = (ListView)split.Panel2.Controls[0];
                // Exact counts: an image list with an icon more or less fails here.
                Assert.Equal(23, tree.ImageList.Images.Count);
                Assert.Equal(21, list.LargeImageList.Images.Count);

                // MenuStrip and StatusStrip both derive from ToolStrip, so they are excluded to
                // leave the one toolbar.
                ToolStrip toolbar = f.Controls.OfType<ToolStrip>().Single(t => !(t is MenuStrip) && !(t is StatusStrip));
                // Only the first level of each top menu's drop-down is collected; deeper submenus
                // are not checked.
                ToolStripItem[] items = f.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>())
                    .Concat(tree.ContextMenuStrip.Items.Cast<ToolStripItem>())
                    .Concat(list.ContextMenuStrip.Items.Cast<ToolStripItem>())
                    .Concat(toolbar.Items.Cast<ToolStripItem>()).ToArray();
                foreach (ToolStripItem item in items)
                    Assert.True((item.Text != "") != (item is ToolStripSeparator), item.Name);
            }
        }
    }
}
