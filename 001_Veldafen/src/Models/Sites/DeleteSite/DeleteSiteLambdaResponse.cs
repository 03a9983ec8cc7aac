/*
 * Lambda reply for a site deletion, holding just the result and the request it answers.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites.DeleteSite
{
    [Serializable]
    public class DeleteSiteLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
