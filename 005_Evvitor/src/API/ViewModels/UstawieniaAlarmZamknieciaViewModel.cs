namespace Evvitor.API.ViewModels
{
    /// <summary>
    /// One instance per alarm degree. Stopien is a byte; StopieńAlarmu defines 1 to 4, and
    /// EvvitorSystem counts 4 closing degrees.
    /// </summary>
    public class UstawieniaAlarmZamknieciaViewModel
    {
        public int? Id { get; set; }
        public int IdAgenta { get; set; }
        public byte Stopien { get; set; }
        public bool CzyWlaczony { get; set; }
        public bool CzySygnalizacjaProgram { get; set; }
        public bool CzySygnalizacjaDzwiek { get; set; }
        public bool CzySygnalizacjaLampa { get; set; }
        public int LiczbaMalzy { get; set; }
        public int CzasZamkniecia { get; set; }
        public int CzasUtrzymaniaZamknietych { get; set; }
    }
}
