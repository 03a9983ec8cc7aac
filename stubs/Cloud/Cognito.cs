// Stand-in for Amazon Cognito identity: the identities and temporary credentials of the signed-in
// users. POST / with X-Amz-Target: AWSCognitoIdentityService.<Operation> (application/x-amz-json-1.1):
//   GetOpenIdTokenForDeveloperIdentity {IdentityPoolId, IdentityId, Logins: {provider: SSO uuid}} → {IdentityId, Token}
//   GetCredentialsForIdentity {IdentityId, Logins: {"cognito-identity.amazonaws.com": Token}}
//       → {IdentityId, Credentials: {AccessKeyId, SecretKey, SessionToken, Expiration (epoch seconds)}}
// A refused call answers 400 {"__type": "NotAuthorizedException", "message"} as the real service does.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Stubs.Cloud
{
    /// <summary>Gives accounts identities and credentials, and tells which account signed a request.</summary>
    public class Cognito
    {
        private readonly CloudState _state;
        private readonly Action<string> _print;

        public Cognito(CloudState state, Action<string> print)
        {
            _state = state;
            _print = print;
        }

        /// <summary>How long issued credentials work.</summary>
        public TimeSpan CredentialsLifetime { get; set; } = TimeSpan.FromHours(1);

        /// <summary>Gives the account an identity (once) and new credentials; call under the state lock.</summary>
        public void Provision(Account account)
        {
            account.IdentityId ??= "us-east-1:" + Guid.NewGuid();
            Issue(account);
        }

        /// <summary>The account whose unexpired credentials signed the request (key id and session token), or null.</summary>
        public Account Caller(HttpRequest request)
        {
            var accessKeyId = Http.Credential(request).AccessKeyId;
            var token = request.Headers["X-Amz-Security-Token"].ToString();
            lock (_state.Lock)
            {
                return _state.Accounts.Values.FirstOrDefault(a => a.AccessKeyId != null && a.AccessKeyId == accessKeyId
                    && a.SessionToken == token && a.Expiration > DateTime.UtcNow);
            }
        }

        public async Task HandleAsync(HttpContext context)
        {
            var operation = context.Request.Headers["X-Amz-Target"].ToString().Replace("AWSCognitoIdentityService.", string.Empty);
            var request = await Http.ReadJsonAsync(context) as JObject ?? new JObject();
            var identityId = (string)request["IdentityId"];
            var logins = (request["Logins"] as JObject)?.Properties().Select(p => (string)p.Value).ToList();
            JObject reply;
            lock (_state.Lock)
            {
                var account = _state.Accounts.Values.FirstOrDefault(a => a.IdentityId != null && a.IdentityId == identityId);
                switch (operation)
                {
                    case "GetOpenIdTokenForDeveloperIdentity" when account != null && logins?.Contains(account.Uuid.ToString()) == true:
                        account.OpenIdToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                        reply = new JObject { ["IdentityId"] = account.IdentityId, ["Token"] = account.OpenIdToken };
                        break;
                    case "GetCredentialsForIdentity" when account?.OpenIdToken != null && logins?.Contains(account.OpenIdToken) == true:
                        Issue(account);
                        reply = new JObject
                        {
                            ["IdentityId"] = account.IdentityId,
                            ["Credentials"] = new JObject
                            {
                                ["AccessKeyId"] = account.AccessKeyId,
                                ["SecretKey"] = account.SecretKey,
                                ["SessionToken"] = account.SessionToken,
                                ["Expiration"] = new DateTimeOffset(account.Expiration).ToUnixTimeSeconds()
                            }
                        };
                        break;
                    default:
                        reply = null;
                        break;
                }
            }

            _print($"cognito: {operation} {identityId}: " + (reply == null ? "refused" : "done"));
            if (reply == null)
            {
                await Http.ReplyAsync(context, 400, new JObject { ["__type"] = "NotAuthorizedException", ["message"] = "Invalid login token." }, "application/x-amz-json-1.1");
                return;
            }
            await Http.ReplyAsync(context, 200, reply, "application/x-amz-json-1.1");
        }

        private void Issue(Account account)
        {
            account.AccessKeyId = "ASIA" + Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
            account.SecretKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(30));
            account.SessionToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(48));
            account.Expiration = DateTime.UtcNow.Add(CredentialsLifetime);
        }
    }
}
