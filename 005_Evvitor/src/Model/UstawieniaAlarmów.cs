/*
 * Groups two per-level alarm arrays and one set of other alarm settings, with getters that map a
 * level to an array slot.
 */
namespace Evvitor.Model
{
    public class UstawieniaAlarmów
    {
        public UstawieniaAlarmówZamknięcia[]? UstawieniaAlarmówZamknięcia { get; set; }
        public UstawieniaAlarmówObumarcia[]? UstawieniaAlarmówObumarcia { get; set; }
        public UstawieniaAlarmówInnych? UstawieniaAlarmówInnych { get; set; }

        /// <summary>
        /// Levels 1–4 map to indexes 0–3, so level 2 reads element 1. Level 0, any level above 4,
        /// or a null array yields null. The lookup goes by position, not by the entry's Stopień,
        /// and the array must hold at least as many elements as the level.
        /// </summary>
        public UstawieniaAlarmówZamknięcia? GetUstawieniaAlarmówZamknięcia(byte stopienAlarmu)
        {
            if ( UstawieniaAlarmówZamknięcia != null && stopienAlarmu > 0 && stopienAlarmu <= 4 )
            {
                return UstawieniaAlarmówZamknięcia[stopienAlarmu -1];
            }
            return null;
        }

        /// <summary>
        /// Uses the same level-to-index rule as the method above.
        /// </summary>
        public UstawieniaAlarmówObumarcia? GetUstawieniaAlarmówObumarcia(byte stopienAlarmu)
        {
            if (UstawieniaAlarmówObumarcia != null && stopienAlarmu > 0 && stopienAlarmu <= 4)
            {
                return UstawieniaAlarmówObumarcia[stopienAlarmu - 1];
            }
            return null;
        }

        public UstawieniaAlarmówInnych? GetUstawieniaAlarmówInnych()
        {
            if (UstawieniaAlarmówInnych != null)
            {
                return UstawieniaAlarmówInnych;
            }
            return null;
        }
    }
}
