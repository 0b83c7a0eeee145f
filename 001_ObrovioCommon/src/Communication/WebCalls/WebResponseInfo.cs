/*
 * Holds one saved response of a web call. IsSuccess returns the explicitly set value if there is
 * one; otherwise it treats codes 200 to 299 as success, so 204 counts but 304 and -1 do not. Clone
 * does not copy an explicit IsSuccess, so the copy falls back to the status-code rule.
 */
using System;

namespace Obrovio.Common.Communication.WebCalls
{
    public class WebResponseInfo : ICloneable
    {
        private bool? isSuccess;

        public int? CallId { get; set; }
        public DateTime Created { get; set; }
        public string Url { get; set; }
        public WebHeadersCollection Headers { get; private set; }
        public int ResponseCode { get; set; }
        public string ResponseBody { get; set; }
        public bool IsSuccess
        {
            get
            {
                return isSuccess.HasValue ? isSuccess.GetValueOrDefault() : (ResponseCode >= 200 && ResponseCode < 300);
            }
            set
            {
                isSuccess = value;
            }
        }

        public WebResponseInfo()
        {
            this.Headers = new WebHeadersCollection();
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            var retValue = new WebResponseInfo
            {
                CallId = this.CallId,
                Created = this.Created,
                Url = this.Url,
                ResponseCode = this.ResponseCode,
                ResponseBody = this.ResponseBody
            };

            foreach (var h in this.Headers)
                retValue.Headers.Add(h.Key, h.Value);

            return retValue;
        }

        #endregion
    }
}
