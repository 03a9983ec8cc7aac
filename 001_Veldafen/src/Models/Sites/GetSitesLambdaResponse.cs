/*
 * Lambda reply returning the sites as a string-to-string dictionary next to the result and the
 * request it answers.
 */
using Veldafen.Services.Aws.Lambdas;
using System;
using System.Collections.Generic;

namespace Veldafen.Models.Sites
{
    [Serializable]
    public class GetSitesLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }

        public Dictionary<string, string> Sites { get; set; }
    }
}
