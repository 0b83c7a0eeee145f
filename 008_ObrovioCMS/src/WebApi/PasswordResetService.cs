/*
 * Runs the e-mail based password reset flow in three stages for the web API: requesting a reset
 * link by e-mail, checking the reset token and sending an SMS code, and confirming the reset with
 * a new password. A reset token is a 96-character string made of three 32-character GUIDs, which
 * MembershipDALBase.ResetPassword turns into a user id. ConfirmPasswordReset calls it with false
 * to look the token up, and again with true only after the password has changed. When
 * SecuritySettings.PasswordResetRequiresSmsCode is on, SendSms must come before
 * ConfirmPasswordReset, because confirmation checks the last SMS token stored for the user.
 * Results come back as enums or CmsApiResponse objects, and both successes and password exceptions
 * are audited through the IAuditable members.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Obrovio.CMS.Enums;
using Obrovio.CMS.GoogleRecaptcha;
using static Obrovio.CMS.Settings.Configuration;
using Obrovio.Common;
using Obrovio.Common.Enums;
using Obrovio.Common.Mail;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.UsersAccountsAuthorities;
using Obrovio.CMS.Http;
using Obrovio.CMS.Security;
using Obrovio.CMS.WebApi.Model;
using Obrovio.Common.DAL;
using Obrovio.CMS.CmsSmsToken;
using Obrovio.CMS.CmsSmsToken.DAL;

namespace Obrovio.CMS.WebApi
{
    /// <summary>
    /// Do wyslania hasla na maila...     
    /// </summary>
    public class PasswordResetService : IAuditable
    {
        /// <summary>
        /// Supplies the remote IP address passed to every ResetPassword call and the request
        /// context used for reCAPTCHA verification.
        /// </summary>
        private readonly IHttpContext httpContext;

        public PasswordResetService(IHttpContext httpContext)
        {
            this.httpContext = httpContext;
        }
      
        #region Constants

        /// <summary>
        /// Key looked up in GlobalControls to find the id of the e-mail template for the reset
        /// message.
        /// </summary>
        public const string PasswordResetEmailId = "PasswordResetEmailId";
        /// <summary>
        /// Audit entry titles and message; the exception title is paired with the exception text
        /// rather than a fixed message.
        /// </summary>
        public const string E_PasswordResetConfirmationException = "Password Change Exception";
        public const string E_PasswordResetConfirmationSuccess = "Password Changed";
        public const string E_PasswordResetConfirmationSuccessMsg = "Password was changed.";

        #endregion

        #region Interface Implementation

        /// <summary>
        /// Proces tworzenia zadania zmiany hasla
        /// </summary>
        public PasswordResetRequestResult RequestPasswordReset(PasswordResetRequestModel model)
        {
            // Checks the reCAPTCHA response from the form, using the current HTTP context.
            bool isToVerifyReCaptcha = new GoogleRecaptchaVerification().VerifyIfNecessary(model.g_recaptcha_response, httpContext);

            if (false == isToVerifyReCaptcha)
            {
                return PasswordResetRequestResult.OK;
            }

            // Starts as an empty request, so if no user matches the e-mail the send block below is
            // skipped.
            var request = new UserRequestResult();
            var username = ApplicationContext.Current.MembershipProvider.GetUserNameByEmail(model.Email);

            // Both user name and e-mail are lower-cased before the reset request is created.
            if (false == string.IsNullOrWhiteSpace(username))
            {
                request = Singleton<MembershipManager>.Instance.RequestPasswordReset(username.ToLowerInvariant(), model.Email.ToLowerInvariant(), httpContext.RemoteIpAddress, null);
            }

            // Only a non-empty request leads to an e-mail; the template must be configured in
            // GlobalControls and must exist in EMailsManager, or a distinct error result is
            // returned.
            if (!request.IsEmpty)
            {
                int? emailTemplateId = Singleton<GlobalControls.GlobalControls>.Instance[PasswordResetEmailId, 1].Ident;
                if (!emailTemplateId.HasValue)
                {
                    return PasswordResetRequestResult.EmailTemplateNotSet;
                }

                EMail emailTemplate = Singleton<EMailsManager>.Instance.GetEMail(emailTemplateId.Value);

                if (emailTemplate is null)
                {
                    return PasswordResetRequestResult.EmailTemplateNotFound;
                }

                // Copies the query string into ResetLink, so the request object added to
                // mail.Objects carries it in ResetLink too.
                request.ResetLink = request.ResetQueryString;

                var mail = new Mail(emailTemplateId);
                mail.AddMailsTo(model.Email);
                mail.Objects.Add(request);
                Singleton<Obrovio.Common.Mail.EMailsManager>.Instance.SendMessage(mail);
            }

            // OK is returned both when an e-mail was sent and when no user had this address, so
            // the caller cannot tell the two apart.
            return PasswordResetRequestResult.OK;
        }

        /// <summary>
        /// Validates the token parts, resolves the user, verifies the SMS code when the setting
        /// requires it, then changes the password. After that it unlocks the account, consumes the
        /// token and audits the change. A null user or a PasswordException falls through to
        /// PasswordChangeError, with the password policy filled in result.
        /// </summary>
        public PasswordResetConfirmResult ConfirmPasswordReset(PasswordResetConfirmationRequestModel model, out PasswordResetConfirmationResultModel result)
        {
            result = null;

            // validate token and legth
            if (string.IsNullOrWhiteSpace(model.PasswordResetToken) || model.PasswordResetToken.Length != 96)
            {
                return PasswordResetConfirmResult.IncorrectTokenLength;
            }

            // The token splits at offsets 0, 32 and 64 into three 32-character pieces. Each must
            // parse as a GUID in 32-digit form, and each failing piece has its own result code.
            if (!Guid.TryParse(model.PasswordResetToken.Substring(0, 32), out Guid key1))
            {
                return PasswordResetConfirmResult.IncorrectTokenFirstPart;
            }

            if (!Guid.TryParse(model.PasswordResetToken.Substring(32, 32), out Guid key2))
            {
                return PasswordResetConfirmResult.IncorrectTokenSecondPart;
            }

            if (!Guid.TryParse(model.PasswordResetToken.Substring(64), out Guid token))
            {
                return PasswordResetConfirmResult.IncorrectTokenThirdPart;
            }

            // Set only in the PasswordException handler; it is passed into the error result so the
            // caller can tell an exception from a missing user.
            bool hasMembershipProviderExceptionOccured = false;
            var membershipProvider = ApplicationContext.Current.MembershipProvider;
            // Looks the token up with the final argument false; it is consumed only after a
            // successful change. A null id fails the check below and gives UserNotFound.
            var userId = UniformDatabaseAccess<MembershipDALBase>.Instance.ResetPassword(key1, key2, token, httpContext.RemoteIpAddress, false);

            if (userId > 0)
            {
                var user = membershipProvider.GetUser(userId.Value, true);

                if (user != null)
                {
                    try
                    {
                        // check sms code is required
                        if (SecuritySettings.PasswordResetRequiresSmsCode.Value)
                        {
                            // Uses the most recent SMS token stored for the user, as created by
                            // SendSms, and checks the submitted code against it.
                            var token_ = UniformDatabaseAccess<SmsTokenDAL>.Instance.SmsToken_GetLastForUser(user.UserId);
                            var tokenVerificationResponse = Singleton<CmsSmsTokenService>.Instance.VerifyToken(token_.TokenId.GetValueOrDefault(), model.SmsCode);

                            if (tokenVerificationResponse.Succeeded)
                            {
                                // A verified code is recorded as an attempt before the password is
                                // changed; if recording fails, the method stops before any change.
                                if (!Singleton<CmsSmsTokenService>.Instance.SaveAttempt(user.UserId, token_.TokenId.GetValueOrDefault(), token_.Token))
                                {
                                    return PasswordResetConfirmResult.SmsCodeAttemptSaveError;
                                }
                            }
                            else
                            {
                                // Reports that the e-mail token was valid but the SMS code was
                                // not, together with the verification error message.
                                result = new PasswordResetConfirmationResultModel { IsTokenCorrect = true, IsSmsCodeCorrect = false, SmsCodeVerificationErrorMessage = tokenVerificationResponse.ErrorDetails.Message };
                                return PasswordResetConfirmResult.SmsCodeVerificationError;
                            }
                        }

                        // Changes the password with no old password. Any result other than OK is
                        // mapped to ExternalSystemUserPasswordChangeNotAllowed.
                        if (Singleton<UsersAccountsAuthentication>.Instance.ChangePassword(user.UserName, null, model.NewPassword) == PasswordChangeResult.OK)
                        {
                            user.UnlockUser();

                            // Calls ResetPassword again, this time with true, once the password
                            // has changed.
                            UniformDatabaseAccess<MembershipDALBase>.Instance.ResetPassword(key1, key2, token, httpContext.RemoteIpAddress, true);

                            ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(
                                this, user.UserId,
                                E_PasswordResetConfirmationSuccess,
                                E_PasswordResetConfirmationSuccessMsg,
                                AuditType.StatusChangeNotification, user.UserId, user.UserName));

                            result = new PasswordResetConfirmationResultModel { IsTokenCorrect = true };
                            return PasswordResetConfirmResult.OK;
                        }
                        else
                        {
                            return PasswordResetConfirmResult.ExternalSystemUserPasswordChangeNotAllowed;
                        }
                    }
                    catch (PasswordException passwordEx)
                    {
                        // The exception is audited as a rejected status change with its full text.
                        // Execution then continues to the shared error result below.
                        hasMembershipProviderExceptionOccured = true;
                        ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(
                            this,
                            user.UserId,
                            E_PasswordResetConfirmationException,
                            passwordEx.ToString(),
                            AuditType.StatusChangeRejected,
                            user.UserId, user.UserName));
                    }
                }
            }
            else
            {
                return PasswordResetConfirmResult.UserNotFound; // user not found
            }

            // Also reached when the user id resolved but GetUser returned null.
            result = GetPasswordChangeErrorResult(membershipProvider, hasMembershipProviderExceptionOccured);
            return PasswordResetConfirmResult.PasswordChangeError;
        }

        /// <summary>
        /// On a valid token, returns success with the user's mobile number masked. Exceptions are
        /// logged to the audit log and answered with 500 and the audit entry id.
        /// </summary>
        public CmsApiResponse<string> VerifyToken(string token)
        {
            try
            {
                var tokenResponse = GetVerifyTokenResponse(token, out MembershipUser user);

                if (tokenResponse != null)
                    return tokenResponse;

                // Replaces the first six characters with asterisks; for example, "123456789"
                // becomes "******789".
                return new CmsApiResponse<string>(true, "******" + user.MobilePhone.Substring(6));
            }
            catch (Exception ex)
            {
                var auditEntry = ApplicationContext.Current.AuditManager.LogException(ex, this);

                return new CmsApiResponse<string>(
                    HttpStatusCode.InternalServerError,
                    (int)WebApplicationApiStatusCode.InternalServerError,
                    "Password_Reset",
                    "Wystąpił wewnętrzny błąd.",
                    auditEntry.EntryID);
            }
        }

        /// <summary>
        /// On a valid token, generates an SMS token for the user, sends it to the stored mobile
        /// number and saves it. Each step that fails returns its own BadRequest status code.
        /// </summary>
        public CmsApiResponse<string> SendSms(string token)
        {
            try
            {
                var tokenResponse = GetVerifyTokenResponse(token, out MembershipUser user);

                if (tokenResponse != null)
                    return tokenResponse;

                if (string.IsNullOrWhiteSpace(user.MobilePhone))
                {
                    return new CmsApiResponse<string>(HttpStatusCode.BadRequest, (int)WebApplicationApiStatusCode.UserPhoneMissing, "Password_Reset", "Użytkownik nie ma numeru telefonu.");
                }

                var smsToken = Singleton<CmsSmsTokenService>.Instance.GenerateToken(user);

                if (smsToken == null)
                {
                    return new CmsApiResponse<string>(HttpStatusCode.BadRequest, (int)WebApplicationApiStatusCode.SmsTokenGenerationFailed, "Password_Reset", "Nie udało się wygenerować tokena SMS.");
                }

                // SendTokenSms takes the token by ref and updates it; MessageId is then read from
                // that updated token.
                Singleton<CmsSmsTokenService>.Instance.SendTokenSms(user.MobilePhone, ref smsToken);

                // An empty MessageId after sending is treated as a failed send.
                if (smsToken.MessageId == Guid.Empty)
                {
                    return new CmsApiResponse<string>(HttpStatusCode.BadRequest, (int)WebApplicationApiStatusCode.SmsTokenSendingError, "Password_Reset", "Błąd podczas wysyłania tokena SMS.");
                }

                // The token is saved only after sending, so ConfirmPasswordReset finds it as the
                // user's last token.
                if (!UniformDatabaseAccess<SmsTokenDAL>.Instance.SmsToken_Save(smsToken, null))
                {
                    return new CmsApiResponse<string>(HttpStatusCode.BadRequest, (int)WebApplicationApiStatusCode.SmsTokenSavingError, "Password_Reset", "Błąd podczas zapisu tokena SMS.");
                }

                return new CmsApiResponse<string>(true, "");
            }
            catch (Exception ex)
            {
                // Unlike VerifyToken, this error response has no status code or source name.
                var auditEntry = ApplicationContext.Current.AuditManager.LogException(ex, this);

                return new CmsApiResponse<string>(
                    HttpStatusCode.InternalServerError,
                    null,
                    null,
                    "Wystąpił wewnętrzny błąd.",
                    auditEntry.EntryID);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null when the token resolves to an existing user, and sets user in that case.
        /// Otherwise it returns the error response, and user may still be null.
        /// </summary>
        private CmsApiResponse<string> GetVerifyTokenResponse(string token, out MembershipUser user)
        {
            user = null;

            // validate token and legth
            var userId = ValidateResetPasswordEmailToken(token, false);

            // A null id gives false for "> 0", so both a malformed token and an unknown one end up
            // as InvalidToken.
            if (!(userId > 0))
                return new CmsApiResponse<string>(HttpStatusCode.BadRequest, (int)WebApplicationApiStatusCode.InvalidToken, "Password_Reset", "Niepoprawny token.");

            user = ApplicationContext.Current.MembershipProvider.GetUser(userId.Value);

            if (user == null)
                return new CmsApiResponse<string>(HttpStatusCode.NotFound, (int)WebApplicationApiStatusCode.UserNotFound, "Password_Reset", "Nie znaleziono użytkownika.");

            return null;
        }

        /// <summary>
        /// Applies the same 96-character, three-GUID check as ConfirmPasswordReset, but returns
        /// null for any malformed token instead of a separate code per part.
        /// </summary>
        private int? ValidateResetPasswordEmailToken(string query, bool deleteToken)
        {
            if (string.IsNullOrWhiteSpace(query) || query.Length != 96)
            {
                return null;
            }

            if (Guid.TryParse(query.Substring(0, 32), out Guid key1))
            {
                if (Guid.TryParse(query.Substring(32, 32), out Guid key2))
                {
                    if (Guid.TryParse(query.Substring(64), out Guid token))
                    {
                        return UniformDatabaseAccess<MembershipDALBase>.Instance.ResetPassword(key1, key2, token, httpContext.RemoteIpAddress, deleteToken);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the caller the membership provider's password rules, so it can show why a new
        /// password was not accepted.
        /// </summary>
        private PasswordResetConfirmationResultModel GetPasswordChangeErrorResult(MembershipProvider membershipProvider, bool hasMembershipProviderExceptionOccured)
        {
            return new PasswordResetConfirmationResultModel
            {
                IsTokenCorrect = true,
                MinRequiredPasswordLength = membershipProvider.MinRequiredPasswordLength,
                MinRequiredNonAlphanumericCharacters = membershipProvider.MinRequiredNonAlphanumericCharacters,
                PasswordStrengthRegularExpression = membershipProvider.PasswordStrengthRegularExpression,
                MembershipProviderExceptionOccured = hasMembershipProviderExceptionOccured
            };
        }
        #endregion

        #region IAuditable Members

        /// <summary>
        /// Uses the runtime type name, so a subclass is audited under its own name.
        /// </summary>
        public string AuditSourceName { get { return GetType().Name; } }

        public string ItemID_Name { get { return "User ID"; } }
        public string ItemName_Description { get { return ""; } }
        #endregion

    }
}
