/*
 * Declares a parameterless async publish of controller sync status to analytics.
 */
using System.Threading.Tasks;

namespace Veldafen.Site.Sync.SyncAnalytics
{
    public interface IPublishControllersSyncedStatusToAnalytics
    {
        Task Execute();
    }
}
