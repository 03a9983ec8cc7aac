/*
 * Thin interface over three Amazon Cognito Identity calls: issuing an OpenID token for a
 * developer-authenticated identity, exchanging an identity for AWS credentials, and looking up a
 * developer identity.
 */
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;

namespace Veldafen.Services.Aws.Cognito
{
    public interface IAmazonCognitoIdentityClientWrapper
    {
        Task<GetOpenIdTokenForDeveloperIdentityResponse> GetOpenIdTokenForDeveloperIdentityAsync(GetOpenIdTokenForDeveloperIdentityRequest tokenRequest);
        Task<GetCredentialsForIdentityResponse> GetCredentialsForIdentityAsync(GetCredentialsForIdentityRequest identityRequest);
        Task<LookupDeveloperIdentityResponse> LookupDeveloperIdentityAsync(LookupDeveloperIdentityRequest request);
    }
}
