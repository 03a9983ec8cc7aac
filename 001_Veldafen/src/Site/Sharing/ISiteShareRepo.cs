/*
 * Fetches site share invitations, accepts or denies only the first in the list, and clears what
 * the app holds in memory.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Veldafen.Models.Sites.Sharing;

namespace Veldafen.Site.Sharing
{
    public interface ISiteShareRepo
    {
        Task<List<SiteShareInvitation>> GetSiteShareInvitations();

        Task AcceptFirstSiteShareInvitation();

        Task DenyFirstSiteShareInvitation();

        void ClearAppMemory();
    }
}
