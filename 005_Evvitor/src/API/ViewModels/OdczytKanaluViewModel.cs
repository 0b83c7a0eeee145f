/*
 * One channel reading: an optional percent as a short, an optional raw value, and the reading date
 * already formatted as a string.
 */
namespace Evvitor.API.ViewModels
{
    public class OdczytKanaluViewModel
    {
        public OdczytKanaluViewModel()
        {

        }

        public OdczytKanaluViewModel(short? _procent, int? _wartosc, string _dataOdczytu)
        {
            this.Procent = _procent;
            this.Wartosc = _wartosc;
            this.DataOdczytu = _dataOdczytu;
        }

        public short? Procent { get; set; }
        public int? Wartosc { get; set; }
        public string DataOdczytu { get; set; }
    }
}
