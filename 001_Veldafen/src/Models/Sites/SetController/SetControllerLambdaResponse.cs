/*
 * Lambda reply for a controller update, holding only the result and the request it answers.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites.SetController
{
    [Serializable]
    public class SetControllerLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
