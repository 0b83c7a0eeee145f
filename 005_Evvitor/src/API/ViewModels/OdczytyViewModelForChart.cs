/*
 * Holds one chart point: the reading time, eight channel percentages and a UTC view of that time.
 * Both parameterised constructors choose by role. Outside the service role each percent goes
 * through OdczytyHelper.GetValueInRange with bounds 0 and 100. In the service role it is copied as
 * given, except in the longer constructor when settings are supplied: then each channel's percent
 * comes from OdczytyHelper.GetPercentFromSettinsOrModel. DataOdczytuUTC is computed on every read,
 * so it follows later changes to DataOdczytu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvitor.Model;

namespace Evvitor.API.ViewModels
{
    public class OdczytyViewModelForChart
    {
        public OdczytyViewModelForChart()
        {

        }

        /// <summary>
        /// Same branching as the CSV row, without temperature. The raw values _wartośćK1 to
        /// _wartośćK8 matter only when _isSerwisRole is true and _settings is not null.
        /// </summary>
        public OdczytyViewModelForChart(DateTime _dataOdczytu, int? _wartośćK1, short? _procentK1, int? _wartośćK2, short? _procentK2, int? _wartośćK3, short? _procentK3, int? _wartośćK4, short? _procentK4, int? _wartośćK5, short? _procentK5, int? _wartośćK6, short? _procentK6, int? _wartośćK7, short? _procentK7, int? _wartośćK8, short? _procentK8, bool _isSerwisRole = false, IEnumerable<UstawieniaAgentaMałże> _settings = null)
        {
            this.DataOdczytu = _dataOdczytu;
            // _isSerwisRole defaults to false, so callers that leave it out get percentages
            // bounded to 0 and 100.
            if (!_isSerwisRole)
            {
                short minVal = 0;
                short maxVal = 100;
                this.ProcentK1 = OdczytyHelper.GetValueInRange(_procentK1, minVal, maxVal);
                this.ProcentK2 = OdczytyHelper.GetValueInRange(_procentK2, minVal, maxVal);
                this.ProcentK3 = OdczytyHelper.GetValueInRange(_procentK3, minVal, maxVal);
                this.ProcentK4 = OdczytyHelper.GetValueInRange(_procentK4, minVal, maxVal);
                this.ProcentK5 = OdczytyHelper.GetValueInRange(_procentK5, minVal, maxVal);
                this.ProcentK6 = OdczytyHelper.GetValueInRange(_procentK6, minVal, maxVal);
                this.ProcentK7 = OdczytyHelper.GetValueInRange(_procentK7, minVal, maxVal);
                this.ProcentK8 = OdczytyHelper.GetValueInRange(_procentK8, minVal, maxVal);
            }
            else
            {
                if (_settings != null)
                {
                    // Entries are found by NazwaKanału with FirstOrDefault, so a name absent from
                    // settings passes null for that channel, and when names repeat only the first
                    // is used. For example, settings holding only M02 give K2 its entry and null
                    // to the other seven channels.
                    ProcentK1 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M01"), _wartośćK1, _procentK1);
                    ProcentK2 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M02"), _wartośćK2, _procentK2);
                    ProcentK3 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M03"), _wartośćK3, _procentK3);
                    ProcentK4 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M04"), _wartośćK4, _procentK4);
                    ProcentK5 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M05"), _wartośćK5, _procentK5);
                    ProcentK6 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M06"), _wartośćK6, _procentK6);
                    ProcentK7 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M07"), _wartośćK7, _procentK7);
                    ProcentK8 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M08"), _wartośćK8, _procentK8);
                }
                else
                {
                    // No settings: percentages are copied untouched, even when they lie outside 0
                    // to 100.
                    this.ProcentK1 = _procentK1;
                    this.ProcentK2 = _procentK2;
                    this.ProcentK3 = _procentK3;
                    this.ProcentK4 = _procentK4;
                    this.ProcentK5 = _procentK5;
                    this.ProcentK6 = _procentK6;
                    this.ProcentK7 = _procentK7;
                    this.ProcentK8 = _procentK8;
                }
            }
        }

        /// <summary>
        /// Takes only percentages, with no raw values or settings, so in the service role this
        /// overload always copies them unchanged.
        /// </summary>
        public OdczytyViewModelForChart(DateTime _dataOdczytu, short? _procentK1, short? _procentK2, short? _procentK3, short? _procentK4, short? _procentK5, short? _procentK6, short? _procentK7, short? _procentK8, bool _isSerwisRole = false)
        {
            this.DataOdczytu = _dataOdczytu;
            if (!_isSerwisRole)
            {
                short minVal = 0;
                short maxVal = 100;
                this.ProcentK1 = OdczytyHelper.GetValueInRange(_procentK1, minVal, maxVal);
                this.ProcentK2 = OdczytyHelper.GetValueInRange(_procentK2, minVal, maxVal);
                this.ProcentK3 = OdczytyHelper.GetValueInRange(_procentK3, minVal, maxVal);
                this.ProcentK4 = OdczytyHelper.GetValueInRange(_procentK4, minVal, maxVal);
                this.ProcentK5 = OdczytyHelper.GetValueInRange(_procentK5, minVal, maxVal);
                this.ProcentK6 = OdczytyHelper.GetValueInRange(_procentK6, minVal, maxVal);
                this.ProcentK7 = OdczytyHelper.GetValueInRange(_procentK7, minVal, maxVal);
                this.ProcentK8 = OdczytyHelper.GetValueInRange(_procentK8, minVal, maxVal);
            }
            else
            {
                this.ProcentK1 = _procentK1;
                this.ProcentK2 = _procentK2;
                this.ProcentK3 = _procentK3;
                this.ProcentK4 = _procentK4;
                this.ProcentK5 = _procentK5;
                this.ProcentK6 = _procentK6;
                this.ProcentK7 = _procentK7;
                this.ProcentK8 = _procentK8;
            }
        }

        public DateTime DataOdczytu { get; set; }

        public short? ProcentK1 { get; set; }
        public short? ProcentK2 { get; set; }
        public short? ProcentK3 { get; set; }
        public short? ProcentK4 { get; set; }
        public short? ProcentK5 { get; set; }
        public short? ProcentK6 { get; set; }
        public short? ProcentK7 { get; set; }
        public short? ProcentK8 { get; set; }

        public DateTime DataOdczytuUTC
        {
            get
            {
                // SpecifyKind marks DataOdczytu as local time without shifting it, even if it was
                // marked UTC. ToUniversalTime then converts from the machine's local zone. For
                // example, 12:00 on a server at UTC+2 becomes 10:00 UTC.
                DateTime timestampPartial = DateTime.SpecifyKind(DataOdczytu, DateTimeKind.Local);
                DateTime timestampFull = timestampPartial.ToUniversalTime();
                return timestampFull;
            }
        }

 
    }
}
