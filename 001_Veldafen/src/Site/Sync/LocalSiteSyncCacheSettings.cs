/*
 * Loads a site's SiteSyncCache from app settings as JSON, falling back to a fresh cache, and
 * compares caches by their serialized JSON text.
 */
using Veldafen.Site.Sync.Checksums;
using Veldafen.Site.Sync.Theme;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Veldafen.Site.Sync
{
    using Newtonsoft.Json;
    using Plugin.Settings.Abstractions;

    public class LocalSiteSyncCacheSettings : ILocalSiteSyncCacheService
    {
        private readonly ISettings _settings;

        public LocalSiteSyncCacheSettings(ISettings settings)
        {
            _settings = settings;
        }

        public SiteSyncCache GetCache(string siteGuid)
        {
            // The site GUID is the key inside a named settings store; a missing entry comes back
            // as the empty default.
            var siteSyncCacheJson = _settings.GetValueOrDefault(siteGuid, string.Empty, "LXR_LOCAL_SITE_SYNC.CACHE");

            if (siteSyncCacheJson == string.Empty)
                return GetEmptySiteSyncCache();

            var localSiteSyncCache = JsonConvert.DeserializeObject<SiteSyncCache>(siteSyncCacheJson);
            return localSiteSyncCache;
        }

        private static SiteSyncCache GetEmptySiteSyncCache()
        {
            return new SiteSyncCache
            {
                GetAllChecksums = new GetAllChecksums()
            };
        }

        public bool IsCacheLoadedForTheFirstTime(SiteSyncCache siteSyncCache)
        {
            // True when the cache serializes exactly like a new one, with a default
            // GetAllChecksums and the other three fields null.
            return AreCachesTheSame(GetEmptySiteSyncCache(), siteSyncCache);
        }

        public bool AreCachesTheSame(object cache1, object cache2)
        {
            // Any serializable objects can be compared; every serialized field and value must
            // match, and two nulls both become "null" and count as equal.
            var cache1Json = JsonConvert.SerializeObject(cache1);
            var cache2Json = JsonConvert.SerializeObject(cache2);

            return cache1Json == cache2Json;
        }
    }

}
