/*
 * Provides the plumbing the panel tests share. Ui runs every test body through Invoke on one
 * background STA thread with a message loop and rethrows failures on the caller; a timer on that
 * thread calls Dialogs.Tick, which answers modal dialogs from the current Dialogs scope. Npp
 * stands in for the host window: Load hands the plug-in its handles and collects its commands, and
 * _Proc records and answers each message sent. PanelTest opens a fresh docked panel per test, Its
 * reaches private members by reflection, TempDir holds real files and Stdout captures standard
 * output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Runs test code on one UI thread with a message loop, as Notepad++ runs the plug-in, and
    /// answers the watcher's "modified" prompts that the plug-in's own saves raise under Mono.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// s_invoker is created on the UI thread, and Invoke marshals calls through it; null means
        /// the thread has not been started yet.
        /// </summary>
        static Control s_invoker;
        /// <summary>
        /// Holds exceptions left unhandled while the UI loop dispatches messages, such as those
        /// thrown by a step run through BeginInvoke; Run reports the first one and clears the list.
        /// </summary>
        static readonly List<Exception> s_errors = new List<Exception>();

        static void _Start()
        {
            // The shell stand-ins (explorer.exe, cmd.exe) are found on PATH.
            string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "bin"));
            // The folder lies four levels up from the test binaries' folder and is put in front of
            // PATH, so it is searched before the rest of the path.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                // The handler is attached on the UI thread before Application.Run, so it covers
                // exceptions raised in that thread's message loop.
                Application.ThreadException += (s, e) => s_errors.Add(e.Exception);
                s_invoker = new Control();
                s_invoker.CreateControl();
                // Reading Handle makes sure the window handle exists, which Invoke needs before
                // another thread can post calls to this control.
                IntPtr handle = s_invoker.Handle;
                // A Windows Forms timer ticks on this thread even while a modal dialog runs its
                // own loop, so Dialogs.Tick can answer dialogs that block the test code.
                var timer = new System.Windows.Forms.Timer();
                timer.Interval = 20;
                timer.Tick += (s, e) => Dialogs.Tick();
                timer.Start();
                // ready is set before Application.Run starts; an Invoke that arrives in between
                // waits as a posted message until the loop picks it up.
                ready.Set();
                Application.Run();
            });
            // The thread is STA, as Windows Forms and the clipboard require, and is a background
            // thread so it does not keep the test process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        public static void Run(Action action)
        {
            // The lock ensures that only one caller starts the UI thread when tests arrive on
            // several threads at once.
            lock (s_errors)
                if (s_invoker == null)
                    _Start();

            Exception error = null;
            // Invoke blocks until the action has run on the UI thread; catching inside the
            // delegate keeps the exception out of the loop and carries it back here.
            s_invoker.Invoke((MethodInvoker)delegate
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            // An exception from the test body comes first; otherwise the first error the loop
            // reported fails the test. The list is cleared either way, so errors do not carry over
            // into the next run.
            if (error == null && s_errors.Count > 0)
                error = s_errors[0];
            s_errors.Clear();
            // ExceptionDispatchInfo rethrows with the original stack trace, so the failure points
            // into the test code.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Pumps messages until the condition holds; false after the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            // The condition is checked before the clock, so a condition that is already true
            // returns true at once, even with a time of zero.
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > milliseconds)
                    return false;
                // DoEvents pumps the calling thread's queue, so this helps only on the UI thread,
                // as inside Ui.Run, where it lets handlers, timers and Dialogs.Tick run during the
                // wait.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static void Pump(int milliseconds)
        {
            // The condition never holds, so this pumps for the whole time and the false result is
            // dropped.
            WaitFor(() => false, milliseconds);
        }
    }

    /// <summary>
    /// Answers the modal dialogs a job shows, as a user would: each step answers the first dialog
    /// whose text holds its words. A watcher prompt about a project the plug-in saved itself is
    /// answered No unless a step asks for it; any other dialog no step wants is cancelled.
    /// </summary>
    class Dialogs : IDisposable
    {
        /// <summary>
        /// Pairs a test on a dialog form with the action that answers it; On, Reply and Choose
        /// build steps.
        /// </summary>
        public class Step
        {
            public Func<Form, bool> Match;
            public Action<Form> Act;
        }

        /// <summary>
        /// Only one scope is current at a time: a new Dialogs replaces it and Dispose clears it,
        /// without restoring an outer scope.
        /// </summary>
        static Dialogs s_current;
        /// <summary>
        /// Forms that have already been answered, so that a dialog still visible on the next tick,
        /// while its answer is pending, is not answered twice.
        /// </summary>
        static readonly HashSet<Form> s_handled = new HashSet<Form>();

        readonly List<Step> m_steps;
        /// <summary>
        /// Records the text of every modal dialog seen while this scope is current, whether a step
        /// matched it or not.
        /// </summary>
        public readonly List<string> Shown = new List<string>();

        public Dialogs(params Step[] steps)
        {
            m_steps = new List<Step>(steps);
            s_current = this;
        }

        public int Pending
        {
            // Steps are removed as they are used, so 0 means every step met its dialog.
            get { return m_steps.Count; }
        }

        public void Dispose()
        {
            s_current = null;
        }

        /// <summary>
        /// The caption and text of a message box, or a form's caption.
        /// </summary>
        public static string TextOf(Form f)
        {
            // A form whose type declares the private msgbox_text field reports its caption and
            // that text as "T: X", so a step can match words from either part; other forms report
            // their caption only.
            var field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return (field != null ? f.Text + ": " + field.GetValue(f) : f.Text);
        }

        internal static void Tick()
        {
            // Forms that have closed or been disposed are dropped first, so the set does not keep
            // them.
            s_handled.RemoveWhere(f => !f.Visible || f.IsDisposed);
            // The open forms are copied to a list because answering a dialog can close forms and
            // change Application.OpenForms during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Modal || !f.Visible || s_handled.Contains(f))
                    continue;

                s_handled.Add(f);
                string text = TextOf(f);
                var current = s_current;
                // The first step whose Match accepts the form wins, so when two steps could match,
                // their list order decides.
                Step step = (current == null ? null : current.m_steps.FirstOrDefault(x => x.Match(f)));
                if (current != null)
                    current.Shown.Add(text);

                // A dialog with no matching step, or any dialog when no scope is current, is
                // closed: with No for the "Project Modifed" caption and with Cancel otherwise.
                if (step != null)
                {
                    // The step is removed before it runs, so each step answers exactly one dialog.
                    current.m_steps.Remove(step);
                    // Run outside the tick, so that a dialog the step opens is answered too.
                    f.BeginInvoke((MethodInvoker)(() => step.Act(f)));
                }
                else
                    f.DialogResult = (f.Text == "Project Modifed" ? DialogResult.No : DialogResult.Cancel);
            }
        }

        public static Step On(string words, Action<Form> act)
        {
            // Match is a plain substring search over TextOf, so Reply("", ...) matches any dialog.
            return new Step { Match = f => TextOf(f).Contains(words), Act = act };
        }

        public static Step Reply(string words, DialogResult r)
        {
            // Setting DialogResult on a modal form closes it with that result.
            return On(words, f => f.DialogResult = r);
        }

        /// <summary>
        /// Answers a file or folder dialog with the paths it would return.
        /// </summary>
        public static Step Choose(params string[] paths)
        {
            // Match goes by the form's type name only, so the first DialogForm shown takes this
            // step, whether it is a file dialog or a folder dialog.
            return new Step { Match = f => f.GetType().Name == "DialogForm", Act = f =>
            {
                // owner holds the dialog component behind the form; a folder dialog receives only
                // paths[0], while a file dialog receives the whole array as its file names.
                object dialog = Its.Get(f, "owner");
                if (dialog is FolderBrowserDialog)
                    Its.Set(dialog, "selectedPath", paths[0]);
                else
                {
                    Its.Set(dialog, "fileNames", paths);
                    Its.Set(dialog, "disable_form_closed_event", true);
                }
                // OK closes the form, so the dialog returns with the paths set above.
                f.DialogResult = DialogResult.OK;
            } };
        }
    }

    /// <summary>
    /// Private members, reached by reflection as the toolbar, menus and keys reach them.
    /// </summary>
    static class Its
    {
        /// <summary>
        /// Covers public and non-public, instance and static members.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static FieldInfo _Field(Type t, string name)
        {
            // Type.GetField does not return private fields declared in a base class, so the search
            // walks up the base types; a name found nowhere raises MissingFieldException.
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(name);
        }

        public static object Get(object o, string name)
        {
            return _Field(o.GetType(), name).GetValue(o);
        }

        public static T Get<T>(object o, string name)
        {
            return (T)Get(o, name);
        }

        public static T Prop<T>(object o, string name)
        {
            // Only the object's runtime type is searched, with no walk up the base types as the
            // field helpers do.
            return (T)o.GetType().GetProperty(name, All).GetValue(o);
        }

        public static void Set(object o, string name, object value)
        {
            _Field(o.GetType(), name).SetValue(o, value);
        }

        public static object Call(object o, string name, params object[] args)
        {
            // Overloads are told apart by parameter count and by whether each parameter type
            // accepts the argument's runtime type, so every argument must be non-null; the first
            // match in reflection order is used.
            var types = args.Select(a => a.GetType()).ToArray();
            var m = o.GetType().GetMethods(All).First(x => x.Name == name && x.GetParameters().Length == args.Length &&
                x.GetParameters().Select(p => p.ParameterType).Zip(types, (p, a) => p.IsAssignableFrom(a)).All(b => b));
            try
            {
                return m.Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                // The reflection wrapper is removed, so the test sees the handler's own exception
                // and stack trace.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Raises a click handler, the way the toolbar and menus do.
        /// </summary>
        public static void Click(object o, string handler)
        {
            // The form itself is passed as the sender.
            Call(o, handler, o, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Stands for Notepad++: a window whose procedure, registered in the user32 stand-in, records
    /// what the plug-in sends and answers as Notepad++ does. The plug-in is loaded once, through
    /// its exports.
    /// </summary>
    static class Npp
    {
        /// <summary>
        /// One recorded message: its id, both parameters widened to long, and Text where _Proc
        /// fills in a name, a path or the "editor" marker.
        /// </summary>
        public struct Sent
        {
            public uint Msg;
            public long WParam;
            public long LParam;
            public string Text;
        }

        delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32")]
        static extern IntPtr SetWindowLongPtrW(IntPtr hWnd, int index, IntPtr proc);

        /// <summary>
        /// The delegate is kept in a static field so it is not collected while native code still
        /// holds the function pointer made from it.
        /// </summary>
        static WndProc s_proc = _Proc;
        static Form s_window;
        static Control s_editor;

        /// <summary>
        /// Every message sent to either window, in order; the PanelTest constructor clears it for
        /// each test.
        /// </summary>
        public static readonly List<Sent> Messages = new List<Sent>();
        /// <summary>
        /// Maps a buffer id to its full path for NPPM_GETFULLPATHFROMBUFFERID; an id not added here
        /// makes _Proc throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<int, string> Buffers = new Dictionary<int, string>();
        /// <summary>
        /// Commands and Names are filled in step from the plug-in's function items, so the same
        /// index gives a command and its name.
        /// </summary>
        public static readonly List<Action> Commands = new List<Action>();
        public static readonly List<string> Names = new List<string>();
        public static string ConfigDir;
        public static ProjectForm Docked;

        public static void Load()
        {
            // Load runs once per process, and later tests reuse the same windows and command list.
            if (s_window != null)
                return;

            // A fresh folder under the temp path becomes the config folder that the plug-in gets
            // back from NPPM_GETPLUGINSCONFIGDIR.
            ConfigDir = Path.Combine(Path.GetTempPath(), "pv-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfigDir);
            s_window = new Form();
            s_editor = new TextBox();
            // Both handles are given _Proc, so messages to the main window and to the editor land
            // in the same procedure, which tells them apart by handle.
            SetWindowLongPtrW(s_window.Handle, -4, Marshal.GetFunctionPointerForDelegate(s_proc));
            SetWindowLongPtrW(s_editor.Handle, -4, Marshal.GetFunctionPointerForDelegate(s_proc));

            var data = new NppData();
            data._nppHandle = s_window.Handle;
            data._scintillaMainHandle = s_editor.Handle;
            // setInfo receives the two handles before getFuncsArray is called.
            UnmanagedExports.setInfo(data);

            int count = 0;
            // getFuncsArray returns the start of an unmanaged array and sets count; item i lies at
            // items plus i times the marshalled size of FuncItem, so with size s the third item is
            // read at items + 2s.
            IntPtr items = UnmanagedExports.getFuncsArray(ref count);
            for (int i = 0; i < count; ++i)
            {
                var item = (FuncItem)Marshal.PtrToStructure(new IntPtr(items.ToInt64() + i * Marshal.SizeOf(typeof(FuncItem))), typeof(FuncItem));
                Names.Add(item._itemName);
                // Each item's function pointer becomes an Action, so a test runs a menu command by
                // calling Commands[i]().
                Commands.Add((Action)Marshal.GetDelegateForFunctionPointer(item._pFunc, typeof(Action)));
            }
        }

        public static List<Sent> SentOf(NppMsg msg)
        {
            // For example, SentOf(NppMsg.NPPM_DOOPEN) returns the recorded open requests, each
            // with its path in Text.
            return Messages.Where(m => m.Msg == (uint)msg).ToList();
        }

        /// <summary>
        /// Sends a notification to the plug-in, as Notepad++ does.
        /// </summary>
        public static void Notify(NppMsg code, int id)
        {
            // The header names the window as sender, id as idFrom, and the code; it is copied into
            // unmanaged memory for beNotified and freed as soon as that call returns.
            var nc = new ScNotificationHeader();
            nc.hwndFrom = s_window.Handle;
            nc.idFrom = new IntPtr(id);
            nc.code = (uint)code;
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(nc));
            Marshal.StructureToPtr(nc, p, false);
            UnmanagedExports.beNotified(p);
            Marshal.FreeHGlobal(p);
        }

        static void _Write(IntPtr buffer, string s)
        {
            // The string is written as UTF-16 followed by a NUL, s.Length + 1 chars; "abc" writes
            // 4 chars, 8 bytes, so the buffer passed in must be at least that long.
            Marshal.Copy((s + "\0").ToCharArray(), 0, buffer, s.Length + 1);
        }

        static IntPtr _Proc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            var sent = new Sent { Msg = msg, WParam = wParam.ToInt64(), LParam = lParam.ToInt64() };
            // Editor messages are recorded with the "editor" marker and answered with zero,
            // without going through the switch below.
            if (hWnd == s_editor.Handle)
            {
                sent.Text = "editor";
                Messages.Add(sent);
                return IntPtr.Zero;
            }

            // Window messages the switch does not handle are still recorded and answered with 1.
            IntPtr ret = new IntPtr(1);
            switch ((NppMsg)msg)
            {
                case NppMsg.NPPM_DMMREGASDCKDLG:
                    // The docking data carries the panel's name and its client handle; the client
                    // is taken as the ProjectForm and shown, and PanelTest reads Docked after
                    // running the command.
                    var tb = (NppTbData)Marshal.PtrToStructure(lParam, typeof(NppTbData));
                    sent.Text = tb.pszName;
                    sent.LParam = tb.hClient.ToInt64();
                    Docked = (ProjectForm)Control.FromHandle(tb.hClient);
                    Docked.Show();
                    break;
                case NppMsg.NPPM_DMMHIDE:
                    // For hide and show, lParam is the handle of the control to act on.
                    Control.FromHandle(lParam).Hide();
                    break;
                case NppMsg.NPPM_DMMSHOW:
                    Control.FromHandle(lParam).Show();
                    break;
                case NppMsg.NPPM_DOOPEN:
                    sent.Text = Marshal.PtrToStringUni(lParam);
                    // The open reports 1 only when the file exists on disk, and the path is kept
                    // in Text.
                    ret = new IntPtr(File.Exists(sent.Text) ? 1 : 0);
                    break;
                case NppMsg.NPPM_GETCURRENTSCINTILLA:
                    // Writes 0 into the int that lParam points to.
                    Marshal.WriteInt32(lParam, 0);
                    break;
                case NppMsg.NPPM_GETFULLPATHFROMBUFFERID:
                    // wParam is the buffer id, looked up in Buffers.
                    _Write(lParam, Buffers[(int)wParam]);
                    break;
                case NppMsg.NPPM_GETPLUGINSCONFIGDIR:
                    _Write(lParam, ConfigDir);
                    break;
            }
            // Recording happens after the switch, so the Text and LParam set by a case are kept.
            Messages.Add(sent);
            return ret;
        }
    }

    /// <summary>
    /// A temporary folder with real files, removed afterwards.
    /// </summary>
    class TempDir : IDisposable
    {
        /// <summary>
        /// Each instance gets its own folder under the temp path, named with a new GUID.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pv-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name, string text = "")
        {
            string p = System.IO.Path.Combine(Path, name);
            // Parent folders are created first, so names such as "lib/a.txt" work; the full path
            // is returned.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(p));
            System.IO.File.WriteAllText(p, text);
            return p;
        }

        public string Dir(string name)
        {
            // Creating a folder that already exists leaves it as it is; the full path is returned
            // either way.
            return Directory.CreateDirectory(System.IO.Path.Combine(Path, name)).FullName;
        }

        public void Dispose()
        {
            try
            {
                // An IOException, such as one from a file still in use, is swallowed, so cleanup
                // never fails a test.
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Catches what the plug-in's children and the native stand-ins write to standard output.
    /// </summary>
    static class Stdout
    {
        [DllImport("libc")]
        static extern int dup(int fd);

        [DllImport("libc")]
        static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        static extern int close(int fd);

        [DllImport("libc")]
        static extern int open(string path, int flags, int mode);

        public static string Capture(Action action, string expect)
        {
            string file = System.IO.Path.GetTempFileName();
            // Console.Out is flushed so that text written earlier does not end up in the capture.
            Console.Out.Flush();
            // Descriptor 1, standard output, is saved with dup and then pointed at the temp file
            // with dup2; the file's own descriptor is closed because descriptor 1 now refers to
            // the file.
            int saved = dup(1);
            int fd = open(file, 1 | 0x200, 0);
            dup2(fd, 1);
            close(fd);
            try
            {
                action();
                // Child processes write on their own schedule, so the file is polled for up to
                // WaitFor's default of 5 seconds until it contains expect; the text is returned
                // either way.
                Ui.WaitFor(() => File.ReadAllText(file).Contains(expect));
            }
            finally
            {
                // Descriptor 1 is restored from the saved copy, even when the action throws.
                dup2(saved, 1);
                close(saved);
            }
            string text = File.ReadAllText(file);
            File.Delete(file);
            return text;
        }
    }

    /// <summary>
    /// A test that starts from the plug-in as Notepad++ starts it: the "Project View" command
    /// docks a new panel, the ProjectForm the plug-in's Main holds.
    /// </summary>
    public abstract class PanelTest : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance; xUnit creates one instance per test, so tests do not
        /// share files.
        /// </summary>
        internal TempDir Dir = new TempDir();
        internal ProjectForm Form;

        protected PanelTest()
        {
            Ui.Run(() =>
            {
                Npp.Load();
                Npp.Messages.Clear();
                // Clearing the plug-in's static m_projectForm makes the command below build a new
                // panel instead of reusing the previous test's panel.
                typeof(ProjectForm).Assembly.GetType("NppPluginNET.Main").GetField("m_projectForm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // The command runs as a menu command would, and docking goes through _Proc, which
                // sets Npp.Docked.
                Npp.Commands[0]();
                Form = Npp.Docked;
            });
        }

        public void Dispose()
        {
            Ui.Run(() =>
            {
                // Watchers are switched off and messages are pumped briefly, so events already
                // queued are handled while the form still exists.
                foreach (var w in Its.Get<List<FileSystemWatcher>>(Form, "m_watchers"))
                    w.EnableRaisingEvents = false;
                Ui.Pump(100);
                Form.Dispose();
            });
            // The folder is removed on the test thread after the form has been disposed.
            Dir.Dispose();
        }

        internal TreeView Tree
        {
            get { return Its.Get<TreeView>(Form, "c_Tree"); }
        }

        /// <summary>
        /// A saved project loaded as the panel loads one from disk.
        /// </summary>
        internal TreeNode Project(string name, params ProjectFileItem[] items)
        {
            // The project is saved to Dir/name.nppproj first and then loaded through
            // AddExistingProject; the root returned is the one whose project path matches.
            var pf = new ProjectFile(name, System.IO.Path.Combine(Dir.Path, name + ".nppproj"));
            pf.ProjectFileItems.AddRange(items);
            pf.Save();
            Form.AddExistingProject(pf.FilePath);
            return Tree.Nodes.Cast<TreeNode>().First(n => ((ProjectFile)n.Tag).FilePath == pf.FilePath);
        }

        /// <summary>
        /// Children nest through items, so Item(lib, Directory, Item(a, File)) builds a folder that
        /// holds one file.
        /// </summary>
        internal static ProjectFileItem Item(string path, ProjectFileType type, params ProjectFileItem[] items)
        {
            var pi = new ProjectFileItem(path, type);
            pi.Items.AddRange(items);
            return pi;
        }

        internal static TreeNode Find(TreeNode root, string text)
        {
            // The search is depth first in tree order and includes the root itself; with duplicate
            // labels the first one found wins, and null means no match.
            if (root.Text == text)
                return root;
            foreach (TreeNode n in root.Nodes)
            {
                var f = Find(n, text);
                if (f != null)
                    return f;
            }
            return null;
        }

        internal static ProjectFile Saved(TreeNode root)
        {
            // A new ProjectFile reads the file from disk, so the result shows what was saved
            // rather than what the panel holds in memory; Load must return null, or the test
            // fails.
            var pf = new ProjectFile(((ProjectFile)root.Tag).FilePath);
            Xunit.Assert.Null(pf.Load());
            return pf;
        }

        internal void Select(TreeNode n)
        {
            // The selection is set through the tree's SelectedNode rather than by a mouse click.
            Tree.SelectedNode = n;
        }
    }
}
