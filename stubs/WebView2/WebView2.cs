// Stand-in for the WebView2 WinForms control (namespace Microsoft.Web.WebView2.WinForms): only the
// members the desktop program (003 MainForm) uses. In place of the page it shows a log of what
// happens (navigation, messages the program posts) and a line where a person types a web message
// (JSON with Command and Data), sent as the page would send it. The same log goes to standard
// output, and lines typed on standard input are sent too.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
        public string UserDataFolder { get; set; }
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private readonly TextBox logTextBox;
        private readonly TextBox webMessageTextBox;
        private readonly Button sendWebMessageButton;
        private readonly System.Windows.Forms.Timer navigationTimer;
        private Uri source;

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;
        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        public WebView2()
        {
            this.logTextBox = new TextBox { Name = "logTextBox", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            this.webMessageTextBox = new TextBox { Name = "webMessageTextBox", Dock = DockStyle.Fill };
            this.sendWebMessageButton = new Button { Name = "sendWebMessageButton", Text = "Send", Dock = DockStyle.Right };
            Panel messagePanel = new Panel { Dock = DockStyle.Bottom, Height = 26 };
            messagePanel.Controls.Add(this.webMessageTextBox);
            messagePanel.Controls.Add(this.sendWebMessageButton);
            this.Controls.Add(this.logTextBox);
            this.Controls.Add(messagePanel);

            this.sendWebMessageButton.Click += (sender, e) => SendTypedWebMessage();
            this.webMessageTextBox.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    SendTypedWebMessage();
                }
            };

            // A real page loads after a while; the splash stays up until then.
            this.navigationTimer = new System.Windows.Forms.Timer { Interval = 1000 };
            this.navigationTimer.Tick += (sender, e) =>
            {
                this.navigationTimer.Stop();
                ShowLine("navigated: " + this.source);
                NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
            };
        }

        /// <summary>
        /// CreationProperties is only stored and never read, unlike WebView2, which uses it to
        /// create its environment when the control starts the browser by itself.
        /// </summary>
        public CoreWebView2CreationProperties CreationProperties { get; set; }

        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>
        /// ZoomFactor is only stored and nothing shown changes with it, unlike WebView2, where
        /// setting it zooms the page.
        /// </summary>
        public double ZoomFactor { get; set; } = 1D;

        public Color DefaultBackgroundColor
        {
            get { return this.logTextBox.BackColor; }
            set { this.logTextBox.BackColor = value; }
        }

        /// <summary>
        /// Setting it raises NavigationStarting; unless cancelled the address is taken and
        /// NavigationCompleted follows from the message loop.
        /// </summary>
        public Uri Source
        {
            get { return this.source; }
            set
            {
                CoreWebView2NavigationStartingEventArgs args = new CoreWebView2NavigationStartingEventArgs(value.ToString());
                NavigationStarting?.Invoke(this, args);
                if (args.Cancel)
                {
                    ShowLine("cancelled: " + value);
                    return;
                }
                this.source = value;
                string folder = null;
                if (CoreWebView2 != null && CoreWebView2.VirtualHostFolders.TryGetValue(value.Host, out folder))
                {
                    string file = Path.Combine(folder, value.AbsolutePath.TrimStart('/'));
                    folder = " (" + file + (File.Exists(file) ? ")" : ", missing)");
                }
                ShowLine("navigating: " + value + folder);
                this.navigationTimer.Start();
            }
        }

        /// <summary>
        /// The environment argument is ignored and no browser starts. CoreWebView2 is created and
        /// CoreWebView2InitializationCompleted is raised right inside this call, so the returned
        /// task is already complete. In WebView2, initialization finishes later, asynchronously.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(ShowLine);
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
                new Thread(ReadStandardInput) { IsBackground = true }.Start();
            }
            return Task.CompletedTask;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void SendTypedWebMessage()
        {
            string json = this.webMessageTextBox.Text;
            this.webMessageTextBox.Clear();
            ReceiveWebMessage(json);
        }

        private void ReceiveWebMessage(string json)
        {
            ShowLine("received: " + json);
            WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(json));
        }

        private void ReadStandardInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && IsHandleCreated)
                {
                    BeginInvoke(new Action<string>(ReceiveWebMessage), line);
                }
            }
        }

        private void ShowLine(string line)
        {
            this.logTextBox.AppendText(line + Environment.NewLine);
            Console.Out.WriteLine(line);
        }
    }
}
