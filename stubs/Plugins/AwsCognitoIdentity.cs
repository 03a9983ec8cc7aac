// Stand-in for AWSSDK.CognitoIdentity (Amazon.CognitoIdentity, Amazon.CognitoIdentity.Model): the three
// identity calls the app's wrapper names, sent as the real service's JSON protocol.
// Wire form: POST {endpoint}/
//   headers: X-Amz-Target: AWSCognitoIdentityService.<Operation>,
//            Content-Type: application/x-amz-json-1.1, and the Signature Version 4 headers for
//            signing name "cognito-identity" (see AwsHttp.cs)
//   GetOpenIdTokenForDeveloperIdentity: {"IdentityPoolId", "IdentityId", "Logins": {provider: user id}}
//                                       → {"IdentityId", "Token"}
//   GetCredentialsForIdentity:          {"IdentityId", "Logins": {"cognito-identity.amazonaws.com": token}}
//                                       → {"IdentityId", "Credentials": {"AccessKeyId", "SecretKey",
//                                          "SessionToken", "Expiration" (epoch seconds)}}
//   LookupDeveloperIdentity:            {"IdentityPoolId", "IdentityId", "DeveloperUserIdentifier"}
//                                       → {"IdentityId", "DeveloperUserIdentifierList": [..]}
//   Fields left null are not sent; any status other than 2xx throws AmazonServiceException.
// Endpoint: AWS_ENDPOINT_URL_COGNITO_IDENTITY, else AWS_ENDPOINT_URL, else
// https://cognito-identity.<region>.amazonaws.com.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs;

namespace Amazon.CognitoIdentity
{
    /// <summary>A Cognito identity client bound to one set of credentials and one region.</summary>
    public class AmazonCognitoIdentityClient
    {
        private static readonly JsonSerializerSettings RequestSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        private readonly AWSCredentials _credentials;
        private readonly RegionEndpoint _region;

        public AmazonCognitoIdentityClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
            _credentials = new BasicAWSCredentials(awsAccessKeyId, awsSecretAccessKey);
            _region = region;
        }

        public async Task<GetOpenIdTokenForDeveloperIdentityResponse> GetOpenIdTokenForDeveloperIdentityAsync(GetOpenIdTokenForDeveloperIdentityRequest request, CancellationToken cancellationToken = default)
        {
            return JsonConvert.DeserializeObject<GetOpenIdTokenForDeveloperIdentityResponse>(await PostAsync("GetOpenIdTokenForDeveloperIdentity", request, cancellationToken));
        }

        public async Task<GetCredentialsForIdentityResponse> GetCredentialsForIdentityAsync(GetCredentialsForIdentityRequest request, CancellationToken cancellationToken = default)
        {
            var reply = JObject.Parse(await PostAsync("GetCredentialsForIdentity", request, cancellationToken));
            var credentials = reply["Credentials"];
            return new GetCredentialsForIdentityResponse
            {
                IdentityId = (string)reply["IdentityId"],
                Credentials = credentials == null ? null : new Credentials
                {
                    AccessKeyId = (string)credentials["AccessKeyId"],
                    SecretKey = (string)credentials["SecretKey"],
                    SessionToken = (string)credentials["SessionToken"],
                    Expiration = DateTimeOffset.FromUnixTimeMilliseconds((long)(credentials.Value<double>("Expiration") * 1000)).UtcDateTime
                }
            };
        }

        public async Task<LookupDeveloperIdentityResponse> LookupDeveloperIdentityAsync(LookupDeveloperIdentityRequest request, CancellationToken cancellationToken = default)
        {
            return JsonConvert.DeserializeObject<LookupDeveloperIdentityResponse>(await PostAsync("LookupDeveloperIdentity", request, cancellationToken));
        }

        private Task<string> PostAsync(string operation, object request, CancellationToken cancellationToken)
        {
            var uri = new Uri(AwsHttp.Endpoint("COGNITO_IDENTITY", "cognito-identity", _region) + "/");
            var headers = new Dictionary<string, string> { ["X-Amz-Target"] = "AWSCognitoIdentityService." + operation };
            return AwsHttp.PostAsync(uri, "cognito-identity", _region, _credentials, JsonConvert.SerializeObject(request, RequestSettings),
                "application/x-amz-json-1.1", headers, cancellationToken);
        }
    }
}

namespace Amazon.CognitoIdentity.Model
{
    /// <summary>Temporary credentials of a Cognito identity; usable wherever AWSCredentials are.</summary>
    public class Credentials : AWSCredentials
    {
        public string AccessKeyId { get; set; }

        public string SecretKey { get; set; }

        public string SessionToken { get; set; }

        /// <summary>When the credentials stop working (UTC).</summary>
        public DateTime Expiration { get; set; }

        public override ImmutableCredentials GetCredentials() => new ImmutableCredentials(AccessKeyId, SecretKey, SessionToken);
    }

    public class GetOpenIdTokenForDeveloperIdentityRequest
    {
        public string IdentityPoolId { get; set; }

        public string IdentityId { get; set; }

        /// <summary>Developer provider name → the user's id with that provider.</summary>
        public Dictionary<string, string> Logins { get; set; }
    }

    public class GetOpenIdTokenForDeveloperIdentityResponse
    {
        public string IdentityId { get; set; }

        public string Token { get; set; }
    }

    public class GetCredentialsForIdentityRequest
    {
        public string IdentityId { get; set; }

        /// <summary>"cognito-identity.amazonaws.com" → the OpenID token.</summary>
        public Dictionary<string, string> Logins { get; set; }
    }

    public class GetCredentialsForIdentityResponse
    {
        public string IdentityId { get; set; }

        public Credentials Credentials { get; set; }
    }

    public class LookupDeveloperIdentityRequest
    {
        public string IdentityPoolId { get; set; }

        public string IdentityId { get; set; }

        public string DeveloperUserIdentifier { get; set; }
    }

    public class LookupDeveloperIdentityResponse
    {
        public string IdentityId { get; set; }

        public List<string> DeveloperUserIdentifierList { get; set; }
    }
}
