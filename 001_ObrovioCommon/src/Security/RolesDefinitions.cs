/*
 * Collects fixed role names used by security code and lazily builds an ACL entry for the
 * MasterAdmin role.
 */
using Obrovio.Common.Security.ACLs;

namespace Obrovio.Common.Security
{
    public static class RolesDefinitions
    {
        public const string Admin = "Admin";
        public const string AccountManager = "Account and Security Manager";
        public const string Services = "Services";
        public const string Services_Full = "Services_Full";
        public const string MasterAdmin = "MasterAdmin";
        public const string SettingsAdmin = "SettingsAdmin";
        public const string User = "User";

        public const string Administratorzy = "Administratorzy";

        private static ACLEntry _masterACL;

        /// <summary>
        /// A new array on each read. Services, Services_Full, User and Administratorzy are not
        /// included.
        /// </summary>
        public static string[] SystemRoles => new[] { Admin, AccountManager, MasterAdmin, SettingsAdmin };

        public static ACLEntry MasterACL
        {
            get
            {
                // Caches only after the role is found. While GetRole returns null, every read
                // tries again and returns null.
                if (_masterACL == null)
                {
                    var mr = ApplicationContext.Current.RoleProvider.GetRole(MasterAdmin);

                    if (mr != null)
                    {
                        _masterACL = new ACLEntry(mr.RoleId, true, true, true, true, true, true);
                    }
                }
                return _masterACL;
            }
        }
    }
}
