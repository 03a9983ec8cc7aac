/*
 * Declares an async load that returns the site share invitations as a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Veldafen.Models.Sites.Sharing;

namespace Veldafen.Site.Sharing.Loader
{
    public interface ISiteShareLoader
    {
        Task<List<SiteShareInvitation>> Execute();
    }
}
