/*
 * Declares a synchronous save of the given site into settings.
 */
using Veldafen.Models.Sites;

namespace Veldafen.Site.CurrentSite.Interfaces
{
    public interface ICurrentSiteSettingSaver
    {
        void Execute(Models.Sites.Site site);
    }
}
