/*
 * Renames a site; one overload takes only the new name, the other also takes the site being
 * edited.
 */
using System.Threading.Tasks;

using Veldafen.Models.Sites;

namespace Veldafen.Site.Renamer
{
    public interface ISiteRenamer
    {
        Task Execute(string newSiteName);

        Task Execute(string newSiteName, Models.Sites.Site editingNewSite);
    }
}
