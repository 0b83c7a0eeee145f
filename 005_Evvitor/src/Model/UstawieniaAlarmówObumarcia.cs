/*
 * One level's settings for the Obumarcia alarm kind;
 * UstawieniaAlarmów.GetUstawieniaAlarmówObumarcia selects entries by array position, not by
 * Stopień.
 */
namespace Evvitor.Model
{
    public class UstawieniaAlarmówObumarcia
    {
        public byte Stopień { get; set; }
        public bool CzyWłączony { get; set; }
        public bool CzySygnalizacjaProgram { get; set; }
        public bool CzySygnalizacjaDźwięk { get; set; }
        public bool CzySygnalizacjaLampa { get; set; }
        public int LiczbaMałż { get; set; }
        public int CzasOdpięcia { get; set; }
        public int PrógOtwarcia { get; set; }
        public DateTime DataModyfikacji { get; set; }
    }
}
