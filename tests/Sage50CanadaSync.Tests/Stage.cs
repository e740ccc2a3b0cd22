/*
 * Builds an isolated world for each test. It copies the sample company and service-desk JSON,
 * optionally edited, into a fresh temp folder and starts the Python servers on free ports. It then
 * writes the program's INI so the window connects to them. Tests drive the real window through
 * reflection on its private fields, and every wait pumps window messages until a condition holds.
 * Dispose kills the servers and deletes the folder. The INI, the log and Utility state are shared,
 * so the assembly attribute turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Selrevik.Sage50CanadaSync;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage50CanadaSync.Tests
{
    /// <summary>
    /// One test's world: copies of the sample company and the service-desk data, both stand-in
    /// servers on free ports, and the INI in the program's folder pointing at them.
    /// </summary>
    public sealed class Stage : IDisposable
    {
        /// <summary>
        /// Found once, by walking up from the output folder until a folder with stubs appears.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// Each Stage gets a new folder, so no two tests share data files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "sync-test-" + Guid.NewGuid().ToString("N"));
        public string Company => Path.Combine(Dir, "Company");
        private string HaloFile => Path.Combine(Dir, "halo.json");
        /// <summary>
        /// The INI and log sit in the program's base folder and are shared by every test, so the
        /// constructor rewrites the INI and deletes the log each time.
        /// </summary>
        public static string INIFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sage50UKSync.ini");
        public static string LogFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sage50UKSync.log");
        private readonly List<Process> servers = new List<Process>();
        private readonly Pending context = new Pending();
        public SyncSage50UK Form;

        /// <summary>
        /// Order matters here: the data files must exist before the servers read them, and the
        /// servers must accept connections before the INI points the window at them.
        /// </summary>
        public Stage(Action<JObject> halo = null, Action<JObject> sage = null, string password = "letmein", string secret = "sync-secret", string sqlPassword = "halo-sql")
        {
            Directory.CreateDirectory(Company);
            Edit(Path.Combine(Root, "stubs/SampleCompany/company.json"), Path.Combine(Company, "company.json"), sage);
            Edit(Path.Combine(Root, "stubs/halo-server/data.json"), HaloFile, halo);
            int haloPort = FreePort(), sqlPort = FreePort();
            // The service-desk server is given its port and the copied data file, and Serve
            // returns only once that port accepts connections.
            Serve(haloPort, "stubs/halo-server/server.py", haloPort.ToString(), HaloFile);
            // The server always gets the password halo-sql, while the INI's copy follows
            // sqlPassword, so any other value makes the login fail.
            Serve(sqlPort, "stubs/tds-server/server.py", sqlPort.ToString(), "halo", "halo-sql", Path.Combine(Root, "stubs/tds-server/halo.sql"));
            File.WriteAllLines(INIFile, new[]
            {
                "HaloInstanceURL=http://127.0.0.1:" + haloPort, "HaloClientID=sync-client", "HaloSecret=" + secret,
                "SageDatapath=" + Company, "SageUsername=MANAGER", "SagePassword=" + password, "SageFullDatapath=",
                "SQLConnection=Data Source=127.0.0.1," + sqlPort + ";Initial Catalog=halo;User ID=halo;Password=" + sqlPassword + ";Encrypt=false",
            });
            // Deleting the log means that what tests read from it was written during this Stage
            // only.
            File.Delete(LogFile);
            Program._auto = false;
        }

        /// <summary>
        /// Both properties re-parse the file on each read, so they show the latest saved state;
        /// edits to the returned object are not saved.
        /// </summary>
        public JObject Halo => JObject.Parse(File.ReadAllText(HaloFile));
        public JObject Sage => JObject.Parse(File.ReadAllText(Path.Combine(Company, "company.json")));

        /// <summary>The start as Program makes it, with the window shown until it has connected.</summary>
        public SyncSage50UK Start()
        {
            Form = Program.CreateForm();
            Form.Show();
            // Entries in the item group combo are taken as the sign that connecting finished; a
            // window that closed itself also ends the wait.
            Until(() => Form.IsDisposed || Get<ComboBox>("itemGroupImportCombo").Items.Count > 0);
            return Form;
        }

        /// <summary>
        /// Reads a private instance field of the window by name; an unknown name gives a null
        /// FieldInfo and so a NullReferenceException.
        /// </summary>
        public T Get<T>(string field) => (T)typeof(SyncSage50UK).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        /// <summary>Clicks a button on its tab, as a user would, and waits for its work to finish.</summary>
        public void Click(string tab, string button, Func<bool> done = null)
        {
            // PerformClick does nothing on a button that cannot be selected, as one on a hidden
            // tab page is, so the tab is chosen first.
            Get<TabControl>("sagePage").SelectedTab = Get<TabPage>(tab);
            // The window installs its own context when it starts; this one counts the handlers too.
            SynchronizationContext.SetSynchronizationContext(context);
            // Async void handlers call OperationStarted and OperationCompleted on the current
            // context, so Count stays above zero while they run.
            Get<Button>(button).PerformClick();
            // Returns once no counted handler is running and the optional condition holds;
            // otherwise Until throws after 60 seconds.
            Until(() => context.Count == 0 && (done == null || done()));
        }

        /// <summary>Clicks, and then waits for the job's log box to end with its closing blank line.</summary>
        public string Run(string tab, string button, string log)
        {
            TextBox box = Get<TextBox>(log);
            // Cleared first, so the ending check cannot match text left by an earlier run.
            box.Clear();
            Click(tab, button, () => box.Text.EndsWith("\r\n\r\n"));
            return box.Text;
        }

        /// <summary>Runs the action and returns what it wrote to the console.</summary>
        public static string Console(Action action)
        {
            var console = new StringWriter();
            TextWriter before = System.Console.Out;
            // The console is redirected only for the action and is restored even when the action
            // throws.
            System.Console.SetOut(console);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(before);
            }
            return console.ToString();
        }

        /// <summary>Waits for a task of the program's own, pumping the window's messages meanwhile.</summary>
        public static T Result<T>(System.Threading.Tasks.Task<T> task)
        {
            // Reading task.Result at once would block the window thread that the task's
            // continuations may need, so messages are pumped until the task is complete.
            Until(() => task.IsCompleted);
            return task.Result;
        }

        /// <summary>Runs the action, answers the first dialog of that kind it shows, and returns its text.</summary>
        public static string Answer(DialogResult answer, Action action, string dialog = "MessageBoxForm")
        {
            string text = null;
            // A WinForms timer ticks on this thread, inside the modal dialog's own message loop,
            // so it can find and close the dialog while action is blocked showing it.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (text == null && open.GetType().Name == dialog)
                    {
                        // Takes a private msgbox_text field when the dialog type has one, else the
                        // window title.
                        text = (string)open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(open) ?? open.Text;
                        // Setting DialogResult on a modal form closes it and hands that value back
                        // to the code that showed it.
                        open.DialogResult = answer;
                        timer.Stop();
                        return;
                    }
                }
            };
            timer.Start();
            action();
            // If the action shows no dialog of that kind, this wait runs out and throws.
            Until(() => text != null);
            timer.Dispose();
            return text;
        }

        /// <summary>
        /// Polls every 10 ms, calling DoEvents so the window and its posted work keep running; past
        /// the limit it throws TimeoutException.
        /// </summary>
        public static void Until(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end) throw new TimeoutException("The job did not finish");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            // The form may already have disposed itself, a case that Start also allows for.
            if (Form != null && !Form.IsDisposed) Form.Dispose();
            foreach (Process server in servers)
            {
                // Each server is killed and waited for before the folder is deleted, so none is
                // still using its files.
                server.Kill();
                server.WaitForExit();
            }
            Directory.Delete(Dir, true);
        }

        private static void Edit(string from, string to, Action<JObject> change)
        {
            JObject data = JObject.Parse(File.ReadAllText(from));
            // A null change gives an unedited copy; either way the file is rewritten from the
            // parsed object.
            change?.Invoke(data);
            File.WriteAllText(to, data.ToString());
        }

        private void Serve(int port, string script, params string[] args)
        {
            // The script path and each argument are wrapped in quotes, so a path with spaces stays
            // one argument.
            servers.Add(Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Root, script) + "\" \"" + string.Join("\" \"", args) + "\"") { UseShellExecute = false }));
            Until(() =>
            {
                // A successful TCP connect means the server is listening; a refused one means it
                // is not ready yet, and after 10 seconds Until throws.
                try { using (new TcpClient("127.0.0.1", port)) return true; }
                catch (SocketException) { return false; }
            }, 10);
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and then released for the
            // server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRoot()
        {
            // Walks up parent folders until one holds stubs; TrimEnd removes a trailing '/' so
            // GetDirectoryName moves up a level.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>The window's synchronization context, counting the async void handlers still running.</summary>
        private sealed class Pending : SynchronizationContext
        {
            /// <summary>
            /// Post and Send go to a real WinForms context, so work still runs on the window's
            /// thread and only the counting is added.
            /// </summary>
            private readonly WindowsFormsSynchronizationContext window = new WindowsFormsSynchronizationContext();
            public int Count;
            public override void Post(SendOrPostCallback callback, object state) => window.Post(callback, state);
            public override void Send(SendOrPostCallback callback, object state) => window.Send(callback, state);
            public override void OperationStarted() => Interlocked.Increment(ref Count);
            public override void OperationCompleted() => Interlocked.Decrement(ref Count);
            /// <summary>
            /// Returning itself from CreateCopy keeps every copy counting into the same Count.
            /// </summary>
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
