/*
 * Runs the desktop program in two ways. In process, a test shows MainForm, types web messages into
 * its message line and reads replies from its log box. As a child mono process, it is fed through
 * standard input and read through standard output. The static constructor puts the registry and
 * data folders under a temporary root and starts an HttpListener on a free loopback port, served
 * from a background thread. It stores that address as ApiServerBaseUrl, so export commands reach
 * ServeAgent. WinForms timers, whose ticks keep running inside modal loops, answer file dialogs
 * and message boxes; Pump and WaitForLine limit each wait to 30 seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evvitor.WinForms.Tests
{
    /// <summary>
    /// The desktop program under Mono (Xvfb) with the WebView2 stand-in: web messages go in through the
    /// stand-in's message line (or standard input), what the program posts comes out of its log (or
    /// standard output). An HttpListener on 127.0.0.1 stands for the agent's get-export routes. The
    /// registry store (MONO_REGISTRY_PATH) and local data folder (XDG_DATA_HOME) are the test's own.
    /// </summary>
    public class MainFormTests
    {
        /// <summary>
        /// One folder per run holds the registry, the data folder and the files the tests write.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "evvitor-winforms-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The program's own assembly path, used both to start it under mono and to read its file
        /// version.
        /// </summary>
        static readonly string ProgramPath = typeof(MainForm).Assembly.Location;
        static readonly HttpListener Agent = new HttpListener();

        static MainFormTests()
        {
            // Set before any registry access; child processes started later inherit these
            // variables, so they read the same registry and see the same ApiServerBaseUrl.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));

            // Binding port 0 lets the system pick a free port, which the listener takes once the
            // probe stops.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Agent.Prefixes.Add($"http://127.0.0.1:{port}/");
            Agent.Start();
            // A background thread, so the endless serving loop does not keep the test process
            // alive.
            new Thread(ServeAgent) { IsBackground = true }.Start();

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AgentConfig.AgentRegistryKey))
            {
                key.SetValue("ApiServerBaseUrl", $"http://127.0.0.1:{port}");
            }
        }

        /// <summary>
        /// Answers each POST with a CSV naming the route and the request body it got; a request for
        /// 1999 gets a server error.
        /// </summary>
        static void ServeAgent()
        {
            while (true)
            {
                // GetContext blocks until the next request arrives, so requests are served one at
                // a time.
                HttpListenerContext context = Agent.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // Any body containing 1999 gets status 500, which the failing-export test relies
                // on; every other request gets 200.
                context.Response.StatusCode = body.Contains("1999") ? 500 : 200;
                // Echoes the route path and the request body after a sep=; line, so a test can
                // check both from the saved file.
                byte[] csv = System.Text.Encoding.UTF8.GetBytes("sep=;\r\n" + context.Request.Url.AbsolutePath + ";" + body + "\r\n");
                context.Response.ContentType = "application/octet-stream";
                context.Response.OutputStream.Write(csv, 0, csv.Length);
                context.Response.Close();
            }
        }

        static void Pump(Func<bool> done, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Calls DoEvents between checks, so timers, dialogs and the form's own handlers keep
            // running on this thread while it waits.
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static T Get<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Types a web message into the stand-in's line and sends it.</summary>
        static void Send(Form form, string json)
        {
            Get<TextBox>(form, "webMessageTextBox").Text = json;
            Get<Button>(form, "sendWebMessageButton").PerformClick();
        }

        static string WaitForLog(Form form, string prefix)
        {
            string line = null;
            // Takes the first log line with the prefix, so a test sees the earliest such line, not
            // the latest.
            Pump(() => (line = Get<TextBox>(form, "logTextBox").Lines.FirstOrDefault(l => l.StartsWith(prefix))) != null, prefix);
            return line;
        }

        /// <summary>The next file dialog gets this file name typed in and is accepted.</summary>
        static void AnswerFileDialogWith(string fileName)
        {
            // Not in a using block: the timer must outlive this method and keep ticking until the
            // dialog opens, and it disposes itself on the first tick that finds one.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    timer.Dispose();
                    // The dialog's focused control takes the file name and its accept button
                    // confirms it. Call this before the action that opens the dialog, because that
                    // action does not return until the dialog closes.
                    dialog.ActiveControl.Text = fileName;
                    ((Button)dialog.AcceptButton).PerformClick();
                }
            };
            timer.Start();
        }

        static void WithMainForm(Action<MainForm> job)
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                job(form);
                form.Close();
            }
        }

        static string WaitForLine(BlockingCollection<string> lines, string prefix)
        {
            string line;
            // The 30-second limit applies to each line in turn, so a steady stream of other lines
            // can stretch the wait; lines that do not match are consumed and lost.
            while (lines.TryTake(out line, TimeSpan.FromSeconds(30)))
            {
                if (line.StartsWith(prefix))
                {
                    return line;
                }
            }
            throw new TimeoutException(prefix);
        }

        /// <summary>Starts the program itself, as the README does, once its page has loaded.</summary>
        static Process StartProgram(out BlockingCollection<string> output)
        {
            // The path is quoted so it stays one argument; standard input and output are
            // redirected to carry web messages in and posted replies out.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + ProgramPath + "\"")
            {
                WorkingDirectory = Path.GetDirectoryName(ProgramPath),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            Process program = Process.Start(start);
            BlockingCollection<string> lines = new BlockingCollection<string>();
            program.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
            program.BeginOutputReadLine();
            try
            {
                // Returns only after the program reports navigated, so no command is sent before
                // its page has loaded; on a timeout the process is killed before the exception
                // propagates.
                WaitForLine(lines, "navigated: ");
            }
            catch
            {
                Stop(program);
                throw;
            }
            output = lines;
            return program;
        }

        static void Stop(Process program)
        {
            if (!program.HasExited)
            {
                // Kills the program only if it is still running; after a normal quit, this does
                // nothing.
                program.Kill();
            }
        }

        [Fact]
        public void Start_ShowsSplashThenMainWindowOnceNavigated()
        {
            SplashForm splash = new SplashForm();
            EvvitorApplicationContext context = new EvvitorApplicationContext(splash);
            MainForm main = null;
            bool splashOverDisabledMain = false, mainReady = false;
            System.Windows.Forms.Timer watch = new System.Windows.Forms.Timer { Interval = 50 };
            Stopwatch elapsed = Stopwatch.StartNew();
            // Each tick notes whether the splash was seen over a disabled main window. Once main
            // is enabled and the splash disposed, the tick checks the log for the navigation and
            // closes main. Otherwise, after 30 seconds, ExitThread ends the loop, so a hung start
            // fails the assertions instead of blocking.
            watch.Tick += (sender, e) =>
            {
                main = main ?? Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                // Once any tick sees the splash over the disabled window, |= keeps the flag true.
                splashOverDisabledMain |= main != null && splash.Visible && !main.Enabled;
                if (main != null && main.Enabled && splash.IsDisposed)
                {
                    mainReady = Get<TextBox>(main, "logTextBox").Text.Contains("navigated: http://evvitor-desktop-app/index.html");
                    main.Close();
                }
                else if (elapsed.Elapsed > TimeSpan.FromSeconds(30))
                {
                    context.ExitThread();
                }
            };
            watch.Start();
            // Runs the message loop on the test thread until the context ends, starting from the
            // splash form.
            Application.Run(context);
            watch.Dispose();

            Assert.True(splashOverDisabledMain);
            Assert.True(mainReady);
        }

        [Fact]
        public void Version_RepliesWithTheProgramsFileVersion()
        {
            using (Process program = StartProgram(out BlockingCollection<string> output))
            {
                try
                {
                    // The command goes in on standard input; the reply comes out on standard
                    // output with a posted: prefix.
                    program.StandardInput.WriteLine("{\"Command\":\"version\"}");
                    string version = FileVersionInfo.GetVersionInfo(ProgramPath).FileVersion;
                    // The expected version is read from the file version of the same assembly, so
                    // the test follows the build's version.
                    Assert.Equal("posted: {\"Version\":\"" + version + "\",\"Command\":\"version\"}", WaitForLine(output, "posted: "));
                }
                finally
                {
                    Stop(program);
                }
            }
        }

        [Fact]
        public void Quit_EndsTheProgram()
        {
            using (Process program = StartProgram(out _))
            {
                try
                {
                    program.StandardInput.WriteLine("{\"Command\":\"quit\"}");
                    Assert.True(program.WaitForExit(30000));
                    // Exit code 0 within 30 seconds shows that quit ended the program itself,
                    // before Stop runs.
                    Assert.Equal(0, program.ExitCode);
                }
                finally
                {
                    Stop(program);
                }
            }
        }

        [Fact]
        public void Open_PostsTheChosenFilesContent()
        {
            string file = Path.Combine(Root, "wynik.json");
            File.WriteAllText(file, "{\"Odczyty\":[1,2,3]}");

            WithMainForm(form =>
            {
                AnswerFileDialogWith(file);
                Send(form, "{\"Command\":\"open\"}");
                // The chosen file's JSON is posted as it stands, inside a fileContent object.
                Assert.Equal("posted: { \"fileContent\": {\"Odczyty\":[1,2,3]} }", WaitForLog(form, "posted: "));
            });
        }

        [Theory]
        [InlineData("export-to-excel-odczyty", "/api/odczyty/get-export")]
        [InlineData("export-to-excel-alarmy", "/api/alarmy/get-export")]
        [InlineData("export-to-excel-zdarzenia", "/api/zdarzenia/get-export")]
        public void Export_SavesTheAgentsCsvToTheChosenFile(string command, string route)
        {
            string file = Path.Combine(Root, command + ".csv");
            // ServeAgent echoes the route and the body the program sent, which carries IdAgenta as
            // null and StartDate and EndDate as DateMin and DateMax; Interval is not among them.
            string expected = "sep=;\r\n" + route + ";{\"IdAgenta\":null,\"DateMin\":\"2024-01-01T00:00:00\",\"DateMax\":\"2024-01-02T00:00:00\"}\r\n";

            WithMainForm(form =>
            {
                AnswerFileDialogWith(file);
                Send(form, "{\"Command\":\"" + command + "\",\"Data\":{\"StartDate\":\"2024-01-01T00:00:00\",\"EndDate\":\"2024-01-02T00:00:00\",\"Interval\":60}}");
                // Polls until the file exists and its whole text matches; ReadClosed gives null
                // while the program still holds the file open, so a half-written file just means
                // another try.
                Pump(() => File.Exists(file) && ReadClosed(file) == expected, file);
            });
        }

        [Theory]
        [InlineData("missing", "2024")]
        [InlineData("", "1999")]
        public void Export_ThatFailsShowsItsErrorBoxOnTheFormsThread(string folder, string year)
        {
            Form box = null;
            bool? onFormsThread = null;
            WithMainForm(form =>
            {
                using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    closer.Tick += (sender, e) =>
                    {
                        // The box is the first visible open form whose type is nested in
                        // MessageBox, and it is kept once found.
                        box = box ?? Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().DeclaringType == typeof(MessageBox) && f.Visible);
                        if (box != null && onFormsThread == null)
                        {
                            // InvokeRequired false means the box belongs to the thread running the
                            // form; the null check records this only once.
                            onFormsThread = !box.InvokeRequired;
                            // BeginInvoke queues the click, so the box closes after this tick
                            // returns.
                            box.BeginInvoke(new Action(() => ((Button)box.AcceptButton).PerformClick()));
                        }
                    };
                    closer.Start();
                    AnswerFileDialogWith(Path.Combine(Root, folder, "zdarzenia.csv"));
                    Send(form, "{\"Command\":\"export-to-excel-zdarzenia\",\"Data\":{\"StartDate\":\"" + year + "-01-01T00:00:00\",\"EndDate\":\"" + year + "-01-02T00:00:00\",\"Interval\":60}}");
                    Pump(() => box != null && !box.Visible, "the error box to close");
                }
            });

            // A null result, when no box was ever seen, fails as well.
            Assert.True(onFormsThread);
        }

        /// <summary>The file's text once the program has closed it.</summary>
        static string ReadClosed(string file)
        {
            try
            {
                // Any IOException, including a missing file, gives null, so the caller's
                // comparison fails and it polls again.
                return File.ReadAllText(file);
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
