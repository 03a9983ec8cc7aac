// Stand-in for the HTTP layer of the AWS SDK service clients (AWSSDK.Lambda, AWSSDK.CognitoIdentity):
// one signed POST to the service endpoint. The endpoint comes from the standard settings
// AWS_ENDPOINT_URL_<SERVICE> (e.g. AWS_ENDPOINT_URL_LAMBDA), else AWS_ENDPOINT_URL, else the real
// regional endpoint https://<service>.<region>.amazonaws.com. Requests are signed with Signature
// Version 4 (AWSSDK.Core's AWS4Signer): headers Authorization ("AWS4-HMAC-SHA256 Credential=<access
// key>/<yyyyMMdd>/<region>/<service>/aws4_request, SignedHeaders=..., Signature=..."), X-Amz-Date and,
// for temporary credentials, X-Amz-Security-Token. A reply that is not 2xx throws
// AmazonServiceException with the reply body as its message.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.Runtime.Internal.Auth;

namespace Stubs
{
    internal static class AwsHttp
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>The service endpoint, from the standard settings or the real regional name.</summary>
        internal static string Endpoint(string serviceSettingName, string signingName, RegionEndpoint region)
        {
            var endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_" + serviceSettingName)
                ?? Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL")
                ?? $"https://{signingName}.{region.SystemName}.amazonaws.com";
            return endpoint.TrimEnd('/');
        }

        /// <summary>Sends a signed POST and returns the reply body; readHeaders, where given, sees the reply's headers.</summary>
        internal static async Task<string> PostAsync(Uri uri, string signingName, RegionEndpoint region, AWSCredentials credentials,
            string body, string contentType, IDictionary<string, string> headers, CancellationToken cancellationToken,
            Action<HttpResponseHeaders> readHeaders = null)
        {
            var keys = credentials.GetCredentials();
            var signedAt = DateTime.UtcNow;
            var signed = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                ["host"] = uri.Authority,
                ["x-amz-date"] = signedAt.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture)
            };
            foreach (var header in headers)
            {
                signed[header.Key.ToLowerInvariant()] = header.Value;
            }
            if (keys.UseToken)
            {
                signed["x-amz-security-token"] = keys.Token;
            }

            var signedHeaders = string.Join(";", signed.Keys);
            var canonicalRequest = string.Join("\n",
                "POST",
                uri.AbsolutePath,
                string.Empty,
                string.Concat(signed.Select(h => h.Key + ":" + h.Value.Trim() + "\n")),
                signedHeaders,
                Convert.ToHexString(AWS4Signer.ComputeHash(body)).ToLowerInvariant());
            var signature = AWS4Signer.ComputeSignature(keys.AccessKey, keys.SecretKey, region.SystemName, signedAt,
                signingName, signedHeaders, canonicalRequest);

            using var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = new StringContent(body)
            };
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
            foreach (var header in signed.Where(h => h.Key != "host"))
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            request.Headers.TryAddWithoutValidation("Authorization", signature.ForAuthorizationHeader);

            return await PhoneHost.AppWork(async () =>
            {
                using var response = await Http.SendAsync(request, cancellationToken);
                var reply = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    throw new AmazonServiceException(reply, null, response.StatusCode);
                }
                readHeaders?.Invoke(response.Headers);
                return reply;
            });
        }
    }
}
