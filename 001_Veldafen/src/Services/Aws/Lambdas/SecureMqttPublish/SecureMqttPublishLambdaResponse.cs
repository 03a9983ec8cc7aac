/*
 * Serializable response implementing ILambdaResponse, carrying the LambdaResult that CloudFunction
 * checks plus an ILambdaRequest.
 */
using System;

namespace Veldafen.Services.Aws.Lambdas.SecureMqttPublish
{
    [Serializable]
    public class SecureMqttPublishLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        
        public ILambdaRequest LambdaRequest { get; set; }
    }
}
