/*
 * Lambda request carrying the name for a new site.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites
{
    [Serializable]
    public class CreateSiteLambdaRequest : ILambdaRequest
    {
        public string SiteName { get; set; }
    }
}
