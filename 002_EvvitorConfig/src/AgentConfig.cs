/*
 * Reads and writes agent settings as named values under one subkey of HKEY_LOCAL_MACHINE, which
 * the constructor opens and the object holds until Dispose. Each getter returns a built-in default
 * when its value is absent. Each setter writes the value with an explicit registry kind and
 * flushes it at once. After Dispose the field is null, so every accessor except the
 * AgentDbFilePath getter throws NullReferenceException.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Evvitor.Config
{
    internal class AgentConfig : IDisposable
    {
        internal const string AgentRegistryKey = @"SOFTWARE\Evvitor\Agent";

        private RegistryKey agentKey;

        public AgentConfig()
        {
            // CreateSubKey opens the key if it exists or creates it, with write access, so the
            // setters can write without reopening it.
            agentKey = Registry.LocalMachine.CreateSubKey(AgentRegistryKey);
        }

        public string AgentDbFilePath
        {
            get
            {
                // Only this getter tolerates a null key; with no value the path is
                // CommonApplicationData\Evvitor\Evvitor.db.
                return (agentKey?.GetValue("AgentDbFilePath") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor", "Evvitor.db")).ToString();
            }
            set
            {
                agentKey.SetValue("AgentDbFilePath", value, RegistryValueKind.String);
                // Flush writes the change to storage now rather than leaving it to the registry's
                // lazy write.
                agentKey.Flush();
            }
        }

        public string OdczytyDbFilePath
        {
            get
            {
                // An absent value falls back to Odczyty.db in the same folder as the default agent
                // database.
                return (agentKey.GetValue("OdczytyDbFilePath") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvitor", "Odczyty.db")).ToString();
            }
            set
            {
                agentKey.SetValue("OdczytyDbFilePath", value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public int ConfigRefreshInterval { 
            get
            {
                // The unboxing cast needs a DWord value; a value stored as a string would throw
                // InvalidCastException.
                return (int)(agentKey.GetValue("ConfigRefreshInterval") ?? 30);
            }
            set
            {
                agentKey.SetValue("ConfigRefreshInterval", value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        public string CloudClientId
        {
            get{
                // An absent value yields an empty string, never null.
                return (agentKey.GetValue("CloudClientId") ?? string.Empty).ToString();
            }
            set
            {
                agentKey.SetValue("CloudClientId", value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public string CloudClientSecret
        {
            get
            {
                return (agentKey.GetValue("CloudClientSecret") ?? string.Empty).ToString();
            }
            set
            {
                agentKey.SetValue("CloudClientSecret", value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public string ApiServerBaseUrl
        {
            get
            {
                return (agentKey.GetValue("ApiServerBaseUrl") ?? "http://localhost:8029").ToString();
            }
            set
            {
                agentKey.SetValue("ApiServerBaseUrl", value, RegistryValueKind.String);
                agentKey.Flush();
            }
        }

        public int UnsentEnqueueInterval {
            get
            {
                return (int)(agentKey.GetValue("UnsentEnqueueInterval") ?? 30);
            }
            set
            {
                agentKey.SetValue("UnsentEnqueueInterval", value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        public int UnsentEnqueueLength
        {
            get
            {
                // With no value, the default is 100.
                return (int)(agentKey.GetValue("UnsentEnqueueLength") ?? 100);
            }
            set
            {
                agentKey.SetValue("UnsentEnqueueLength", value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        public void Dispose()
        {
            // The null check lets Dispose be called twice; the second call does nothing.
            if (agentKey is not null)
            {
                agentKey.Dispose();
                agentKey = null;
            }
        }
    }
}
