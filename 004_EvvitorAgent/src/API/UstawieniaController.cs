/*
 * Endpoints for notification settings, routed as api/settings/ plus each action name. They read
 * all stored notification settings as view models and save a posted array of them. A save that the
 * DAL reports as failed becomes a 400 response.
 */
using System;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Evvitor.Enums;
using System.Linq;

using Obrovio.CMS.WebApi;
using Evvitor.API.ViewModels;
using Evvitor.Model;

using System.Collections.Generic;

namespace Evvitor.Agent.API
{
    [ApiController]
    [Route("api/settings/[action]")]
    public class UstawieniaController : EvvitorApiController
    {
        public UstawieniaController() { }

        [ActionName("notifications-get")]
        [HttpPost]
        public IActionResult Powiadomienia_Get()
        {
            try
            {
                // Select is deferred, so each settings object is mapped when the sequence is
                // enumerated, not at this line.
                IEnumerable<PowiadomieniaUstawieniaViewModel> viewModel = _agent.AgentDAL.UstawieniaPowiadomień_Get().Select(p => p.ToEvvitorAPIViewModel());

                return CreateResponse(HttpStatusCode.OK, viewModel);
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }

        [ActionName("notifications-save")]
        [HttpPost]
        public IActionResult AlarmyZamkniecia_Ustawienia_Save([FromBody] PowiadomieniaUstawieniaViewModel[] viewModel)
        {
            try
            {
                // A null body makes Select throw, which is caught below and returned as a logged
                // 500.
                Evvitor.Model.UstawieniaPowiadomień[] profiles = viewModel.Select(vm => vm.UstawieniaPowiadomienFromViewModel()).ToArray();

                var result = _agent.AgentDAL.UstawieniaPowiadomień_Save(profiles);

                // A false result from the DAL becomes a 400 with the notification-save error.
                if (!result)
                {
                    return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_NotificationSettingsSave);
                }

                // Only reached when result is true, so the body is always true.
                return CreateResponse(HttpStatusCode.OK, result);
            }
            catch (Exception ee)
            {
                return HandleApiException(ee);
            }
        }
    }
}
