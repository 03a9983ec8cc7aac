/*
 * Lambda request identifying the site to delete by its GUID.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites.DeleteSite
{
    [Serializable]
    public class DeleteSiteLambdaRequest : ILambdaRequest
    {
        public string SiteGuid { get; set; }
    }
}
