/*
 * Request carrying a list of actions, each pairing a Site with an invitation action type.
 */
using System;
using System.Collections.Generic;

namespace Veldafen.Models.Sites.Sharing.HandleSiteShare
{
    [Serializable]
    public class HandleSiteShareLambdaRequest
    {
        public List<SiteShareInvitationAction> SiteShareInvitationList { get; set; }
    }
}
