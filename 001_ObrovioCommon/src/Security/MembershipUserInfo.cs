/*
 * Caches one MembershipUser together with its name, password and the time it was read, for use
 * inside the assembly.
 */
using System;
using Obrovio.Common.Security;

namespace Obrovio.Common.Security
{
    internal struct MembershipUserInfo
    {
        const int MaxSecondInCache = 180;
        internal MembershipUser MembershipUser;
        internal DateTime Read;
        internal DateTime LastAccess;
        internal bool HasChanged;
        internal bool IsNotEmpty;
        internal string Name;
        string password;
        /// <summary>
        /// True once more than 180 seconds have passed since Read, e.g. 181 seconds after
        /// construction; LastAccess plays no part.
        /// </summary>
        internal bool HasExpired
        {
            get
            {
                return DateTime.Now.Subtract(Read).TotalSeconds > MaxSecondInCache;
            }
        }
        internal string Password
        {
            get
            {
                return password;
            }
            set
            {
                // The stored password changes only when MembershipUser.ChangePassword, given the
                // old and new password, returns true.
                if (MembershipUser.ChangePassword(password, value))
                    password = value;
            }
        }

        internal MembershipUserInfo(MembershipUser mu, string password)
        {
            MembershipUser = mu;
            this.password = password;
            Read = DateTime.Now;
            LastAccess = DateTime.Now;
            HasChanged = false;
            Name = mu.UserName;
            IsNotEmpty = true;
        }

    }
}
