/*
 * Reads logging settings from the agent's registry key through one handle: the log file path, the
 * minimum level stored as the level's name, and a console flag taken from the command line and
 * cached. InitDefaults reopens the key with CreateSubKey and writes the file path and the
 * Information level.
 */
using Evvitor.Agent.Logging;
using Microsoft.Win32;


namespace Evvitor.Agent.Service.Config
{
    /// <summary>
    /// ustawienia logowania
    /// </summary>
    /// <remarks>
    /// bez flagi -c i z absolutną ścieżką logow nie zapisuje do konsoli
    /// </remarks>
    public class LoggerConfig : ILoggerConfig, IDisposable
    {
        private RegistryKey? agentKey;
        private bool? _outputToConcole;

        public LoggerConfig()
        {
            agentKey = Registry.LocalMachine.OpenSubKey(AgentConfig.AgentRegistryKey);
        }

        internal void InitDefaults()
        {
            agentKey?.Close();
            agentKey?.Dispose();
            agentKey = null;

            agentKey = Registry.LocalMachine.CreateSubKey(AgentConfig.AgentRegistryKey);

            FilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor"), "Log.txt");
            MinimumLevel = LogEventLevel.Information;
        }
        public string FilePath
        {
            // The value name is the literal LoggerFilePath rather than nameof, so renaming the
            // property does not move the stored value.
            get => (agentKey?.GetValue("LoggerFilePath") ?? Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor"), "Log.txt")).ToString()!;
            set
            {
                agentKey!.SetValue("LoggerFilePath", value);
                agentKey.Flush();
            }
        }
        public LogEventLevel MinimumLevel
        {
            get
            {
                // A missing value becomes an empty string, which fails to parse.
                string level = (agentKey?.GetValue(nameof(MinimumLevel)) ?? string.Empty).ToString()!;
                // The name match is case-sensitive, so a stored "information" falls back to
                // Warning. A numeric string also parses.
                if (Enum.TryParse(level, out LogEventLevel minimumLevel))
                {
                    return minimumLevel;
                }
                else
                {
                    return LogEventLevel.Warning;
                }
            }
            set
            {
                agentKey!.SetValue(nameof(MinimumLevel), value.ToString());
                agentKey.Flush();
            }
        }

        public bool OutputToConsole
        {
            get
            {
                // Computed once from the process arguments, then cached for the object's lifetime.
                if (!_outputToConcole.HasValue)
                {
                    string[] args = Environment.GetCommandLineArgs();
                    // GetCommandLineArgs puts the program path at index 0, so -c counts only as
                    // the first real argument: "agent.exe -c" gives true and "agent.exe -v -c"
                    // gives false.
                    if (args != null && args.Length > 1 && args[1] == "-c")
                    {
                        _outputToConcole = true;
                    }
                    else
                    {
                        _outputToConcole = false;
                    }
                }
                return _outputToConcole.Value;
            }
        }

        public void Dispose()
        {
            if (agentKey != null)
            {
                agentKey.Dispose();
                agentKey = null;
            }
        }
    }
}
