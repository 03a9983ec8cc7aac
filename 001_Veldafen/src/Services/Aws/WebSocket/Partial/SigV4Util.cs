/*
 * Every part comes from one timestamp, so the scope date and X-Amz-Date agree; the signature over
 * the canonical request is appended last.
 */
using System;
using System.Globalization;
using Amazon.Runtime.Internal.Auth;

namespace Veldafen.Services.Aws.WebSocket.Partial
{
    /// <summary>
    /// Presigns the MQTT-over-WebSocket URL of the IoT endpoint with Signature Version 4, as the
    /// IoT device gateway takes it: the signature lives in the query string, and the session token
    /// is appended after signing.
    /// </summary>
    public static class SigV4Util
    {
        private const string ServiceName = "iotdevicegateway";
        private const string CanonicalUri = "/mqtt";

        public static string GetSignedUrl(SigV4Parameters sigV4Parameters)
        {
            var signedAt = DateTime.UtcNow;
            // Compact UTC form for X-Amz-Date; the scope uses only its date part.
            var amzDate = signedAt.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            var credentialScope = $"{signedAt:yyyyMMdd}/{sigV4Parameters.Region}/{ServiceName}/aws4_request";

            // Parameters stay in sorted order, as the canonical query must be; only the credential
            // is escaped, which turns its slashes into %2F.
            var canonicalQueryString = "X-Amz-Algorithm=AWS4-HMAC-SHA256"
                + "&X-Amz-Credential=" + Uri.EscapeDataString(sigV4Parameters.AccessKey + "/" + credentialScope)
                + "&X-Amz-Date=" + amzDate
                + "&X-Amz-SignedHeaders=host";
            // Method, path, query, the host header and the blank line ending the headers, the
            // signed-header list, then the hex SHA-256 of an empty payload.
            var canonicalRequest = "GET\n" + CanonicalUri + "\n" + canonicalQueryString + "\n"
                + "host:" + sigV4Parameters.Host + "\n\n"
                + "host\n"
                + Convert.ToHexString(AWS4Signer.ComputeHash(string.Empty)).ToLowerInvariant();

            var signature = AWS4Signer.ComputeSignature(sigV4Parameters.AccessKey, sigV4Parameters.SecretKey, sigV4Parameters.Region,
                signedAt, ServiceName, "host", canonicalRequest).Signature;

            var signedUrl = $"wss://{sigV4Parameters.Host}{CanonicalUri}?{canonicalQueryString}&X-Amz-Signature={signature}";

            // The session token stays outside the signed query, so adding it does not change the
            // signature.
            return string.IsNullOrEmpty(sigV4Parameters.SessionToken)
                ? signedUrl
                : signedUrl + "&X-Amz-Security-Token=" + Uri.EscapeDataString(sigV4Parameters.SessionToken);
        }
    }
}
