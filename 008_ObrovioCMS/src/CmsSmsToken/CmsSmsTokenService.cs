using System;
using System.Security.Cryptography;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Mail;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Settings;
using Obrovio.CMS.CmsSmsToken.DAL;
using Obrovio.CMS.WebApi;
using RandomNumberGenerator = System.Security.Cryptography.RandomNumberGenerator;

namespace Obrovio.CMS.CmsSmsToken
{
    /// <summary>
    /// Service responsible for generating, saving and sendings tokens as well as saving their attempts
    /// </summary>
    public class CmsSmsTokenService : Singleton<CmsSmsTokenService>, IAuditable
    {
        // token will be valid for 5 minutes
        private int expirationTime => 5;
        
        private const string TokenLengthSettingName = "CMS.SmsTokenLength";
        private const string TokenFormatSettingName = "CMS.SmsTokenFormat";
        private const int DefaultTokenLength = 4;
        private const string DefaultTokenFormat = "0000";

        /// <summary>
        /// Creates default token settings in case none are present in database
        /// </summary>
        static CmsSmsTokenService()
        {
            // Runs once, before the first use of the type, so the settings exist for later edits;
            // existing values are never overwritten.
            if (!ApplicationContext.Current.Settings.Exists(TokenLengthSettingName))
            {
                ApplicationContext.Current.Settings.NewSetting(TokenLengthSettingName, DefaultTokenLength);
            }

            if (!ApplicationContext.Current.Settings.Exists(TokenFormatSettingName))
            {
                ApplicationContext.Current.Settings.NewSetting(TokenFormatSettingName, DefaultTokenFormat);
            }
        }
        
        /// <summary>
        /// Gets default or custom token length from settings
        /// </summary>
        private int TokenLength
        {
            get
            {
                var setting = ApplicationContext.Current.Settings[TokenLengthSettingName];
                
                // Falls back to 4 when the setting is missing.
                return setting?.Int_Value ?? DefaultTokenLength;
            }
        }
        
        /// <summary>
        /// Gets default or custom token format from settings
        /// </summary>
        private string TokenFormat
        {
            get
            {
                var setting = ApplicationContext.Current.Settings[TokenFormatSettingName];
                
                // Falls back to "0000" when the setting is missing.
                return setting?.String_Value ?? DefaultTokenFormat;
            }
        }
        
        /// <summary>
        /// Generates token model with random number as token and expiration date in 5 minute
        /// </summary>
        /// <param name="user">User for which a token will be generated</param>
        /// <returns>Generated token</returns>
        public SmsToken GenerateToken(MembershipUser user)
        {
            // Without a mobile phone no SMS can be sent, so no token is made. Expiry uses local
            // time, matching the DateTime.Now checks in verification.
            if (user is null || string.IsNullOrWhiteSpace(user.MobilePhone))
                return null;
            
            var currTime = DateTime.Now;
            return new SmsToken()
            {
                UserId = user.UserId,
                Token = generateToken(),
                ExpirationDate = currTime.AddMinutes(expirationTime)
            };
        }

        /// <summary>
        /// Checks if token is correct
        /// </summary>
        /// <param name="tokenId">Token ID which will be checked</param>
        /// <param name="enteredToken">Value to check if is correct</param>
        /// <returns>
        /// Depending on situation response:
        /// 200 = token is correct
        /// 400 = token is incorrect
        /// 500 = error occured while verifying token.  
        /// </returns>
        public CmsApiResponse<string> VerifyToken(Guid tokenId, string enteredToken)
        {
            try
            {
                var tokenFromDB = UniformDatabaseAccess<SmsTokenDAL>.Instance.SmsToken_GetByTokenId(tokenId);

                // Comparison is exact: "0472" and "472" differ.
                if (tokenFromDB is not null && tokenFromDB.Token == enteredToken)
                {
                    // A matching but expired token falls through to the error branch below.
                    if (tokenFromDB.ExpirationDate >= DateTime.Now)
                    {
                        // Check if token was already entered
                        var lastAttempt = UniformDatabaseAccess<SmsAttemptDAL>.Instance.SmsAttempt_GetLastByTokenId(tokenId);
                        
                        // Only the latest attempt is checked, and ConfirmToken saves every
                        // verified attempt, so a correct code passes once.
                        if (lastAttempt != null && lastAttempt.EnteredToken == enteredToken)
                        {
                            return new CmsApiResponse<string>(
                                System.Net.HttpStatusCode.BadRequest,
                                null, 
                                "SMS_Auth",
                                "Token już zużyty", null);
                        }
                        
                        return new CmsApiResponse<string>(true, string.Empty);
                    }
                }
                
                string statusText = string.Empty;
                // Checks run in this order, so an expired token reports expiry even when the
                // entered value is also wrong or empty.
                if (tokenFromDB is null)
                    statusText = "Nie znaleziono tokenu";
                else if(tokenFromDB.ExpirationDate < DateTime.Now)
                    statusText = "Token wygasł";
                else if (enteredToken is null || enteredToken == string.Empty)
                    statusText = "Puste pole tokenu";
                else if (tokenFromDB.Token != enteredToken)
                    statusText = "Błędny token";
                else
                    statusText = "Nieznany błąd";
                
                // All user-facing failures use 400 with the SMS_Auth code; only exceptions give
                // 500.
                return new CmsApiResponse<string>(
                    System.Net.HttpStatusCode.BadRequest,
                    null, 
                    "SMS_Auth",
                    statusText, null);
            }
            catch (Exception ex)
            {
                // The log entry ID goes back to the caller for tracing the failure.
                var logEntry = Singleton<CommonAuditManager>.Instance.LogException(ex, this); 
                
                return new CmsApiResponse<string>(
                    System.Net.HttpStatusCode.InternalServerError,
                    null, 
                    "SMS_Auth",
                    "Wystąpił wewnętrzny błąd.",
                    logEntry.EntryID
                );
            }
        }
        
        /// <summary>
        /// Sends token to the requesting user by SMS
        /// </summary>
        /// <param name="token">Token to be send</param>
        /// <param name="phoneNumber">Phone number which will receive SMS with token</param>
        public void SendTokenSms(string phoneNumber, ref SmsToken token)
        {
            try
            {
                // Errors are logged, not rethrown; the caller then gets a token with MessageId
                // left unset.
                ObrovioSmsMessage msg = new ObrovioSmsMessage();
                msg.MailBody = "Token: " + token.Token;
                msg.AddRecipient(phoneNumber);
                
                Singleton<EMailsManager>.Instance.SendMessage(msg);
                token.MessageId = msg.MailId;
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
            }
        }
        
        /// <summary>
        /// Saves SmsAttempt model to database
        /// </summary>
        /// <param name="userId">User id requesting token check</param>
        /// <param name="tokenId">Checked token id</param>
        /// <param name="enteredToken">Entered token</param>
        /// <returns>True if correctly saved, false if error occured</returns>
        public bool SaveAttempt(int? userId, Guid tokenId, string enteredToken)
        {
            SmsAttempt attempt = new SmsAttempt()
            {
                UserId = userId,
                TokenId = tokenId,
                EnteredToken = enteredToken
            };
            
            return UniformDatabaseAccess<SmsAttemptDAL>.Instance.SmsAttempt_Save(attempt);
        }
        
        private string generateToken()
        {
            // Builds TokenLength random decimal digits, capped at 18, parses them as a number and
            // re-pads with TokenFormat. E.g. digits "0472" give 472, formatted with "0000" back to
            // "0472"; with length 6 and format "0000", "004721" becomes "4721".
            using (RandomNumberGenerator rng = new RNGCryptoServiceProvider())
            {
                // At most 18 digits always fit into a long
                int bytesToGenerate = Math.Min(TokenLength, 18);
                
                // TokenLength must be at least 1: zero leaves an empty string that long.Parse
                // rejects, and a negative value fails here.
                byte[] randomBytes = new byte[bytesToGenerate];
                rng.GetBytes(randomBytes);
                
                var sb = new System.Text.StringBuilder();
                foreach (var randomByte in randomBytes) 
                {
                    sb.Append(randomByte % 10);
                }
                
                string randomString = sb.ToString();
                // Leading zeros are lost here; only the format restores them.
                long random = long.Parse(randomString);
                string tokenFormat = "{0:" + TokenFormat + "}";

                return string.Format(tokenFormat, random);
            }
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
