using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using FluentValidation.Results;
using Obrovio.Common.Security.Auditing;
using Obrovio.CMS.WebApi;
using System.Net;
using Obrovio.Common;
using Microsoft.AspNetCore.Mvc;

namespace Obrovio.CMS.WebApi
{
    /// <summary>
    /// A base CMS API controller inheriting ControllerBase.
    /// </summary>
    public abstract class CmsApiController : ControllerBase, IAuditable
    {
        /// <inheritdoc/>
        public virtual string AuditSourceName => GetType().Name;

        /// <inheritdoc/>
        public virtual string ItemID_Name => string.Empty;
        /// <inheritdoc/>
        public virtual string ItemName_Description => string.Empty;
        #region Responses

        protected IActionResult CreateResponse(HttpStatusCode statusCode)
        {
            return CreateResponse(statusCode, EmptyResponse.Empty);
        }

        protected IActionResult CreateResponse<TValue>(HttpStatusCode statusCode, TValue value)
        {
            var apiResponse = new CmsApiResponse<TValue>(true, value, null);
            return StatusCode((int)statusCode, apiResponse);
        }

        protected IActionResult CreateValidationErrorResponse(HttpStatusCode statusCode, IList<ValidationFailure> errors)
        {
            // Failures are grouped by property name, and the messages for one property are joined
            // into a single entry.
            var errorList = errors.GroupBy(e => e.PropertyName).ToDictionary(g => g.Key, g => string.Join(" ", g.Select(e => e.ErrorMessage)));
            return CreateErrorResponse(statusCode, errorList, WebApiErrorCodes.validation);
        }

        protected IActionResult CreateErrorResponse(HttpStatusCode statusCode)
        {
            // The body is the empty response itself, not wrapped in CmsApiResponse, so it lacks
            // the uniform reply shape.
            return StatusCode((int)statusCode, EmptyResponse.Empty);
        }

        /// <summary>
        /// This overload is chosen over the generic one for dictionaries; the errorCode argument is
        /// passed into the response here.
        /// </summary>
        protected IActionResult CreateErrorResponse(HttpStatusCode statusCode, Dictionary<string, string> errors, WebApiErrorCodes? errorCode = null)
        {
            var apiResponse = new CmsApiResponse<Dictionary<string, string>>(false, errors, (int?)errorCode);
            return StatusCode((int)statusCode, apiResponse);
        }

        protected IActionResult CreateErrorResponse<T>(HttpStatusCode statusCode, T errors, WebApiErrorCodes? errorCode = null)
        {
            var apiResponse = new CmsApiResponse<T>(false, errors, (int?)errorCode);
            // The error payload goes into the body and also into ErrorDetails.Errors, so clients
            // reading either place see the same errors.
            apiResponse.ErrorDetails.Errors = errors;
            return StatusCode((int)statusCode, apiResponse);
        }

        protected IActionResult CreateErrorResponse(HttpStatusCode statusCode, int? errorCode, string messageTitle, string message, Guid entryId)
        {
            var apiResponse = new CmsApiResponse<string>(false, string.Empty, null);
            // A null error code falls back to the HTTP status, so a 500 with no code reports 500
            // as its error code.
            apiResponse.ErrorDetails.ErrorCode = errorCode ?? (int)statusCode;
            apiResponse.ErrorDetails.MessageTitle = messageTitle;
            apiResponse.ErrorDetails.Message = message;
            // The audit entry ID lets a client quote a reference that matches the logged entry.
            apiResponse.ErrorDetails.DetailEntryId = entryId;
            apiResponse.ErrorDetails.Errors = message;

            return StatusCode((int)statusCode, apiResponse);
        }

        #endregion

        #region Logging

        /// <summary>
        /// Marked NonAction so MVC does not expose this public helper as a routable endpoint.
        /// </summary>
        [NonAction]
        public IActionResult HandleException(Exception ex)
        {
            //log the exception..
            AuditEntry auditEntry = LogException(ex);

            // The reply carries no exception text, only the audit reference number for the logged
            // exception.
            return CreateErrorResponse(HttpStatusCode.InternalServerError, null, String.Empty, String.Empty, auditEntry.EntryID);
        }



        /// <summary>
        /// Helper method to log the new action to the audit log.
        /// </summary>
        /// <param name="eventName">The event name</param>
        /// <param name="message">The description</param>
        /// <param name="auditType">Specify the type of audit (Trace, Error etc)</param>
        /// <returns>Returns the logged entry, or null if the event was not logged.</returns>
        [NonAction]
        public AuditEntry LogEvent(string eventName, string message, AuditType auditType)
        {
            string url = string.Empty;

            // The entry is built first and only returned when LogEntry reports it was stored;
            // otherwise callers get null.
            var item = CommonAuditManager.Instance.Create(this, eventName, message, auditType, null, url);
            if (CommonAuditManager.Instance.LogEntry(item))
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Log the given exception
        /// </summary>
        [NonAction]
        public AuditEntry LogException(Exception ex)
        {
            string url = string.Empty;

            return CommonAuditManager.Instance.LogException(ex, this, null, url);
        }

        /// <summary>
        /// Log the given exception.
        /// </summary>
        [NonAction]
        public AuditEntry LogException(Exception ex, string url)
        {
            return CommonAuditManager.Instance.LogException(ex, this, null, url);
        }

        #endregion
    }
}
