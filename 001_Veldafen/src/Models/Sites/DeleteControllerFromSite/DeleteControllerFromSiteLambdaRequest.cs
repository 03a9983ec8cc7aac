/*
 * Lambda request naming the site by GUID and the controller, by serial number, to be removed from
 * it.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites.DeleteControllerFromSite
{
    [Serializable]
    public class DeleteControllerFromSiteLambdaRequest : ILambdaRequest
    {
        public string CurrentSiteGuid { get; set; }
        public string ControllerSerialNumber { get; set; }
    }
}
