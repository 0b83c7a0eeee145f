/*
 * Holds a single password reset token string.
 */
namespace Obrovio.CMS.WebApi.Model
{
	public class PasswordResetTokenModel
	{
		public string Token { get; set; }
	}
}
