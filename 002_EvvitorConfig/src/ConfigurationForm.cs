/*
 * Shows the agent's settings as a two-column table of labels and editors and writes edits back. On
 * Load the three config objects are created and LoadSettings copies their values into the
 * controls. Save copies the controls back through the config setters and then calls LoadSettings
 * again; Defaults resets the controller and logger settings and reloads. Any exception in these
 * steps goes to an error box and the form stays open. The config objects are disposable and are
 * released with the form.
 */
using Evvitor.Agent.Logging;
using Evvitor.Config.Controllers;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Evvitor.Config
{
    /// <summary>
    /// The program's main window: one control per value under HKLM\SOFTWARE\Evvitor\Agent, loaded
    /// through AgentConfig, SterownikConfig and LoggerConfig and written back through their setters.
    /// </summary>
    public class ConfigurationForm : Form
    {
        /// <summary>
        /// Assigned in ConfigurationForm_Load, not in the constructor, so a failure to open the
        /// settings reaches ShowError; a field is still null if its constructor threw.
        /// </summary>
        private AgentConfig agentConfig;
        private SterownikConfig sterownikConfig;
        private LoggerConfig loggerConfig;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label agentDbFilePathLabel;
        private TextBox agentDbFilePathTextBox;
        private Label odczytyDbFilePathLabel;
        private TextBox odczytyDbFilePathTextBox;
        private Label configRefreshIntervalLabel;
        private NumericUpDown configRefreshIntervalNumericUpDown;
        private Label cloudClientIdLabel;
        private TextBox cloudClientIdTextBox;
        private Label cloudClientSecretLabel;
        private TextBox cloudClientSecretTextBox;
        private Label apiServerBaseUrlLabel;
        private TextBox apiServerBaseUrlTextBox;
        private Label unsentEnqueueIntervalLabel;
        private NumericUpDown unsentEnqueueIntervalNumericUpDown;
        private Label unsentEnqueueLengthLabel;
        private NumericUpDown unsentEnqueueLengthNumericUpDown;
        private Label comPortLabel;
        private ComboBox comPortComboBox;
        private Label deviceIdLabel;
        private NumericUpDown deviceIdNumericUpDown;
        private Label connectRetryCountBeforeFailureLabel;
        private NumericUpDown connectRetryCountBeforeFailureNumericUpDown;
        private Label connectWaitMsLabel;
        private NumericUpDown connectWaitMsNumericUpDown;
        private Label readRetryCountBeforeFailureLabel;
        private NumericUpDown readRetryCountBeforeFailureNumericUpDown;
        private Label readWaitMsLabel;
        private NumericUpDown readWaitMsNumericUpDown;
        private Label lampModBusPinLabel;
        private NumericUpDown lampModBusPinNumericUpDown;
        private Label pumpModBusPinLabel;
        private NumericUpDown pumpModBusPinNumericUpDown;
        private Label buzzerModBusPinLabel;
        private NumericUpDown buzzerModBusPinNumericUpDown;
        private Label valveModBusPinLabel;
        private NumericUpDown valveModBusPinNumericUpDown;
        private Label controllerTypeLabel;
        private ComboBox controllerTypeComboBox;
        private Label reversePumpPinStateLabel;
        private CheckBox reversePumpPinStateCheckBox;
        private Label reverseFrontLidPinStateLabel;
        private CheckBox reverseFrontLidPinStateCheckBox;
        private Label reverseBackLidPinStateLabel;
        private CheckBox reverseBackLidPinStateCheckBox;
        private Label loggerFilePathLabel;
        private TextBox loggerFilePathTextBox;
        private Label minimumLevelLabel;
        private ComboBox minimumLevelComboBox;
        private Button saveButton;
        private Button defaultsButton;

        public ConfigurationForm()
        {
            InitializeComponent();

            // Filled once before any load. LoadSettings then selects the entry from this same
            // array, so SelectedItem matches by reference.
            this.controllerTypeComboBox.Items.AddRange(ControllerTypesManager.AllSupportedControllers);
            // Items are boxed LogEventLevel values, so setting SelectedItem from
            // loggerConfig.MinimumLevel matches by value, and saveButton_Click reads it back with
            // a type pattern.
            foreach (LogEventLevel level in Enum.GetValues(typeof(LogEventLevel)))
            {
                this.minimumLevelComboBox.Items.Add(level);
            }
        }

        /// <summary>
        /// Runs on the Load event wired in InitializeComponent.
        /// </summary>
        private void ConfigurationForm_Load(object sender, EventArgs e)
        {
            try
            {
                this.agentConfig = new AgentConfig();
                this.sterownikConfig = new SterownikConfig();
                this.loggerConfig = new LoggerConfig();
                LoadSettings();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void LoadSettings()
        {
            this.agentDbFilePathTextBox.Text = this.agentConfig.AgentDbFilePath;
            this.odczytyDbFilePathTextBox.Text = this.agentConfig.OdczytyDbFilePath;
            // The Value setter throws when a stored value is outside the control's Minimum (0 by
            // default) and Maximum. That ends LoadSettings at that field and leaves the later
            // controls unfilled, with the message shown by the caller's ShowError.
            this.configRefreshIntervalNumericUpDown.Value = this.agentConfig.ConfigRefreshInterval;
            this.cloudClientIdTextBox.Text = this.agentConfig.CloudClientId;
            this.cloudClientSecretTextBox.Text = this.agentConfig.CloudClientSecret;
            this.apiServerBaseUrlTextBox.Text = this.agentConfig.ApiServerBaseUrl;
            this.unsentEnqueueIntervalNumericUpDown.Value = this.agentConfig.UnsentEnqueueInterval;
            this.unsentEnqueueLengthNumericUpDown.Value = this.agentConfig.UnsentEnqueueLength;

            // The port list is rebuilt on every load, so ports attached since the last load
            // appear. Text is then set directly, so a stored port that is absent now is still
            // shown and saved back.
            this.comPortComboBox.Items.Clear();
            this.comPortComboBox.Items.AddRange(SerialPort.GetPortNames());
            this.comPortComboBox.Text = this.sterownikConfig.ComPort;
            this.deviceIdNumericUpDown.Value = this.sterownikConfig.DeviceId;
            this.connectRetryCountBeforeFailureNumericUpDown.Value = this.sterownikConfig.ConnectRetryCountBeforeFailure;
            this.connectWaitMsNumericUpDown.Value = this.sterownikConfig.ConnectWaitMs;
            this.readRetryCountBeforeFailureNumericUpDown.Value = this.sterownikConfig.ReadRetryCountBeforeFailure;
            this.readWaitMsNumericUpDown.Value = this.sterownikConfig.ReadWaitMs;
            this.lampModBusPinNumericUpDown.Value = this.sterownikConfig.LampModBusPin;
            this.pumpModBusPinNumericUpDown.Value = this.sterownikConfig.PumpModBusPin;
            this.buzzerModBusPinNumericUpDown.Value = this.sterownikConfig.BuzzerModBusPin;
            this.valveModBusPinNumericUpDown.Value = this.sterownikConfig.ValveModBusPin;
            // Array.Find returns null when no supported controller carries the stored value. That
            // clears the selection, and Save then skips SetConfig.
            this.controllerTypeComboBox.SelectedItem = Array.Find(ControllerTypesManager.AllSupportedControllers, c => c.Value == this.sterownikConfig.ControllerType);
            // These three boxes are disabled in InitializeComponent and saveButton_Click never
            // reads them, so they only display the stored values.
            this.reversePumpPinStateCheckBox.Checked = this.sterownikConfig.ReversePumpPinState;
            this.reverseFrontLidPinStateCheckBox.Checked = this.sterownikConfig.ReverseFrontLidPinState;
            this.reverseBackLidPinStateCheckBox.Checked = this.sterownikConfig.ReverseBackLidPinState;

            this.loggerFilePathTextBox.Text = this.loggerConfig.FilePath;
            this.minimumLevelComboBox.SelectedItem = this.loggerConfig.MinimumLevel;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Mono's NumericUpDown takes typed text into Value only while it counts the text as typed,
                // and once it has written its own text back unchanged it counts the next typed text as its
                // own: each field's Value is set here from the text it shows.
                foreach (NumericUpDown numericUpDown in this.tableLayoutPanel.Controls.OfType<NumericUpDown>())
                {
                    // Text that does not parse leaves Value as it was. Parsed text is clamped so
                    // the setter cannot throw: 300 typed into the device id field (maximum 255)
                    // becomes 255.
                    if (decimal.TryParse(numericUpDown.Text, out decimal shown))
                    {
                        numericUpDown.Value = Math.Min(Math.Max(shown, numericUpDown.Minimum), numericUpDown.Maximum);
                    }
                }

                this.agentConfig.AgentDbFilePath = this.agentDbFilePathTextBox.Text;
                this.agentConfig.OdczytyDbFilePath = this.odczytyDbFilePathTextBox.Text;
                this.agentConfig.ConfigRefreshInterval = (int)this.configRefreshIntervalNumericUpDown.Value;
                this.agentConfig.CloudClientId = this.cloudClientIdTextBox.Text;
                this.agentConfig.CloudClientSecret = this.cloudClientSecretTextBox.Text;
                this.agentConfig.ApiServerBaseUrl = this.apiServerBaseUrlTextBox.Text;
                this.agentConfig.UnsentEnqueueInterval = (int)this.unsentEnqueueIntervalNumericUpDown.Value;
                this.agentConfig.UnsentEnqueueLength = (int)this.unsentEnqueueLengthNumericUpDown.Value;

                this.sterownikConfig.ComPort = this.comPortComboBox.Text;
                // The byte cast stays in range because the control's Maximum is byte.MaxValue. The
                // int casts rely on Maximum being int.MaxValue and the default Minimum of 0.
                this.sterownikConfig.DeviceId = (byte)this.deviceIdNumericUpDown.Value;
                this.sterownikConfig.ConnectRetryCountBeforeFailure = (int)this.connectRetryCountBeforeFailureNumericUpDown.Value;
                this.sterownikConfig.ConnectWaitMs = (int)this.connectWaitMsNumericUpDown.Value;
                this.sterownikConfig.ReadRetryCountBeforeFailure = (int)this.readRetryCountBeforeFailureNumericUpDown.Value;
                this.sterownikConfig.ReadWaitMs = (int)this.readWaitMsNumericUpDown.Value;
                this.sterownikConfig.LampModBusPin = (int)this.lampModBusPinNumericUpDown.Value;
                this.sterownikConfig.PumpModBusPin = (int)this.pumpModBusPinNumericUpDown.Value;
                this.sterownikConfig.BuzzerModBusPin = (int)this.buzzerModBusPinNumericUpDown.Value;
                this.sterownikConfig.ValveModBusPin = (int)this.valveModBusPinNumericUpDown.Value;
                // The selected entry writes itself into the controller settings through SetConfig;
                // with nothing selected this step is skipped.
                if (this.controllerTypeComboBox.SelectedItem is IControllerType controllerType)
                {
                    controllerType.SetConfig(this.sterownikConfig);
                }

                this.loggerConfig.FilePath = this.loggerFilePathTextBox.Text;
                if (this.minimumLevelComboBox.SelectedItem is LogEventLevel level)
                {
                    this.loggerConfig.MinimumLevel = level;
                }

                // Reloading shows the values as the config objects now return them after the
                // writes.
                LoadSettings();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void defaultsButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the controller and logger settings are reset; the agent settings are kept
                // and only read again.
                this.sterownikConfig.InitDefaults();
                this.loggerConfig.InitDefaults();
                // Under Mono, InitDefaults' closing of its key leaves the keys opened before it on the
                // same path dead: the agent's settings are opened anew.
                this.agentConfig.Dispose();
                this.agentConfig = new AgentConfig();
                LoadSettings();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void ShowError(Exception ex)
        {
            // Shows only the exception message under a fixed title; no state is rolled back, so
            // fields written before the failure stay written.
            MessageBox.Show(ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Besides the designer components, this releases the three config objects; the
        /// null-conditional calls cover a load that threw before all of them were created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                this.agentConfig?.Dispose();
                this.sterownikConfig?.Dispose();
                this.loggerConfig?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 25-row table: rows 0 to 23 each pair a label with its editor, and row 24 holds
        /// the two buttons. AcceptButton makes Enter trigger Save. saveButton_Click finds the
        /// numeric fields through tableLayoutPanel.Controls, so a numeric field placed outside this
        /// panel would skip its text-to-Value step.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.agentDbFilePathLabel = new Label();
            this.agentDbFilePathTextBox = new TextBox();
            this.odczytyDbFilePathLabel = new Label();
            this.odczytyDbFilePathTextBox = new TextBox();
            this.configRefreshIntervalLabel = new Label();
            this.configRefreshIntervalNumericUpDown = new NumericUpDown();
            this.cloudClientIdLabel = new Label();
            this.cloudClientIdTextBox = new TextBox();
            this.cloudClientSecretLabel = new Label();
            this.cloudClientSecretTextBox = new TextBox();
            this.apiServerBaseUrlLabel = new Label();
            this.apiServerBaseUrlTextBox = new TextBox();
            this.unsentEnqueueIntervalLabel = new Label();
            this.unsentEnqueueIntervalNumericUpDown = new NumericUpDown();
            this.unsentEnqueueLengthLabel = new Label();
            this.unsentEnqueueLengthNumericUpDown = new NumericUpDown();
            this.comPortLabel = new Label();
            this.comPortComboBox = new ComboBox();
            this.deviceIdLabel = new Label();
            this.deviceIdNumericUpDown = new NumericUpDown();
            this.connectRetryCountBeforeFailureLabel = new Label();
            this.connectRetryCountBeforeFailureNumericUpDown = new NumericUpDown();
            this.connectWaitMsLabel = new Label();
            this.connectWaitMsNumericUpDown = new NumericUpDown();
            this.readRetryCountBeforeFailureLabel = new Label();
            this.readRetryCountBeforeFailureNumericUpDown = new NumericUpDown();
            this.readWaitMsLabel = new Label();
            this.readWaitMsNumericUpDown = new NumericUpDown();
            this.lampModBusPinLabel = new Label();
            this.lampModBusPinNumericUpDown = new NumericUpDown();
            this.pumpModBusPinLabel = new Label();
            this.pumpModBusPinNumericUpDown = new NumericUpDown();
            this.buzzerModBusPinLabel = new Label();
            this.buzzerModBusPinNumericUpDown = new NumericUpDown();
            this.valveModBusPinLabel = new Label();
            this.valveModBusPinNumericUpDown = new NumericUpDown();
            this.controllerTypeLabel = new Label();
            this.controllerTypeComboBox = new ComboBox();
            this.reversePumpPinStateLabel = new Label();
            this.reversePumpPinStateCheckBox = new CheckBox();
            this.reverseFrontLidPinStateLabel = new Label();
            this.reverseFrontLidPinStateCheckBox = new CheckBox();
            this.reverseBackLidPinStateLabel = new Label();
            this.reverseBackLidPinStateCheckBox = new CheckBox();
            this.loggerFilePathLabel = new Label();
            this.loggerFilePathTextBox = new TextBox();
            this.minimumLevelLabel = new Label();
            this.minimumLevelComboBox = new ComboBox();
            this.saveButton = new Button();
            this.defaultsButton = new Button();
            this.tableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.configRefreshIntervalNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.unsentEnqueueIntervalNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.unsentEnqueueLengthNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.deviceIdNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.connectRetryCountBeforeFailureNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.connectWaitMsNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.readRetryCountBeforeFailureNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.readWaitMsNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.lampModBusPinNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.pumpModBusPinNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.buzzerModBusPinNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.valveModBusPinNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoScroll = true;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 240F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.agentDbFilePathLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.agentDbFilePathTextBox, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.odczytyDbFilePathLabel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.odczytyDbFilePathTextBox, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.configRefreshIntervalLabel, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.configRefreshIntervalNumericUpDown, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.cloudClientIdLabel, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.cloudClientIdTextBox, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.cloudClientSecretLabel, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.cloudClientSecretTextBox, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.apiServerBaseUrlLabel, 0, 5);
            this.tableLayoutPanel.Controls.Add(this.apiServerBaseUrlTextBox, 1, 5);
            this.tableLayoutPanel.Controls.Add(this.unsentEnqueueIntervalLabel, 0, 6);
            this.tableLayoutPanel.Controls.Add(this.unsentEnqueueIntervalNumericUpDown, 1, 6);
            this.tableLayoutPanel.Controls.Add(this.unsentEnqueueLengthLabel, 0, 7);
            this.tableLayoutPanel.Controls.Add(this.unsentEnqueueLengthNumericUpDown, 1, 7);
            this.tableLayoutPanel.Controls.Add(this.comPortLabel, 0, 8);
            this.tableLayoutPanel.Controls.Add(this.comPortComboBox, 1, 8);
            this.tableLayoutPanel.Controls.Add(this.deviceIdLabel, 0, 9);
            this.tableLayoutPanel.Controls.Add(this.deviceIdNumericUpDown, 1, 9);
            this.tableLayoutPanel.Controls.Add(this.connectRetryCountBeforeFailureLabel, 0, 10);
            this.tableLayoutPanel.Controls.Add(this.connectRetryCountBeforeFailureNumericUpDown, 1, 10);
            this.tableLayoutPanel.Controls.Add(this.connectWaitMsLabel, 0, 11);
            this.tableLayoutPanel.Controls.Add(this.connectWaitMsNumericUpDown, 1, 11);
            this.tableLayoutPanel.Controls.Add(this.readRetryCountBeforeFailureLabel, 0, 12);
            this.tableLayoutPanel.Controls.Add(this.readRetryCountBeforeFailureNumericUpDown, 1, 12);
            this.tableLayoutPanel.Controls.Add(this.readWaitMsLabel, 0, 13);
            this.tableLayoutPanel.Controls.Add(this.readWaitMsNumericUpDown, 1, 13);
            this.tableLayoutPanel.Controls.Add(this.lampModBusPinLabel, 0, 14);
            this.tableLayoutPanel.Controls.Add(this.lampModBusPinNumericUpDown, 1, 14);
            this.tableLayoutPanel.Controls.Add(this.pumpModBusPinLabel, 0, 15);
            this.tableLayoutPanel.Controls.Add(this.pumpModBusPinNumericUpDown, 1, 15);
            this.tableLayoutPanel.Controls.Add(this.buzzerModBusPinLabel, 0, 16);
            this.tableLayoutPanel.Controls.Add(this.buzzerModBusPinNumericUpDown, 1, 16);
            this.tableLayoutPanel.Controls.Add(this.valveModBusPinLabel, 0, 17);
            this.tableLayoutPanel.Controls.Add(this.valveModBusPinNumericUpDown, 1, 17);
            this.tableLayoutPanel.Controls.Add(this.controllerTypeLabel, 0, 18);
            this.tableLayoutPanel.Controls.Add(this.controllerTypeComboBox, 1, 18);
            this.tableLayoutPanel.Controls.Add(this.reversePumpPinStateLabel, 0, 19);
            this.tableLayoutPanel.Controls.Add(this.reversePumpPinStateCheckBox, 1, 19);
            this.tableLayoutPanel.Controls.Add(this.reverseFrontLidPinStateLabel, 0, 20);
            this.tableLayoutPanel.Controls.Add(this.reverseFrontLidPinStateCheckBox, 1, 20);
            this.tableLayoutPanel.Controls.Add(this.reverseBackLidPinStateLabel, 0, 21);
            this.tableLayoutPanel.Controls.Add(this.reverseBackLidPinStateCheckBox, 1, 21);
            this.tableLayoutPanel.Controls.Add(this.loggerFilePathLabel, 0, 22);
            this.tableLayoutPanel.Controls.Add(this.loggerFilePathTextBox, 1, 22);
            this.tableLayoutPanel.Controls.Add(this.minimumLevelLabel, 0, 23);
            this.tableLayoutPanel.Controls.Add(this.minimumLevelComboBox, 1, 23);
            this.tableLayoutPanel.Controls.Add(this.defaultsButton, 0, 24);
            this.tableLayoutPanel.Controls.Add(this.saveButton, 1, 24);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.Padding = new Padding(8);
            this.tableLayoutPanel.RowCount = 25;
            this.tableLayoutPanel.Size = new Size(600, 780);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // agentDbFilePathLabel, agentDbFilePathTextBox
            // 
            this.agentDbFilePathLabel.Dock = DockStyle.Fill;
            this.agentDbFilePathLabel.Name = "agentDbFilePathLabel";
            this.agentDbFilePathLabel.Text = "Plik bazy agenta";
            this.agentDbFilePathLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.agentDbFilePathTextBox.Dock = DockStyle.Fill;
            this.agentDbFilePathTextBox.Name = "agentDbFilePathTextBox";
            this.agentDbFilePathTextBox.TabIndex = 0;
            // 
            // odczytyDbFilePathLabel, odczytyDbFilePathTextBox
            // 
            this.odczytyDbFilePathLabel.Dock = DockStyle.Fill;
            this.odczytyDbFilePathLabel.Name = "odczytyDbFilePathLabel";
            this.odczytyDbFilePathLabel.Text = "Plik bazy odczytów";
            this.odczytyDbFilePathLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.odczytyDbFilePathTextBox.Dock = DockStyle.Fill;
            this.odczytyDbFilePathTextBox.Name = "odczytyDbFilePathTextBox";
            this.odczytyDbFilePathTextBox.TabIndex = 1;
            // 
            // configRefreshIntervalLabel, configRefreshIntervalNumericUpDown
            // 
            this.configRefreshIntervalLabel.Dock = DockStyle.Fill;
            this.configRefreshIntervalLabel.Name = "configRefreshIntervalLabel";
            this.configRefreshIntervalLabel.Text = "Odświeżanie konfiguracji [s]";
            this.configRefreshIntervalLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.configRefreshIntervalNumericUpDown.Dock = DockStyle.Fill;
            this.configRefreshIntervalNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.configRefreshIntervalNumericUpDown.Name = "configRefreshIntervalNumericUpDown";
            this.configRefreshIntervalNumericUpDown.TabIndex = 2;
            // 
            // cloudClientIdLabel, cloudClientIdTextBox
            // 
            this.cloudClientIdLabel.Dock = DockStyle.Fill;
            this.cloudClientIdLabel.Name = "cloudClientIdLabel";
            this.cloudClientIdLabel.Text = "Identyfikator klienta chmury";
            this.cloudClientIdLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.cloudClientIdTextBox.Dock = DockStyle.Fill;
            this.cloudClientIdTextBox.Name = "cloudClientIdTextBox";
            this.cloudClientIdTextBox.TabIndex = 3;
            // 
            // cloudClientSecretLabel, cloudClientSecretTextBox
            // 
            this.cloudClientSecretLabel.Dock = DockStyle.Fill;
            this.cloudClientSecretLabel.Name = "cloudClientSecretLabel";
            this.cloudClientSecretLabel.Text = "Hasło klienta chmury";
            this.cloudClientSecretLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.cloudClientSecretTextBox.Dock = DockStyle.Fill;
            this.cloudClientSecretTextBox.PasswordChar = '*';
            this.cloudClientSecretTextBox.Name = "cloudClientSecretTextBox";
            this.cloudClientSecretTextBox.TabIndex = 4;
            // 
            // apiServerBaseUrlLabel, apiServerBaseUrlTextBox
            // 
            this.apiServerBaseUrlLabel.Dock = DockStyle.Fill;
            this.apiServerBaseUrlLabel.Name = "apiServerBaseUrlLabel";
            this.apiServerBaseUrlLabel.Text = "Adres API agenta";
            this.apiServerBaseUrlLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.apiServerBaseUrlTextBox.Dock = DockStyle.Fill;
            this.apiServerBaseUrlTextBox.Name = "apiServerBaseUrlTextBox";
            this.apiServerBaseUrlTextBox.TabIndex = 5;
            // 
            // unsentEnqueueIntervalLabel, unsentEnqueueIntervalNumericUpDown
            // 
            this.unsentEnqueueIntervalLabel.Dock = DockStyle.Fill;
            this.unsentEnqueueIntervalLabel.Name = "unsentEnqueueIntervalLabel";
            this.unsentEnqueueIntervalLabel.Text = "Kolejkowanie niewysłanych [s]";
            this.unsentEnqueueIntervalLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.unsentEnqueueIntervalNumericUpDown.Dock = DockStyle.Fill;
            this.unsentEnqueueIntervalNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.unsentEnqueueIntervalNumericUpDown.Name = "unsentEnqueueIntervalNumericUpDown";
            this.unsentEnqueueIntervalNumericUpDown.TabIndex = 6;
            // 
            // unsentEnqueueLengthLabel, unsentEnqueueLengthNumericUpDown
            // 
            this.unsentEnqueueLengthLabel.Dock = DockStyle.Fill;
            this.unsentEnqueueLengthLabel.Name = "unsentEnqueueLengthLabel";
            this.unsentEnqueueLengthLabel.Text = "Długość kolejki niewysłanych";
            this.unsentEnqueueLengthLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.unsentEnqueueLengthNumericUpDown.Dock = DockStyle.Fill;
            this.unsentEnqueueLengthNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.unsentEnqueueLengthNumericUpDown.Name = "unsentEnqueueLengthNumericUpDown";
            this.unsentEnqueueLengthNumericUpDown.TabIndex = 7;
            // 
            // comPortLabel, comPortComboBox
            // 
            this.comPortLabel.Dock = DockStyle.Fill;
            this.comPortLabel.Name = "comPortLabel";
            this.comPortLabel.Text = "Port COM";
            this.comPortLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.comPortComboBox.Dock = DockStyle.Fill;
            this.comPortComboBox.Name = "comPortComboBox";
            this.comPortComboBox.TabIndex = 8;
            // 
            // deviceIdLabel, deviceIdNumericUpDown
            // 
            this.deviceIdLabel.Dock = DockStyle.Fill;
            this.deviceIdLabel.Name = "deviceIdLabel";
            this.deviceIdLabel.Text = "Adres urządzenia ModBus";
            this.deviceIdLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.deviceIdNumericUpDown.Dock = DockStyle.Fill;
            this.deviceIdNumericUpDown.Maximum = new decimal(byte.MaxValue);
            this.deviceIdNumericUpDown.Name = "deviceIdNumericUpDown";
            this.deviceIdNumericUpDown.TabIndex = 9;
            // 
            // connectRetryCountBeforeFailureLabel, connectRetryCountBeforeFailureNumericUpDown
            // 
            this.connectRetryCountBeforeFailureLabel.Dock = DockStyle.Fill;
            this.connectRetryCountBeforeFailureLabel.Name = "connectRetryCountBeforeFailureLabel";
            this.connectRetryCountBeforeFailureLabel.Text = "Próby połączenia";
            this.connectRetryCountBeforeFailureLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.connectRetryCountBeforeFailureNumericUpDown.Dock = DockStyle.Fill;
            this.connectRetryCountBeforeFailureNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.connectRetryCountBeforeFailureNumericUpDown.Name = "connectRetryCountBeforeFailureNumericUpDown";
            this.connectRetryCountBeforeFailureNumericUpDown.TabIndex = 10;
            // 
            // connectWaitMsLabel, connectWaitMsNumericUpDown
            // 
            this.connectWaitMsLabel.Dock = DockStyle.Fill;
            this.connectWaitMsLabel.Name = "connectWaitMsLabel";
            this.connectWaitMsLabel.Text = "Czekanie na połączenie [ms]";
            this.connectWaitMsLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.connectWaitMsNumericUpDown.Dock = DockStyle.Fill;
            this.connectWaitMsNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.connectWaitMsNumericUpDown.Name = "connectWaitMsNumericUpDown";
            this.connectWaitMsNumericUpDown.TabIndex = 11;
            // 
            // readRetryCountBeforeFailureLabel, readRetryCountBeforeFailureNumericUpDown
            // 
            this.readRetryCountBeforeFailureLabel.Dock = DockStyle.Fill;
            this.readRetryCountBeforeFailureLabel.Name = "readRetryCountBeforeFailureLabel";
            this.readRetryCountBeforeFailureLabel.Text = "Próby odczytu";
            this.readRetryCountBeforeFailureLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.readRetryCountBeforeFailureNumericUpDown.Dock = DockStyle.Fill;
            this.readRetryCountBeforeFailureNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.readRetryCountBeforeFailureNumericUpDown.Name = "readRetryCountBeforeFailureNumericUpDown";
            this.readRetryCountBeforeFailureNumericUpDown.TabIndex = 12;
            // 
            // readWaitMsLabel, readWaitMsNumericUpDown
            // 
            this.readWaitMsLabel.Dock = DockStyle.Fill;
            this.readWaitMsLabel.Name = "readWaitMsLabel";
            this.readWaitMsLabel.Text = "Czekanie na odczyt [ms]";
            this.readWaitMsLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.readWaitMsNumericUpDown.Dock = DockStyle.Fill;
            this.readWaitMsNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.readWaitMsNumericUpDown.Name = "readWaitMsNumericUpDown";
            this.readWaitMsNumericUpDown.TabIndex = 13;
            // 
            // lampModBusPinLabel, lampModBusPinNumericUpDown
            // 
            this.lampModBusPinLabel.Dock = DockStyle.Fill;
            this.lampModBusPinLabel.Name = "lampModBusPinLabel";
            this.lampModBusPinLabel.Text = "Pin lampy";
            this.lampModBusPinLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.lampModBusPinNumericUpDown.Dock = DockStyle.Fill;
            this.lampModBusPinNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.lampModBusPinNumericUpDown.Name = "lampModBusPinNumericUpDown";
            this.lampModBusPinNumericUpDown.TabIndex = 14;
            // 
            // pumpModBusPinLabel, pumpModBusPinNumericUpDown
            // 
            this.pumpModBusPinLabel.Dock = DockStyle.Fill;
            this.pumpModBusPinLabel.Name = "pumpModBusPinLabel";
            this.pumpModBusPinLabel.Text = "Pin pompy";
            this.pumpModBusPinLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.pumpModBusPinNumericUpDown.Dock = DockStyle.Fill;
            this.pumpModBusPinNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.pumpModBusPinNumericUpDown.Name = "pumpModBusPinNumericUpDown";
            this.pumpModBusPinNumericUpDown.TabIndex = 15;
            // 
            // buzzerModBusPinLabel, buzzerModBusPinNumericUpDown
            // 
            this.buzzerModBusPinLabel.Dock = DockStyle.Fill;
            this.buzzerModBusPinLabel.Name = "buzzerModBusPinLabel";
            this.buzzerModBusPinLabel.Text = "Pin brzęczyka";
            this.buzzerModBusPinLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.buzzerModBusPinNumericUpDown.Dock = DockStyle.Fill;
            this.buzzerModBusPinNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.buzzerModBusPinNumericUpDown.Name = "buzzerModBusPinNumericUpDown";
            this.buzzerModBusPinNumericUpDown.TabIndex = 16;
            // 
            // valveModBusPinLabel, valveModBusPinNumericUpDown
            // 
            this.valveModBusPinLabel.Dock = DockStyle.Fill;
            this.valveModBusPinLabel.Name = "valveModBusPinLabel";
            this.valveModBusPinLabel.Text = "Pin zaworu";
            this.valveModBusPinLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.valveModBusPinNumericUpDown.Dock = DockStyle.Fill;
            this.valveModBusPinNumericUpDown.Maximum = new decimal(int.MaxValue);
            this.valveModBusPinNumericUpDown.Name = "valveModBusPinNumericUpDown";
            this.valveModBusPinNumericUpDown.TabIndex = 17;
            // 
            // controllerTypeLabel, controllerTypeComboBox
            // 
            this.controllerTypeLabel.Dock = DockStyle.Fill;
            this.controllerTypeLabel.Name = "controllerTypeLabel";
            this.controllerTypeLabel.Text = "Wersja sterownika";
            this.controllerTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.controllerTypeComboBox.Dock = DockStyle.Fill;
            this.controllerTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.controllerTypeComboBox.Name = "controllerTypeComboBox";
            this.controllerTypeComboBox.TabIndex = 18;
            // 
            // reversePumpPinStateLabel, reversePumpPinStateCheckBox
            // 
            this.reversePumpPinStateLabel.Dock = DockStyle.Fill;
            this.reversePumpPinStateLabel.Name = "reversePumpPinStateLabel";
            this.reversePumpPinStateLabel.Text = "Odwrócony pin pompy";
            this.reversePumpPinStateLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.reversePumpPinStateCheckBox.Dock = DockStyle.Fill;
            this.reversePumpPinStateCheckBox.Enabled = false;
            this.reversePumpPinStateCheckBox.Name = "reversePumpPinStateCheckBox";
            this.reversePumpPinStateCheckBox.TabIndex = 19;
            // 
            // reverseFrontLidPinStateLabel, reverseFrontLidPinStateCheckBox
            // 
            this.reverseFrontLidPinStateLabel.Dock = DockStyle.Fill;
            this.reverseFrontLidPinStateLabel.Name = "reverseFrontLidPinStateLabel";
            this.reverseFrontLidPinStateLabel.Text = "Odwrócony pin przedniej klapy";
            this.reverseFrontLidPinStateLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.reverseFrontLidPinStateCheckBox.Dock = DockStyle.Fill;
            this.reverseFrontLidPinStateCheckBox.Enabled = false;
            this.reverseFrontLidPinStateCheckBox.Name = "reverseFrontLidPinStateCheckBox";
            this.reverseFrontLidPinStateCheckBox.TabIndex = 20;
            // 
            // reverseBackLidPinStateLabel, reverseBackLidPinStateCheckBox
            // 
            this.reverseBackLidPinStateLabel.Dock = DockStyle.Fill;
            this.reverseBackLidPinStateLabel.Name = "reverseBackLidPinStateLabel";
            this.reverseBackLidPinStateLabel.Text = "Odwrócony pin tylnej klapy";
            this.reverseBackLidPinStateLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.reverseBackLidPinStateCheckBox.Dock = DockStyle.Fill;
            this.reverseBackLidPinStateCheckBox.Enabled = false;
            this.reverseBackLidPinStateCheckBox.Name = "reverseBackLidPinStateCheckBox";
            this.reverseBackLidPinStateCheckBox.TabIndex = 21;
            // 
            // loggerFilePathLabel, loggerFilePathTextBox
            // 
            this.loggerFilePathLabel.Dock = DockStyle.Fill;
            this.loggerFilePathLabel.Name = "loggerFilePathLabel";
            this.loggerFilePathLabel.Text = "Plik logu";
            this.loggerFilePathLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.loggerFilePathTextBox.Dock = DockStyle.Fill;
            this.loggerFilePathTextBox.Name = "loggerFilePathTextBox";
            this.loggerFilePathTextBox.TabIndex = 22;
            // 
            // minimumLevelLabel, minimumLevelComboBox
            // 
            this.minimumLevelLabel.Dock = DockStyle.Fill;
            this.minimumLevelLabel.Name = "minimumLevelLabel";
            this.minimumLevelLabel.Text = "Poziom logowania";
            this.minimumLevelLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.minimumLevelComboBox.Dock = DockStyle.Fill;
            this.minimumLevelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.minimumLevelComboBox.Name = "minimumLevelComboBox";
            this.minimumLevelComboBox.TabIndex = 23;
            // 
            // defaultsButton
            // 
            this.defaultsButton.Anchor = AnchorStyles.Left;
            this.defaultsButton.AutoSize = true;
            this.defaultsButton.Name = "defaultsButton";
            this.defaultsButton.TabIndex = 25;
            this.defaultsButton.Text = "Domyślne";
            this.defaultsButton.Click += new EventHandler(this.defaultsButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Anchor = AnchorStyles.Right;
            this.saveButton.AutoSize = true;
            this.saveButton.Name = "saveButton";
            this.saveButton.TabIndex = 24;
            this.saveButton.Text = "Zapisz";
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            // 
            // ConfigurationForm
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 780);
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "ConfigurationForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Evvitor - konfiguracja agenta";
            this.Load += new EventHandler(this.ConfigurationForm_Load);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((ISupportInitialize)(this.configRefreshIntervalNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.unsentEnqueueIntervalNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.unsentEnqueueLengthNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.deviceIdNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.connectRetryCountBeforeFailureNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.connectWaitMsNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.readRetryCountBeforeFailureNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.readWaitMsNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.lampModBusPinNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.pumpModBusPinNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.buzzerModBusPinNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.valveModBusPinNumericUpDown)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
