/*
 * Stores the settings for the other alarms (cloud connection, temperature and flow ranges, SBM
 * communication, front and rear lid, pump) and copies them between this stored record,
 * Evvitor.Model.UstawieniaAlarmówInnych and UstawieniaAlarmInneViewModel. The From methods
 * overwrite this instance in place, and the To methods return a new object each call. The
 * timestamp handling differs by path. The model supplies and receives English-named DateCreated
 * and DateModified, the view model carries no time at all, and an update through the view model
 * stamps the current local time. Id is never touched by any mapping, so the stored row keeps its
 * key.
 */
using Evvitor.API.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Evvitor.Agent.DAL.Model
{
    /// <summary>
    /// One row of alarm settings; its fields mirror both the model and the view model one to one,
    /// apart from the timestamp.
    /// </summary>
    public  class UstawieniaAlarmówInnych
    {
        /// <summary>
        /// Key of the stored row, never assigned by the mapping methods below.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// The single stored timestamp. It is filled from DateModified when coming from the model
        /// and from DateTime.Now when coming from the view model.
        /// </summary>
        [Required]
        public DateTime DataModyfikacji { get; set; }

        /// <summary>
        /// Two separate cloud-connection flags, each copied on its own in every direction.
        /// </summary>
        public bool PołączenieCloudProgram { get; set; }
        public bool PołączenieCloud { get; set; }

        /// <summary>
        /// Nullable delay; a null passes through every mapping unchanged rather than being replaced
        /// by a default.
        /// </summary>
        public int? PołączenieCloudOpóźnienieAlarmu { get; set; }

        public bool TemperaturaPozaSkaląCzySygnalizacjaProgram { get; set; }
        /// <summary>
        /// Minimum and maximum are nullable ints, stored and copied exactly as given. This class
        /// does not compare them, so a pair such as 30 and 10 is kept as it is.
        /// </summary>
        public int? TemperaturaPozaSkaląTemperaturaMinimalna { get; set; }
        public int? TemperaturaPozaSkaląTemperaturaMaksymalna { get; set; }
        public bool PrzepływPozaZakresemParametrówCzySygnalizacjaProgram { get; set; }
        /// <summary>
        /// Flow bounds behave like the temperature bounds: nullable, stored as given, and not
        /// compared with each other here.
        /// </summary>
        public int? PrzepływPozaZakresemParametrówPrzepływMinimalny { get; set; }

        public int? PrzepływPozaZakresemParametrówPrzepływMaksymalny { get; set; }

        public bool KomunikacjaSBMCzySygnalizacjaProgram { get; set; }

        /// <summary>
        /// Nullable, like the cloud delay; null stays null in all three shapes.
        /// </summary>
        public int? KomunikacjaSBMOpóźnienieAlarmu { get; set; }

        /// <summary>
        /// Front and rear lid each have a signalling flag and a separate contact-sensor flag, and
        /// all four are copied independently.
        /// </summary>
        public bool OtwarciePokrywyCzySygnalizacjaProgram { get; set;}

        public bool OtwarciePokrywyCzyKontaktron { get; set; }

        public bool OtwarciePokrywyTylneCzySygnalizacjaProgram { get; set; }

        public bool OtwarciePokrywyTylneCzyKontaktron { get; set; }

        /// <summary>
        /// Pump signalling flag and connection flag, both plain bools that are copied one to one.
        /// </summary>
        public bool PompaCzySygnalizacjaProgram { get; set; }

        public bool PompaCzyPodłączona { get; set; }


        /// <summary>
        /// Overwrites every alarm setting with the model's values and takes the timestamp from the
        /// model's DateModified. The model's DateCreated is not read, and Id is left unchanged.
        /// </summary>
        public void FromEvvitorModel(Evvitor.Model.UstawieniaAlarmówInnych ustawieniaAgenta)
        {
            
            this.PołączenieCloudProgram = ustawieniaAgenta.PołączenieCloudProgram;
            this.PołączenieCloud = ustawieniaAgenta.PołączenieCloud;
            this.PołączenieCloudOpóźnienieAlarmu = ustawieniaAgenta.PołączenieCloudOpóźnienieAlarmu;
            this.TemperaturaPozaSkaląCzySygnalizacjaProgram = ustawieniaAgenta.TemperaturaPozaSkaląCzySygnalizacjaProgram;
            this.TemperaturaPozaSkaląTemperaturaMinimalna = ustawieniaAgenta.TemperaturaPozaSkaląTemperaturaMinimalna;
            this.TemperaturaPozaSkaląTemperaturaMaksymalna = ustawieniaAgenta.TemperaturaPozaSkaląTemperaturaMaksymalna;
            this.PrzepływPozaZakresemParametrówCzySygnalizacjaProgram = ustawieniaAgenta.PrzepływPozaZakresemParametrówCzySygnalizacjaProgram;
            this.PrzepływPozaZakresemParametrówPrzepływMinimalny = ustawieniaAgenta.PrzepływPozaZakresemParametrówPrzepływMinimalny;
            this.PrzepływPozaZakresemParametrówPrzepływMaksymalny = ustawieniaAgenta.PrzepływPozaZakresemParametrówPrzepływMaksymalny;
            this.KomunikacjaSBMCzySygnalizacjaProgram = ustawieniaAgenta.KomunikacjaSBMCzySygnalizacjaProgram;
            this.KomunikacjaSBMOpóźnienieAlarmu = ustawieniaAgenta.KomunikacjaSBMOpóźnienieAlarmu;
            this.OtwarciePokrywyCzySygnalizacjaProgram = ustawieniaAgenta.OtwarciePokrywyCzySygnalizacjaProgram;
            this.OtwarciePokrywyCzyKontaktron = ustawieniaAgenta.OtwarciePokrywyCzyKontaktron;
            this.OtwarciePokrywyTylneCzySygnalizacjaProgram = ustawieniaAgenta.OtwarciePokrywyTylneCzySygnalizacjaProgram;
            this.OtwarciePokrywyTylneCzyKontaktron = ustawieniaAgenta.OtwarciePokrywyTylneCzyKontaktron;
            this.PompaCzySygnalizacjaProgram = ustawieniaAgenta.PompaCzySygnalizacjaProgram;
            this.PompaCzyPodłączona = ustawieniaAgenta.PompaCzyPodłączona;
            this.DataModyfikacji = ustawieniaAgenta.DateModified;
        }

        /// <summary>
        /// The view model keeps diacritics in some names (PołączenieCloud...,
        /// KomunikacjaSBMOpóźnienieAlarmu, OtwarciePokrywy..., PompaCzyPodłączona) but drops them
        /// in others (TemperaturaPozaSkala..., Przeplyw...Parametrow...). Both spellings have to
        /// match here and in ToEvvitorAPIViewModel.
        /// </summary>
        public void FromViewModel(Evvitor.API.ViewModels.UstawieniaAlarmInneViewModel viewModel)
        {

            this.PołączenieCloudProgram = viewModel.PołączenieCloudProgram;
            this.PołączenieCloud = viewModel.PołączenieCloud;
            this.PołączenieCloudOpóźnienieAlarmu = viewModel.PołączenieCloudOpóźnienieAlarmu;
            this.TemperaturaPozaSkaląCzySygnalizacjaProgram = viewModel.TemperaturaPozaSkalaCzySygnalizacjaProgram;
            this.TemperaturaPozaSkaląTemperaturaMinimalna = viewModel.TemperaturaPozaSkalaTemperaturaMinimalna;
            this.TemperaturaPozaSkaląTemperaturaMaksymalna = viewModel.TemperaturaPozaSkalaTemperaturaMaksymalna;
            this.PrzepływPozaZakresemParametrówCzySygnalizacjaProgram = viewModel.PrzeplywPozaZakresemParametrowCzySygnalizacjaProgram;
            this.PrzepływPozaZakresemParametrówPrzepływMinimalny = viewModel.PrzeplywPozaZakresemParametrowPrzeplywMinimalny;
            this.PrzepływPozaZakresemParametrówPrzepływMaksymalny = viewModel.PrzeplywPozaZakresemParametrowPrzeplywMaksymalny;
            this.KomunikacjaSBMCzySygnalizacjaProgram = viewModel.KomunikacjaSBMCzySygnalizacjaProgram;
            this.KomunikacjaSBMOpóźnienieAlarmu = viewModel.KomunikacjaSBMOpóźnienieAlarmu;
            this.OtwarciePokrywyCzySygnalizacjaProgram = viewModel.OtwarciePokrywyCzySygnalizacjaProgram;
            this.OtwarciePokrywyCzyKontaktron = viewModel.OtwarciePokrywyCzyKontaktron;
            this.OtwarciePokrywyTylneCzySygnalizacjaProgram = viewModel.OtwarciePokrywyTylneCzySygnalizacjaProgram;
            this.OtwarciePokrywyTylneCzyKontaktron = viewModel.OtwarciePokrywyTylneCzyKontaktron;
            this.PompaCzySygnalizacjaProgram = viewModel.PompaCzySygnalizacjaProgram;
            this.PompaCzyPodłączona = viewModel.PompaCzyPodłączona;
            // Stamped with the local clock, because the view model brings no time of its own.
            this.DataModyfikacji = DateTime.Now;
        }
        /// <summary>
        /// The record keeps only one timestamp, so DateCreated and DateModified both receive
        /// DataModyfikacji. For example, a row last changed at 10:15 yields a model whose created
        /// time is also 10:15.
        /// </summary>
        public Evvitor.Model.UstawieniaAlarmówInnych ToEvvitorModel()
        {
            var obj = new Evvitor.Model.UstawieniaAlarmówInnych
            {
                PołączenieCloudProgram = PołączenieCloudProgram,
                PołączenieCloud = PołączenieCloud,
                PołączenieCloudOpóźnienieAlarmu = PołączenieCloudOpóźnienieAlarmu,
                TemperaturaPozaSkaląCzySygnalizacjaProgram = TemperaturaPozaSkaląCzySygnalizacjaProgram,
                TemperaturaPozaSkaląTemperaturaMinimalna = TemperaturaPozaSkaląTemperaturaMinimalna,
                TemperaturaPozaSkaląTemperaturaMaksymalna = TemperaturaPozaSkaląTemperaturaMaksymalna,
                PrzepływPozaZakresemParametrówCzySygnalizacjaProgram = PrzepływPozaZakresemParametrówCzySygnalizacjaProgram,
                PrzepływPozaZakresemParametrówPrzepływMinimalny = PrzepływPozaZakresemParametrówPrzepływMinimalny,
                PrzepływPozaZakresemParametrówPrzepływMaksymalny = PrzepływPozaZakresemParametrówPrzepływMaksymalny,
                KomunikacjaSBMCzySygnalizacjaProgram = KomunikacjaSBMCzySygnalizacjaProgram,
                KomunikacjaSBMOpóźnienieAlarmu = KomunikacjaSBMOpóźnienieAlarmu,
                OtwarciePokrywyCzySygnalizacjaProgram = OtwarciePokrywyCzySygnalizacjaProgram,
                OtwarciePokrywyCzyKontaktron = OtwarciePokrywyCzyKontaktron,
                OtwarciePokrywyTylneCzySygnalizacjaProgram= OtwarciePokrywyTylneCzySygnalizacjaProgram,
                OtwarciePokrywyTylneCzyKontaktron = OtwarciePokrywyTylneCzyKontaktron,
                PompaCzySygnalizacjaProgram = PompaCzySygnalizacjaProgram,
                PompaCzyPodłączona = PompaCzyPodłączona,
                DateCreated = DataModyfikacji,
                DateModified = DataModyfikacji
            };
            return obj;
        }

        /// <summary>
        /// Builds a fresh view model with the same settings and no timestamp, which is why
        /// FromViewModel has to stamp the time itself.
        /// </summary>
        public Evvitor.API.ViewModels.UstawieniaAlarmInneViewModel ToEvvitorAPIViewModel()
        {
            var obj = new Evvitor.API.ViewModels.UstawieniaAlarmInneViewModel
            {
                PołączenieCloudProgram = PołączenieCloudProgram,
                PołączenieCloud = PołączenieCloud,
                PołączenieCloudOpóźnienieAlarmu = PołączenieCloudOpóźnienieAlarmu,
                TemperaturaPozaSkalaCzySygnalizacjaProgram = TemperaturaPozaSkaląCzySygnalizacjaProgram,
                TemperaturaPozaSkalaTemperaturaMinimalna = TemperaturaPozaSkaląTemperaturaMinimalna,
                TemperaturaPozaSkalaTemperaturaMaksymalna = TemperaturaPozaSkaląTemperaturaMaksymalna,
                PrzeplywPozaZakresemParametrowCzySygnalizacjaProgram = PrzepływPozaZakresemParametrówCzySygnalizacjaProgram,
                PrzeplywPozaZakresemParametrowPrzeplywMinimalny = PrzepływPozaZakresemParametrówPrzepływMinimalny,
                PrzeplywPozaZakresemParametrowPrzeplywMaksymalny = PrzepływPozaZakresemParametrówPrzepływMaksymalny,
                KomunikacjaSBMCzySygnalizacjaProgram = KomunikacjaSBMCzySygnalizacjaProgram,
                KomunikacjaSBMOpóźnienieAlarmu = KomunikacjaSBMOpóźnienieAlarmu,
                OtwarciePokrywyCzySygnalizacjaProgram = OtwarciePokrywyCzySygnalizacjaProgram,
                OtwarciePokrywyCzyKontaktron = OtwarciePokrywyCzyKontaktron,
                OtwarciePokrywyTylneCzySygnalizacjaProgram = OtwarciePokrywyTylneCzySygnalizacjaProgram,
                OtwarciePokrywyTylneCzyKontaktron = OtwarciePokrywyTylneCzyKontaktron,
                PompaCzySygnalizacjaProgram = PompaCzySygnalizacjaProgram,
                PompaCzyPodłączona = PompaCzyPodłączona
            };
            return obj;
        }
    }
}
