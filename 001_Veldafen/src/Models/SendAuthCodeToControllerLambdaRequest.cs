/*
 * Lambda request naming, by serial number, the controller that should receive an auth code.
 */
using System;
using Veldafen.Services.Aws.Lambdas;

namespace Veldafen.Models
{
    [Serializable]
    public class SendAuthCodeToControllerLambdaRequest : ILambdaRequest
    {
        public string SerialNumber { get; set; }
    }
}
