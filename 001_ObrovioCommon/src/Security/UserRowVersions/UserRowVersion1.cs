/*
 * Version 1 password hashing: the membership provider's SHA-256 of the password with the salt
 * appended, under row version number 1.
 */
using System;

namespace Obrovio.Common.Security.UserRowVersions
{
    internal class UserRowVersion1 : IUserRowVersion
    {
        public int RowVersionNumber => 1;
        
        public String ComputePasswordHash(string password, string salt)
        {
            return ApplicationContext.Current.MembershipProvider.ComputeSHA256(password + salt);
        }
    }
}
