/*
 * Extension methods that copy data between the agent's stored models, the shared domain models,
 * API view models and raw controller readings. A controller reading enters through
 * FillFromSterownikData or FillFromSterownikDataWithAbsValues. These fill the eight channel values
 * and percentages first, then the temperature, flowmeter and digital sensor fields, using channel
 * numbers from ConfigManager. Other methods flatten readings or settings into arrays in channel
 * order, build alarm records from alarm states, and find the min and max of one channel over a set
 * of stored readings. The class keeps no state, but the fill methods need ConfigManager to have
 * both UstawieniaAgenta and PinsLogicConfig loaded.
 */
using System;
using System.Linq;
using Evvitor.Agent.DAL.Model;
using Evvitor.Controller.ShortAutokalibracja.ModBus;
using Evvitor.Controller.ShortAutokalibracja.ModBus.Odczyty;
using Evvitor.Model;
using Evvitor.Controller;
using Evvitor.API.ViewModels;
using Evvitor.Agent.Alarms;

namespace Evvitor.Agent
{
    public static class ModelExt
    {
        /// <summary>
        /// Overwrites every listed field of the domain reading with the stored reading's values;
        /// the stored IsSentToServer flag becomes IsSentToCloud. No new object is created, so the
        /// caller's instance is changed in place.
        /// </summary>
        public static void FromOdczytSterownikaModel(this Evvitor.Model.OdczytSterownika odczytSterownika, DAL.Model.OdczytSterownika odczytSterownikaModel)
        {
            odczytSterownika.DataOdczytu = odczytSterownikaModel.DataOdczytu;
            odczytSterownika.Id = odczytSterownikaModel.Id;
            odczytSterownika.IsSentToCloud = odczytSterownikaModel.IsSentToServer;
            odczytSterownika.ProcentK1 = odczytSterownikaModel.ProcentK1;
            odczytSterownika.ProcentK2 = odczytSterownikaModel.ProcentK2;
            odczytSterownika.ProcentK3 = odczytSterownikaModel.ProcentK3;
            odczytSterownika.ProcentK4 = odczytSterownikaModel.ProcentK4;
            odczytSterownika.ProcentK5 = odczytSterownikaModel.ProcentK5;
            odczytSterownika.ProcentK6 = odczytSterownikaModel.ProcentK6;
            odczytSterownika.ProcentK7 = odczytSterownikaModel.ProcentK7;
            odczytSterownika.ProcentK8 = odczytSterownikaModel.ProcentK8;
            odczytSterownika.Temperatura = odczytSterownikaModel.Temperatura;
            odczytSterownika.LitryPrzepływomierza = odczytSterownikaModel.LitryPrzepływomierza;
            odczytSterownika.WartośćK1 = odczytSterownikaModel.WartośćK1;
            odczytSterownika.WartośćK2 = odczytSterownikaModel.WartośćK2;
            odczytSterownika.WartośćK3 = odczytSterownikaModel.WartośćK3;
            odczytSterownika.WartośćK4 = odczytSterownikaModel.WartośćK4;
            odczytSterownika.WartośćK5 = odczytSterownikaModel.WartośćK5;
            odczytSterownika.WartośćK6 = odczytSterownikaModel.WartośćK6;
            odczytSterownika.WartośćK7 = odczytSterownikaModel.WartośćK7;
            odczytSterownika.WartośćK8 = odczytSterownikaModel.WartośćK8;
            odczytSterownika.WartośćTemperatury = odczytSterownikaModel.WartośćTemperatury;
            odczytSterownika.WartośćPrzepływomierza = odczytSterownikaModel.WartośćPrzepływomierza;
            odczytSterownika.CzujnikOtwarciaPokrywyPrzód = odczytSterownikaModel.CzujnikOtwarciaPokrywyPrzód;
            odczytSterownika.CzujnikOtwarciaPokrywyTył = odczytSterownikaModel.CzujnikOtwarciaPokrywyTył;
            odczytSterownika.StanPompy = odczytSterownikaModel.StanPompy;
        }

        /// <summary>
        /// Fills a domain reading from one controller poll, keeping channel values signed as read.
        /// The order matters only for the timestamp and channels; the temperature, flowmeter and
        /// digital steps read the same Odczyt again and do not depend on the channel step.
        /// </summary>
        public static void FillFromSterownikData(this Evvitor.Model.OdczytSterownika odczytSterownika,
            Odczyt odczyt, RejestryCyfrowe rejestryCyfrowe, Temperatura temperatura, Przeplywomierz przeplywomierz, ConfigManager configManager)
        {
            FillFromSterownikData_Values(odczytSterownika, odczyt, false);
            FillFromSterownikData_Others(odczytSterownika, odczyt, rejestryCyfrowe, temperatura, przeplywomierz, configManager);
        }

        /// <summary>
        /// Same as FillFromSterownikData except channel values K1–K8 are stored as absolute values.
        /// Temperature and flowmeter raw values come straight from Odczyt in the second step, so
        /// they stay signed: a raw -120 on the thermometer channel becomes 120 in its WartośćK
        /// field but stays -120 in WartośćTemperatury.
        /// </summary>
        public static void FillFromSterownikDataWithAbsValues(this Evvitor.Model.OdczytSterownika odczytSterownika,
            Odczyt odczyt, RejestryCyfrowe rejestryCyfrowe, Temperatura temperatura, Przeplywomierz przeplywomierz, ConfigManager configManager)
        {
            FillFromSterownikData_Values(odczytSterownika, odczyt, true);
            FillFromSterownikData_Others(odczytSterownika, odczyt, rejestryCyfrowe, temperatura, przeplywomierz, configManager);
        }

        /// <summary>
        /// Reads Odczyt entries 0 to 7 in order into K1 to K8, so Odczyt must hold at least eight
        /// channels. doAbs only affects the value, never the percentage.
        /// </summary>
        private static void FillFromSterownikData_Values(Evvitor.Model.OdczytSterownika odczytSterownika,
            Odczyt odczyt, bool doAbs)
        {
            const int indexStart = 0;

            byte index = indexStart;
            // The timestamp is the agent's local clock at fill time, not a time reported by the
            // controller.
            odczytSterownika.DataOdczytu = DateTime.Now;
            var kanał = odczyt[index];
            // The value, made absolute when doAbs is set, is cast to int? for storage; the
            // percentage is copied unchanged.
            odczytSterownika.WartośćK1 = (int?)(doAbs ? Math.Abs(kanał.Value) : kanał.Value);
            odczytSterownika.ProcentK1 = kanał.Procent;
            ++index;
            kanał = odczyt[index];
            odczytSterownika.WartośćK2 = (int?)(doAbs ? Math.Abs(kanał.Value) : kanał.Value);
            odczytSterownika.ProcentK2 = kanał.Procent;
            ++index;
            kanał = odczyt[index];
            odczytSterownika.WartośćK3 = (int?)(doAbs ? Math.Abs(kanał.Value) : kanał.Value);
            odczytSterownika.ProcentK3 = kanał.Procent;
            ++index;
            kanał = odczyt[index];
            odczytSterownika.WartośćK4 = (int?)(doAbs ? Math.Abs(kanał.Value) : kanał.Value);
            odczytSterownika.ProcentK4 = kanał.Procent;
            ++index;
            kanał = odczyt[index];
            odczytSterownika.WartośćK5 = (int?)(doAbs ? Math.Abs(kanał.Value) : kanał.Value);
            odczytSterownika.ProcentK5 = kanał.Procent;
            ++index;
            kanał = odczyt[index];
            odczytSterownika.WartośćK6 = (int?)(doAbs ? Math.Abs(kanał.Value) : kanał.Value);
            odczytSterownika.ProcentK6 = kanał.Procent;
            ++index;
            kanał = odczyt[index];
            odczytSterownika.WartośćK7 = (int?)(doAbs ? Math.Abs(kanał.Value) : kanał.Value);
            odczytSterownika.ProcentK7 = kanał.Procent;
            ++index;
            kanał = odczyt[index];
            odczytSterownika.WartośćK8 = (int?)(doAbs ? Math.Abs(kanał.Value) : kanał.Value);
            odczytSterownika.ProcentK8 = kanał.Procent;
        }

        /// <summary>
        /// Derives the non-channel fields. Temperature and flowmeter fields are always rewritten,
        /// with null when unconfigured. The three digital fields are written only when their
        /// channel is configured, so otherwise they keep whatever the reading already held.
        /// </summary>
        private static void FillFromSterownikData_Others(Evvitor.Model.OdczytSterownika odczytSterownika,
            Odczyt odczyt, RejestryCyfrowe rejestryCyfrowe, Temperatura temperatura, Przeplywomierz przeplywomierz, ConfigManager configManager)
        {
            #region - temperatura -
            // Both start as null so a reading without thermometer settings clears any earlier
            // temperature rather than keeping it.
            double? temperaturaValue = null;
            int? temperatura_raw = null;
            if (temperatura.HasTemperatureSettings)
            {
                // Configured channel numbers are 1-based while Odczyt is indexed from 0:
                // TermometrNumerKanału 3 reads odczyt[2]. The raw value kept in WartośćTemperatury
                // is this channel value cast to int.
                temperatura_raw = (int)odczyt[temperatura.TermometrNumerKanału.Value - 1].Value;
                if (temperatura_raw.HasValue)
                {
                    // The calibrated temperature is computed from the raw value by Temperatura,
                    // and that result is what lands in Temperatura on the reading.
                    temperaturaValue = temperatura.CalcTemperature(temperatura_raw.Value);
                }
            }

            odczytSterownika.WartośćTemperatury = temperatura_raw;
            odczytSterownika.Temperatura = temperaturaValue;
            #endregion

            #region - przeplywomierz -
            double? przeplywomierzValue = null;
            int? przeplywomierz_raw = null;
            // Same pattern as temperature: a 1-based flowmeter channel, the raw value cast to int,
            // and liters computed by Przeplywomierz.CalcLiters.
            if (przeplywomierz.HasSettings)
            {
                przeplywomierz_raw = (int)odczyt[przeplywomierz.PrzepływomierzNumerKanału.Value - 1].Value;
                if (przeplywomierz_raw.HasValue)
                {
                    przeplywomierzValue = przeplywomierz.CalcLiters(przeplywomierz_raw.Value);
                }
            }

            odczytSterownika.WartośćPrzepływomierza = przeplywomierz_raw;
            odczytSterownika.LitryPrzepływomierza = przeplywomierzValue;
            #endregion

            #region - cyfrowe -

            // A front lid sensor is read only when its channel number is set and positive. A null
            // or zero number leaves CzujnikOtwarciaPokrywyPrzód untouched.
            if (configManager.UstawieniaAgenta.CzujnikOtwarciaPokrywyPrzódNumerKanału != null &&
                configManager.UstawieniaAgenta.CzujnikOtwarciaPokrywyPrzódNumerKanału > 0)
            {
                // The channel is 1-based here too: channel 2 reads Wejścia[1]. When Wejścia is
                // null, the null-conditional index gives a null state instead of throwing, and
                // GetPinState receives that null.
                var state = rejestryCyfrowe.Wejścia?[(int)configManager.UstawieniaAgenta.CzujnikOtwarciaPokrywyPrzódNumerKanału.Value - 1];
                // The reverse flag from PinsLogicConfig tells GetPinState whether to invert the
                // raw pin state for this sensor. PinsLogicConfig is assumed to be loaded.
                bool reverse = configManager.PinsLogicConfig!.ReverseFrontLidPinState!;
                odczytSterownika.CzujnikOtwarciaPokrywyPrzód = OdczytyHelper.GetPinState(state, reverse);
            }

            // Same rules as the front lid, using the back lid channel and ReverseBackLidPinState.
            if (configManager.UstawieniaAgenta.CzujnikOtwarciaPokrywyTyłNumerKanału != null &&
                configManager.UstawieniaAgenta.CzujnikOtwarciaPokrywyTyłNumerKanału > 0)
            {
                var state = rejestryCyfrowe.Wejścia?[(int)configManager.UstawieniaAgenta.CzujnikOtwarciaPokrywyTyłNumerKanału.Value - 1];
                bool reverse = configManager.PinsLogicConfig!.ReverseBackLidPinState!;
                odczytSterownika.CzujnikOtwarciaPokrywyTył = OdczytyHelper.GetPinState(state, reverse);
            }

            if (configManager.UstawieniaAgenta.CzujnikPompyNumerKanału != null &&
                configManager.UstawieniaAgenta.CzujnikPompyNumerKanału > 0)
            {
                // The pump state comes from the array returned by ToggleRegister52Bytes, not from
                // Wejścia. That array is indexed by the configured channel number as is, without
                // subtracting 1, so channel 3 reads element [3]. When WejściaWyjścia is null, the
                // state is null.
                bool? state = rejestryCyfrowe.WejściaWyjścia == null ? null : rejestryCyfrowe.ToggleRegister52Bytes()[(int)configManager.UstawieniaAgenta.CzujnikPompyNumerKanału!];
                bool reverse = configManager.PinsLogicConfig!.ReversePumpPinState!;
                odczytSterownika.StanPompy = OdczytyHelper.GetPinState(state, reverse);
            }

            #endregion
        }

        /// <summary>
        /// zwraca bool[] w którym w kolejnych elementach są - M01, M02,... M16.
        /// </summary>
        public static bool[] StanyWlaczeniaKanalow(this Evvitor.Model.UstawieniaAgenta ustawieniaAgenta)
        {
            return new bool[] 
            {
                ustawieniaAgenta.M01,
                ustawieniaAgenta.M02,
                ustawieniaAgenta.M03,
                ustawieniaAgenta.M04,
                ustawieniaAgenta.M05,
                ustawieniaAgenta.M06,
                ustawieniaAgenta.M07,
                ustawieniaAgenta.M08,
                ustawieniaAgenta.M09,
                ustawieniaAgenta.M10,
                ustawieniaAgenta.M11,
                ustawieniaAgenta.M12,
                ustawieniaAgenta.M13,
                ustawieniaAgenta.M14,
                ustawieniaAgenta.M15,
                ustawieniaAgenta.M16,
            };
        }

        /// <summary>
        /// Raw channel values in channel order, with index 0 holding K1. The index lines up with
        /// GetPercentageValues, so the same index gives the value and the percentage of one
        /// channel.
        /// </summary>
        internal static int?[] GetValues(this Evvitor.Model.OdczytSterownika odczytSterownika)
        {
            return new int?[]
            {
                odczytSterownika.WartośćK1,
                odczytSterownika.WartośćK2,
                odczytSterownika.WartośćK3,
                odczytSterownika.WartośćK4,
                odczytSterownika.WartośćK5,
                odczytSterownika.WartośćK6,
                odczytSterownika.WartośćK7,
                odczytSterownika.WartośćK8
            };
        }

        /// <summary>
        /// Two-element array of raw readings: [0] is the thermometer value and [1] is the flowmeter
        /// value, matching the order of GetTemperatureAndFlowmeterLiters.
        /// </summary>
        internal static int?[] GetTemperatureAndFlowmeterValues(this Evvitor.Model.OdczytSterownika odczytSterownika)
        {
            return new int?[]
            {
                odczytSterownika.WartośćTemperatury,
                odczytSterownika.WartośćPrzepływomierza,
            };
        }

        /// <summary>
        /// Channel percentages K1–K8 in the same index order as GetValues.
        /// </summary>
        internal static short?[] GetPercentageValues(this Evvitor.Model.OdczytSterownika odczytSterownika)
        {
            return new short?[]
            {
                odczytSterownika.ProcentK1,
                odczytSterownika.ProcentK2,
                odczytSterownika.ProcentK3,
                odczytSterownika.ProcentK4,
                odczytSterownika.ProcentK5,
                odczytSterownika.ProcentK6,
                odczytSterownika.ProcentK7,
                odczytSterownika.ProcentK8
            };
        }

        /// <summary>
        /// Computed temperature and liters converted to short, with null kept as null.
        /// Convert.ToInt16 on a double rounds to the nearest whole number and halves go to the even
        /// one: 21.5 gives 22 and 22.5 also gives 22. A value outside the short range throws
        /// OverflowException.
        /// </summary>
        internal static short?[] GetTemperatureAndFlowmeterLiters(this Evvitor.Model.OdczytSterownika odczytSterownika)
        {
            return new short?[]
            {
                odczytSterownika.Temperatura == null ? null : Convert.ToInt16(odczytSterownika.Temperatura.Value),
                odczytSterownika.LitryPrzepływomierza == null ? null : Convert.ToInt16(odczytSterownika.LitryPrzepływomierza.Value),
            };
        }

        /// <summary>
        /// Copies every listed setting from the stored row into the domain settings, including the
        /// local password and the stored modification date.
        /// </summary>
        public static void FromUstawieniaAgentaData(this Evvitor.Model.UstawieniaAgenta ustawieniaAgentaModel, DAL.Model.UstawieniaAgenta ustawieniaAgenta)
        {
            ustawieniaAgentaModel.PrógOdpięciaKanałówMałżowych = ustawieniaAgenta.PrógOdpięciaKanałówMałżowych;
            ustawieniaAgentaModel.CzujnikOtwarciaPokrywyPrzódCzyKanałRW = ustawieniaAgenta.CzujnikOtwarciaPokrywyPrzódCzyKanałRW;
            ustawieniaAgentaModel.CzujnikOtwarciaPokrywyPrzódNumerKanału = ustawieniaAgenta.CzujnikOtwarciaPokrywyPrzódNumerKanału;
            ustawieniaAgentaModel.CzujnikOtwarciaPokrywyTyłCzyKanałRW = ustawieniaAgenta.CzujnikOtwarciaPokrywyTyłCzyKanałRW;
            ustawieniaAgentaModel.CzujnikOtwarciaPokrywyTyłNumerKanału = ustawieniaAgenta.CzujnikOtwarciaPokrywyTyłNumerKanału;
            ustawieniaAgentaModel.CzujnikPompyCzyKanałRW = ustawieniaAgenta.CzujnikPompyCzyKanałRW;
            ustawieniaAgentaModel.CzujnikPompyNumerKanału = ustawieniaAgenta.CzujnikPompyNumerKanału;
            ustawieniaAgentaModel.LiczbaDniLokalnieTrzymanejHistorii = ustawieniaAgenta.LiczbaDniLokalnieTrzymanejHistorii;
            ustawieniaAgentaModel.M01 = ustawieniaAgenta.M01;
            ustawieniaAgentaModel.M02 = ustawieniaAgenta.M02;
            ustawieniaAgentaModel.M03 = ustawieniaAgenta.M03;
            ustawieniaAgentaModel.M04 = ustawieniaAgenta.M04;
            ustawieniaAgentaModel.M05 = ustawieniaAgenta.M05;
            ustawieniaAgentaModel.M06 = ustawieniaAgenta.M06;
            ustawieniaAgentaModel.M07 = ustawieniaAgenta.M07;
            ustawieniaAgentaModel.M08 = ustawieniaAgenta.M08;
            ustawieniaAgentaModel.M09 = ustawieniaAgenta.M09;
            ustawieniaAgentaModel.M10 = ustawieniaAgenta.M10;
            ustawieniaAgentaModel.M11 = ustawieniaAgenta.M11;
            ustawieniaAgentaModel.M12 = ustawieniaAgenta.M12;
            ustawieniaAgentaModel.M13 = ustawieniaAgenta.M13;
            ustawieniaAgentaModel.M14 = ustawieniaAgenta.M14;
            ustawieniaAgentaModel.M15 = ustawieniaAgenta.M15;
            ustawieniaAgentaModel.M16 = ustawieniaAgenta.M16;
            ustawieniaAgentaModel.PrzepływomierzNumerKanału = ustawieniaAgenta.PrzepływomierzNumerKanału;
            ustawieniaAgentaModel.TemperaturaPunktNiskiStopnieCelsjusza = ustawieniaAgenta.TemperaturaPunktNiskiStopnieCelsjusza;
            ustawieniaAgentaModel.TemperaturaPunktNiskiWartośćSurowa = ustawieniaAgenta.TemperaturaPunktNiskiWartośćSurowa;
            ustawieniaAgentaModel.TemperaturaPunktWysokiStopnieCelsjusza = ustawieniaAgenta.TemperaturaPunktWysokiStopnieCelsjusza;
            ustawieniaAgentaModel.TemperaturaPunktWysokiWartośćSurowa = ustawieniaAgenta.TemperaturaPunktWysokiWartośćSurowa;
            ustawieniaAgentaModel.TermometrNumerKanału = ustawieniaAgenta.TermometrNumerKanału;
            ustawieniaAgentaModel.TrybPracyCloud = ustawieniaAgenta.TrybPracyCloud;
            ustawieniaAgentaModel.TrybSerwisowy = ustawieniaAgenta.TrybSerwisowy;
            ustawieniaAgentaModel.CzasTrwaniaAutokalibracjiWGodzinach = ustawieniaAgenta.CzasTrwaniaAutokalibracjiWGodzinach;
            ustawieniaAgentaModel.UrlKamery = ustawieniaAgenta.UrlKamery;
            ustawieniaAgentaModel.PrzepływomierzLitryNaImpuls = ustawieniaAgenta.PrzepływomierzLitryNaImpuls;
            ustawieniaAgentaModel.HasłoLokalne = ustawieniaAgenta.HasłoLokalne;
            ustawieniaAgentaModel.DataModyfikacji = ustawieniaAgenta.DataModyfikacji;
        }

        /// <summary>
        /// Copies settings edited through the API into the domain settings. HasłoLokalne is not in
        /// this list, so the domain object keeps its current password value.
        /// </summary>
        public static void FromAgentUstawieniaViewModel(this Evvitor.Model.UstawieniaAgenta ustawieniaAgentaModel, AgentUstawieniaViewModel viewModel)
        {
            ustawieniaAgentaModel.PrógOdpięciaKanałówMałżowych = viewModel.ProgOdpieciaKanalowMalzowych;
            ustawieniaAgentaModel.CzujnikOtwarciaPokrywyPrzódCzyKanałRW = viewModel.CzujnikOtwarciaPokrywyPrzodCzyKanalRW;
            ustawieniaAgentaModel.CzujnikOtwarciaPokrywyPrzódNumerKanału = viewModel.CzujnikOtwarciaPokrywyPrzodNumerKanalu;
            ustawieniaAgentaModel.CzujnikOtwarciaPokrywyTyłCzyKanałRW = viewModel.CzujnikOtwarciaPokrywyTylCzyKanalRW;
            ustawieniaAgentaModel.CzujnikOtwarciaPokrywyTyłNumerKanału = viewModel.CzujnikOtwarciaPokrywyTylNumerKanalu;
            ustawieniaAgentaModel.CzujnikPompyCzyKanałRW = viewModel.CzujnikPompyCzyKanalRW;
            ustawieniaAgentaModel.CzujnikPompyNumerKanału = viewModel.CzujnikPompyNumerKanalu;
            ustawieniaAgentaModel.LiczbaDniLokalnieTrzymanejHistorii = viewModel.LiczbaDniLokalnieTrzymanejHistorii;
            ustawieniaAgentaModel.M01 = viewModel.M01;
            ustawieniaAgentaModel.M02 = viewModel.M02;
            ustawieniaAgentaModel.M03 = viewModel.M03;
            ustawieniaAgentaModel.M04 = viewModel.M04;
            ustawieniaAgentaModel.M05 = viewModel.M05;
            ustawieniaAgentaModel.M06 = viewModel.M06;
            ustawieniaAgentaModel.M07 = viewModel.M07;
            ustawieniaAgentaModel.M08 = viewModel.M08;
            ustawieniaAgentaModel.M09 = viewModel.M09;
            ustawieniaAgentaModel.M10 = viewModel.M10;
            ustawieniaAgentaModel.M11 = viewModel.M11;
            ustawieniaAgentaModel.M12 = viewModel.M12;
            ustawieniaAgentaModel.M13 = viewModel.M13;
            ustawieniaAgentaModel.M14 = viewModel.M14;
            ustawieniaAgentaModel.M15 = viewModel.M15;
            ustawieniaAgentaModel.M16 = viewModel.M16;
            ustawieniaAgentaModel.PrzepływomierzNumerKanału = viewModel.PrzeplywomierzNumerKanalu;
            ustawieniaAgentaModel.TemperaturaPunktNiskiStopnieCelsjusza = viewModel.TemperaturaPunktNiskiStopnieCelsjusza;
            ustawieniaAgentaModel.TemperaturaPunktNiskiWartośćSurowa = viewModel.TemperaturaPunktNiskiWartoscSurowa;
            ustawieniaAgentaModel.TemperaturaPunktWysokiStopnieCelsjusza = viewModel.TemperaturaPunktWysokiStopnieCelsjusza;
            ustawieniaAgentaModel.TemperaturaPunktWysokiWartośćSurowa = viewModel.TemperaturaPunktWysokiWartoscSurowa;
            ustawieniaAgentaModel.TermometrNumerKanału = viewModel.TermometrNumerKanalu;
            ustawieniaAgentaModel.TrybPracyCloud = viewModel.TrybPracyCloud;
            ustawieniaAgentaModel.TrybSerwisowy = viewModel.TrybSerwisowy;
            ustawieniaAgentaModel.CzasTrwaniaAutokalibracjiWGodzinach = viewModel.CzasTrwaniaAutokalibracjiWGodzinach;
            ustawieniaAgentaModel.UrlKamery = viewModel.UrlKamery;
            ustawieniaAgentaModel.PrzepływomierzLitryNaImpuls = viewModel.PrzepływomierzLitryNaImpuls;
            // The modification date is stamped with the agent's local time at copy time rather
            // than taken from the view model.
            ustawieniaAgentaModel.DataModyfikacji = DateTime.Now;
        }

        /// <summary>
        /// Copies a domain alarm into the stored alarm record in place; the alarm's DataZmianyStanu
        /// is stored as DataAlarmu.
        /// </summary>
        public static void FromAlarmModel(this Evvitor.Agent.DAL.Model.AlarmWyliczony alarmWyliczony, Evvitor.Model.Alarm alarm)
        {
            alarmWyliczony.Id = alarm.Id;
            alarmWyliczony.DataAlarmu = alarm.DataZmianyStanu;
            alarmWyliczony.IdWystapienia = alarm.IdWystapienia;
            alarmWyliczony.RodzajAlarmu = alarm.RodzajAlarmu;
            alarmWyliczony.StanAlarmu = alarm.StanAlarmu;
            alarmWyliczony.StopienAlarmu = alarm.StopienAlarmu;
            alarmWyliczony.DataRozpoczęcia = alarm.DataRozpoczęcia;
            alarmWyliczony.DataZakończenia = alarm.DataZakończenia;
        }

        public static void FromAlarmStateBase(this Evvitor.Model.Alarm alarm, AlarmStateBase alarmStateBase)
        {
            // Each call generates a new occurrence id, so converting the same alarm state twice
            // yields two alarms with different IdWystapienia values.
            alarm.IdWystapienia = Guid.NewGuid();
            alarm.DataZmianyStanu = alarmStateBase.DataZmianyStanu;
            alarm.RodzajAlarmu = alarmStateBase.RodzajAlarmu;
            // Only an AlarmLevelState carries a level; any other state type leaves StopienAlarmu
            // null.
            alarm.StopienAlarmu = alarmStateBase is AlarmLevelState ? (alarmStateBase as AlarmLevelState).AlarmLevel : (byte?)null;
            // StanAlarmu records whether the state is currently an alarm, taken from IsAlarm.
            alarm.StanAlarmu = alarmStateBase.IsAlarm;
            alarm.DataRozpoczęcia = alarmStateBase.DataRozpoczęcia;
            alarm.DataZakończenia = alarmStateBase.DataZakończenia;
        }

        /// <summary>
        /// Returns a new stored settings object filled by its own FromEvvitorModel method, leaving
        /// the domain object unchanged.
        /// </summary>
        public static DAL.Model.UstawieniaAlarmówInnych UstawieniaAlarmówInnychFromModel(this Evvitor.Model.UstawieniaAlarmówInnych ustawieniaAlarmówInnych)
        {
            DAL.Model.UstawieniaAlarmówInnych result = new DAL.Model.UstawieniaAlarmówInnych();
            result.FromEvvitorModel(ustawieniaAlarmówInnych);
            return result;
        }

        /// <summary>
        /// Returns a new domain notification settings object filled by its own FromViewModel method
        /// from the view model.
        /// </summary>
        public static Evvitor.Model.UstawieniaPowiadomień UstawieniaPowiadomienFromViewModel(this PowiadomieniaUstawieniaViewModel viewModel)
        {
            Evvitor.Model.UstawieniaPowiadomień result = new Evvitor.Model.UstawieniaPowiadomień();
            result.FromViewModel(viewModel);
            return result;
        }

        /// <summary>
        /// Maps channel names M01–M08 to WartośćK1–K8 and returns that field's minimum and maximum
        /// across all given readings, found by Enumerable.Min and Max. The name must match exactly,
        /// so "m01" or "M1" does not match. Example: K1 values 5, 9 and 2 give Min 2 and Max 9.
        /// </summary>
        public static MinMax GetMinMaxFromPeriodForChannel(this DAL.Model.OdczytSterownika[] odczyty, string kanał)
        {
            MinMax result = new MinMax();
            if (kanał == "M01")
            {
                result.Min = odczyty.Min(m => m.WartośćK1);
                result.Max = odczyty.Max(m => m.WartośćK1);
            }
            else if (kanał == "M02")
            {
                result.Min = odczyty.Min(m => m.WartośćK2);
                result.Max = odczyty.Max(m => m.WartośćK2);
            }
            else if (kanał == "M03")
            {
                result.Min = odczyty.Min(m => m.WartośćK3);
                result.Max = odczyty.Max(m => m.WartośćK3);
            }
            else if (kanał == "M04")
            {
                result.Min = odczyty.Min(m => m.WartośćK4);
                result.Max = odczyty.Max(m => m.WartośćK4);
            }
            else if (kanał == "M05")
            {
                result.Min = odczyty.Min(m => m.WartośćK5);
                result.Max = odczyty.Max(m => m.WartośćK5);
            }
            else if (kanał == "M06")
            {
                result.Min = odczyty.Min(m => m.WartośćK6);
                result.Max = odczyty.Max(m => m.WartośćK6);
            }
            else if (kanał == "M07")
            {
                result.Min = odczyty.Min(m => m.WartośćK7);
                result.Max = odczyty.Max(m => m.WartośćK7);
            }
            else if (kanał == "M08")
            {
                result.Min = odczyty.Min(m => m.WartośćK8);
                result.Max = odczyty.Max(m => m.WartośćK8);
            }
            else
            {
                // Any other name, including M09–M16 and null, returns null despite the
                // non-nullable return type, so callers have to check the result before use.
                return null!;
            }
            return result;
        }
    }
}
