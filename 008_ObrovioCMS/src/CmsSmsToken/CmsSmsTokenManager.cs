using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;
using Obrovio.CMS.CmsSmsToken.DAL;
using Obrovio.CMS.CmsSmsToken.Models.Responses;
using Obrovio.Common.DAL;
using Obrovio.CMS.Http;

namespace Obrovio.CMS.CmsSmsToken
{
    /// <summary>
    /// Manager to handle two factor authentication by SMS.
    /// </summary>
    public class CmsSmsTokenManager : Singleton<CmsSmsTokenManager>, IAuditable
    {
        /// <summary>
        /// Accepts a call only if its CmsSmsToken header names the user's most recent token, unused
        /// and unexpired, and then marks it used. Any exception, such as a malformed GUID or
        /// several header values, yields false.
        /// </summary>
        public bool AllowProcessMethod(Dictionary<string, string[]> requestHeaders, MembershipUser user)
        {
            try
            {
                Guid tokenGuid = Guid.Empty;

                if (requestHeaders.ContainsKey("CmsSmsToken"))
                    tokenGuid = new Guid(requestHeaders["CmsSmsToken"].SingleOrDefault());
                else
                    return false;

                if (user is null)
                    return false;

                var lastUserToken = UniformDatabaseAccess<SmsTokenDAL>.Instance.SmsToken_GetLastForUser(user.UserId);
                var receivedToken =
                    UniformDatabaseAccess<SmsTokenDAL>.Instance.SmsToken_GetByTokenId(tokenGuid);
                
                // Only the last token issued to the user counts, so requesting a new SMS
                // invalidates older ones. A user with no token makes lastUserToken null and lands
                // in the catch.
                if (receivedToken is null
                    || receivedToken.Used
                    || receivedToken.ExpirationDate < DateTime.Now
                    || receivedToken.TokenId != lastUserToken.TokenId)
                    return false;

                // The token is consumed before the call proceeds; if saving fails the call is
                // refused.
                receivedToken.Used = true;
                return UniformDatabaseAccess<SmsTokenDAL>.Instance.SmsToken_Save(receivedToken);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                return false;
            }
        }

        /// <summary>
        /// Gets token for current user and sends in sms
        /// </summary>
        /// <param name="user">User requesting token</param>
        /// <returns>Token response model</returns>
        public SmsTokenResponse SendSmsTokenToUser(MembershipUser user)
        {
            try
            {
                SmsToken token = CmsSmsTokenService.Instance.GenerateToken(user);

                if (token is null)
                    return null;

                // Sending before saving lets MessageId, set through ref, be stored. Send errors
                // are logged inside and the token is still saved.
                CmsSmsTokenService.Instance.SendTokenSms(user.MobilePhone, ref token);

                if (!UniformDatabaseAccess<SmsTokenDAL>.Instance.SmsToken_Save(token))
                    return null;

                return new SmsTokenResponse()
                {
                    Id = token.TokenId.Value,
                    ExpirationDate = token.ExpirationDate
                };
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                return null;
            }
        }
        
        /// <summary>
        /// Checks entered token and, if it's matching the one issued for user,
        /// saves the attempt and sends the stored request
        /// </summary>
        /// <param name="tokenGuid">Token ID requesting confirmation</param>
        /// <param name="token">Entered token requesting confirmation</param>
        /// <returns>Request failed is any of requests fails or applicare status code depending on statuc of token</returns>
        public async Task<HttpResponseMessage> ConfirmToken(Guid tokenGuid, string token, IHttpContext httpContext)
        {
            try
            {
                // May be null; the attempt is then stored without a user.
                MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser();
                
                var verifyResult = CmsSmsTokenService.Instance.VerifyToken(tokenGuid, token);
                if (!verifyResult.Succeeded)
                {
                    return new HttpResponseMessage((HttpStatusCode)verifyResult.ErrorDetails.ErrorCode)
                    {
                        Content = new StringContent(verifyResult.ToJson(), Encoding.UTF8, "application/json")
                    };
                }

                // The attempt must be saved before the replay: VerifyToken rejects a later
                // confirmation whose last attempt holds the same value.
                if (!CmsSmsTokenService.Instance.SaveAttempt(user?.UserId, tokenGuid, token))
                    return new HttpResponseMessage(HttpStatusCode.InternalServerError);
                
                HttpResponseMessage responseMessage = await CmsSmsTokenHttpHandler.Instance.ProcessRequestAsync(
                    httpContext.GetRequestHeader("Authorization"),
                    httpContext.RequestUri.GetLeftPart(UriPartial.Authority),
                    tokenGuid);

                return responseMessage ?? new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                return new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
        }
        
        /// <summary>
        /// Stores the original call under the token ID so ConfirmToken can replay it after the SMS
        /// code is verified.
        /// </summary>
        public bool SaveRequestedMethod(Guid tokenGuid, string httpMethod, string path, string jsonBody)
        {
            var request = new SmsRequest()
                { TokenId = tokenGuid, HttpMethod = httpMethod, Path = path, Body = jsonBody };
            
            return UniformDatabaseAccess<SmsRequestDAL>.Instance.SmsRequest_Save(request);
        }

        #region IAuditable Members

        /// <summary>
        /// Gets the source name of the item.
        /// </summary>
        /// <value>The source name of the item.</value>
        public string AuditSourceName
        {
            get { return GetType().ToString(); }
        }

        /// <summary>
        /// Gets the name of the ID column.
        /// </summary>
        /// <value>The name of the ID column.</value>
        public string ItemID_Name
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets the name of the description column.
        /// </summary>
        /// <value>The name of the description column.</value>
        public string ItemName_Description
        {
            get { return ""; }
        }
        #endregion
    }
}
