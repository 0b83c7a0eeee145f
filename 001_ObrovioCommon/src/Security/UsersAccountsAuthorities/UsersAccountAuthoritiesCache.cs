using System;
using System.Collections.Generic;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    /// <summary>
    /// Provides access to the list of <see cref="UsersAccountAuthorities"/>.
    /// Calls the database each time the list isn't available in the cache or the cached list is stale.
    /// </summary>
    internal class UsersAccountAuthoritiesCache : Cache<int, List<UsersAccountAuthorities>>
    {
        /// <summary>
        /// Entries expire after 2 minutes and are refreshed after 1 minute. Maintenance runs every
        /// 30 seconds, so staleness is bounded by these values plus one interval.
        /// </summary>
        public override TimeSpan? MaxAgeInCache => TimeSpan.FromMinutes(2);
        public override TimeSpan? MaxAgeToRefresh => TimeSpan.FromMinutes(1);
        public override TimeSpan CacheMaintenanceInterval => TimeSpan.FromSeconds(30);

        public UsersAccountAuthoritiesCache()
        {
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);
        }

        /// <summary>
        /// The key is ignored, so every key loads the same full list.
        /// </summary>
        protected override bool TryLoadItemByKey(int key, out List<UsersAccountAuthorities> value)
        {
            value = UniformDatabaseAccess<MembershipDALBase>.Instance.UsersAccountAuthorities_Get();
            return true;
        }
    }
}
