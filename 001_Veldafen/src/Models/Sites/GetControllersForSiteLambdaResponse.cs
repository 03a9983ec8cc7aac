/*
 * Lambda reply that adds two string lists, Controllers and ControllerNames, for the requested site
 * to the result and request.
 */
using System.Collections.Generic;
using Veldafen.Services.Aws.Lambdas;

namespace Veldafen.Models.Sites
{
    public class GetControllersForSiteLambdaResponse
        : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }

        public List<string> Controllers { get; set; }
        public List<string> ControllerNames { get; set; }
    }
}
