namespace BelteDex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Pelranix.BelteDex;
    using Pelranix.BelteDex.ComnMem;
    using Pelranix.BelteDex.parts;
    using PelranixStandIn;
    using Xunit;

    /// <summary>
    /// Shows BelteDexMainForm on the tests' UI thread, and plays the input program on the other
    /// side of both channels: requests are recorded and answered, and commands are sent the way
    /// the input program sends them.
    /// </summary>
    public sealed class Browser : IDisposable
    {
        public static readonly string Pages = Path.Combine(Path.GetTempPath(), "beltedex-pages");

        /// <summary>
        /// The settings file that the form's choices rewrite; each browser puts it back.
        /// </summary>
        public static readonly string Settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelteDex.exe.config");
        private static readonly string settingsText = File.ReadAllText(Settings);

        public readonly Channel Requests = new Channel(BrowserToPelranix.MEMORY_ID);
        public readonly Channel Commands = new Channel(PelranixToBrowser.MEMORY_ID);
        private readonly List<string> received = new List<string>();
        private static readonly Control dispatcher = StartUiThread();
        private readonly Thread server;
        private volatile bool stopping;

        public BelteDexMainForm Form { get; private set; }

        /// <summary>
        /// One UI thread with a message loop serves every form of the test run.
        /// </summary>
        private static Control StartUiThread()
        {
            Control control = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne();
            return control;
        }

        static Browser()
        {
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            Directory.CreateDirectory(PelranixFavorites.GetFavoritesPath());
            Directory.CreateDirectory(Pages);
        }

        public static void RestoreSettings()
        {
            File.WriteAllText(Settings, settingsText);
        }

        /// <summary>
        /// A value in the settings file that the form's choices rewrite.
        /// </summary>
        public static string Setting(string key)
        {
            System.Xml.XmlDocument settings = new System.Xml.XmlDocument();
            settings.Load(Settings);
            return settings.SelectSingleNode("//appSettings/add[@key='" + key + "']/@value").Value;
        }

        public Browser()
        {
            Assert.True(Requests.Initialize());
            Assert.True(Commands.Initialize());
            // Some choices keep the browser busy for a second before it answers.
            Commands.ReadRetryCount = 50;
            server = new Thread(Serve);
            server.IsBackground = true;
            server.Start();

            ManualResetEvent shown = new ManualResetEvent(false);
            dispatcher.Invoke((MethodInvoker)delegate
            {
                Form = new BelteDexMainForm();
                Form.Shown += (sender, e) => shown.Set();
                Form.Show();
            });
            Assert.True(shown.WaitOne(30000), "the window did not open");
            WaitFor(() => Received.Any(r => r.StartsWith("StartBrowser(")));
            // The home page has loaded.
            WaitFor(() => Address != "");
        }

        /// <summary>
        /// Every request the browser wrote, oldest first.
        /// </summary>
        public List<string> Received
        {
            get
            {
                lock (received)
                {
                    return received.ToList();
                }
            }
        }

        private void Serve()
        {
            while (!stopping)
            {
                string request = Requests.SyncMemReadInfinite();
                if (request == null)
                {
                    continue;
                }
                lock (received)
                {
                    received.Add(request);
                }
                Requests.SyncMemWrite(Program.Answer(request));
            }
        }

        /// <summary>
        /// Sends one command and returns the browser's reply.
        /// </summary>
        public string Send(string command)
        {
            return Commands.SyncMemWriteAndRead(command + "\n");
        }

        public T Ui<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        public void Ui(Action act)
        {
            Form.Invoke(act);
        }

        public WebBrowser Web
        {
            get { return Find<WebBrowser>("webBrowser1"); }
        }

        /// <summary>
        /// An attribute of the page's index-th element with that tag, read as the form reads it.
        /// </summary>
        public string Attribute(string tag, int index, string name)
        {
            WebBrowser web = Web;
            return Ui(() => web.Document.GetElementsByTagName(tag)[index].GetAttribute(name));
        }

        public T Find<T>(string name) where T : Control
        {
            return Ui(() => (T)Form.Controls.Find(name, true)[0]);
        }

        /// <summary>
        /// The list box that is shown, the one the scan and the commands act on.
        /// </summary>
        public ListBox Shown
        {
            get { return Ui(() => Form.Controls.OfType<ListBox>().First(l => l.Visible)); }
        }

        public string[] Items
        {
            get
            {
                ListBox list = Shown;
                return Ui(() => list.Items.Cast<object>().Select(o => o.ToString()).ToArray());
            }
        }

        public string Selected
        {
            get
            {
                ListBox list = Shown;
                return Ui(() => Convert.ToString(list.SelectedItem));
            }
        }

        public string Address
        {
            get { return Ui(() => Form.Controls.Find("urlLabel", true)[0].Text); }
        }

        public static void WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.Now.AddSeconds(15);
            while (!condition() && DateTime.Now < until)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// Writes a page under the temporary pages folder and returns its file: URL.
        /// </summary>
        public static string Page(string name, string body)
        {
            string path = Path.Combine(Pages, name);
            File.WriteAllText(path, "<html><head><title>" + name + "</title></head><body>" + body + "</body></html>");
            return new Uri(path).AbsoluteUri;
        }

        /// <summary>
        /// Loads a page by the input program's URL command and waits for it.
        /// </summary>
        public void Open(string url)
        {
            Assert.Equal("OK\n", Send("EventUrl(" + url + ")"));
            WaitFor(() => Address == url && Shown.Name == "listBoxMenu");
        }

        /// <summary>
        /// Puts the scan on a row of the shown list, then confirms it with the input program's
        /// click command.
        /// </summary>
        public void Choose(string item)
        {
            ListBox list = Shown;
            int index = Ui(() => list.Items.IndexOf(item));
            Assert.True(index >= 0, item + " is not in " + list.Name);
            Ui(() => list.SelectedIndex = index);
            Assert.Equal("OK\n", Send("EventClick"));
        }

        public void Dispose()
        {
            try
            {
                dispatcher.Invoke((MethodInvoker)delegate
                {
                    Form.petecur.Dispose();
                    Form.Close();
                });
            }
            finally
            {
                RestoreSettings();
                stopping = true;
                Requests.SuspendReadInfinite();
                server.Join(5000);
                Requests.Finalize();
                Commands.Finalize();
            }
        }
    }

    /// <summary>
    /// BelteDex.exe run as its own process, the way the README's start command runs it, with the
    /// test as its input program. It returns once the start notice has been answered.
    /// </summary>
    public sealed class RunningBrowser : IDisposable
    {
        private readonly Channel requests = new Channel(BrowserToPelranix.MEMORY_ID);
        private readonly Channel commands = new Channel(PelranixToBrowser.MEMORY_ID);

        public RunningBrowser()
        {
            Assert.True(requests.Initialize() && commands.Initialize());
            commands.ReadRetryCount = 50;
            ProcessStartInfo start = new ProcessStartInfo("mono", "BelteDex.exe");
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["MONO_BROWSER_ENGINE"] = "webkit";
            Process = Process.Start(start);
            Process.BeginOutputReadLine();
            Assert.Equal("StartBrowser(NULL)\n", requests.SyncMemReadInfinite());
            Assert.True(requests.SyncMemWrite("OK\n"));
        }

        public Process Process { get; private set; }

        public string Send(string command)
        {
            return commands.SyncMemWriteAndRead(command + "\n");
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.Kill();
            }
            Process.Dispose();
            requests.Finalize();
            commands.Finalize();
        }
    }
}
