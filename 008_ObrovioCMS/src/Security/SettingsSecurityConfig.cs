using System;
using System.Collections.Specialized;

using static Obrovio.CMS.Settings.Configuration;

namespace Obrovio.CMS.Security
{
    /// <summary>
    /// Exposes password, lockout, device and token policy; apart from ApplicationName every value
    /// is read from SecuritySettings on each access, so a settings change shows up without
    /// rebuilding this object.
    /// </summary>
    public class SettingsSecurityConfig : Common.Security.ISecurityConfig
    {
        /// <summary>
        /// NameValueCollection instance.
        /// </summary>
        /// <param name="config">Configuration</param>
        public SettingsSecurityConfig(System.Collections.Specialized.NameValueCollection config)
        {
            // A missing key yields a null ApplicationName rather than an exception.
            this.ApplicationName = config["ApplicationName"];
        }

        /// <summary>
        /// Copies only ApplicationName from the other config; every other property still comes from
        /// SecuritySettings, not from the given instance.
        /// </summary>
        public SettingsSecurityConfig(Common.Security.ISecurityConfig config)
        {
            this.ApplicationName = config.ApplicationName;
        }

        /// <summary>
        /// The name of the application using the custom role provider.
        /// </summary>
        /// <returns>
        /// The name of the application using the custom role provider.
        /// </returns>
        public string ApplicationName { get; private set; }

        /// <summary>
        /// Indicates the number of errors that can occur before the user's account is locked out, or set to IsLockedOut.
        /// </summary>
        public int MaxInvalidPasswordAttempts { get { return (int)SecuritySettings.MaxInvalidPasswordAttempts; } }

        /// <summary>
        /// Determines the amount of time that is allowed before MaxInvalidPasswordAttempts exceeds.
        /// </summary>
        public int PasswordAttemptWindow { get { return (int)SecuritySettings.PasswordAttemptWindow; } }

        /// <summary>
        /// Gets the minimum required number of small caps characters in a valid password.
        /// </summary>
        public int MinRequiredLowerCaseCharacters { get { return (int)SecuritySettings.MinRequiredLowerCaseCharacters; } }

        /// <summary>
        /// Gets the minimum required number of big caps characters in a valid password.
        /// </summary>
        public int MinRequiredUpperCaseCharacters { get { return (int)SecuritySettings.MinRequiredUpperCaseCharacters; } }

        /// <summary>
        /// Gets the minimum required number of numeric characters in a valid password.
        /// </summary>
        public int MinRequiredNumericCharacters { get { return (int)SecuritySettings.MinRequiredNumericCharacters; } }
        
        /// <summary>
        /// Gets the minimum required number of non alphanumeric characters in a valid password.
        /// </summary>
        public int MinRequiredNonAlphanumericCharacters { get { return (int)SecuritySettings.MinRequiredNonAlphanumericCharacters; } }

        /// <summary>
        /// Gets the minimum required length of a valid password.
        /// </summary>
        public int MinRequiredPasswordLength { get { return (int)SecuritySettings.MinRequiredPasswordLength; } }

        /// <summary>
        /// Gets a regular expression that defines the strength of passwords.
        /// </summary>
        public string PasswordStrengthRegularExpression { get { return (string)SecuritySettings.PasswordStrengthRegularExpression; } }

        /// <summary>
        /// Specifies whether password reset options will be enabled for the provider.
        /// </summary>
        /// <returns>
        /// true if password reset options will be enabled for the provider; otherwise, false. The default is false.
        /// </returns>
        public bool EnablePasswordReset { get { return (bool)SecuritySettings.EnablePasswordReset; } }

        /// <summary>
        /// Indicates that Google recaptcha is required when user wants to reset his password.
        /// </summary>
        public bool PasswordResetRequiresGoogleRecaptcha { get { return (bool)SecuritySettings.PasswordResetRequiresGoogleRecaptcha; } }

        /// <summary>
        /// Indicates that sms code is required when user wants to reset his password.
        /// </summary>
        public bool PasswordResetRequiresSmsCode { get { return (bool)SecuritySettings.PasswordResetRequiresSmsCode; } }

        /// <summary>
        /// Read from settings on each call like the other values, so the secret is never held in a
        /// field of this object.
        /// </summary>
        public string GoogleRecaptchaSecretKey { get { return (string)SecuritySettings.GoogleRecaptchaSecretKey; } }


        /// <summary>
        /// Establishes whether the membership provider is configured to allow users to retrieve their passwords.
        /// </summary>
        /// <returns>
        /// true if the membership provider is configured to allow users to retrieve their passwords; otherwise, false. The default is true.
        /// </returns>
        public bool EnablePasswordRetrieval { get { return false; } }

        /// <summary>
        /// A Boolean value that indicates whether the membership provider is configured to require the user to answer a password question for password reset and retrieval. 
        /// </summary>
        /// <returns>
        /// true if a password answer is required for password reset and retrieval; otherwise, false. The default is true.
        /// </returns>
        public bool RequiresQuestionAndAnswer { get { return (bool)SecuritySettings.RequiresQuestionAndAnswer; } }

        /// <summary>
        /// Indicates whether the e-mail address for each user in the database must be unique.
        /// </summary>
        /// <returns>
        /// true if each e-mail address must be unique; otherwise, false.
        /// </returns>
        public bool RequiresUniqueEmail { get { return (bool)SecuritySettings.RequiresUniqueEmail; } }

        /// <summary>
        /// Indicates whether the mobile phone number for each user in the database must be unique.
        /// </summary>
        public bool RequiresUniqueMobilePhone { get { return (bool)SecuritySettings.RequiresUniqueMobilePhone; } }

        /// <summary>
        /// A Boolean value indicating whether the custom role provider allows you to write to the event log.
        /// </summary>
        /// <returns>
        /// true if you can write to the event log; otherwise, false. The default is true.
        /// </returns>
        public bool WriteExceptionsToEventLog { get { return false; } }

        /// <summary>
        /// Used together with TokenRequestsWindow to limit token requests over a time window, in
        /// the same way as the password attempt pair.
        /// </summary>
        public int MaxTokenRequests { get { return (int)SecuritySettings.MaxTokenRequests; } }

        public int TokenRequestsWindow { get { return (int)SecuritySettings.TokenRequestsWindow; } }

        /// <summary>
        /// When true, OAuthAuthentication rejects a token unless a device id header is sent and the
        /// database confirms it for that token.
        /// </summary>
        public bool RequiresAdditionalDeviceAuthorization { get { return (bool)SecuritySettings.RequiresAdditionalDeviceAuthorization; } }

        /// <summary>
        /// Each property casts the settings value directly, so a missing or wrongly typed value
        /// throws on access instead of falling back to a default.
        /// </summary>
        public string DeviceAuthorizationExcludedUserName { get { return (string)SecuritySettings.DeviceAuthorizationExcludedUserName; } }

        public bool SingleDeviceAuthorizationLimit { get { return (bool)SecuritySettings.SingleDeviceAuthorizationLimit; } }

        /// <summary>
        /// Also sets the lifetime of temporary tokens made by
        /// WebApiTokensManager.AddTemporaryToken.
        /// </summary>
        public int RefreshTokenDurationInSeconds { get { return (int)SecuritySettings.RefreshTokenDurationInSeconds; } }

        public int RememberMeTokenDurationInSeconds { get { return (int)SecuritySettings.RememberMeTokenDurationInSeconds; } }

        /// <summary>
        /// Whether the super password can be used for log on.
        /// </summary>
        public bool EnableSuperPassword { get { return (bool)SecuritySettings.EnableSuperPassword; } }
        /// <summary>
        /// Returned as stored in settings; callers should check EnableSuperPassword before using
        /// it.
        /// </summary>
        public string SuperPassword { get { return (string)SecuritySettings.SuperPassword; } }

        /// <summary>
        /// When false, IsTokenDeleted in OAuthAuthentication skips the database and the cache and
        /// treats every token as not deleted.
        /// </summary>
        public bool CheckOAuthTokensInDatabase { get { return (bool)SecuritySettings.CheckOAuthTokensInDatabase; } }
    }
}
