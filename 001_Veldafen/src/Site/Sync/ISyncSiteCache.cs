/*
 * Checks a site's sync state asynchronously, reads its local cache, and runs a sync.
 */
using System.Threading.Tasks;

namespace Veldafen.Site.Sync
{
    public interface ISyncSiteCache
    {
        Task<bool> IsSiteSyncedAsync(string siteGuid);

        SiteSyncCache GetLocalCache(string siteGuid);

        Task SyncAsync();
    }
}
