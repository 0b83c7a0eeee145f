/*
 * Keeps the agent's log file path and minimum level under the same HKLM Evvitor Agent key that
 * SterownikConfig uses, reading each value from the open key on every get. A missing or
 * unparseable level falls back to Debug, while InitDefaults writes an empty path and Off. The
 * console flag comes from the command line rather than the registry and is cached on first read.
 */
using Microsoft.Win32;
using Evvitor.Agent.Logging;
using System;
using System.IO;

namespace Evvitor.Config
{
    /// <summary>
    /// Reads and writes logging settings as values under HKLM\SOFTWARE\Evvitor\Agent, so writing
    /// needs administrator rights. Every setter flushes the key right away.
    /// </summary>
    public class LoggerConfig : IDisposable
    {
        private RegistryKey agentKey;
        private bool? _outputToConcole;

        public LoggerConfig()
        {
			agentKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evvitor\Agent");
        }

        internal void InitDefaults()
        {
            if (agentKey != null)
            {
                agentKey.Close();
                agentKey.Dispose();
                agentKey = null;
            }

            agentKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evvitor\Agent");
            // An empty string is stored, not deleted, so FilePath afterwards reads back as empty
            // rather than the fallback path.
            FilePath = string.Empty;
            MinimumLevel = LogEventLevel.Off;
        }

        public string FilePath
        {
            get
            {
                object value = agentKey.GetValue(@"LoggerFilePath");
                // With no value stored, this falls back to Evvitor\Log.txt under the common
                // application data folder.
                return (value ?? Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor"), "Log.txt")).ToString();
            }
            set
            {
                agentKey.SetValue(@"LoggerFilePath", value);
                agentKey.Flush();
            }
        }

        public LogEventLevel MinimumLevel
        {
            get
            {
                object obj = agentKey.GetValue(@"MinimumLevel");
                LogEventLevel result;
				// Accepts the stored enum name, e.g. "Warning" gives Warning; a missing value
				// becomes an empty string, which fails to parse and yields Debug.
				if (Enum.TryParse((obj ?? string.Empty).ToString(), out result))
				{
                    return result;
                }
                else
                {
                    return LogEventLevel.Debug;
                }
            }
            set
            {
                // Stored as the enum name, e.g. "Off", which the getter parses back.
                agentKey.SetValue(@"MinimumLevel", value.ToString());
                agentKey.Flush();
            }
        }

        public bool OutputToConsole
        {
            get
            {
                if (!_outputToConcole.HasValue)
                {
                    string[] commandLineArgs = Environment.GetCommandLineArgs();
                    // Index 0 is the program path, so this tests the first real argument, matched
                    // exactly and case-sensitively.
                    if (commandLineArgs != null && commandLineArgs.Length > 1 && commandLineArgs[1] == "-c")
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
                // After this the key is null, so properties must not be read or set again.
                agentKey.Dispose();
                agentKey = null;
            }
        }
    }
}
