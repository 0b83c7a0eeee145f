/*
 * Byte values for the kind of failed check: password, password answer or token. The enum has no
 * access modifier, so it is internal to this assembly.
 */
namespace Obrovio.Common.Security
{
	enum FailureType : byte
	{
		Password = 1,
		PasswordAnswer = 2,
		Token = 3
	}
}
