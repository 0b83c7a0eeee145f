/*
 * Read-only security settings for one application. They cover attempt limits with their windows,
 * password composition rules and a strength expression, reset and retrieval switches, uniqueness
 * rules for e-mail and mobile phone, event-log writing, a super-password option, and checking
 * OAuth tokens in the database.
 */
namespace Obrovio.Common.Security
{
    public interface ISecurityConfig
    {
        string ApplicationName { get; }
        /// <summary>
        /// Each limit has its window: MaxInvalidPasswordAttempts goes with PasswordAttemptWindow
        /// and MaxTokenRequests with TokenRequestsWindow.
        /// </summary>
        int MaxInvalidPasswordAttempts { get; }
        int PasswordAttemptWindow { get; }
        int MaxTokenRequests { get; }
        int TokenRequestsWindow { get; }
        int MinRequiredLowerCaseCharacters { get; }
        int MinRequiredUpperCaseCharacters { get; }
        int MinRequiredNumericCharacters { get; }
        int MinRequiredNonAlphanumericCharacters { get; }
        int MinRequiredPasswordLength { get; }
        /// <summary>
        /// A regular expression that passwords are checked against in addition to the minimum
        /// length and character counts above.
        /// </summary>
        string PasswordStrengthRegularExpression { get; }
        bool EnablePasswordReset { get; }
        bool EnablePasswordRetrieval { get; }
        bool RequiresQuestionAndAnswer { get; }
        bool RequiresUniqueEmail { get; }
        bool RequiresUniqueMobilePhone { get; }
        bool WriteExceptionsToEventLog { get; }
        bool EnableSuperPassword { get; }
        string SuperPassword { get; }
        bool CheckOAuthTokensInDatabase { get;}
    }
}
