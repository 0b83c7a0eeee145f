using System;
using System.Collections.Generic;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    /// <summary>
    /// Provides access to the list of <see cref="UsersAccountAuthorities_RolesMappings"/>.
    /// Calls the database each time the list isn't available in the cache or the cached list is stale.
    /// </summary>
    public class UsersAccountAuthorities_RolesMappingsCache  : Cache<int, List<UsersAccountAuthorities_RolesMappings>>
    {
        /// <summary>
        /// Same timings as the other authority caches: a 2-minute maximum age, a 1-minute refresh
        /// and 30-second maintenance.
        /// </summary>
        public override TimeSpan? MaxAgeInCache => TimeSpan.FromMinutes(2);
        public override TimeSpan? MaxAgeToRefresh => TimeSpan.FromMinutes(1);
        public override TimeSpan CacheMaintenanceInterval => TimeSpan.FromSeconds(30);

        public UsersAccountAuthorities_RolesMappingsCache()
        {
            // Registration with the background thread is what drives refresh and eviction.
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);
        }

        /// <summary>
        /// The key is ignored. The whole role-mapping table is loaded regardless of authority.
        /// </summary>
        protected override bool TryLoadItemByKey(int key, out List<UsersAccountAuthorities_RolesMappings> value)
        {
            value = UniformDatabaseAccess<MembershipDALBase>.Instance.UsersAccountAuthorities_RolesMappings_Get();
            return true;
        }
    }
}
