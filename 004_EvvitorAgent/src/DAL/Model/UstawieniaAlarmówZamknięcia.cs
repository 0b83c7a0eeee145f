/*
 * Maps closing-alarm settings between the stored row, the shared Evvitor model and the API view
 * model. FromEvvitorModel and FromViewModel fill a row, and ToEvvitorModel and
 * ToEvvitorAPIViewModel read it back out. The row's int Stopien becomes a byte on the way out.
 * Loading from the view model stamps a new modification date, and the view-model output leaves the
 * date out.
 */
using Evvitor.API.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Evvitor.Agent.DAL.Model
{
    /// <summary>
    /// Closing alarm settings, one row for each level, keyed by Stopien like the die-off ones.
    /// </summary>
    public class UstawieniaAlarmówZamknięcia
    {
        /// <summary>
        /// Stopien is the primary key, so there is one row per level. A level outside 0–255 can be
        /// stored, but it makes the byte conversions throw OverflowException.
        /// </summary>
        [Key]
        public int Stopien { get; set; }

        [Required]
        public DateTime DataModyfikacji { get; set; }

        public bool CzyWłączony { get; set; }

        public bool CzySygnalizacjaProgram { get; set; }

        public bool CzySygnalizacjaDźwięk { get; set; }

        public bool CzySygnalizacjaLampa { get; set; }

        public int LiczbaMałż { get; set; }

        public int CzasZamknięcia { get; set; }

        public int CzasUtrzymaniaZamkniętych { get; set; }

        /// <summary>
        /// Copies every field including DataModyfikacji, so the stored row keeps the model's own
        /// timestamp.
        /// </summary>
        public void FromEvvitorModel(Evvitor.Model.UstawieniaAlarmówZamknięcia ustawieniaAlarmówZamknięcia)
        {
            this.Stopien = ustawieniaAlarmówZamknięcia.Stopień;
            this.CzyWłączony = ustawieniaAlarmówZamknięcia.CzyWłączony;
            this.CzySygnalizacjaProgram = ustawieniaAlarmówZamknięcia.CzySygnalizacjaProgram;
            this.CzySygnalizacjaDźwięk = ustawieniaAlarmówZamknięcia.CzySygnalizacjaDźwięk;
            this.CzySygnalizacjaLampa = ustawieniaAlarmówZamknięcia.CzySygnalizacjaLampa;
            this.LiczbaMałż = ustawieniaAlarmówZamknięcia.LiczbaMałż;
            this.CzasZamknięcia = ustawieniaAlarmówZamknięcia.CzasZamknięcia;
            this.CzasUtrzymaniaZamkniętych = ustawieniaAlarmówZamknięcia.CzasUtrzymaniaZamkniętych;
            this.DataModyfikacji = ustawieniaAlarmówZamknięcia.DataModyfikacji;
        }

        /// <summary>
        /// The view model's settings are copied, but DataModyfikacji is set to the local
        /// DateTime.Now at the moment this runs.
        /// </summary>
        public void FromViewModel(UstawieniaAlarmZamknieciaViewModel viewModel)
        {
            this.Stopien = viewModel.Stopien;
            this.CzyWłączony = viewModel.CzyWlaczony;
            this.CzySygnalizacjaProgram = viewModel.CzySygnalizacjaProgram;
            this.CzySygnalizacjaDźwięk = viewModel.CzySygnalizacjaDzwiek;
            this.CzySygnalizacjaLampa = viewModel.CzySygnalizacjaLampa;
            this.LiczbaMałż = viewModel.LiczbaMalzy;
            this.CzasZamknięcia = viewModel.CzasZamkniecia;
            this.CzasUtrzymaniaZamkniętych = viewModel.CzasUtrzymaniaZamknietych;
            this.DataModyfikacji = DateTime.Now;
        }

        public Evvitor.Model.UstawieniaAlarmówZamknięcia ToEvvitorModel()
        {
            var obj = new Evvitor.Model.UstawieniaAlarmówZamknięcia();
            // Convert.ToByte checks the range: a Stopien of 3 gives 3, but 300 throws
            // OverflowException instead of wrapping.
            obj.Stopień = Convert.ToByte(this.Stopien);
            obj.CzyWłączony = this.CzyWłączony;
            obj.CzySygnalizacjaProgram = this.CzySygnalizacjaProgram;
            obj.CzySygnalizacjaDźwięk = this.CzySygnalizacjaDźwięk;
            obj.CzySygnalizacjaLampa = this.CzySygnalizacjaLampa;
            obj.LiczbaMałż = this.LiczbaMałż;
            obj.CzasZamknięcia = this.CzasZamknięcia;
            obj.CzasUtrzymaniaZamkniętych = this.CzasUtrzymaniaZamkniętych;
            obj.DataModyfikacji = this.DataModyfikacji;
            return obj;
        }

        /// <summary>
        /// Carries the eight settings fields back to the API; DataModyfikacji is not included.
        /// </summary>
        public UstawieniaAlarmZamknieciaViewModel ToEvvitorAPIViewModel()
        {
            var obj = new UstawieniaAlarmZamknieciaViewModel();
            obj.Stopien = Convert.ToByte(this.Stopien);
            obj.CzyWlaczony = this.CzyWłączony;
            obj.CzySygnalizacjaProgram = this.CzySygnalizacjaProgram;
            obj.CzySygnalizacjaDzwiek = this.CzySygnalizacjaDźwięk;
            obj.CzySygnalizacjaLampa = this.CzySygnalizacjaLampa;
            obj.LiczbaMalzy = this.LiczbaMałż;
            obj.CzasZamkniecia = this.CzasZamknięcia;
            obj.CzasUtrzymaniaZamknietych = this.CzasUtrzymaniaZamkniętych;
            return obj;
        }
    }
}
