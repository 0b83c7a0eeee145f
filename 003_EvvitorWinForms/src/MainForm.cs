/*
 * Hosts the desktop web application in a WebView2 control and answers the commands the page sends
 * as web messages. The constructor points the control at a per-user data folder. On Load the
 * control starts with a fixed-version runtime, a virtual host name is mapped to the local dist
 * folder, and the page loads from that host. Navigation away from the application URL is cancelled
 * and sent back. Page messages close the window, return the file version, load a chosen file into
 * the page, or download an export to a chosen file through AgentClient on a background task.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Evvitor.WinForms
{
    public class MainForm : Form
    {
        /// <summary>
        /// Raised from NavigationCompleted only while isFirstNavigationCompleted is false; the
        /// application context uses it to close the splash form.
        /// </summary>
        public event EventHandler Ready;

        /// <summary>
        /// Its host is the name mapped to the dist folder in EnsureWebView_Config. The full string
        /// is the prefix that every allowed navigation must start with.
        /// </summary>
        private Uri applicationUrl = new Uri($"http://evvitor-desktop-app/index.html");

        private bool isFirstNavigationCompleted;
        private AgentConfig agentConfig;

        private IContainer components;
        private Microsoft.Web.WebView2.WinForms.WebView2 webView;
        private OpenFileDialog openFileDialog;
        private SaveFileDialog saveFileDialog;

        public MainForm()
        {
            this.isFirstNavigationCompleted = false;

            InitializeComponent();
            // Must run after InitializeComponent, which sets CreationProperties to null.
            EnsureWebView_LocalFolder();

            this.agentConfig = new AgentConfig();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            EnsureWebView_Config();
        }

        #region WebView2

        private string LocalWebViewAppPath
        {
            get
            {
                // Per-user folder under LocalApplicationData, used as the WebView2 user data
                // folder both here and in EnsureWebView_Config.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evvitor");
            }
        }

        private string LocalWebViewExecPath
        {
            get
            {
                // Resolved against the process's current directory, not the executable's folder,
                // so the runtime folder must sit in the directory the app is started from.
                return Path.Combine(Environment.CurrentDirectory, "Microsoft.WebView2.FixedVersionRuntime.92.0.902.62.x64");
            }
        }

        private string AppDistPath
        {
            get
            {
                // Folder that holds the web application's files served under the virtual host
                // name; it is also resolved against the current directory.
                return Path.Combine(Environment.CurrentDirectory, "dist");
            }
        }

        private void EnsureWebView_LocalFolder()
        {
            if (!Directory.Exists(this.LocalWebViewAppPath))
            {
                Directory.CreateDirectory(this.LocalWebViewAppPath);
            }

            if (Directory.Exists(this.LocalWebViewAppPath))
            {
                this.webView.CreationProperties = new Microsoft.Web.WebView2.WinForms.CoreWebView2CreationProperties()
                {
                    UserDataFolder = this.LocalWebViewAppPath
                };
            }
        }

        /// <summary>
        /// The steps must run in this order: the environment must exist before the core is created,
        /// and the host mapping must be in place before Source is set. Otherwise the first request
        /// to evvitor-desktop-app would not resolve to the dist folder. Because this method is
        /// async void, an exception from these awaits is raised on the UI synchronization context
        /// instead of being returned to MainForm_Load.
        /// </summary>
        private async void EnsureWebView_Config()
        {

            // The first argument is passed to the browser process as an additional command-line
            // argument; the language and target-version arguments are left null.
            CoreWebView2EnvironmentOptions options = new CoreWebView2EnvironmentOptions("--disable-web-security", null, null, false);
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(LocalWebViewExecPath, LocalWebViewAppPath, options);
            await this.webView.EnsureCoreWebView2Async(environment);

            // Allow permits cross-origin access to the mapped files, including requests that are
            // subject to CORS.
            this.webView.CoreWebView2.SetVirtualHostNameToFolderMapping("evvitor-desktop-app", AppDistPath, CoreWebView2HostResourceAccessKind.Allow);

            this.webView.Source = applicationUrl;
        }

        private void webView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // The flag starts false in the constructor; Ready is raised for a completed navigation
            // only while it stays false.
            if (!this.isFirstNavigationCompleted)
            {
                if (Ready != null)
                {
                    Ready.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void webView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            this.webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
        }

        private void webView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // System.Text.Json matches property names case-sensitively by default, so the page
            // must send Command and Data with this exact casing. A message that is not a JSON
            // object throws here. Commands are compared as exact strings, and an unknown command
            // does nothing.
            var webMessageReceived = JsonSerializer.Deserialize<PostMessage>(e.WebMessageAsJson);

            if (webMessageReceived.Command == "quit")
            {
                this.Close();
                return;
            }

            if (webMessageReceived.Command == "version")
            {
                var ver = new
                {
                    Version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion,
                    Command = "version"
                };

                this.webView.CoreWebView2.PostWebMessageAsJson(JsonSerializer.Serialize(ver));
                return;
            }

            if (webMessageReceived.Command == "open")
            {
                // On Cancel nothing is posted back to the page.
                DialogResult result = this.openFileDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    OpenResultFile(this.openFileDialog.FileName);
                    return;
                }
            }
            else if (webMessageReceived.Command == "export-to-excel-odczyty")
            {
                // Data was deserialized as a JsonElement, whose ToString returns the raw JSON text
                // of an object. That text is parsed again into ExportToExcelCmd using the same
                // case-sensitive names. A message without Data makes this ToString throw on null.
                var excelCmdSerialized = webMessageReceived.Data.ToString();
                var excelCmd = JsonSerializer.Deserialize<ExportToExcelCmd>(excelCmdSerialized);

                DialogResult result = this.saveFileDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // Returns as soon as the download starts; the page gets no message when it
                    // finishes.
                    SaveResultFile_Odczyty(this.saveFileDialog.FileName, excelCmd);
                    return;
                }
            }
            else if (webMessageReceived.Command == "export-to-excel-alarmy")
            {
                var excelCmdSerialized = webMessageReceived.Data.ToString();
                var excelCmd = JsonSerializer.Deserialize<ExportToExcelCmd>(excelCmdSerialized);

                var result = saveFileDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    SaveResultFile_Alarmy(this.saveFileDialog.FileName, excelCmd);
                }
            }
            else if (webMessageReceived.Command == "export-to-excel-zdarzenia")
            {
                var excelCmdSerialized = webMessageReceived.Data.ToString();
                var excelCmd = JsonSerializer.Deserialize<ExportToExcelCmd>(excelCmdSerialized);

                var result = saveFileDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    SaveResultFile_Zdarzenia(this.saveFileDialog.FileName, excelCmd);
                }
            }
        }

        private void webView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // A prefix test on the full URL string: index.html followed by a fragment or query
            // passes. Another page on the same host, or any other site, is cancelled and replaced
            // by the application URL.
            if (!e.Uri.StartsWith(this.applicationUrl.ToString()))
            {
                e.Cancel = true;
                this.webView.Source = applicationUrl;
            }
        }

        private void OpenResultFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    Task task = new Task(() =>
                    {
                        string text = File.ReadAllText(this.openFileDialog.FileName);
                        this.BeginInvoke(new Action(() =>
                            this.webView.CoreWebView2.PostWebMessageAsJson("{ \"fileContent\": " + text + " }")));
                    });
                    task.Start();
                }
                catch (Exception e)
                {
                    MessageBox.Show(Properties.Resources.MainForm_OpenResultFile_Exception + Environment.NewLine + e.Message,
                                    Properties.Resources.MainForm_ErrorCaption,
                                    MessageBoxButtons.OK, 
                                    MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(Properties.Resources.MainForm_OpenResultFile_FileNotFound,
                                Properties.Resources.MainForm_ErrorCaption, 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The save runs in the background. Errors inside it are shown through the inner catch,
        /// while the outer catch only sees failures from creating or starting the task.
        /// </summary>
        private void SaveResultFile_Odczyty(string fileName, ExportToExcelCmd excelCmd)
        {
            try
            {
                // The Task constructor takes an Action, so this async lambda runs as async void.
                // The Task counts as finished at the first await, and nothing waits for the
                // download.
                Task task = new Task(async () =>
                {
                    // The base URL is read from the registry on each export, so a changed value
                    // applies to the next export.
                    AgentClient agentClient = new AgentClient(this.agentConfig.ApiServerBaseUrl);

                    try
                    {
                        // FileMode.Create truncates an existing file. The using block closes the
                        // file after the copy, and a failed download leaves whatever bytes were
                        // already written.
                        using (var streamToWriteTo = File.Open(fileName, FileMode.Create, FileAccess.Write))
                        {
                            await agentClient.OdczytyHistoria_GetToStream(excelCmd, streamToWriteTo);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch runs off the UI thread, so the message box is marshalled back
                        // to it with BeginInvoke.
                        this.BeginInvoke(new Action(() =>
                        MessageBox.Show(Properties.Resources.MainForm_OpenResultFile_Exception + Environment.NewLine + ex.Message,
                                        Properties.Resources.MainForm_ErrorCaption,
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error)));
                    }

                });
                task.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show(Properties.Resources.MainForm_OpenResultFile_Exception + Environment.NewLine + e.Message,
                                Properties.Resources.MainForm_ErrorCaption,
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same background flow as SaveResultFile_Odczyty, using the alarmy export.
        /// </summary>
        private void SaveResultFile_Alarmy(string fileName, ExportToExcelCmd excelCmd)
        {
            try
            {
                Task task = new Task(async () =>
                {
                    AgentClient agentClient = new AgentClient(this.agentConfig.ApiServerBaseUrl);

                    try
                    {
                        using (var streamToWriteTo = File.Open(fileName, FileMode.Create, FileAccess.Write))
                        {
                            await agentClient.Alarmy_GetToStream(excelCmd, streamToWriteTo);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.BeginInvoke(new Action(() =>
                        MessageBox.Show(Properties.Resources.MainForm_OpenResultFile_Exception + Environment.NewLine + ex.Message, 
                                        Properties.Resources.MainForm_ErrorCaption,
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error)));
                    }

                });
                task.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show(Properties.Resources.MainForm_OpenResultFile_Exception + Environment.NewLine + e.Message,
                                Properties.Resources.MainForm_ErrorCaption,
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same background flow as SaveResultFile_Odczyty, using the zdarzenia export.
        /// </summary>
        private void SaveResultFile_Zdarzenia(string fileName, ExportToExcelCmd excelCmd)
        {
            try
            {
                Task task = new Task(async () =>
                {
                    AgentClient agentClient = new AgentClient(this.agentConfig.ApiServerBaseUrl);

                    try
                    {
                        using (var streamToWriteTo = File.Open(fileName, FileMode.Create, FileAccess.Write))
                        {
                            await agentClient.Zdarzenia_GetToStream(excelCmd, streamToWriteTo);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.BeginInvoke(new Action(() =>
                        MessageBox.Show(Properties.Resources.MainForm_OpenResultFile_Exception + Environment.NewLine + ex.Message,
                                        Properties.Resources.MainForm_ErrorCaption,
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error)));
                    }

                });
                task.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show(Properties.Resources.MainForm_OpenResultFile_Exception + Environment.NewLine + e.Message,
                                Properties.Resources.MainForm_ErrorCaption,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets CreationProperties to null, which EnsureWebView_LocalFolder later replaces. Wires
        /// the four WebView2 events handled above, and gives the save dialog a CSV filter first.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.webView = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.openFileDialog = new OpenFileDialog();
            this.saveFileDialog = new SaveFileDialog();
            ((ISupportInitialize)(this.webView)).BeginInit();
            this.SuspendLayout();
            // 
            // webView
            // 
            this.webView.CreationProperties = null;
            this.webView.DefaultBackgroundColor = Color.White;
            this.webView.Dock = DockStyle.Fill;
            this.webView.Location = new Point(0, 0);
            this.webView.Name = "webView";
            this.webView.Size = new Size(1264, 861);
            this.webView.TabIndex = 0;
            this.webView.ZoomFactor = 1D;
            this.webView.CoreWebView2InitializationCompleted += new EventHandler<CoreWebView2InitializationCompletedEventArgs>(this.webView_CoreWebView2InitializationCompleted);
            this.webView.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(this.webView_NavigationStarting);
            this.webView.NavigationCompleted += new EventHandler<CoreWebView2NavigationCompletedEventArgs>(this.webView_NavigationCompleted);
            this.webView.WebMessageReceived += new EventHandler<CoreWebView2WebMessageReceivedEventArgs>(this.webView_WebMessageReceived);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Pliki CSV|*.csv|Wszystkie pliki|*.*";
            // 
            // MainForm
            // 
            this.AccessibleName = "";
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1264, 861);
            this.Controls.Add(this.webView);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Evvitor ";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.MainForm_Load);
            ((ISupportInitialize)(this.webView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shape of each incoming web message; after deserialization Data holds a JsonElement.
        /// </summary>
        private class PostMessage
        {
            public string Command { get; set; }
            public object Data { get; set; }
        }
    }
}
