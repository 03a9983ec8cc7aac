/*
 * Lambda reply for verifying an auth code and adding a controller, with only the result and the
 * request.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models
{
    [Serializable]
    public class VerifyAuthCodeAndAddControllerLambdaResponse
        : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
