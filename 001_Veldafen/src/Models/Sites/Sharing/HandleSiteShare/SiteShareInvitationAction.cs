/*
 * Pairs a shared site with the action taken on its invitation.
 */
using System;

namespace Veldafen.Models.Sites.Sharing.HandleSiteShare
{
    [Serializable]
    public class SiteShareInvitationAction
    {
        public Site Site { get; set; }
        public InvitationActionType InvitationAction { get; set; }
    }
}
