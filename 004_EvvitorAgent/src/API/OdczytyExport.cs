/*
 * Writes controller readings for a date range as semicolon-separated CSV. Each row holds the
 * reading date, the eight channel percentages, their average and the temperature. Header and row
 * writers come in a stream form and a string form, and BaseExport calls them when the export is
 * written. The two forms produce the same text.
 */
using Evvitor.Agent.DAL.Model;

using System;
using System.Collections.Generic;

namespace Evvitor.Agent.API
{
    public class OdczytyExport : BaseExport
    {
        public OdczytyExport(IAgent _agent, DateTime? dateFrom, DateTime? dateTo) 
            : base(_agent, dateFrom, dateTo)
        {
            // Missing bounds widen to the full DateTime range, so an unset range exports every
            // stored reading.
            DateFrom = dateFrom ?? DateTime.MinValue.ToUniversalTime();
            DateTo = dateTo ?? DateTime.MaxValue.ToUniversalTime();
        }

        /// <summary>
        /// Column order must match the row writers below; each row also ends with a semicolon.
        /// </summary>
        protected override string Header => "Data odczytu; M01; M02; M03; M04; M05; M06; M07; M08; Srednie otwarcie; Temperatura;";

        /// <summary>
        /// Nulls count as 0 and the divisor is always 8, even when some channels have no value.
        /// </summary>
        private double GetAverageClamOpening(DAL.Model.OdczytSterownika odczyt)
        {
            int division = (int)(odczyt.ProcentK1.GetValueOrDefault() +
                     odczyt.ProcentK2.GetValueOrDefault() +
                     odczyt.ProcentK3.GetValueOrDefault() +
                     odczyt.ProcentK4.GetValueOrDefault() +
                     odczyt.ProcentK5.GetValueOrDefault() +
                     odczyt.ProcentK6.GetValueOrDefault() +
                     odczyt.ProcentK7.GetValueOrDefault() +
                     odczyt.ProcentK8.GetValueOrDefault());

            if (division == 0)
                return 0;

            return division / 8.0;
        }

        protected override void ReadPart_Stream(DateTime dateMin, DateTime dateMax)
        {
            // Bounds go to the DAL as UTC ticks, the same form the chart endpoint uses.
            long? m_dateMinTicks = dateMin.ToUniversalTime().Ticks;
            long? m_dateMaxTicks = dateMax.ToUniversalTime().Ticks;

            var odczyty = _agent.OdczytyDAL.Odczyty_GetFromPeriod(m_dateMinTicks, m_dateMaxTicks);

            int odczyty_cnt = odczyty.Length;
            
            for (int i = 0; i < odczyty_cnt; i++)
            {
                var odczyt = odczyty[i];

                streamWriter.Write($"{odczyt.DataOdczytu:dd.MM.yyyy HH:mm:ss};");
                // A null nullable percentage prints as an empty string, leaving an empty cell.
                streamWriter.Write(odczyt.ProcentK1.ToString() + ";");
                streamWriter.Write(odczyt.ProcentK2.ToString() + ";");
                streamWriter.Write(odczyt.ProcentK3.ToString() + ";");
                streamWriter.Write(odczyt.ProcentK4.ToString() + ";");
                streamWriter.Write(odczyt.ProcentK5.ToString() + ";");
                streamWriter.Write(odczyt.ProcentK6.ToString() + ";");
                streamWriter.Write(odczyt.ProcentK7.ToString() + ";");
                streamWriter.Write(odczyt.ProcentK8.ToString() + ";");
                // The "0.00" format uses the current culture, so the decimal separator follows the
                // machine's culture settings.
                streamWriter.Write(GetAverageClamOpening(odczyt).ToString("0.00") + ";");
                // A missing temperature is written as 0.00, not left empty.
                streamWriter.WriteLine(odczyt.Temperatura.GetValueOrDefault().ToString("0.00") + ";");
            }
        }

        /// <summary>
        /// SeparatorHeader from BaseExport is written before the column names.
        /// </summary>
        protected override void WriteHeader_Stream()
        {
            streamWriter.Write(SeparatorHeader);
            streamWriter.WriteLine(Header);
        }

        protected override void WriteHeader_String()
        {
            stringBuilder.Append(SeparatorHeader);
            stringBuilder.AppendLine(Header);
        }

        /// <summary>
        /// Mirrors ReadPart_Stream; any column change must be made in both so the two outputs stay
        /// identical.
        /// </summary>
        protected override void ReadPart_String(DateTime dateMin, DateTime dateMax)
        {
            long? m_dateMinTicks = dateMin.ToUniversalTime().Ticks;
            long? m_dateMaxTicks = dateMax.ToUniversalTime().Ticks;

            foreach (var odczyt in _agent.OdczytyDAL.Odczyty_GetFromPeriod(m_dateMinTicks, m_dateMaxTicks))
            {
                stringBuilder.Append($"{odczyt.DataOdczytu:dd.MM.yyyy HH:mm:ss};");
                stringBuilder.Append(odczyt.ProcentK1.ToString() + ";");
                stringBuilder.Append(odczyt.ProcentK2.ToString() + ";");
                stringBuilder.Append(odczyt.ProcentK3.ToString() + ";");
                stringBuilder.Append(odczyt.ProcentK4.ToString() + ";");
                stringBuilder.Append(odczyt.ProcentK5.ToString() + ";");
                stringBuilder.Append(odczyt.ProcentK6.ToString() + ";");
                stringBuilder.Append(odczyt.ProcentK7.ToString() + ";");
                stringBuilder.Append(odczyt.ProcentK8.ToString() + ";");
                stringBuilder.Append(GetAverageClamOpening(odczyt).ToString("0.00") + ";");
                stringBuilder.AppendLine(odczyt.Temperatura.GetValueOrDefault().ToString("0.00") + ";");
            }
        }
    }
}
