/*
 * Caches the whole list of allowed URLs for external authentication clients. The list is loaded
 * from the database in one call whatever key is requested, and the cache registers with the
 * background thread for maintenance, using the 2-minute, 1-minute and 30-second timings below.
 */
using System.Collections.Generic;

using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    public class UsersExternalAuthenticationClients_AlowedUrlsCache : Cache<int, List<UsersExternalAuthenticationClients_AlowedUrls>>
    {
        public override System.TimeSpan? MaxAgeInCache => System.TimeSpan.FromMinutes(2);
        public override System.TimeSpan? MaxAgeToRefresh => System.TimeSpan.FromMinutes(1);
        public override System.TimeSpan CacheMaintenanceInterval => System.TimeSpan.FromSeconds(30);

        public UsersExternalAuthenticationClients_AlowedUrlsCache()
        {
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);
        }

        protected override bool TryLoadItemByKey(int key, out List<UsersExternalAuthenticationClients_AlowedUrls> value)
        {
            // The key is ignored, so every key maps to the same full list, and loading always
            // reports success.
            value = UniformDatabaseAccess<MembershipDALBase>.Instance.UsersExternalAuthenticationClients_AllowedUrls_Get();

            return true;
        }
    }
}
