/*
 * Result codes for creating a user, numbered implicitly from Success = 0 to ProviderError = 12,
 * each with a Description text for display.
 */
using System.ComponentModel;

namespace Obrovio.Common.Security
{
    public enum ObrovioMembershipCreateStatus
    {
        [Description("The user was successfully created.")]
        Success,
        [Description("The user name was not found in the database.")]
        InvalidUserName,
        [Description("The password is not formatted correctly.")]
        InvalidPassword,
        [Description("The password question is not formatted correctly.")]
        InvalidQuestion,
        [Description("The password answer is not formatted correctly.")]
        InvalidAnswer,
        [Description("The e-mail address is not formatted correctly.")]
        InvalidEmail,
        [Description("The user name already exists in the database for the application.")]
        DuplicateUserName,
        [Description("The e-mail address already exists in the database for the application.")]
        DuplicateEmail,
        /// <summary>
        /// DuplicateMobilePhone takes 8, so UserRejected through ProviderError are each one higher
        /// than the member of the same name in System.Web.Security.MembershipCreateStatus.
        /// Converting between the two by number shifts those results.
        /// </summary>
        [Description("The mobile phone address already exists in the database for the application.")]
        DuplicateMobilePhone,
        [Description("The user was not created, for a reason defined by the provider.")]
        UserRejected,
        [Description("The provider user key is of an invalid type or format.")]
        InvalidProviderUserKey,
        [Description("The provider user key already exists in the database for the application.")]
        DuplicateProviderUserKey,
        [Description("The provider returned an error that is not described by other MembershipCreateStatus")]
        ProviderError
    }
}
