using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using D77Library;
using D77Manager;
using Xunit;

namespace D77Tests
{
    // GUI tests share one message loop and the user settings: never in parallel
    [CollectionDefinition("D77Manager GUI", DisableParallelization = true)]
    public class D77ManagerGuiCollection { }

    // Drives frmMain in-process: private fields and handlers by name, menu clicks, modal dialogs and message boxes
    // answered from a WinForms timer (it ticks inside every modal loop), images made with the project's own code.
    public sealed class D77ManagerHarness : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "d77gui_" + Guid.NewGuid().ToString("N"));
        public readonly frmMain Main;
        public readonly List<string> Messages = new List<string>();  // "caption: text" of each MessageBox shown
        /// <summary>
        /// One queued answer per modal form, taken in the order the forms appear.
        /// </summary>
        readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        /// <summary>
        /// Maps each form to the time its answer started, for the 5 second check in Tick.
        /// </summary>
        readonly Dictionary<Form, DateTime> answering = new Dictionary<Form, DateTime>();   // answered, still shown
        /// <summary>
        /// A WinForms timer ticks on the UI thread, so it can touch forms directly.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 30 };
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public D77ManagerHarness()
        {
            Directory.CreateDirectory(Dir);
            // the in/out folders saved by an earlier run may be gone: Mono's file dialogs hang on a missing folder
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(frmMain).Assembly
                .GetType("D77Manager.Properties.Settings").GetProperty("Default").GetValue(null);
            // Both folders point to this run's own folder, which exists.
            settings["DiskInOutPath"] = settings["FileInOutPath"] = Dir;
            timer.Tick += Tick;
            // The timer is started before frmMain is made, so a box shown during Load is already
            // answered.
            timer.Start();
            Main = new frmMain();
            // frmMain_Load opens the test host's own arguments as images: the error box it shows is answered and dropped
            Main.Show();
            Application.DoEvents();
            // Startup messages are dropped, so each test sees only its own.
            Messages.Clear();
        }

        public void Dispose()
        {
            // closing would ask about edited images and save the settings: drop the form without that
            timer.Stop();
            Main.Dispose();
            Application.DoEvents();
            // A file still held open can keep the folder; that is ignored.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        // ---- private members of frmMain ----
        public static object Field(object o, string name)
        {
            // GetField does not return private fields of base classes, so each type up the chain
            // is asked in turn.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public T Get<T>(string field) { return (T)Field(Main, field); }
        public void Set(string field, object value) { Main.GetType().GetField(field, Any).SetValue(Main, value); }
        public TreeView Tree { get { return Get<TreeView>("treeMain"); } }
        public ListView List { get { return Get<ListView>("lstvMain"); } }
        public Disk Disk { get { return Get<Disk>("disk"); } }
        public string Status { get { return Field(Main, "status").ToString(); } }
        // disk, directory, file and message parts of the status bar
        public string StatusBar
        {
            get
            {
                return string.Join(" | ", new[] { "stsMainDiskInfo", "stsMainDirectoryInfo", "stsMainFileInfo", "stsMainMessage" }
                    .Select(n => Get<ToolStripStatusLabel>(n).Text));
            }
        }

        // the program's user settings (Properties.Settings.Default)
        public static System.Configuration.ApplicationSettingsBase Settings
        {
            get { return (System.Configuration.ApplicationSettingsBase)typeof(frmMain).Assembly.GetType("D77Manager.Properties.Settings").GetProperty("Default").GetValue(null, null); }
        }

        // calls a private method of frmMain by name (an exception comes out as itself)
        public object Call(string method, params object[] args)
        {
            // Overloads are told apart by argument count only, and the first match wins.
            MethodInfo m = Main.GetType().GetMethods(Any).First(x => x.Name == method && x.GetParameters().Length == args.Length);
            // Rethrowing the inner exception lets Assert.Throws see its real type. DoEvents in
            // finally runs work queued by the call even when it throws.
            try { return m.Invoke(Main, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
            finally { Application.DoEvents(); }
        }

        // a handler "(object sender, EventArgs e)" by name
        public void Handler(string name, EventArgs e = null) { Call(name, Main, e ?? EventArgs.Empty); }

        // clicks a menu, context menu or toolbar item by field name, as a user can: only when it is enabled
        public void Click(string item)
        {
            ToolStripItem t = Get<ToolStripItem>(item);
            Assert.True(t.Enabled, item + " is disabled");
            t.PerformClick();
            Application.DoEvents();
        }

        public bool Enabled(string item) { return Get<ToolStripItem>(item).Enabled; }

        // opens an image as the command line, Open dialog and drop do
        public void Open(string path) { Call("ReadD77File", path); }

        // selects a tree node by the indexes from the root (fires AfterSelect)
        public TreeNode Select(params int[] path)
        {
            TreeNode n = Tree.Nodes[path[0]];
            foreach (int i in path.Skip(1)) n = n.Nodes[i];
            Tree.SelectedNode = n;
            // Enter is called by hand, as focus moving into the tree would.
            Handler("treeMain_Enter");
            Application.DoEvents();
            return n;
        }

        // selects list items by index (fires SelectedIndexChanged)
        public void SelectItems(params int[] indexes)
        {
            Handler("lstvMain_Enter");
            foreach (ListViewItem i in List.Items) i.Selected = indexes.Contains(i.Index);
            // With no indexes, nothing is selected and the focused item is left as it was.
            if (indexes.Length > 0) List.FocusedItem = List.Items[indexes[0]];
            Handler("lstvMain_SelectedIndexChanged");
        }

        public ListViewItem Item(string text) { return List.Items.Cast<ListViewItem>().First(i => i.Text == text); }
        public string[] Items { get { return List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); } }

        // ---- answers to the next modal forms, in order ----
        public void Answer(Action<Form> a) { answers.Enqueue(a); }
        public void AnswerBox(DialogResult r) { Answer(f => f.DialogResult = r); }

        // fills a dialog of type T and presses the named button
        public void Answer<T>(Action<T> fill, string button) where T : Form
        {
            // A form of another type fails the cast, and AnswerForm then logs it and cancels the
            // form.
            Answer(f => { fill((T)f); Press(Find<Button>(f, button)); });
        }

        // a click on the button (PerformClick under Mono does nothing until the button can take the focus)
        public static void Press(Button b) { typeof(Button).GetMethod("OnClick", Any).Invoke(b, new object[] { EventArgs.Empty }); }

        // Mono's Open/Save file dialog: types the path into the file name box and presses Open/Save
        public void AnswerFile(string path)
        {
            Answer(f => {
                object d = FileDialogOf(f), view = Field(d, "mwfFileView");    // its folder first: it may not exist
                // The dialog moves to the folder first, and then the full path is typed as the
                // file name.
                view.GetType().GetMethod("ChangeDirectory", new[] { typeof(object), typeof(string) })
                    .Invoke(view, new object[] { null, Path.GetDirectoryName(path) });
                ((ComboBox)Field(d, "fileNameComboBox")).Text = path;
                Press((Button)Field(d, "openSaveButton"));
            });
        }

        static object FileDialogOf(Form f)
        {
            // Takes the first field of the form that holds a FileDialog; First throws if there is
            // none.
            return f.GetType().GetFields(Any).Select(x => x.GetValue(f)).First(v => v is FileDialog);
        }

        // keys typed into the focused control of a form ("\r" is Enter): key down through the dialog keys, then the character
        public static void Type(Form f, string keys)
        {
            foreach (char ch in keys)
                foreach (int msg in new[] { 0x100, 0x102 })    // WM_KEYDOWN, WM_CHAR
                {
                    // The active control is read again for every message, since a key can move the
                    // focus.
                    Control c = f.ActiveControl;
                    // For letters the virtual key equals the upper-case character, so KEYDOWN
                    // sends that and CHAR sends the character as typed.
                    Message m = Message.Create(c.Handle, msg, (IntPtr)(msg == 0x100 ? char.ToUpper(ch) : ch), IntPtr.Zero);
                    // PreProcessMessage lets dialog keys such as Enter reach the accept button.
                    // Keys it does not take go to WndProc directly.
                    if (!c.PreProcessMessage(ref m)) typeof(Control).GetMethod("WndProc", Any).Invoke(c, new object[] { m });
                }
        }

        public static T Find<T>(Control c, string name) where T : Control { return (T)c.Controls.Find(name, true)[0]; }

        void Tick(object sender, EventArgs e)
        {
            foreach (Form f in answering.Keys.ToArray())
                if (!f.Visible)
                    answering.Remove(f);
                else if (DateTime.Now - answering[f] > TimeSpan.FromSeconds(5))
                {
                    // the answer left it open (a wrong answer or an error): cancel it rather than hang the run
                    Messages.Add("stuck " + f.GetType().Name);
                    // The time is reset, so a form that stays open after Cancel is logged and
                    // cancelled again only every 5 seconds.
                    answering[f] = DateTime.Now;
                    f.DialogResult = DialogResult.Cancel;
                }
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                // Skipped here: the main form, hidden or modeless forms, forms already closing,
                // and forms whose answer is under way.
                if (f == Main || !f.Visible || !f.Modal || Closing(f) || answering.ContainsKey(f)) continue;
                answering[f] = DateTime.Now;
                // answered from the message loop, so that a box it opens in turn gets its own tick
                Main.BeginInvoke((Action)(() => AnswerForm(f)));
            }
        }

        static bool Closing(Form f) { return (bool)Field(f, "closing"); }

        void AnswerForm(Form f)
        {
            // The text is read before answering, while the box still holds it.
            string text = f.GetType().Name == "MessageBoxForm" ? (string)Field(f, "msgbox_text") : null;
            if (text != null) Messages.Add(f.Text + ": " + text);
            try
            {
                if (answers.Count > 0)
                    answers.Dequeue()(f);
                else
                {
                    if (text == null) Messages.Add("unanswered " + f.GetType().Name);
                    MessageBoxButtons b = text == null ? MessageBoxButtons.OKCancel : (MessageBoxButtons)Field(f, "msgbox_buttons");
                    // With nothing queued, an OK box gets OK, Yes/No gets No, Abort/Retry/Ignore
                    // gets Abort, and any other box Cancel. Other forms get Cancel and are logged
                    // as unanswered.
                    f.DialogResult = b == MessageBoxButtons.OK ? DialogResult.OK : b == MessageBoxButtons.YesNo ? DialogResult.No
                        : b == MessageBoxButtons.AbortRetryIgnore ? DialogResult.Abort : DialogResult.Cancel;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and the form cancelled, so the modal loop ends.
                Messages.Add("answer failed: " + ex);
                f.DialogResult = DialogResult.Cancel;
            }
            // closing: a reused dialog may be shown anew before the next tick (Mono clears "closing" then)
            if (Closing(f))
                answering.Remove(f);

        }

        // ---- images made by the project's own code ----
        public string InDir(string name) { return Path.Combine(Dir, name); }

        // a .d77 written by the library (new D77Basic(), D77Os9(), D77Cpm(), D77Flex(), D77Dos()...)
        public string MakeD77(string name, D77Base d77) { d77.Write(InDir(name)); return InDir(name); }

        public string MakeT77(string name, T77Basic t77) { t77.Write(InDir(name)); return InDir(name); }

        // an FM HDD image with two empty MS-DOS partitions
        public string MakeHdd(string name) { File.WriteAllBytes(InDir(name), DOSLibraryTests.FmHddImage()); return InDir(name); }
    }
}
