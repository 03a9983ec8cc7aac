/*
 * Forwards each request to one Cognito identity client and returns its task without awaiting, so
 * results and errors reach the caller unchanged.
 */
using System.Threading.Tasks;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Veldafen.Helpers;
using Veldafen.Services.Constants;

namespace Veldafen.Services.Aws.Cognito
{
    /// <summary>
    /// Makes the Cognito identity calls with the developer keys, which the developer-identity calls
    /// need; one client serves every call.
    /// </summary>
    public class AmazonCognitoIdentityClientWrapper : IAmazonCognitoIdentityClientWrapper
    {
        /// <summary>
        /// The field initialiser creates it with the region from AwsConstants, so each wrapper
        /// instance holds its own client from construction.
        /// </summary>
        private readonly AmazonCognitoIdentityClient _cognitoIdentityClient =
            new AmazonCognitoIdentityClient(Secrets.DeveloperAccessKeyProd, Secrets.DeveloperSecretKeyProd, AwsConstants.AwsRegionEndpoint);

        /// <summary>
        /// Credential renewal calls this first; the identity id and token it returns then go into
        /// GetCredentialsForIdentityAsync.
        /// </summary>
        public Task<GetOpenIdTokenForDeveloperIdentityResponse> GetOpenIdTokenForDeveloperIdentityAsync(GetOpenIdTokenForDeveloperIdentityRequest tokenRequest)
        {
            return _cognitoIdentityClient.GetOpenIdTokenForDeveloperIdentityAsync(tokenRequest);
        }

        /// <summary>
        /// This is the second renewal step; the Credentials in its response are what
        /// AwsCognitoService stores.
        /// </summary>
        public Task<GetCredentialsForIdentityResponse> GetCredentialsForIdentityAsync(GetCredentialsForIdentityRequest identityRequest)
        {
            return _cognitoIdentityClient.GetCredentialsForIdentityAsync(identityRequest);
        }

        public Task<LookupDeveloperIdentityResponse> LookupDeveloperIdentityAsync(LookupDeveloperIdentityRequest request)
        {
            return _cognitoIdentityClient.LookupDeveloperIdentityAsync(request);
        }
    }
}
