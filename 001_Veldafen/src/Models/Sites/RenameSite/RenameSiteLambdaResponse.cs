/*
 * Lambda reply for a site rename, holding only the result and the request it answers.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites.RenameSite
{
    [Serializable]
    public class RenameSiteLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
