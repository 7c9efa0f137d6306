/*
 * Runs D77Manager.exe as its own mono process on a private Xvfb display, once without and once
 * with an image argument, and checks it from outside through Xlib calls. The test waits for a
 * top-level window with the expected title, requires that no other named window is open, and
 * counts the X windows beneath it. It then asks the window to close with WM_DELETE_WINDOW and
 * expects exit code 0. Last, it looks for the user.config the program wrote under the temporary
 * HOME. The private helpers walk the X window tree and read window names.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using D77Library;
using Xunit;

namespace D77Tests
{
    // D77Manager.exe is started as the README says (mono on an Xvfb display of its own, so that the windows of
    // other tests do not mix in), because frmMain_Load reads the process command line. The window is found and
    // closed through Xlib like a window manager would.
    public class D77ManagerTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MainWindowOpensWithItsControlsAndClosesSavingSettings(bool withImage)
        {
            // A new directory per run, so that the image, HOME and the config file of one run
            // never meet another's.
            string dir = Path.Combine(Path.GetTempPath(), "D77ManagerTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string image = Path.Combine(dir, "test.d77");
            if (withImage)
                new D77Basic().Write(image);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "D77Manager.exe");
            // Both paths are quoted so that spaces in them survive as single arguments.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\"" + (withImage ? " \"" + image + "\"" : ""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["HOME"] = dir;     // user.config goes below the temp dir
            // Removed so that values from the test's own environment are not passed on to the
            // program.
            psi.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            psi.EnvironmentVariables.Remove("XDG_DATA_HOME");

            // The delegate is held in a static field, so the garbage collector cannot reclaim it
            // while libX11 still holds the pointer.
            XSetErrorHandler(ignoreErrors);    // windows of the other process may vanish while they are read
            // -displayfd 1 makes Xvfb choose a free display number and write it to its standard
            // output.
            var xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -screen 0 1024x768x24")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            psi.EnvironmentVariables["DISPLAY"] = ":" + xvfb.StandardOutput.ReadLine();    // written when ready
            // The test opens its own connection to the same display to inspect the program's
            // windows.
            IntPtr display = XOpenDisplay(psi.EnvironmentVariables["DISPLAY"]);
            Assert.NotEqual(IntPtr.Zero, display);
            using (xvfb)
            using (Process p = Process.Start(psi))
            {
                try
                {
                    string output = "";
                    // Both streams raise events on other threads, so each append is done under one
                    // shared lock.
                    p.OutputDataReceived += (s, e) => { lock (psi) output += e.Data + "\n"; };
                    p.ErrorDataReceived += (s, e) => { lock (psi) output += e.Data + "\n"; };
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();

                    // the title is the resource caption, or "<image path> - D77Man" once the image is read
                    string title = withImage ? image + " - D77Man" : "D77Manager";
                    IntPtr main = IntPtr.Zero;
                    // Polls every 100 ms for up to 600 rounds, about 60 s, and stops early if the
                    // process exits.
                    for (int i = 0; i < 600 && main == IntPtr.Zero && !p.HasExited; i++)
                    {
                        Thread.Sleep(100);
                        main = FindTopWindow(display, title, IntPtr.Zero);
                    }
                    Assert.True(main != IntPtr.Zero, "no window \"" + title + "\"\n" + output);
                    // Gives the program 2 s to show anything else, such as a message box, before
                    // the check below.
                    Thread.Sleep(2000);
                    // no message box beside the main window
                    IntPtr other = FindTopWindow(display, null, main);
                    Assert.True(other == IntPtr.Zero, other == IntPtr.Zero ? "" : Name(display, other));
                    // menu strip, tool strip, split container (tree and list) and status strip
                    IntPtr client = Children(display, main)[0];
                    // At least 4 direct children and 12 windows in all beneath the client.
                    Assert.True(Children(display, client).Length >= 4 && CountDescendants(display, client) >= 12,
                        Children(display, client).Length + " " + CountDescendants(display, client));

                    SendDeleteWindow(display, main);
                    // Up to 30 s to exit; the output collected so far becomes the failure message.
                    Assert.True(p.WaitForExit(30000), "window did not close\n" + output);
                    Assert.True(p.ExitCode == 0, output);
                }
                finally
                {
                    // Cleanup runs even when an assertion fails, so neither process outlives the
                    // test.
                    if (!p.HasExited)
                        p.Kill();
                    XCloseDisplay(display);
                    xvfb.Kill();
                }
            }
            string[] config = Directory.GetFiles(dir, "user.config", SearchOption.AllDirectories);
            Assert.Single(config);
            // With an image its path must be stored as a recent file; without one, the
            // MainSplitter setting name must appear.
            Assert.Contains(withImage ? image : "MainSplitter", File.ReadAllText(config[0]));  // recent files
            // Reached only when every assertion passed; otherwise the directory stays behind.
            Directory.Delete(dir, true);
        }

        // a named top-level window (title == null: any named one other than Mono's own "mono" window and except)
        private static IntPtr FindTopWindow(IntPtr display, string title, IntPtr except)
        {
            // XQueryTree lists the root's children in stacking order, bottom-most first, and the
            // first match wins.
            foreach (IntPtr w in Children(display, XDefaultRootWindow(display)))
            {
                if (w == except)
                    continue;
                string s = Name(display, w);
                if (!string.IsNullOrEmpty(s) && (title == null ? s != "mono" : s == title))
                    return w;
            }
            return IntPtr.Zero;
        }

        private static string Name(IntPtr display, IntPtr window)
        {
            IntPtr name;
            // XFetchName returns 0 when the window has no name; the string it allocates is freed
            // with XFree after copying.
            if (XFetchName(display, window, out name) == 0 || name == IntPtr.Zero)
                return null;
            string s = Marshal.PtrToStringAnsi(name);
            XFree(name);
            return s;
        }

        private static IntPtr[] Children(IntPtr display, IntPtr window)
        {
            IntPtr root, parent, children;
            uint n;
            // A failed query yields an empty array; with n zero there is no list to copy or free.
            if (XQueryTree(display, window, out root, out parent, out children, out n) == 0)
                return new IntPtr[0];
            IntPtr[] list = new IntPtr[n];
            if (n > 0)
            {
                Marshal.Copy(children, list, 0, (int)n);
                XFree(children);
            }
            return list;
        }

        /// <summary>
        /// Counts every window below the given one, its own children and all deeper levels, not
        /// counting itself.
        /// </summary>
        private static int CountDescendants(IntPtr display, IntPtr window)
        {
            int count = 0;
            foreach (IntPtr w in Children(display, window))
                count += 1 + CountDescendants(display, w);
            return count;
        }

        private static void SendDeleteWindow(IntPtr display, IntPtr window)
        {
            // ClientMessage of type WM_PROTOCOLS with WM_DELETE_WINDOW as the first data word is
            // the standard request a window manager sends when a window is closed.
            var e = new XClientMessageEvent
            {
                type = 33,  // ClientMessage
                window = window,
                message_type = XInternAtom(display, "WM_PROTOCOLS", false),
                format = 32,
                l0 = XInternAtom(display, "WM_DELETE_WINDOW", false),
            };
            // An event mask of zero sends the event to the client that created the window; XFlush
            // then pushes the buffered request to the server.
            XSendEvent(display, window, false, IntPtr.Zero, ref e);
            XFlush(display);
        }

        /// <summary>
        /// Size 192 pads the struct to a whole XEvent; C long fields are declared as IntPtr, so the
        /// field widths are right on a 64-bit platform.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 192)]   // sizeof(XEvent)
        private struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            /// <summary>
            /// l0 to l4 stand in for the event's five-word data array.
            /// </summary>
            public IntPtr l0, l1, l2, l3, l4;
        }

        private delegate int XErrorHandler(IntPtr display, IntPtr error);
        /// <summary>
        /// Returns 0 for every error so that the test keeps running.
        /// </summary>
        private static readonly XErrorHandler ignoreErrors = (d, e) => 0;

        [DllImport("libX11.so.6")] private static extern IntPtr XSetErrorHandler(XErrorHandler handler);
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);
        [DllImport("libX11.so.6")] private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XFree(IntPtr data);
        [DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
    }
}
