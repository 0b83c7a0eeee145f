/*
 * Builds the three settings objects and seeds registry defaults on first run. Start hands the
 * settings to a new AgentInstance, and Stop stops and disposes that instance so that a later Start
 * creates a fresh one.
 */
using Evvitor.Agent;
using Evvitor.Agent.Logging;
using Evvitor.Agent.Service.Config;
using Evvitor.Controller;

namespace Evvitor.Agent.Service
{
    public sealed class EvvitorAgent
    {
        private AgentConfig agentConfig;
        private LoggerConfig loggerConfig;
        private SterownikConfig sterownikConfig;

        private AgentInstance? agent;
        public EvvitorAgent()
        {
            agentConfig = new();
            loggerConfig = new();
            sterownikConfig = new();

            // Without the agent key (nothing saved by the configuration program yet) the defaults
            // are written first.
            if (Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AgentConfig.AgentRegistryKey) == null)
            {
                // AgentConfig goes first. Each call reopens the key itself, so every settings
                // object ends up holding a handle from CreateSubKey.
                agentConfig.InitDefaults();
                loggerConfig.InitDefaults();
                sterownikConfig.InitDefaults();
            }
        }

        public void Start()
        {

            agent = new(agentConfig, sterownikConfig, loggerConfig);
            agent.Start();
        }

        public void Stop()
        {
            if (agent != null)
            {
                // Stopping comes before disposing. Nulling the field makes a repeated Stop do
                // nothing.
                agent.Stop();
                agent.Dispose();
                agent = null;
            }
        }
    }
}
