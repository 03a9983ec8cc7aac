/*
 * Lambda request holding the auth code to verify, the controller's serial number and the GUID of
 * the site to add it to.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models
{
    [Serializable]
    public class VerifyAuthCodeAndAddControllerLambdaRequest : ILambdaRequest
    {
        public string AuthCode { get; set; }
        public string ControllerSerialNumber { get; set; }
        public string CurrentSiteGuid { get; set; }
    }
}
