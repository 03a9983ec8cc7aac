/*
 * Lambda request with no fields; its type alone selects the sites query.
 */
using Veldafen.Services.Aws.Lambdas;
using System;

namespace Veldafen.Models.Sites
{
    [Serializable]
    public class GetSitesLambdaRequest : ILambdaRequest
    {
    }
}
