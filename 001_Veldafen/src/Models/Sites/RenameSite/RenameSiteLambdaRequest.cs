/*
 * Lambda request giving the GUID of the site to rename and the new name.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites.RenameSite
{
    [Serializable]
    public class RenameSiteLambdaRequest : ILambdaRequest
    {
        public string SiteGuid { get; set; }
        public string NewSiteName { get; set; }
    }
}
