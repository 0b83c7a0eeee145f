/*
 * Wraps an API result of type T either as a success payload or as error details, and can serialize
 * the wrapper to JSON. The two-argument constructor puts the payload in ResultObject on success or
 * in ErrorDetails.Errors on failure. The status-code constructor always builds a failure.
 */
using System;
using System.Net;
using System.Reflection.Emit;
using System.Text.Json;

namespace Evvitor.Agent
{
    public class CmsApiResponse<T>
    {
        public bool Succeeded { get; set; }
        public string ResponseType { get; set; }
        public ErrorResponseDetails<T> ErrorDetails { get; set; }
        public T ResultObject { get; set; }

        public CmsApiResponse()
        {

        }

        /// <summary>
        /// On failure ResultObject keeps its default value, and a null errorCode is stored as 0.
        /// </summary>
        public CmsApiResponse(bool isSuccess, T returnObject,int? errorCode=null)
        {
            this.Succeeded = isSuccess;
            if (!isSuccess)
            {
                this.ErrorDetails = new ErrorResponseDetails<T>();
                this.ErrorDetails.Errors = returnObject;
                this.ErrorDetails.ErrorCode = errorCode??0;
            }
            else
            {
                this.ResultObject = returnObject;
            }
        }

        /// <summary>
        /// When errorCode is null the numeric HTTP status is used instead, so
        /// HttpStatusCode.NotFound gives 404. The message is stored both as text, which is empty
        /// for null, and as the typed Errors value.
        /// </summary>
        public CmsApiResponse(HttpStatusCode statusCode, 
            int? errorCode, string messageTitle, T message, Guid? entryId)
        {
            this.Succeeded = false;
            this.ErrorDetails = new ErrorResponseDetails<T>();
            this.ErrorDetails.ErrorCode = errorCode ?? (int)statusCode;
            this.ErrorDetails.MessageTitle = messageTitle;
            this.ErrorDetails.Message = message == null ? string.Empty : message.ToString();
            this.ErrorDetails.DetailEntryId = entryId;
            this.ErrorDetails.Errors = message;
        }

        /// <summary>
        /// Uses System.Text.Json default options, so property names are written as declared.
        /// </summary>
        public string ToJson()
        {
           return JsonSerializer.Serialize<CmsApiResponse<T>>(this);
        }
    }

    public class ErrorResponseDetails<U>
    {
        public U Errors { get; set; }
        public int ErrorCode { get; set; }
        public string MessageTitle { get; set; }
        public string Message { get; set; }
        public Guid? DetailEntryId { get; set; }
    }

}
