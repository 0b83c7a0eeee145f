/*
 * Maps one mussel channel's calibration settings between the stored row, the shared Evvitor model
 * and the API's autocalibration view model. The two Evvitor-model methods copy the same eleven
 * fields in both directions and rename only the autocalibration window. Neither of them reads or
 * writes the Id key. The API view goes one way only and leaves out Offset, DataUtworzenia and
 * DataModyfikacji.
 */
using Evvitor.API.ViewModels;
using Evvitor.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;

namespace Evvitor.Agent.DAL.Model
{
    /// <summary>
    /// Calibration settings of one mussel channel ("M01".."M08"). The autocalibration window is
    /// stored as DataRozpoczęciaAutokalibracji/DataZakończeniaAutokalibracji; the model names it
    /// DataRozpoczęciaKalibracji/DataZakończeniaKalibracji.
    /// </summary>
    public class UstawieniaMałże : IUstawieniaMałże
    {
        /// <summary>
        /// Database key only; the API view works out the channel number from NazwaKanału instead.
        /// </summary>
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// Nullable: a null name leads to channel number 0 in ToEvvitorAPIViewModel.
        /// </summary>
        public string? NazwaKanału { get; set; }

        public DateTime? DataOstatniejWymianyOsobnika { get; set; }

        public DateTime? DataZakończeniaOstatniejAutokalibracji { get; set; }

        public int? WartośćDlaZeraProcent { get; set; }

        public int? WartośćDlaStuProcent { get; set; }

        public int? Offset { get; set; }

        public bool CzyTrwaAutokalibracja { get; set; }

        public DateTime? DataRozpoczęciaAutokalibracji { get; set; }

        public DateTime? DataZakończeniaAutokalibracji { get; set; }

        public DateTime DataUtworzenia { get; set; }

        [Required]
        public DateTime DataModyfikacji { get; set; }

        /// <summary>
        /// Id is not touched, so calling this on an existing row updates its fields and keeps its
        /// key.
        /// </summary>
        public void FromEvvitorModel(Evvitor.Model.UstawieniaAgentaMałże ustawieniaMałże)
        {
            this.NazwaKanału = ustawieniaMałże.NazwaKanału;
            this.DataOstatniejWymianyOsobnika = ustawieniaMałże.DataOstatniejWymianyOsobnika;
            this.DataZakończeniaOstatniejAutokalibracji = ustawieniaMałże.DataZakończeniaOstatniejAutokalibracji;
            this.WartośćDlaZeraProcent = ustawieniaMałże.WartośćDlaZeraProcent;
            this.WartośćDlaStuProcent = ustawieniaMałże.WartośćDlaStuProcent;
            this.Offset = ustawieniaMałże.Offset;
            this.CzyTrwaAutokalibracja = ustawieniaMałże.CzyTrwaAutokalibracja;
            this.DataRozpoczęciaAutokalibracji = ustawieniaMałże.DataRozpoczęciaKalibracji;
            this.DataZakończeniaAutokalibracji = ustawieniaMałże.DataZakończeniaKalibracji;
            this.DataUtworzenia = ustawieniaMałże.DataUtworzenia;
            this.DataModyfikacji = ustawieniaMałże.DataModyfikacji;
        }

        public Evvitor.Model.UstawieniaAgentaMałże ToEvvitorModel()
        {
            var obj = new Evvitor.Model.UstawieniaAgentaMałże();
            obj.NazwaKanału = this.NazwaKanału;
            obj.DataOstatniejWymianyOsobnika = this.DataOstatniejWymianyOsobnika;
            obj.DataZakończeniaOstatniejAutokalibracji = this.DataZakończeniaOstatniejAutokalibracji;
            obj.WartośćDlaZeraProcent = this.WartośćDlaZeraProcent;
            obj.WartośćDlaStuProcent = this.WartośćDlaStuProcent;
            obj.Offset = this.Offset;
            obj.CzyTrwaAutokalibracja = this.CzyTrwaAutokalibracja;
            obj.DataRozpoczęciaKalibracji = this.DataRozpoczęciaAutokalibracji;
            obj.DataZakończeniaKalibracji = this.DataZakończeniaAutokalibracji;
            obj.DataUtworzenia = this.DataUtworzenia;
            obj.DataModyfikacji = this.DataModyfikacji;
            return obj;
        }

        /// <summary>
        /// The channel number comes from the name ("M03" gives 3); dates go out as ISO strings and
        /// a missing calibration value as 0.
        /// </summary>
        public AutokalibracjaViewModel ToEvvitorAPIViewModel()
        {
            var obj = new AutokalibracjaViewModel();
            // TrimStart removes every leading 'M', and the rest must parse as an int. "X1" stays
            // "X1" and fails the parse, and a null name also fails, so both give 0.
            obj.NumerKanalu = int.TryParse(this.NazwaKanału?.TrimStart('M'), out int numerKanalu) ? numerKanalu : 0;
            // The "s" format is the sortable pattern yyyy-MM-ddTHH:mm:ss with no time-zone part. A
            // null date stays null rather than becoming an empty string.
            obj.DataOstatniejWymianyOsobnika = this.DataOstatniejWymianyOsobnika?.ToString("s");
            obj.CzyTrwaAutokalibracja = this.CzyTrwaAutokalibracja;
            // The end of the last autocalibration is sent as DataOstatniejKalibracji, and the
            // current window's two dates are sent separately below.
            obj.DataOstatniejKalibracji = this.DataZakończeniaOstatniejAutokalibracji?.ToString("s");
            obj.WartoscDlaZeraProcent = this.WartośćDlaZeraProcent ?? 0;
            obj.WartoscDlaStuProcent = this.WartośćDlaStuProcent ?? 0;
            obj.DataRozpoczeciaAutokalibracji = this.DataRozpoczęciaAutokalibracji?.ToString("s");
            obj.DataZakonczeniaAutokalibracji = this.DataZakończeniaAutokalibracji?.ToString("s");
            return obj;
        }
    }
}
