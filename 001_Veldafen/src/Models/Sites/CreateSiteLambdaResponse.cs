/*
 * Lambda reply for site creation that adds the GUID of the created site to the result and request.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites
{
    [Serializable]
    public class CreateSiteLambdaResponse
        : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }

        public string SiteGuid { get; set; }
    }
}
