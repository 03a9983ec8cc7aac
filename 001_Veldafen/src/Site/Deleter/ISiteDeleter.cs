/*
 * Declares an async delete of the site the caller has selected.
 */
using System.Threading.Tasks;

using Veldafen.Models.Sites;

namespace Veldafen.Site.Deleter
{
    public interface ISiteDeleter
    {
        Task Delete(Models.Sites.Site selectedSite);
    }
}
