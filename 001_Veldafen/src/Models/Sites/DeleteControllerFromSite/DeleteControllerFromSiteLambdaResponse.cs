/*
 * Lambda reply for removing a controller from a site, holding only the result and the request it
 * answers.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites.DeleteControllerFromSite
{
    [Serializable]
    public class DeleteControllerFromSiteLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
