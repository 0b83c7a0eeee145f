/*
 * Service-mode endpoints. One checks a local password sent in the request body against the hash
 * stored in the agent settings. The other reports whether service mode is currently on.
 */
using System;
using System.Net;

using Microsoft.AspNetCore.Mvc;

using Obrovio.CMS.WebApi;

namespace Evvitor.Agent.API
{
    [ApiController]
    [Route("api/service")]
    public class SerwisController : EvvitorApiController
    {
        public SerwisController() { }

        [Route("confirm-local-password")]
        [HttpPost]
        public IActionResult ConfirmLocalPassword([FromBody] string localPassword)
        {
            try
            {
                if (string.IsNullOrEmpty(localPassword))
                {
                    // An empty or missing password gets the same error as a wrong one.
                    return CreateEnumErrorResponse(HttpStatusCode.BadRequest, Enums.ApiError.Error_InvalidLocalPassword);
                }

                // Exact, case-sensitive comparison of hash strings, unlike CheckLocalPassword in
                // the base class, which ignores case.
                if (Helper.Hash256ToHexadecimalFormat(localPassword) != _agent.ConfigManager.UstawieniaAgenta.HasłoLokalne)
                {
                    return CreateEnumErrorResponse(HttpStatusCode.BadRequest, Enums.ApiError.Error_InvalidLocalPassword);
                }

                // A match returns 200 with no body.
                return CreateResponse(HttpStatusCode.OK);
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }

        [Route("check-service-mode")]
        [HttpPost]
        public IActionResult CheckServiceMode()
        {
            try
            {
                return CreateResponse(HttpStatusCode.OK, _agent.ConfigManager.UstawieniaAgenta.TrybSerwisowy);
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }
    }
}
