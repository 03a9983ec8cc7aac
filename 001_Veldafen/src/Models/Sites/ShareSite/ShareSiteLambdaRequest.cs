/*
 * Lambda request sharing one site, given as a Site object, with a list of invitee email addresses.
 */
using Veldafen.Services.Aws.Lambdas;
using System;
using System.Collections.Generic;

namespace Veldafen.Models.Sites.ShareSite
{
    [Serializable]
    public class ShareSiteLambdaRequest : ILambdaRequest
    {
        public Site SiteInfo { get; set; }
        public List<string> InviteeEmailList { get; set; }
    }
}
