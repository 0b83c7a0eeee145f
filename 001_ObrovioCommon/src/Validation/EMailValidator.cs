/*
 * Checks an e-mail address against a regular expression after rejecting null, empty or too short
 * input.
 */
using System.Text.RegularExpressions;

namespace Obrovio.Common.Validation
{
    public static class EMailValidator
    {
        /// <summary>
        /// Word characters with -, +, . or ' between them, an @, then a domain of word parts that
        /// must contain at least one dot.
        /// </summary>
        public const string MailValidationExpression =
            @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

        private static readonly Regex MailValidationRegex =
            new Regex(MailValidationExpression);

        private const int MinimumLength = 3;

        /// <summary>
        /// Check if the email is a valid email.
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email) || email.Length < MinimumLength)
                return false;
            return MailValidationRegex.IsMatch(email ?? string.Empty);
        }
    }
}
