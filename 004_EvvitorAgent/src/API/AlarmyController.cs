/*
 * Serves a POST endpoint that builds the alarm export for the posted date range as text and
 * returns it as a downloadable "alarmy.csv" attachment with caching turned off. Any exception,
 * including one from a missing request body, goes to the base controller's HandleApiException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using Microsoft.AspNetCore.Mvc;
using Evvitor.API.ViewModels;

namespace Evvitor.Agent.API
{
    [ApiController]
    [Route("api/alarmy")]
    public class AlarmyController : EvvitorApiController
    {
        public AlarmyController() { }

        [Route("get-export")]
        [HttpPost]
        public IActionResult Alarmy_GetCsvExport([FromBody] AlarmForExportParametersViewModel parameters)
        {
            try
            {
                var expr = new AlarmyExport(_agent, parameters.DateMin, parameters.DateMax);
                // The whole export is built in memory as one string, then encoded as UTF-8 bytes
                // without a byte-order mark.
                MemoryStream m_stream = new MemoryStream(Encoding.UTF8.GetBytes(expr.WriteToString()));

                HttpContext.Response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate";
                HttpContext.Response.Headers["Expires"] = "-1";
                HttpContext.Response.Headers["Pragma"] = "no-cache";
                return File(m_stream, "application/octet-stream", "alarmy.csv");
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }
    }
}
