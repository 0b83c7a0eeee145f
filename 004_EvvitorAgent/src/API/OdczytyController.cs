/*
 * Endpoints for controller readings. The chart endpoint splits a date range into fixed-length
 * buckets and averages the eight channel percentages inside each bucket. The export endpoint
 * returns the readings as a CSV file built by OdczytyExport. A third endpoint returns the latest
 * reading's value and percentage for one channel. All errors go through the base class helpers,
 * and unexpected exceptions become logged 500 responses.
 */
using Evvitor.API.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

using Microsoft.AspNetCore.Mvc;

using Obrovio.CMS.WebApi;

namespace Evvitor.Agent.API
{
    [Route("api/odczyty")]
    public class OdczytyController : EvvitorApiController
    {
        public OdczytyController() { }

        [Route("get-data-for-chart")]
        [HttpPost]
        public IActionResult Odczyty_GetDataForChart([FromBody] OdczytyForDesktopChartParametersViewModel parameters)
        {
            try
            {
                // Interval is in seconds and divides the range length below, so zero or negative
                // values are rejected here.
                if (parameters == null || parameters.Interval <= 0)
                {
                    return CreateEnumErrorResponse(HttpStatusCode.BadRequest, Enums.ApiError.Error_ParametersNotGiven);
                }

                // Converted to UTC because reading timestamps are compared as UTC ticks.
                var startDate = parameters.StartDate.ToUniversalTime();
                var endDate = parameters.EndDate.ToUniversalTime();

                // The bucket scan below only moves forward from firstReadingIndex, so it treats
                // this array as ordered by Data ascending.
                var readings = _agent.OdczytyDAL.Odczyty_GetFromPeriod(startDate.Ticks, endDate.Ticks);

                // Whole seconds divided by the interval, truncated; e.g. a one-hour range with
                // Interval 300 gives 3600 / 300 = 12 buckets. An end at or before the start gives
                // 0 buckets and an empty list.
                long samples = endDate > startDate ? (long)(endDate - startDate).TotalSeconds / parameters.Interval : 0;

                // Newest reading time; with no readings it stays long.MinValue, so the first
                // bucket breaks the loop and the result is empty.
                long lastReadingTicks = long.MinValue;
                foreach (var reading in readings)
                {
                    if (reading.Data > lastReadingTicks)
                        lastReadingTicks = (long)reading.Data;
                }

                var viewModelList = new List<OdczytyViewModelForChart>();

                int firstReadingIndex = 0;

                for (long i = 0; i < samples; i++)
                {
                    var m_startPeriod = startDate.AddSeconds(i * parameters.Interval);

                    var m_endPeriod = startDate.AddSeconds((i + 1) * parameters.Interval);

                    var m_startTicks = m_startPeriod.Ticks;
                    var m_endTicks = m_endPeriod.Ticks;

                    // A bucket is emitted only when some reading lies strictly after its end.
                    // Buckets ending at or after the newest reading are therefore never produced,
                    // and the loop stops here.
                    if (lastReadingTicks <= m_endTicks)
                        break;

                    long m_k1_sum_ticks = 0, m_k2_sum_ticks = 0, m_k3_sum_ticks = 0,
                         m_k4_sum_ticks = 0, m_k5_sum_ticks = 0, m_k6_sum_ticks = 0,
                         m_k7_sum_ticks = 0, m_k8_sum_ticks = 0;

                    int m_k1_cnt = 0, m_k2_cnt = 0, m_k3_cnt = 0,
                        m_k4_cnt = 0, m_k5_cnt = 0, m_k6_cnt = 0,
                        m_k7_cnt = 0, m_k8_cnt = 0;

                    // A reading exactly on a bucket end is counted in that bucket. The next bucket
                    // resumes past it, so it is not counted twice.
                    for (int m_i = firstReadingIndex; m_i < readings.Length; m_i++)
                    {
                        if (readings[m_i].Data >= m_startTicks)
                        {
                            if (readings[m_i].Data <= m_endTicks)
                            {
                                // A null percentage adds 0 but still counts, so all eight counters
                                // stay equal and nulls pull the average down.
                                m_k1_sum_ticks += readings[m_i].ProcentK1.GetValueOrDefault();
                                m_k1_cnt++;

                                m_k2_sum_ticks += readings[m_i].ProcentK2.GetValueOrDefault();
                                m_k2_cnt++;

                                m_k3_sum_ticks += readings[m_i].ProcentK3.GetValueOrDefault();
                                m_k3_cnt++;

                                m_k4_sum_ticks += readings[m_i].ProcentK4.GetValueOrDefault();
                                m_k4_cnt++;

                                m_k5_sum_ticks += readings[m_i].ProcentK5.GetValueOrDefault();
                                m_k5_cnt++;

                                m_k6_sum_ticks += readings[m_i].ProcentK6.GetValueOrDefault();
                                m_k6_cnt++;

                                m_k7_sum_ticks += readings[m_i].ProcentK7.GetValueOrDefault();
                                m_k7_cnt++;

                                m_k8_sum_ticks += readings[m_i].ProcentK8.GetValueOrDefault();
                                m_k8_cnt++;
                            }
                            else
                            {
                                // The next bucket starts its scan from this first reading past the
                                // current bucket's end.
                                firstReadingIndex = m_i;

                                // Averages use integer division; e.g. 45 and 50 give 95 / 2 = 47.
                                // A bucket with no readings inside it, but a later reading
                                // present, is still added with all percentages null. The timestamp
                                // is the bucket start in local time.
                                viewModelList.Add(new OdczytyViewModelForChart()
                                {
                                    DataOdczytu = m_startPeriod.ToLocalTime(),
                                    ProcentK1 = m_k1_cnt > 0 ? (short?)(m_k1_sum_ticks / m_k1_cnt) : null,
                                    ProcentK2 = m_k2_cnt > 0 ? (short?)(m_k2_sum_ticks / m_k2_cnt) : null,
                                    ProcentK3 = m_k3_cnt > 0 ? (short?)(m_k3_sum_ticks / m_k3_cnt) : null,
                                    ProcentK4 = m_k4_cnt > 0 ? (short?)(m_k4_sum_ticks / m_k4_cnt) : null,
                                    ProcentK5 = m_k5_cnt > 0 ? (short?)(m_k5_sum_ticks / m_k5_cnt) : null,
                                    ProcentK6 = m_k6_cnt > 0 ? (short?)(m_k6_sum_ticks / m_k6_cnt) : null,
                                    ProcentK7 = m_k7_cnt > 0 ? (short?)(m_k7_sum_ticks / m_k7_cnt) : null,
                                    ProcentK8 = m_k8_cnt > 0 ? (short?)(m_k8_sum_ticks / m_k8_cnt) : null

                                });

                                break;
                            }
                        }
                    }
                }

                return CreateResponse(HttpStatusCode.OK, viewModelList);
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }

        [Route("get-export")]
        [HttpPost]
        public IActionResult Odczyty_GetCsvExport([FromBody] AlarmForExportParametersViewModel parameters)
        {
            try
            {
                // A null body makes this throw, which is caught and returned as a logged 500.
                var expr = new OdczytyExport(_agent, parameters.DateMin, parameters.DateMax);
                // The whole CSV is built in memory as one string and then UTF-8 encoded.
                MemoryStream m_stream = new MemoryStream(Encoding.UTF8.GetBytes(expr.WriteToString()));

                // These headers stop browsers and proxies from caching the export.
                HttpContext.Response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate";
                HttpContext.Response.Headers["Expires"] = "-1";
                HttpContext.Response.Headers["Pragma"] = "no-cache";
                return File(m_stream, "application/octet-stream", "odczyty.csv");
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }

        [Route("get-latest-reading-for-channel")]
        [HttpPost]
        public IActionResult Odczyty_GetLatestReadingsForAgentsChannel([FromBody] AutokalibracjaParametersViewModel parameters)
        {
            try
            {
                // Channel numbers 0 to 16 inclusive pass this check.
                if (parameters.NumerKanalu < 0 || parameters.NumerKanalu > 16)
                {
                    return CreateEnumErrorResponse(HttpStatusCode.BadRequest, Enums.ApiError.Error_ChannelNumberOutOfRange);
                }

                var odczytSterownika = _agent.OdczytyDAL.Odczyty_GetLatest();

                if (odczytSterownika == null)
                {
                    // Returned when no reading is stored at all.
                    return CreateEnumErrorResponse(HttpStatusCode.BadRequest, Enums.ApiError.Error_OdczytyNotFound);
                }

                // Runs on the reading before the channel values are taken from it.
                odczytSterownika.SetRangeAndAbsValues();

                odczytSterownika.GetValuesForChannel(parameters.NumerKanalu, out int? wartosc, out short? procent);

                // The date goes out as a preformatted dd.MM.yyyy HH:mm:ss string rather than a
                // DateTime.
                OdczytKanaluViewModel viewModel = new OdczytKanaluViewModel
                {
                    Procent = procent,
                    Wartosc = wartosc,
                    DataOdczytu = string.Format("{0:dd.MM.yyyy HH:mm:ss}", odczytSterownika.DataOdczytu)
                };

                return CreateResponse(HttpStatusCode.OK, viewModel);
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }

        /// <summary>
        /// Sums the eight percentages with null as 0 and always divides by 8; e.g. 40, 60 and six
        /// nulls give 100 / 8 = 12.5.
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
    }
}
