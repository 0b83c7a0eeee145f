/*
 * Endpoints for the agent's event log. One returns a page of events with the total event count.
 * The other returns a CSV export of events in a date range, built by ZdarzeniaExport. The export
 * is served the same way as the readings export: built in memory, sent as an attachment and not
 * cached. Exceptions become logged 500 responses.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;

using Microsoft.AspNetCore.Mvc;
using Obrovio.Common;
using Evvitor.API.ViewModels;

using Obrovio.CMS.WebApi;

namespace Evvitor.Agent.API
{
    [ApiController]
    [Route("api/zdarzenia")]
    public class ZdarzeniaController : EvvitorApiController
    {
        public ZdarzeniaController() { }

        [Route("get-page")]
        [HttpPost]
        public IActionResult Zdarzenia_GetSortedPage([FromBody] ForListPageParameters parameters)
        {
            try
            {
                if (parameters == null)
                {
                    return CreateEnumErrorResponse(HttpStatusCode.BadRequest, Enums.ApiError.Error_ParametersNotGiven);
                }

                // ToArray runs the mapping here, inside the try, so mapping errors are caught.
                // Page size and number are passed through without checks.
                var rows = _agent.AgentDAL.Zdarzenia_GetForListPage("", "", parameters.pageSize, parameters.pageNumber).Select(a => a.ToEvvitorAPIViewModel()).ToArray();

                ViewModelForListPage<ZdarzenieViewModel> viewModel = new ViewModelForListPage<ZdarzenieViewModel>()
                {
                    Count = _agent.AgentDAL.Zdarzenia_GetCount(),
                    PageNumber = parameters.pageNumber,
                    Rows = rows
                };

                return CreateResponse(HttpStatusCode.OK, viewModel);
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }

        [Route("get-export")]
        [HttpPost]
        public IActionResult Zdarzenia_GetCsvExport([FromBody] AlarmForExportParametersViewModel parameters)
        {
            try
            {
                // There is no null check here, so a missing body throws and comes back as a logged
                // 500.
                var expr = new ZdarzeniaExport(_agent, parameters.DateMin, parameters.DateMax);
                MemoryStream m_stream = new MemoryStream(Encoding.UTF8.GetBytes(expr.WriteToString()));

                // These headers stop the export from being cached.
                HttpContext.Response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate";
                HttpContext.Response.Headers["Expires"] = "-1";
                HttpContext.Response.Headers["Pragma"] = "no-cache";
                return File(m_stream, "application/octet-stream", "zdarzenia.csv");
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }
    }
}
