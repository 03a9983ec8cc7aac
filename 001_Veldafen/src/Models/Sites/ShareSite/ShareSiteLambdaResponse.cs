/*
 * Lambda reply for a site share, holding only the result and the request it answers.
 */
using System;
using Veldafen.Services.Aws.Lambdas;

namespace Veldafen.Models.Sites.ShareSite
{
    [Serializable]
    public class ShareSiteLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
