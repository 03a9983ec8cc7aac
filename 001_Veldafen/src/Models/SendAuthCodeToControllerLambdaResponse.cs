/*
 * Lambda reply for sending an auth code, holding only the result and the request it answers.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models
{
    [Serializable]
    public class SendAuthCodeToControllerLambdaResponse
        : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
