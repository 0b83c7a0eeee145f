/*
 * Ties a row version number to a salted password hash computation.
 */
namespace Obrovio.Common.Security.UserRowVersions
{
	internal interface IUserRowVersion
	{
		int RowVersionNumber { get; }

		string ComputePasswordHash(string password, string salt);
	}
}
