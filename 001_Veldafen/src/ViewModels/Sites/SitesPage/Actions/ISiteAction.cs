/*
 * Declares one async action that runs against a selected site.
 */
using System.Threading.Tasks;

using Veldafen.Models.Sites;

namespace Veldafen.ViewModels.Sites.SitesPage.Actions
{
    public interface ISiteAction
    {
        Task Execute(Veldafen.Models.Sites.Site selectedSite);
    }
}
