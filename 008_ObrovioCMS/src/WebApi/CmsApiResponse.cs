/*
 * Wraps an API call's outcome in one envelope that is either a success carrying ResultObject or a
 * failure carrying ErrorResponseDetails. One constructor picks between the two from a flag. The
 * other always builds a failure from an HTTP status and message. ToJson turns the envelope into a
 * JSON string with Newtonsoft.
 */
using System;
using System.Net;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Obrovio.CMS.WebApi
{
    public class CmsApiResponse<T>
    {
        public bool Succeeded { get; set; }
        public string ResponseType { get; set; }
        public ErrorResponseDetails<T> ErrorDetails { get; set; }
        public T ResultObject { get; set; }

        /// <summary>
        /// The constructor is private but marked for both Newtonsoft and System.Text.Json, so
        /// either serializer can still create an instance when reading JSON and then fill the
        /// public setters.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        private CmsApiResponse() { }

        public CmsApiResponse(bool isSuccess, T returnObject, int? errorCode = null)
        {
            Succeeded = isSuccess;

            // On failure the payload goes to ErrorDetails.Errors and ResultObject keeps its
            // default, and a null errorCode is stored as 0.
            if (!isSuccess)
            {
                ErrorDetails = new ErrorResponseDetails<T>();
                ErrorDetails.Errors = returnObject;
                ErrorDetails.ErrorCode = errorCode.GetValueOrDefault();
            }
            else ResultObject = returnObject;
        }

        public CmsApiResponse(HttpStatusCode statusCode, int? errorCode, string messageTitle, T message, Guid? entryId = null)
        {
            Succeeded = false;
            ErrorDetails = new ErrorResponseDetails<T>();
            // An explicit errorCode takes priority over the status. For example, NotFound with a
            // null errorCode stores 404.
            ErrorDetails.ErrorCode = errorCode ?? (int)statusCode;
            ErrorDetails.MessageTitle = messageTitle;
            // Message keeps the payload's ToString text, while Errors keeps the payload object
            // itself.
            ErrorDetails.Message = message != null ? message.ToString() : string.Empty;
            ErrorDetails.DetailEntryId = entryId;
            ErrorDetails.Errors = message;
        }

        public string ToJson()
        {
            string json = JsonConvert.SerializeObject(this);
            return json;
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

    public class EmptyResponse
    {
		public EmptyResponse() {}
		public static EmptyResponse Empty = new EmptyResponse();
	}
}
