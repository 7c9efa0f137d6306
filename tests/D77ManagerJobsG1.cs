using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D77Library;
using D77Manager;
using Xunit;

namespace D77Tests
{
    // Jobs 1-8, 16-18, 31, 32 of D77Manager, driven through frmMain
    [Collection("D77Manager GUI")]
    public class D77ManagerJobsG1 : IDisposable
    {
        readonly D77ManagerHarness h = new D77ManagerHarness();

        public void Dispose() { h.Dispose(); }

        [Fact]
        public void NewDiskAddsAnUntitledFBasicDisk()
        {
            h.Click("mnuMainFileNewDisk");
            Assert.Equal(1, h.Tree.Nodes.Count);
            h.Select(0, 0);
            Assert.Equal("TreeDisk", h.Status);
            Assert.DoesNotContain("CP/M", h.StatusBar);
            Assert.Empty(h.Messages);
        }
    }
}
