/*
 * Adapts the agent's configuration to the Evvitor.Przeplywomierz base type. Each override reads
 * agent.ConfigManager.UstawieniaAgenta on every access, passes null through and converts a set
 * value to byte or double, so no value is held in this object.
 */
using System;
using Evvitor;

namespace Evvitor.Agent
{
    public class Przeplywomierz : Evvitor.Przeplywomierz
    {
        private IAgent agent;
        public Przeplywomierz(IAgent agent)
        {
            this.agent = agent;
        }
        /// <summary>
        /// Does nothing, because every property already reads the live configuration.
        /// </summary>
        public override void Refresh()
        {
        }

        public override byte? PrzepływomierzNumerKanału 
        {
            get 
            {
               if(agent.ConfigManager.UstawieniaAgenta.PrzepływomierzNumerKanału == null) 
               {
                    return null; 
               }
               else 
               {
                    return Convert.ToByte(agent.ConfigManager.UstawieniaAgenta.PrzepływomierzNumerKanału.Value);
                }
            }
        }

        public override double? PrzepływomierzLitryNaImpuls
        {
            get
            {
                if (agent.ConfigManager.UstawieniaAgenta.PrzepływomierzLitryNaImpuls == null)
                {
                    return null;
                }
                else
                {
                    return Convert.ToDouble(agent.ConfigManager.UstawieniaAgenta.PrzepływomierzLitryNaImpuls.Value);
                }
            }
        }
    }
}
