/*
 * One level's settings for the Zamknięcia alarm kind;
 * UstawieniaAlarmów.GetUstawieniaAlarmówZamknięcia selects entries by array position, not by the
 * Stopień stored here.
 */
namespace Evvitor.Model
{
    public class UstawieniaAlarmówZamknięcia
    {
        public byte Stopień { get; set; }
        public bool CzyWłączony { get; set; }
        public bool CzySygnalizacjaProgram { get; set; }
        public bool CzySygnalizacjaDźwięk { get; set; }
        public bool CzySygnalizacjaLampa { get; set; }
        public int LiczbaMałż { get; set; }
        public int CzasZamknięcia { get; set; }
        public int CzasUtrzymaniaZamkniętych { get; set; }
        public DateTime DataModyfikacji { get; set; }

    }
}
