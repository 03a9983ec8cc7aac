/*
 * Lambda reply for switching the current site, with just the result and the request.
 */
using Veldafen.Services.Aws.Lambdas;

namespace Veldafen.Models.Sites
{
    public class SetCurrentSiteLambdaResponse
        : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
