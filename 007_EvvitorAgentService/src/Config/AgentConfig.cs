/*
 * Keeps the agent's settings as values under one HKLM registry key, through a single handle that
 * the constructor opens for writing and every property shares. Each getter reads the value named
 * after its own property and falls back to a built-in default when that value is absent, so
 * renaming a property orphans its stored value. Each setter writes and flushes at once.
 * InitDefaults swaps the handle for one from CreateSubKey, which also creates the key if needed,
 * and then writes every default except the two cloud credentials. Dispose releases the handle.
 */
using Microsoft.Win32;

namespace Evvitor.Agent.Service.Config
{
    /// <summary>
    /// zawiera ustawienia Agenta Evvitor
    /// wszelkie zmiany zostaną zapisane od razu po zmianie w REGISTRY
    /// </summary>
    /// <remarks>
    /// PRZEDROSTEK W REJESTRZE: HKLM\SOFTWARE\Evvitor
    /// </remarks>
    internal class AgentConfig : IDisposable, IAgentConfig
    {
        /// <summary>
        /// dokładna ścieżka Rejestru systemu Windows!!!
        /// </summary>
        internal const string AgentRegistryKey = @"SOFTWARE\Evvitor\Agent";

        /// <summary>
        /// Used both by InitDefaults and as the AgentDisplayName getter's fallback, so a stored
        /// value and a missing one give the same name.
        /// </summary>
        private const string AgentDefaultDisplayName = "Agent Evvitor";

        /// <summary>
        /// Null when the constructor finds no key. Only the AgentDbFilePath getter tolerates that,
        /// because every other member dereferences it, so InitDefaults must run first in that case.
        /// </summary>
        private RegistryKey? agentKey = null;

        public AgentConfig()
        {
            agentKey = Registry.LocalMachine.OpenSubKey(AgentRegistryKey, true);
        }

        internal void InitDefaults()
        {
            // The previous handle is released before it is replaced, so it is not left open.
            agentKey?.Close();
            agentKey?.Dispose();
            agentKey = null;

            // CreateSubKey returns a writable handle and creates the key when it is absent, which
            // the setters called next need.
            agentKey = Registry.LocalMachine.CreateSubKey(AgentRegistryKey);

            // With the usual common data folder this resolves to something like
            // C:\ProgramData\Evvitor\Evvitor.db; the getter falls back to the same path when the
            // value is absent.
            AgentDbFilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor"), "Evvitor.db");
            OdczytyDbFilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor"), "Odczyty.db");
            ConfigRefreshInterval = 30;
            ApiServerBaseUrl = @"http://localhost:8029";
            UnsentEnqueueInterval = 30;
            UnsentEnqueueLength = 100;
            AgentDisplayName = AgentDefaultDisplayName;
            // CloudClientId and CloudClientSecret get no default here, and their getters return an
            // empty string until they are set.
            CloudUrl = EvvitorSystem.CloudUrl;
        }

        public string AgentDbFilePath
        {
            get => (agentKey?.GetValue(nameof(AgentDbFilePath)) ?? Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor"), "Evvitor.db")).ToString()!;
            set
            {
                // The value is stored as REG_SZ, and Flush commits the key's change right away
                // instead of leaving it to the system.
                agentKey!.SetValue(nameof(AgentDbFilePath), value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public string OdczytyDbFilePath
        {
            get => (agentKey!.GetValue(nameof(OdczytyDbFilePath)) ?? Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor"), "Odczyty.db")).ToString()!;
            set
            {
                agentKey!.SetValue(nameof(OdczytyDbFilePath), value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public int ConfigRefreshInterval
        {
            // The cast unboxes the DWORD that the setter stores. A value saved under this name as
            // another type, such as a string, makes the getter throw InvalidCastException.
            get => (int)(agentKey!.GetValue(nameof(ConfigRefreshInterval)) ?? 30);
            set
            {
                agentKey!.SetValue(nameof(ConfigRefreshInterval), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }


        public string CloudClientId
        {
            get => (agentKey!.GetValue(nameof(CloudClientId)) ?? string.Empty).ToString()!;
            set
            {
                agentKey!.SetValue(nameof(CloudClientId), value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public string CloudClientSecret
        {
            get => (agentKey!.GetValue(nameof(CloudClientSecret)) ?? string.Empty).ToString()!;
            set
            {
                agentKey!.SetValue(nameof(CloudClientSecret), value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public string ApiServerBaseUrl
        {
            get => (agentKey!.GetValue(nameof(ApiServerBaseUrl)) ?? @"http://localhost:8029").ToString()!;
            set
            {
                agentKey!.SetValue(nameof(ApiServerBaseUrl), value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public int UnsentEnqueueInterval
        {
            get => (int)(agentKey!.GetValue(nameof(UnsentEnqueueInterval)) ?? 30);
            set
            {
                agentKey!.SetValue(nameof(UnsentEnqueueInterval), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }
        public int UnsentEnqueueLength
        {
            // A missing value reads as 100, the same figure InitDefaults writes.
            get => (int)(agentKey!.GetValue(nameof(UnsentEnqueueLength)) ?? 100);
            set
            {
                agentKey!.SetValue(nameof(UnsentEnqueueLength), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        public string AgentDisplayName
        {
            get => (agentKey!.GetValue(nameof(AgentDisplayName)) ?? AgentDefaultDisplayName).ToString()!;
            set
            {
                agentKey!.SetValue(nameof(AgentDisplayName), value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public string CloudUrl
        {
            get => (agentKey!.GetValue(nameof(CloudUrl)) ?? EvvitorSystem.CloudUrl).ToString()!;
            set
            {
                agentKey!.SetValue(nameof(CloudUrl), value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        /// <summary>
        /// Nulling the handle makes a second Dispose do nothing. After it, every member except the
        /// AgentDbFilePath getter throws, because they dereference the handle.
        /// </summary>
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
