/*
 * Lambda request choosing the current site by its GUID.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites
{
    [Serializable]
    public class SetCurrentSiteLambdaRequest : ILambdaRequest
    {
        public string SiteGuid { get; set; }
    }
}
