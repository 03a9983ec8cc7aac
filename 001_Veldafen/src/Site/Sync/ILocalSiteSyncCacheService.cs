/*
 * Gets a site's local sync cache by GUID, detects whether it is loading for the first time, and
 * compares two caches.
 */
namespace Veldafen.Site.Sync
{
    public interface ILocalSiteSyncCacheService
    {
        SiteSyncCache GetCache(string siteGuid);

        bool IsCacheLoadedForTheFirstTime(SiteSyncCache siteSyncCache);

        bool AreCachesTheSame(object cache1, object cache2);
    }
}
