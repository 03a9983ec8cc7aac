/*
 * Lambda request asking for the controllers of the site with this GUID.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites
{
    [Serializable]
    public class GetControllersForSiteLambdaRequest : ILambdaRequest
    {
        public string SiteGuid { get; set; }
    }
}
