/*
 * Serializable request model holding three settable strings naming a controller serial number, a
 * message and the current site GUID.
 */
using System;

namespace Veldafen.Services.Aws.Lambdas.SecureMqttPublish
{
    [Serializable]
    public class SecureMqttPublishLambdaRequest
    {
        public string ControllerSerialNumber { get; set; }
        
        public string Message { get; set; }
        
        public string CurrentSiteGuid { get; set; }
    }
}
