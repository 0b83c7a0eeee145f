/*
 * Autocalibration state of one agent channel. The dates are held as strings, so their format is
 * set by whatever fills them. The zero and hundred percent values are plain ints that default to
 * 0.
 */
namespace Evvitor.API.ViewModels
{
    public class AutokalibracjaViewModel
    {
        public int? Id { get; set; }
        public int IdAgenta { get; set; }  
        public int NumerKanalu { get; set; }
        public string DataOstatniejWymianyOsobnika { get; set; }
        public bool CzyTrwaAutokalibracja { get; set; }
        public string DataOstatniejKalibracji { get; set; }
        public int WartoscDlaZeraProcent { get; set; }
        public int WartoscDlaStuProcent { get; set; }
        public string DataRozpoczeciaAutokalibracji { get; set; }
        public string DataZakonczeniaAutokalibracji { get; set; }

    }
}
