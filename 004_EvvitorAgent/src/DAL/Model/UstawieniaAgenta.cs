/*
 * Holds the agent's settings as a stored record and copies them field by field between three
 * shapes: this record, the shared Evvitor.Model.UstawieniaAgenta object and the API view model
 * AgentUstawieniaViewModel. The two From methods overwrite this instance in place, while the two
 * To methods build a new object on every call, so every conversion passes through this record.
 * None of the four methods reads or writes Id, so a row loaded from storage keeps its key when new
 * values are poured into it. The model path carries the local password and the modification time;
 * the view model path carries neither.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Evvitor.Model;

namespace Evvitor.Agent.DAL.Model
{
    public class UstawieniaAgenta
    {
        /// <summary>
        /// Primary key of the stored row; no mapping method below assigns it, so it keeps whatever
        /// value the row already has.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Required timestamp whose source depends on the path: FromEvvitorModel copies it from the
        /// model, while FromEvvitorAPIViewModel replaces it with the agent's local clock.
        /// </summary>
        [Required]
        public DateTime DataModyfikacji { get; set; }

        /// <summary>
        /// M01 to M16 are plain flags copied one to one, under the same names, in all four
        /// mappings.
        /// </summary>
        public bool M01 { get; set; }
        public bool M02 { get; set; }
        public bool M03 { get; set; }
        public bool M04 { get; set; }
        public bool M05 { get; set; }
        public bool M06 { get; set; }
        public bool M07 { get; set; }
        public bool M08 { get; set; }
        public bool M09 { get; set; }
        public bool M10 { get; set; }
        public bool M11 { get; set; }
        public bool M12 { get; set; }
        public bool M13 { get; set; }
        public bool M14 { get; set; }
        public bool M15 { get; set; }
        public bool M16 { get; set; }
        /// <summary>
        /// Channel numbers are nullable bytes, so they range over 0 to 255 and a null (not set)
        /// stays null through every mapping.
        /// </summary>
        public byte? TermometrNumerKanału { get; set; }
        public byte? PrzepływomierzNumerKanału { get; set; }
        /// <summary>
        /// Raw readings and Celsius values for a low and a high point are stored as given; nothing
        /// in this class converts one into the other.
        /// </summary>
        public int? TemperaturaPunktNiskiWartośćSurowa { get; set; }
        public decimal? TemperaturaPunktNiskiStopnieCelsjusza { get; set; }
        public int? TemperaturaPunktWysokiWartośćSurowa { get; set; }
        public decimal? TemperaturaPunktWysokiStopnieCelsjusza { get; set; }
        public decimal? PrzepływomierzLitryNaImpuls { get; set; }
        /// <summary>
        /// Non-nullable, so a newly created instance reads 0 here until one of the From methods
        /// fills it.
        /// </summary>
        public int LiczbaDniLokalnieTrzymanejHistorii { get; set; }
        public byte? CzujnikOtwarciaPokrywyPrzódNumerKanału { get; set; }
        /// <summary>
        /// Nullable bool, so each sensor's read/write flag has three states (true, false, null),
        /// and all three pass through the mappings unchanged.
        /// </summary>
        public bool? CzujnikOtwarciaPokrywyPrzódCzyKanałRW { get; set; }
        public byte? CzujnikOtwarciaPokrywyTyłNumerKanału { get; set; }
        public bool? CzujnikOtwarciaPokrywyTyłCzyKanałRW { get; set; }
        public byte? CzujnikPompyNumerKanału { get; set; }
        public bool? CzujnikPompyCzyKanałRW { get; set; }
        public int? PrógOdpięciaKanałówMałżowych { get; set; }
        /// <summary>
        /// Mode flags copied as they are in every direction; this class attaches no behaviour to
        /// them.
        /// </summary>
        public bool TrybPracyCloud { get; set; }
        public bool TrybSerwisowy { get; set; }
        public int CzasTrwaniaAutokalibracjiWGodzinach { get; set; }
        public string? UrlKamery { get; set; }


        /// <summary>
        /// Declared non-nullable but never initialised, so a fresh instance holds null here until
        /// FromEvvitorModel runs. Only the Evvitor.Model mappings read or write it.
        /// </summary>
        public string HasłoLokalne { get; set; }



        /// <summary>
        /// Overwrites every setting, including HasłoLokalne and DataModyfikacji, with the values of
        /// the given model and leaves Id untouched. A null argument fails with
        /// NullReferenceException on the first assignment, before any field changes.
        /// </summary>
        public void FromEvvitorModel(Evvitor.Model.UstawieniaAgenta ustawieniaAgenta)
        {
            this.M01 = ustawieniaAgenta.M01;
            this.M02 = ustawieniaAgenta.M02;
            this.M03 = ustawieniaAgenta.M03;
            this.M04 = ustawieniaAgenta.M04;
            this.M05 = ustawieniaAgenta.M05;
            this.M06 = ustawieniaAgenta.M06;
            this.M07 = ustawieniaAgenta.M07;
            this.M08 = ustawieniaAgenta.M08;
            this.M09 = ustawieniaAgenta.M09;
            this.M10 = ustawieniaAgenta.M10;
            this.M11 = ustawieniaAgenta.M11;
            this.M12 = ustawieniaAgenta.M12;
            this.M13 = ustawieniaAgenta.M13;
            this.M14 = ustawieniaAgenta.M14;
            this.M15 = ustawieniaAgenta.M15;
            this.M16 = ustawieniaAgenta.M16;
            this.TermometrNumerKanału = ustawieniaAgenta.TermometrNumerKanału;
            this.PrzepływomierzNumerKanału = ustawieniaAgenta.PrzepływomierzNumerKanału;
            this.TemperaturaPunktNiskiWartośćSurowa = ustawieniaAgenta.TemperaturaPunktNiskiWartośćSurowa;
            this.TemperaturaPunktNiskiStopnieCelsjusza = ustawieniaAgenta.TemperaturaPunktNiskiStopnieCelsjusza;
            this.TemperaturaPunktWysokiWartośćSurowa = ustawieniaAgenta.TemperaturaPunktWysokiWartośćSurowa;
            this.TemperaturaPunktWysokiStopnieCelsjusza = ustawieniaAgenta.TemperaturaPunktWysokiStopnieCelsjusza;
            this.PrzepływomierzLitryNaImpuls = ustawieniaAgenta.PrzepływomierzLitryNaImpuls;
            this.LiczbaDniLokalnieTrzymanejHistorii = ustawieniaAgenta.LiczbaDniLokalnieTrzymanejHistorii;
            this.CzujnikOtwarciaPokrywyPrzódNumerKanału = ustawieniaAgenta.CzujnikOtwarciaPokrywyPrzódNumerKanału;
            this.CzujnikOtwarciaPokrywyPrzódCzyKanałRW = ustawieniaAgenta.CzujnikOtwarciaPokrywyPrzódCzyKanałRW;
            this.CzujnikOtwarciaPokrywyTyłNumerKanału = ustawieniaAgenta.CzujnikOtwarciaPokrywyTyłNumerKanału;
            this.CzujnikOtwarciaPokrywyTyłCzyKanałRW = ustawieniaAgenta.CzujnikOtwarciaPokrywyTyłCzyKanałRW;
            this.CzujnikPompyNumerKanału = ustawieniaAgenta.CzujnikPompyNumerKanału;
            this.CzujnikPompyCzyKanałRW = ustawieniaAgenta.CzujnikPompyCzyKanałRW;
            this.PrógOdpięciaKanałówMałżowych = ustawieniaAgenta.PrógOdpięciaKanałówMałżowych;
            this.TrybPracyCloud = ustawieniaAgenta.TrybPracyCloud;
            this.TrybSerwisowy = ustawieniaAgenta.TrybSerwisowy;
            this.CzasTrwaniaAutokalibracjiWGodzinach = ustawieniaAgenta.CzasTrwaniaAutokalibracjiWGodzinach;
            this.UrlKamery = ustawieniaAgenta.UrlKamery;
            this.HasłoLokalne = ustawieniaAgenta.HasłoLokalne;
            this.DataModyfikacji = ustawieniaAgenta.DataModyfikacji;
            
        }

        /// <summary>
        /// Builds a new model object on each call, copying all settings together with the password
        /// and the timestamp. Nothing is assigned from Id, so the result carries no key from this
        /// record.
        /// </summary>
        public Evvitor.Model.UstawieniaAgenta ToEvvitorModel()
        {
            var obj = new Evvitor.Model.UstawieniaAgenta
            {
                M01 = M01,
                M02 = M02,
                M03 = M03,
                M04 = M04,
                M05 = M05,
                M06 = M06,
                M07 = M07,
                M08 = M08,
                M09 = M09,
                M10 = M10,
                M11 = M11,
                M12 = M12,
                M13 = M13,
                M14 = M14,
                M15 = M15,
                M16 = M16,
                TermometrNumerKanału = TermometrNumerKanału,
                PrzepływomierzNumerKanału = PrzepływomierzNumerKanału,
                TemperaturaPunktNiskiWartośćSurowa = TemperaturaPunktNiskiWartośćSurowa,
                TemperaturaPunktNiskiStopnieCelsjusza = TemperaturaPunktNiskiStopnieCelsjusza,
                TemperaturaPunktWysokiWartośćSurowa = TemperaturaPunktWysokiWartośćSurowa,
                TemperaturaPunktWysokiStopnieCelsjusza = TemperaturaPunktWysokiStopnieCelsjusza,
                PrzepływomierzLitryNaImpuls = PrzepływomierzLitryNaImpuls,
                LiczbaDniLokalnieTrzymanejHistorii = LiczbaDniLokalnieTrzymanejHistorii,
                CzujnikOtwarciaPokrywyPrzódCzyKanałRW = CzujnikOtwarciaPokrywyPrzódCzyKanałRW,
                CzujnikOtwarciaPokrywyPrzódNumerKanału = CzujnikOtwarciaPokrywyPrzódNumerKanału,
                CzujnikOtwarciaPokrywyTyłCzyKanałRW = CzujnikOtwarciaPokrywyTyłCzyKanałRW,
                CzujnikOtwarciaPokrywyTyłNumerKanału = CzujnikOtwarciaPokrywyTyłNumerKanału,
                CzujnikPompyCzyKanałRW = CzujnikPompyCzyKanałRW,
                CzujnikPompyNumerKanału = CzujnikPompyNumerKanału,
                PrógOdpięciaKanałówMałżowych = PrógOdpięciaKanałówMałżowych,
                TrybPracyCloud = TrybPracyCloud,
                TrybSerwisowy = TrybSerwisowy,
                CzasTrwaniaAutokalibracjiWGodzinach = CzasTrwaniaAutokalibracjiWGodzinach,
                UrlKamery = UrlKamery,
                HasłoLokalne = HasłoLokalne,
                DataModyfikacji = DataModyfikacji
            };
            return obj;
        }

        /// <summary>
        /// On the view model side most names drop the Polish diacritics (TermometrNumerKanału
        /// becomes TermometrNumerKanalu, PrógOdpięciaKanałówMałżowych becomes
        /// ProgOdpieciaKanalowMalzowych). PrzepływomierzLitryNaImpuls and the settings that have no
        /// diacritics keep the same name, so renaming any of these means matching both sides.
        /// HasłoLokalne and DataModyfikacji are not part of the result.
        /// </summary>
        public Evvitor.API.ViewModels.AgentUstawieniaViewModel ToEvvitorAPIViewModel()
        {
            var obj = new Evvitor.API.ViewModels.AgentUstawieniaViewModel
            {
                M01 = M01,
                M02 = M02,
                M03 = M03,
                M04 = M04,
                M05 = M05,
                M06 = M06,
                M07 = M07,
                M08 = M08,
                M09 = M09,
                M10 = M10,
                M11 = M11,
                M12 = M12,
                M13 = M13,
                M14 = M14,
                M15 = M15,
                M16 = M16,
                TermometrNumerKanalu = TermometrNumerKanału,
                PrzeplywomierzNumerKanalu = PrzepływomierzNumerKanału,
                TemperaturaPunktNiskiWartoscSurowa = TemperaturaPunktNiskiWartośćSurowa,
                TemperaturaPunktNiskiStopnieCelsjusza = TemperaturaPunktNiskiStopnieCelsjusza,
                TemperaturaPunktWysokiWartoscSurowa = TemperaturaPunktWysokiWartośćSurowa,
                TemperaturaPunktWysokiStopnieCelsjusza = TemperaturaPunktWysokiStopnieCelsjusza,
                PrzepływomierzLitryNaImpuls = PrzepływomierzLitryNaImpuls,
                LiczbaDniLokalnieTrzymanejHistorii = LiczbaDniLokalnieTrzymanejHistorii,
                CzujnikOtwarciaPokrywyPrzodCzyKanalRW = CzujnikOtwarciaPokrywyPrzódCzyKanałRW,
                CzujnikOtwarciaPokrywyPrzodNumerKanalu = CzujnikOtwarciaPokrywyPrzódNumerKanału,
                CzujnikOtwarciaPokrywyTylCzyKanalRW = CzujnikOtwarciaPokrywyTyłCzyKanałRW,
                CzujnikOtwarciaPokrywyTylNumerKanalu = CzujnikOtwarciaPokrywyTyłNumerKanału,
                CzujnikPompyCzyKanalRW = CzujnikPompyCzyKanałRW,
                CzujnikPompyNumerKanalu = CzujnikPompyNumerKanału,
                ProgOdpieciaKanalowMalzowych = PrógOdpięciaKanałówMałżowych,
                TrybPracyCloud = TrybPracyCloud,
                TrybSerwisowy = TrybSerwisowy,
                CzasTrwaniaAutokalibracjiWGodzinach = CzasTrwaniaAutokalibracjiWGodzinach,
                UrlKamery = UrlKamery
            };
            return obj;
        }

        /// <summary>
        /// Mirror of ToEvvitorAPIViewModel. HasłoLokalne is left as it was because the view model
        /// does not supply it, so a stored password survives an update made through the API.
        /// </summary>
        public void FromEvvitorAPIViewModel(Evvitor.API.ViewModels.AgentUstawieniaViewModel viewModel)
        {
            this.M01 = viewModel.M01;
            this.M02 = viewModel.M02;
            this.M03 = viewModel.M03;
            this.M04 = viewModel.M04;
            this.M05 = viewModel.M05;
            this.M06 = viewModel.M06;
            this.M07 = viewModel.M07;
            this.M08 = viewModel.M08;
            this.M09 = viewModel.M09;
            this.M10 = viewModel.M10;
            this.M11 = viewModel.M11;
            this.M12 = viewModel.M12;
            this.M13 = viewModel.M13;
            this.M14 = viewModel.M14;
            this.M15 = viewModel.M15;
            this.M16 = viewModel.M16;
            this.TermometrNumerKanału = viewModel.TermometrNumerKanalu;
            this.PrzepływomierzNumerKanału = viewModel.PrzeplywomierzNumerKanalu;
            this.TemperaturaPunktNiskiWartośćSurowa = viewModel.TemperaturaPunktNiskiWartoscSurowa;
            this.TemperaturaPunktNiskiStopnieCelsjusza = viewModel.TemperaturaPunktNiskiStopnieCelsjusza;
            this.TemperaturaPunktWysokiWartośćSurowa = viewModel.TemperaturaPunktWysokiWartoscSurowa;
            this.TemperaturaPunktWysokiStopnieCelsjusza = viewModel.TemperaturaPunktWysokiStopnieCelsjusza;
            this.PrzepływomierzLitryNaImpuls = viewModel.PrzepływomierzLitryNaImpuls;
            this.LiczbaDniLokalnieTrzymanejHistorii = viewModel.LiczbaDniLokalnieTrzymanejHistorii;
            this.CzujnikOtwarciaPokrywyPrzódNumerKanału = viewModel.CzujnikOtwarciaPokrywyPrzodNumerKanalu;
            this.CzujnikOtwarciaPokrywyPrzódCzyKanałRW = viewModel.CzujnikOtwarciaPokrywyPrzodCzyKanalRW;
            this.CzujnikOtwarciaPokrywyTyłNumerKanału = viewModel.CzujnikOtwarciaPokrywyTylNumerKanalu;
            this.CzujnikOtwarciaPokrywyTyłCzyKanałRW = viewModel.CzujnikOtwarciaPokrywyTylCzyKanalRW;
            this.CzujnikPompyNumerKanału = viewModel.CzujnikPompyNumerKanalu;
            this.CzujnikPompyCzyKanałRW = viewModel.CzujnikPompyCzyKanalRW;
            this.PrógOdpięciaKanałówMałżowych = viewModel.ProgOdpieciaKanalowMalzowych;
            this.TrybPracyCloud = viewModel.TrybPracyCloud;
            this.TrybSerwisowy = viewModel.TrybSerwisowy;
            this.CzasTrwaniaAutokalibracjiWGodzinach = viewModel.CzasTrwaniaAutokalibracjiWGodzinach;
            this.UrlKamery = viewModel.UrlKamery;
            // Stamped with DateTime.Now, which is local time rather than UTC. It records when this
            // agent accepted the change, not any time that came with the view model.
            this.DataModyfikacji = DateTime.Now;

        }

    }
}
