/*
 * Reads and writes the agent's API server base URL in the LocalMachine registry key
 * SOFTWARE\Evvitor\Agent. The key is opened once in the constructor and released by Dispose.
 */
using Microsoft.Win32;
using System;

namespace Evvitor.WinForms
{
    internal class AgentConfig : IDisposable
    {
        internal const string AgentRegistryKey = @"SOFTWARE\Evvitor\Agent";
        private RegistryKey agentKey;

        public AgentConfig()
        {
            // OpenSubKey with a single argument opens the key read-only and returns null when the
            // key does not exist.
            this.agentKey = Registry.LocalMachine.OpenSubKey(AgentRegistryKey);
        }

        public string ApiServerBaseUrl
        {
            get
            {
                // A missing key or a missing value yields an empty string.
                return (this.agentKey?.GetValue("ApiServerBaseUrl") ?? string.Empty).ToString();
            }
            set
            {
                this.agentKey.SetValue("ApiServerBaseUrl", value, RegistryValueKind.String);
                this.agentKey.Flush();
            }
        }

        public void Dispose()
        {
            if (this.agentKey != null)
            {
                this.agentKey.Dispose();
                this.agentKey = null;
            }
        }
    }
}
