/*
 * Profile update outcome. OK is 1, so a zero default value matches no member.
 */
namespace Obrovio.CMS.Enums
{
	public enum UserProfileUpdateResult : byte
	{
		OK = 1,
		PasswordChangeFailed = 2,
		UpdateFailedExternalAuthority = 3,
		UserNotFound = 4,
		ProfileUpdateDisabled = 5,
		DuplicatedEmail = 6,
		DuplicatedMobilePhone = 7,
		OtherError = 8,
	}
}
