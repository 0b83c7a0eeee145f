using System;
using System.Collections.Generic;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    /// <summary>
    /// Provides access to the list of <see cref="UsersAccountAuthorities_UserAttributesMappings"/>.
    /// Calls the database each time the list isn't available in the cache or the cached list is stale.
    /// </summary>
    public class UsersAccountAuthorities_UserAttributesMappingsCache : Cache<int, List<UsersAccountAuthorities_UserAttributesMappings>>
    {
        /// <summary>
        /// Same timings as the other authority caches: a 2-minute maximum age, a 1-minute refresh
        /// and 30-second maintenance.
        /// </summary>
        public override TimeSpan? MaxAgeInCache => TimeSpan.FromMinutes(2);
        public override TimeSpan? MaxAgeToRefresh => TimeSpan.FromMinutes(1);
        public override TimeSpan CacheMaintenanceInterval => TimeSpan.FromSeconds(30);

        public UsersAccountAuthorities_UserAttributesMappingsCache()
        {
            // Registration with the background thread is what drives refresh and eviction.
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);
        }

        /// <summary>
        /// The key is ignored. All attribute mappings are loaded, and callers filter them by
        /// authority.
        /// </summary>
        protected override bool TryLoadItemByKey(int key, out List<UsersAccountAuthorities_UserAttributesMappings> value)
        {
            value = UniformDatabaseAccess<MembershipDALBase>.Instance.UsersAccountAuthorities_UserAttributesMappings_Get();
            return true;
        }
    }
}
