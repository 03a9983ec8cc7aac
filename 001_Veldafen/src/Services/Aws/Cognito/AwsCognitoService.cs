using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Newtonsoft.Json;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.Services.Aws.Cognito
{
    /// <summary>
    /// Turns an SSO user into a Cognito identity with temporary AWS credentials through the
    /// provisioning function (called with the developer keys), keeps the identity and credentials
    /// in secure storage, and renews the credentials through Cognito shortly before they expire.
    /// </summary>
    public class AwsCognitoService : IAwsCognitoService
    {
        /// <summary>
        /// The developer provider under which the SSO user's uuid is the Cognito login.
        /// </summary>
        private const string DeveloperProviderName = "sso.lightingvendor.example";
        private const string CognitoIdentityProviderName = "cognito-identity.amazonaws.com";
        private const string SsoUuidStorageKey = "HunterSsoUuid";
        private const string CognitoIdStorageKey = "AwsCognitoId";
        private const string CredentialsStorageKey = "AwsCognitoCredentials";
        private static readonly TimeSpan RenewalMargin = TimeSpan.FromMinutes(5);

        private readonly IAmazonLambdaClientWrapper _amazonLambdaClient;
        private readonly IAmazonCognitoIdentityClientWrapper _cognitoIdentityClient;
        private readonly ISecureStorage _secureStorage;

        public AwsCognitoService(IAmazonLambdaClientWrapper amazonLambdaClient, IAmazonCognitoIdentityClientWrapper cognitoIdentityClient, ISecureStorage secureStorage)
        {
            _amazonLambdaClient = amazonLambdaClient;
            _cognitoIdentityClient = cognitoIdentityClient;
            _secureStorage = secureStorage;
        }

        /// <summary>
        /// False when the provisioning function reports a failure or returns no identity or
        /// credentials; errors on the way are thrown.
        /// </summary>
        public async Task<bool> LoginToAwsWithHunterSsoUserAsync(HunterSsoUser hunterSsoUser)
        {
            var request = new InvokeRequest
            {
                FunctionName = AwsConstants.ProvisionIdLambdaFunctionName,
                InvocationType = InvocationType.RequestResponse,
                Payload = JsonConvert.SerializeObject(new ProvisionIdLambdaRequest
                {
                    SsoUuid = hunterSsoUser.Uuid.ToString(),
                    SsoToken = hunterSsoUser.LoginData.Token,
                    UserEmail = hunterSsoUser.EmailAddress,
                    FirstName = hunterSsoUser.FirstName,
                    LastName = hunterSsoUser.LastName
                })
            };

            var response = await _amazonLambdaClient.InvokeAsyncWithDeveloperCredentials(request);
            var provisionIdResponse = JsonConvert.DeserializeObject<ProvisionIdLambdaResponse>(new StreamReader(response.Payload).ReadToEnd());

            if (provisionIdResponse?.LambdaResult?.Succeeded != true || string.IsNullOrEmpty(provisionIdResponse.CognitoId) || provisionIdResponse.CognitoCredentials == null)
            {
                return false;
            }

            await _secureStorage.SetAsync(SsoUuidStorageKey, hunterSsoUser.Uuid.ToString());
            await _secureStorage.SetAsync(CognitoIdStorageKey, provisionIdResponse.CognitoId);
            await SaveCredentialsAsync(provisionIdResponse.CognitoCredentials);

            return true;
        }

        /// <summary>
        /// Null when no user has logged in; credentials about to expire are renewed first.
        /// </summary>
        public async Task<Credentials> GetAwsUserCredentialsAsync()
        {
            var credentialsJson = await _secureStorage.GetAsync(CredentialsStorageKey);
            if (string.IsNullOrEmpty(credentialsJson))
            {
                return null;
            }

            var credentials = JsonConvert.DeserializeObject<Credentials>(credentialsJson);
            if (credentials.Expiration.ToUniversalTime() - RenewalMargin > DateTime.UtcNow)
            {
                return credentials;
            }

            return await RenewCredentialsAsync();
        }

        public Task<string> GetAwsCognitoIdAsync()
        {
            return _secureStorage.GetAsync(CognitoIdStorageKey);
        }

        /// <summary>
        /// A developer-identity OpenID token for the stored identity first, then credentials for
        /// that token.
        /// </summary>
        private async Task<Credentials> RenewCredentialsAsync()
        {
            var tokenResponse = await _cognitoIdentityClient.GetOpenIdTokenForDeveloperIdentityAsync(new GetOpenIdTokenForDeveloperIdentityRequest
            {
                IdentityPoolId = Secrets.IdentityPoolIdProd,
                IdentityId = await GetAwsCognitoIdAsync(),
                Logins = new Dictionary<string, string> { { DeveloperProviderName, await _secureStorage.GetAsync(SsoUuidStorageKey) } }
            });

            var credentialsResponse = await _cognitoIdentityClient.GetCredentialsForIdentityAsync(new GetCredentialsForIdentityRequest
            {
                IdentityId = tokenResponse.IdentityId,
                Logins = new Dictionary<string, string> { { CognitoIdentityProviderName, tokenResponse.Token } }
            });

            await SaveCredentialsAsync(credentialsResponse.Credentials);

            return credentialsResponse.Credentials;
        }

        private Task SaveCredentialsAsync(Credentials credentials)
        {
            return _secureStorage.SetAsync(CredentialsStorageKey, JsonConvert.SerializeObject(credentials));
        }
    }
}
