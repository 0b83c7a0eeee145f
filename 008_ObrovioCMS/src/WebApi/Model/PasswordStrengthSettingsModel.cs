/*
 * Lists minimum counts of lower-case, numeric, non-alphanumeric and upper-case characters, plus a
 * minimum password length.
 */
namespace Obrovio.CMS.WebApi.Model
{
	public class PasswordStrengthSettingsModel
	{
		public int MinLowerCaseCharacters { get; set; }

		public int MinNumericCharacters { get; set; }

		public int MinNonAlphanumericCharacters { get; set; }

		public int MinUpperCaseCharacters { get; set; }

		public int MinPasswordLength { get; set; }
	}
}
