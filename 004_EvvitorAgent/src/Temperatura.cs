using System;
using Evvitor;

namespace Evvitor.Agent
{
    public class Temperatura : Evvitor.Temperatura
    {
        private IAgent agent;
        public Temperatura(IAgent agent)
        {
            this.agent = agent;
        }
        /// <summary>
        /// Does nothing, since no property caches a value that could go stale.
        /// </summary>
        public override void Refresh()
        {
        }

        /// <summary>
        /// The four Punkt settings are read independently; any of them can be null while the others
        /// hold values, and the base type receives each one as it stands.
        /// </summary>
        public override double? TemperaturaPunktNiskiStopnieCelsjusza 
        {
            get 
            {
               if(agent.ConfigManager.UstawieniaAgenta.TemperaturaPunktNiskiStopnieCelsjusza == null) 
               {
                    return null; 
               }
               else 
               {
                    return Convert.ToDouble(agent.ConfigManager.UstawieniaAgenta.TemperaturaPunktNiskiStopnieCelsjusza.Value);
                }
            }
        }
        /// <summary>
        /// Reads the raw value paired with the Niski point, with the same null pass-through as the
        /// other settings.
        /// </summary>
        public override double? TemperaturaPunktNiskiWartośćSurowa 
        {
            get 
            {
               if(agent.ConfigManager.UstawieniaAgenta.TemperaturaPunktNiskiWartośćSurowa == null) 
               {
                    return null; 
               }
               else 
               {
                    return Convert.ToDouble(agent.ConfigManager.UstawieniaAgenta.TemperaturaPunktNiskiWartośćSurowa.Value);
                }
            }
        }
        /// <summary>
        /// The Wysoki pair mirrors the Niski pair, and both pairs are taken from the same
        /// UstawieniaAgenta object on each read.
        /// </summary>
        public override double? TemperaturaPunktWysokiStopnieCelsjusza 
        {
            get 
            {
               if(agent.ConfigManager.UstawieniaAgenta.TemperaturaPunktWysokiStopnieCelsjusza == null) 
               {
                    return null; 
               }
               else 
               {
                    return Convert.ToDouble(agent.ConfigManager.UstawieniaAgenta.TemperaturaPunktWysokiStopnieCelsjusza.Value);
                }
            }
        }
        public override double? TemperaturaPunktWysokiWartośćSurowa 
        {
            get 
            {
               if(agent.ConfigManager.UstawieniaAgenta.TemperaturaPunktWysokiWartośćSurowa == null) 
               {
                    return null; 
               }
               else 
               {
                    return Convert.ToDouble(agent.ConfigManager.UstawieniaAgenta.TemperaturaPunktWysokiWartośćSurowa.Value);
                }
            }
        }

        /// <summary>
        /// Same null pass-through as the double settings, but the set value is converted to byte.
        /// </summary>
        public override byte? TermometrNumerKanału 
        {
            get 
            {
               if(agent.ConfigManager.UstawieniaAgenta.TermometrNumerKanału == null) 
               {
                    return null; 
               }
               else 
               {
                    return Convert.ToByte(agent.ConfigManager.UstawieniaAgenta.TermometrNumerKanału.Value);
                }
            }
        }
    }
}
