/*
 * Declares an async save to the cloud, keyed by the current site GUID.
 */
using System.Threading.Tasks;

namespace Veldafen.Site.CurrentSite.Interfaces
{
    public interface ICurrentSiteCloudSaver
    {
        Task Execute(string currentSiteGuid);
    }
}
