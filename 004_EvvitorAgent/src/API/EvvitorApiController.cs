
/*
 * Base class for the agent's API controllers. At construction it takes the agent from the static
 * Startup.Agent. It offers helpers that read the raw Authorization header and compare it with a
 * local password, either as given or hashed and matched against the agent settings. It also reads
 * the service-mode flag and builds error responses from ApiError values or from logged exceptions.
 */
using System;
using System.Net;
using System.Security.Cryptography;

using Microsoft.AspNetCore.Mvc;
using Evvitor.Enums;


using Obrovio.Common;

using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;

using Obrovio.CMS.WebApi;
using System.Net.Http.Headers;

namespace Evvitor.Agent.API
{
    public abstract class EvvitorApiController : CmsApiController
    {
        protected readonly IAgent _agent;
        public EvvitorApiController()
        {
            // Startup.Agent is read each time a controller is constructed, so it must be assigned
            // before the host handles any request.
            _agent = Startup.Agent;
        }

        /// <summary>
        /// The as cast yields null when the current user is not a MembershipUser.
        /// </summary>
        protected MembershipUser CurrentUser => ApplicationContext.Current.CurrentUser as MembershipUser;


        protected bool ValidateLocalPassword(string localPassword)
        {
            if (string.IsNullOrEmpty(localPassword))
            {
                return false;
            }

            // Plain string equality against the whole header value; a missing header reads as null
            // and never matches a non-empty password.
            if (GetRequestAuthorizationHeaderScheme() == localPassword)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected bool IsServiceModeOn()
        {
            return _agent.ConfigManager.UstawieniaAgenta.TrybSerwisowy;
        }

        protected bool CheckLocalPassword(string localPassword)
        {
            var localPasswordHash = Helper.Hash256ToHexadecimalFormat(localPassword);
            // Case-insensitive, so an upper- or lower-case hex hash in the settings matches either
            // way.
            return string.Equals(_agent.ConfigManager.UstawieniaAgenta.HasłoLokalne, localPasswordHash, StringComparison.OrdinalIgnoreCase);
        }

        protected bool CheckLocalPasswordFromRequestHeader()
        {
            var localPassword = GetRequestAuthorizationHeaderScheme();

            return CheckLocalPassword(localPassword);
        }

        protected string GetRequestAuthorizationHeaderScheme()
        {
            // The header's StringValues converts to a single string: null when absent,
            // comma-joined when sent more than once.
            return Request.Headers["Authorization"];
        }

        protected bool AllowSettingsChange()
        {
            return CheckLocalPasswordFromRequestHeader();
        }

        protected IActionResult CreateEnumErrorResponse(HttpStatusCode statusCode, ApiError error)
        {
            // The numeric code is the enum value, the message is the enum name, and no audit entry
            // is attached.
            return CreateErrorResponse(statusCode, (int)error, null, error.ToString(), Guid.Empty);
        }

        protected IActionResult HandleApiException(Exception exception)
        {
            AuditEntry entry = LogException(exception);

            // The client gets only a generic message plus the audit entry ID, which links the
            // response to the logged exception.
            return CreateErrorResponse(HttpStatusCode.InternalServerError, null, null, ApiError.Error_InternalServerError.ToString(), entry.EntryID);
        }
    }
}
