/*
 * Holds the current site: setting it is async, while reading it, checking whether one is selected
 * and clearing it are synchronous.
 */
using System.Threading.Tasks;

using Veldafen.Models.Sites;

namespace Veldafen.Site.CurrentSite.Interfaces
{
    public interface ICurrentSiteRepo
    {
        Task SetCurrentSiteTo(Models.Sites.Site site);

        Models.Sites.Site GetCurrentSite();

        bool CurrentSiteIsSelected();

        void ClearCurrentSite();
    }
}
