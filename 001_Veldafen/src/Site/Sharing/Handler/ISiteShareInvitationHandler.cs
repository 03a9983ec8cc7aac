/*
 * Applies a chosen action, of the HandleSiteShare invitation action type, to one site share
 * invitation, asynchronously.
 */
using System.Threading.Tasks;

using Veldafen.Models.Sites.Sharing;
using HandleSiteShare = Veldafen.Models.Sites.Sharing.HandleSiteShare;

namespace Veldafen.Site.Sharing.Handler
{
    public interface ISiteShareInvitationHandler
    {
        Task Execute(SiteShareInvitation siteShare, HandleSiteShare.InvitationActionType action);
    }
}
