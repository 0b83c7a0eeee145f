/*
 * Holds the alarm flag for one RodzajAlarmu and stopień pair; the pair is fixed at construction
 * and the flag starts false.
 */
using Evvitor.Enums;

namespace Evvitor.Agent
{
    public class StanAlarmu
    {
        public StanAlarmu(RodzajAlarmu rodzajAlarmu, byte stopien) 
        {
            RodzajAlarmu = rodzajAlarmu;
            Stopien = stopien;
            IsAlarm = false;
        }

        public RodzajAlarmu RodzajAlarmu { get; private set; }
        public byte Stopien { get; private set; }

        public bool IsAlarm { get; set; }
    }
}
