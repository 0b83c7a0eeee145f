/*
 * Version 2 password hashing: PBKDF2 through Rfc2898DeriveBytes with SHA-512, 100 iterations and
 * the UTF-8 salt, returned as base64 of 64 derived bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obrovio.Common.Security.UserRowVersions
{
    internal class UserRowVersion2 : IUserRowVersion
    {
        public int RowVersionNumber => 2;

        public string ComputePasswordHash(string password, string salt)
        {
            return ComputeRfc2898DerivedBytes(password, salt);
        }

        private string ComputeRfc2898DerivedBytes(string password, string salt)
        {
            // Returns null for an empty password, an empty salt, or a salt shorter than 8 UTF-8
            // bytes. A caller that compares against a stored non-null hash therefore gets no
            // match.
            if (string.IsNullOrEmpty(password))
                return null;

            if (string.IsNullOrEmpty(salt))
                return null;

            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            if (saltBytes.Length < 8)
                return null;

            using (var derived = new System.Security.Cryptography.Rfc2898DeriveBytes(password, saltBytes, 100, HashAlgorithmName.SHA512))
            {
                var keyBytes = derived.GetBytes(64);
                var hash = Convert.ToBase64String(keyBytes);
                return hash;
            }
        }
    }
}
