/*
 * Builds one history row of channel values M01–M08, temperature and pump state, and picks how the
 * channel values are produced from the caller's role and optional per-channel settings. The
 * constructor takes one of three exclusive paths: bounding the given values, deriving them through
 * OdczytyHelper from settings and raw values, or copying them unchanged.
 */
using Newtonsoft.Json;

namespace Evvitor.Model
{
    public class OdczytHistoria
    {
        /// <summary>
        /// Leaves Data and DateCreated at DateTime.MinValue and every nullable property null.
        /// </summary>
        public OdczytHistoria() { }

        public OdczytHistoria(DateTime _data, int? _wartośćK1, short? _m01, int? _wartośćK2, 
            short? _m02, int? _wartośćK3, short? _m03, int? _wartośćK4, short? _m04, int? _wartośćK5, 
            short? _m05, int? _wartośćK6, short? _m06, int? _wartośćK7, short? _m07, int? _wartośćK8, 
            short? _m08, double? _temperatura, bool? _pompa, DateTime _dateCreated, bool _isSerwisRole = false, IEnumerable<UstawieniaAgentaMałże>? _settings = null)
        {
            // These four are set before any branch, so every path fills them.
            Data = _data;
            Temperatura = _temperatura;
            Pompa = _pompa;
            DateCreated = _dateCreated;

            // Non-service path: each M value goes through OdczytyHelper.GetValueInRange with
            // bounds 0 and 100, and the raw _wartośćK values and _settings are ignored.
            if (!_isSerwisRole)
            {
                short minValue = 0;
                short maxValue = 100;

                M01 = OdczytyHelper.GetValueInRange(_m01, minValue, maxValue);
                M02 = OdczytyHelper.GetValueInRange(_m02, minValue, maxValue);
                M03 = OdczytyHelper.GetValueInRange(_m03, minValue, maxValue);
                M04 = OdczytyHelper.GetValueInRange(_m04, minValue, maxValue);
                M05 = OdczytyHelper.GetValueInRange(_m05, minValue, maxValue);
                M06 = OdczytyHelper.GetValueInRange(_m06, minValue, maxValue);
                M07 = OdczytyHelper.GetValueInRange(_m07, minValue, maxValue);
                M08 = OdczytyHelper.GetValueInRange(_m08, minValue, maxValue);

                return;
            }

            // Each channel takes the first setting whose NazwaKanału matches exactly; later
            // duplicates are ignored. When no setting matches, null is passed to the helper
            // together with the raw value and the given M value.
            if (_settings != null)
            {
                M01 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M01"), _wartośćK1, _m01);
                M02 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M02"), _wartośćK2, _m02);
                M03 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M03"), _wartośćK3, _m03);
                M04 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M04"), _wartośćK4, _m04);
                M05 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M05"), _wartośćK5, _m05);
                M06 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M06"), _wartośćK6, _m06);
                M07 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M07"), _wartośćK7, _m07);
                M08 = OdczytyHelper.GetPercentFromSettinsOrModel(_settings.FirstOrDefault(u => u.NazwaKanału == "M08"), _wartośćK8, _m08);

                return;
            }

            // Service caller without settings: the M values are kept exactly as given, including
            // nulls and values outside 0–100.
            M01 = _m01;
            M02 = _m02;
            M03 = _m03;
            M04 = _m04;
            M05 = _m05;
            M06 = _m06;
            M07 = _m07;
            M08 = _m08;
        }
        
        public DateTime Data { get; set; }
        public short? M01 { get; set; }
        public short? M02 { get; set; }
        public short? M03 { get; set; }
        public short? M04 { get; set; }
        public short? M05 { get; set; }
        public short? M06 { get; set; }
        public short? M07 { get; set; }
        public short? M08 { get; set; }
        public double? Temperatura { get; set; }
        public bool? Pompa { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
