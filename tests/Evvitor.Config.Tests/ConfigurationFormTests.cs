/*
 * Drives the configuration window against a registry of its own and checks both what it shows and
 * what it writes. The static constructor points Mono's registry at a fresh temporary folder before
 * any test touches Registry. Each test's constructor deletes the two key trees, so a test starts
 * from only what it seeds. Tests seed values with Seed, open the form with WithForm, find controls
 * by name with Get, and click save. They then read each value's stored type and text back from
 * Mono's values.xml through Stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evvitor.Config.Tests
{
    /// <summary>
    /// Drives ConfigurationForm under Mono (Xvfb) against a registry store of its own: Mono keeps HKLM
    /// under MONO_REGISTRY_PATH, set here before the first registry access of the process.
    /// </summary>
    public class ConfigurationFormTests
    {
        /// <summary>
        /// A new Guid per run keeps separate runs from sharing a registry folder.
        /// </summary>
        static readonly string Store = Path.Combine(Path.GetTempPath(), "evvitor-config-tests-" + Guid.NewGuid().ToString("N"));

        static ConfigurationFormTests()
        {
            // Must take effect before the first registry access in the process; the static
            // constructor runs before the instance constructor, which touches Registry at once.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Store);
        }

        public ConfigurationFormTests()
        {
            // xUnit creates a new instance for each test, so this clears the keys before every
            // test; passing false makes a missing key tree no error.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Evvitor", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"HARDWARE\DEVICEMAP\SERIALCOMM", false);
        }

        static void Seed(string keyPath, params (string Name, object Value)[] values)
        {
            // CreateSubKey opens the key if it already exists; an int value is written with type
            // int and a string as string, which Stored then reports.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                foreach (var v in values)
                {
                    key.SetValue(v.Name, v.Value);
                }
            }
        }

        /// <summary>The (type, text) of a value as it stands in the store's values.xml.</summary>
        static (string Type, string Text) Stored(string name)
        {
            // Reads the file Mono keeps for SOFTWARE\Evvitor\Agent, whose folder names are lower
            // case; Single throws if the value was never written.
            XElement value = XDocument.Load(Path.Combine(Store, "LocalMachine", "software", "evvitor", "agent", "values.xml"))
                .Root.Elements("value").Single(v => (string)v.Attribute("name") == name);
            return ((string)value.Attribute("type"), value.Value);
        }

        static void WithForm(Action<ConfigurationForm> job)
        {
            using (ConfigurationForm form = new ConfigurationForm())
            {
                // Show followed by DoEvents lets the form's load handling run, so the controls
                // hold the stored values before the job reads or changes them.
                form.Show();
                Application.DoEvents();
                job(form);
                form.Close();
            }
        }

        static T Get<T>(Form form, string name) where T : Control
        {
            // Find searches nested containers too; Single fails the test unless exactly one
            // control has that name.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Clicks "Zapisz"; a message box that it shows is closed, and its caption returned (null when none shows).</summary>
        static string Save(Form form)
        {
            string shown = null;
            // The click runs a message box's modal loop on this thread, and the timer keeps
            // ticking inside that loop, so the box can be found and closed before PerformClick
            // returns.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Any modal form open at a tick is taken to be the box the save raised.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (box != null)
                    {
                        shown = box.Text;
                        box.Close();
                    }
                };
                timer.Start();
                Get<Button>(form, "saveButton").PerformClick();
            }
            return shown;
        }

        [Fact]
        public void Open_ShowsStoredValuesAndDefaults()
        {
            Seed(@"SOFTWARE\Evvitor\Agent", ("ComPort", "COM7"), ("ReadWaitMs", 250), ("MinimumLevel", "Error"), ("ApiServerBaseUrl", "http://127.0.0.1:18029"));

            WithForm(form =>
            {
                Assert.Equal("COM7", Get<ComboBox>(form, "comPortComboBox").Text);
                // ReadWaitMs was seeded but ConnectWaitMs and UnsentEnqueueLength were not, so 400
                // and 100 are the form's own defaults.
                Assert.Equal(250m, Get<NumericUpDown>(form, "readWaitMsNumericUpDown").Value);
                Assert.Equal("Error", Get<ComboBox>(form, "minimumLevelComboBox").Text);
                Assert.Equal("http://127.0.0.1:18029", Get<TextBox>(form, "apiServerBaseUrlTextBox").Text);
                Assert.Equal(400m, Get<NumericUpDown>(form, "connectWaitMsNumericUpDown").Value);
                Assert.Equal(100m, Get<NumericUpDown>(form, "unsentEnqueueLengthNumericUpDown").Value);
                Assert.Equal("Wersja 1", Get<ComboBox>(form, "controllerTypeComboBox").Text);
            });
        }

        [Fact]
        public void Save_WritesChangedValuesWithTheirTypes()
        {
            WithForm(form =>
            {
                Get<TextBox>(form, "apiServerBaseUrlTextBox").Text = "http://127.0.0.1:18030";
                Get<ComboBox>(form, "comPortComboBox").Text = "/dev/pts/7";
                Get<NumericUpDown>(form, "connectWaitMsNumericUpDown").Value = 123;
                Get<NumericUpDown>(form, "deviceIdNumericUpDown").Value = 17;
                Get<ComboBox>(form, "minimumLevelComboBox").SelectedItem = Evvitor.Agent.Logging.LogEventLevel.Warning;
                Get<Button>(form, "saveButton").PerformClick();
            });

            Assert.Equal(("string", "http://127.0.0.1:18030"), Stored("ApiServerBaseUrl"));
            Assert.Equal(("string", "/dev/pts/7"), Stored("ComPort"));
            Assert.Equal(("int", "123"), Stored("ConnectWaitMs"));
            Assert.Equal(("int", "17"), Stored("DeviceId"));
            // ConfigRefreshInterval was never touched in the form yet is written as 30, so a save
            // writes fields left at their defaults too.
            Assert.Equal(("int", "30"), Stored("ConfigRefreshInterval"));
            Assert.Equal(("string", "Warning"), Stored("MinimumLevel"));
        }

        [Fact]
        public void Save_TakesTheTypedNumberEveryTime()
        {
            WithForm(form =>
            {
                foreach (string typed in new[] { "7", "1" })
                {
                    // The number is typed into Text rather than set through Value; two values in
                    // turn check it is taken on each save, and Save's null shows that no message
                    // box appeared.
                    Get<NumericUpDown>(form, "deviceIdNumericUpDown").Text = typed;
                    Assert.Null(Save(form));
                    Assert.Equal(("int", typed), Stored("DeviceId"));
                }
            });
        }

        [Fact]
        public void ControllerVersion_SetsTypeAndReverseFlags()
        {
            WithForm(form =>
            {
                ComboBox version = Get<ComboBox>(form, "controllerTypeComboBox");
                // Choosing the second version stores ControllerType 1 and also ticks and stores
                // ReverseBackLidPinState; choosing the first stores both as 0.
                version.SelectedIndex = version.FindStringExact("Wersja 2");
                Get<Button>(form, "saveButton").PerformClick();

                Assert.Equal(("int", "1"), Stored("ControllerType"));
                Assert.Equal(("int", "1"), Stored("ReverseBackLidPinState"));
                Assert.True(Get<CheckBox>(form, "reverseBackLidPinStateCheckBox").Checked);

                version.SelectedIndex = version.FindStringExact("Wersja 1");
                Get<Button>(form, "saveButton").PerformClick();

                Assert.Equal(("int", "0"), Stored("ControllerType"));
                Assert.Equal(("int", "0"), Stored("ReverseBackLidPinState"));
            });
        }

        [Fact]
        public void ComPorts_OfferedFromSerialComm()
        {
            // Each SERIALCOMM value is a port name; the offered names are sorted before comparing,
            // so the order of registry values does not matter.
            Seed(@"HARDWARE\DEVICEMAP\SERIALCOMM", (@"\Device\Serial0", "COM1"), (@"\Device\VCP0", "COM5"));

            WithForm(form =>
                Assert.Equal(new[] { "COM1", "COM5" }, Get<ComboBox>(form, "comPortComboBox").Items.Cast<string>().OrderBy(p => p)));
        }

        [Fact]
        public void Defaults_WritesControllerAndLoggerDefaults()
        {
            Seed(@"SOFTWARE\Evvitor\Agent", ("ComPort", "COM9"), ("ReadWaitMs", 999), ("MinimumLevel", "Fatal"), ("LoggerFilePath", "/tmp/x.log"), ("CloudClientId", "agent"));

            WithForm(form =>
            {
                // The defaults button replaces the seeded controller and logger values (COM9, 999,
                // Fatal and the log path), while CloudClientId keeps its seeded text.
                Get<Button>(form, "defaultsButton").PerformClick();
                Assert.Equal("COM5", Get<ComboBox>(form, "comPortComboBox").Text);
                Assert.Equal("agent", Get<TextBox>(form, "cloudClientIdTextBox").Text);
                Assert.Null(Save(form));
            });

            Assert.Equal(("string", "agent"), Stored("CloudClientId"));
            Assert.Equal(("int", "30"), Stored("ConfigRefreshInterval"));

            Assert.Equal(("string", "COM5"), Stored("ComPort"));
            Assert.Equal(("int", "400"), Stored("ReadWaitMs"));
            Assert.Equal(("int", "1"), Stored("DeviceId"));
            Assert.Equal(("int", "8"), Stored("ValveModBusPin"));
            Assert.Equal(("string", ""), Stored("LoggerFilePath"));
            Assert.Equal(("string", "Off"), Stored("MinimumLevel"));
        }
    }
}
