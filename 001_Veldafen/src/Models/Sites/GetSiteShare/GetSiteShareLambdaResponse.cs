/*
 * Lambda reply carrying a list of site share invitations, each pairing a Site with the inviter's
 * email, alongside the result and the request.
 */
using System;
using System.Collections.Generic;
using Veldafen.Models.Sites.Sharing;
using Veldafen.Services.Aws.Lambdas;

namespace Veldafen.Models.Sites.GetSiteShare
{
    [Serializable]
    public class GetSiteShareLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }

        public List<SiteShareInvitation> SiteShareInvitationList { get; set; }
    }
}
