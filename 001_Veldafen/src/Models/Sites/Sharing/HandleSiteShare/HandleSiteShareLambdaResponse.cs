/*
 * Lambda reply with one overall result plus a list of further results, alongside the request it
 * answers.
 */
using System;
using System.Collections.Generic;
using Veldafen.Services.Aws.Lambdas;

namespace Veldafen.Models.Sites.Sharing.HandleSiteShare
{
    [Serializable]
    public class HandleSiteShareLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public List<LambdaResult> LambdaResultList { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
