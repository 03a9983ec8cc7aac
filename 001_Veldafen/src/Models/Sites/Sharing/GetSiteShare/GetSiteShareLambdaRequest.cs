/*
 * Request type with no fields for fetching site share invitations.
 */
using System;
using Veldafen.Services.Aws.Lambdas;

namespace Veldafen.Models.Sites.Sharing.GetSiteShare
{
    [Serializable]
    public class GetSiteShareLambdaRequest
    {
    }
}
