/*
 * Stores the settings of one UstawieniaAlarmówObumarcia level, keyed by its degree Stopien, and
 * copies them to and from Evvitor.Model.UstawieniaAlarmówObumarcia and
 * UstawieniaAlarmObumarciaViewModel. The record holds the degree as an int, while both To methods
 * narrow it to a byte. The From methods take the key itself from their source, so the incoming
 * degree decides which level an instance stands for.
 */
using Evvitor.API.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Evvitor.Agent.DAL.Model
{
    public class UstawieniaAlarmówObumarcia
    {
        /// <summary>
        /// Primary key, so there is at most one stored row per degree. Unlike the Id keys of the
        /// other settings records, it is overwritten by both From methods.
        /// </summary>
        [Key]
        public int Stopien { get; set; }

        [Required]
        public DateTime DataModyfikacji { get; set; }

        public bool CzyWłączony { get; set; }
        
        public bool CzySygnalizacjaProgram { get; set; }

        public bool CzySygnalizacjaDźwięk { get; set; }

        public bool CzySygnalizacjaLampa { get; set; }

        /// <summary>
        /// Count, time and threshold are non-nullable ints, so they read 0 on a new instance and
        /// are copied as given in all directions.
        /// </summary>
        public int LiczbaMałż { get; set; }

        public int CzasOdpięcia { get; set; }

        public int PrógOtwarcia { get; set; }




        /// <summary>
        /// The model's Stopień widens into the int key without loss; every other field, including
        /// the timestamp, is copied from the model.
        /// </summary>
        public void FromEvvitorModel(Evvitor.Model.UstawieniaAlarmówObumarcia ustawieniaAlarmówObumarcia)
        {
            this.Stopien = ustawieniaAlarmówObumarcia.Stopień;
            this.CzyWłączony = ustawieniaAlarmówObumarcia.CzyWłączony;
            this.CzySygnalizacjaProgram = ustawieniaAlarmówObumarcia.CzySygnalizacjaProgram;
            this.CzySygnalizacjaDźwięk = ustawieniaAlarmówObumarcia.CzySygnalizacjaDźwięk;
            this.CzySygnalizacjaLampa = ustawieniaAlarmówObumarcia.CzySygnalizacjaLampa;
            this.LiczbaMałż = ustawieniaAlarmówObumarcia.LiczbaMałż;
            this.CzasOdpięcia = ustawieniaAlarmówObumarcia.CzasOdpięcia;
            this.PrógOtwarcia = ustawieniaAlarmówObumarcia.PrógOtwarcia;
            this.Stopien = ustawieniaAlarmówObumarcia.Stopień;
            this.DataModyfikacji = ustawieniaAlarmówObumarcia.DataModyfikacji;
        }
        

        /// <summary>
        /// Same field set as FromEvvitorModel, with the diacritic-free view model names, but the
        /// timestamp is the current local time.
        /// </summary>
        public void FromViewModel(Evvitor.API.ViewModels.UstawieniaAlarmObumarciaViewModel viewModel)
        {
            this.Stopien = viewModel.Stopien;
            this.CzyWłączony = viewModel.CzyWlaczony;
            this.CzySygnalizacjaProgram = viewModel.CzySygnalizacjaProgram;
            this.CzySygnalizacjaDźwięk = viewModel.CzySygnalizacjaDzwiek;
            this.CzySygnalizacjaLampa = viewModel.CzySygnalizacjaLampa;
            this.LiczbaMałż = viewModel.LiczbaMalzy;
            this.CzasOdpięcia = viewModel.CzasOdpiecia;
            this.PrógOtwarcia = viewModel.ProgOtwarcia;
            this.Stopien = viewModel.Stopien;
            this.DataModyfikacji = DateTime.Now;
        }

        public Evvitor.Model.UstawieniaAlarmówObumarcia ToEvvitorModel()
        {
            var obj = new Evvitor.Model.UstawieniaAlarmówObumarcia();
            // Convert.ToByte throws OverflowException when Stopien lies outside 0 to 255. For
            // example, 256 or -1 stops the method here, before any later field is set.
            obj.Stopień = Convert.ToByte(this.Stopien);
            obj.CzyWłączony = this.CzyWłączony;
            obj.CzySygnalizacjaProgram = this.CzySygnalizacjaProgram;
            obj.CzySygnalizacjaDźwięk = this.CzySygnalizacjaDźwięk;
            obj.CzySygnalizacjaLampa = this.CzySygnalizacjaLampa;
            obj.LiczbaMałż = this.LiczbaMałż;
            obj.CzasOdpięcia = this.CzasOdpięcia;
            obj.PrógOtwarcia = this.PrógOtwarcia;
            // Reached only for values that passed Convert.ToByte above, so this cast yields the
            // same byte (for example 3 stays 3).
            obj.Stopień = (byte)this.Stopien;
            obj.DataModyfikacji = this.DataModyfikacji;
            return obj;
        }

        /// <summary>
        /// Builds the view model without the timestamp; the degree is narrowed the same way as in
        /// ToEvvitorModel, with the same OverflowException for values outside 0 to 255.
        /// </summary>
        public Evvitor.API.ViewModels.UstawieniaAlarmObumarciaViewModel ToEvvitorAPIViewModel()
        {
            var obj = new Evvitor.API.ViewModels.UstawieniaAlarmObumarciaViewModel();
            obj.Stopien = Convert.ToByte(this.Stopien);
            obj.CzyWlaczony = this.CzyWłączony;
            obj.CzySygnalizacjaProgram = this.CzySygnalizacjaProgram;
            obj.CzySygnalizacjaDzwiek = this.CzySygnalizacjaDźwięk;
            obj.CzySygnalizacjaLampa = this.CzySygnalizacjaLampa;
            obj.LiczbaMalzy = this.LiczbaMałż;
            obj.CzasOdpiecia = this.CzasOdpięcia;
            obj.ProgOtwarcia = this.PrógOtwarcia;
            obj.Stopien = (byte)this.Stopien;
            return obj;
        }
    }

    
}
