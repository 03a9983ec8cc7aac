// Stand-in for the vendor cloud: the small HTTP helpers its services share (read a JSON body, send
// a JSON reply, tell which AWS service a signed request is for).
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Cloud
{
    internal static class Http
    {
        /// <summary>The request body as JSON, or null when it is empty or not JSON.</summary>
        public static async Task<JToken> ReadJsonAsync(HttpContext context)
        {
            using var reader = new StreamReader(context.Request.Body);
            var body = await reader.ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(body) ? null : JToken.Parse(body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static Task ReplyAsync(HttpContext context, int status, JToken reply, string contentType = "application/json")
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            return context.Response.WriteAsync(reply.ToString(Formatting.None));
        }

        /// <summary>
        /// From the Signature Version 4 credential scope (Authorization header, or X-Amz-Credential
        /// of a presigned URL): the access key id and the signing service name, or nulls.
        /// </summary>
        public static (string AccessKeyId, string Service) Credential(HttpRequest request)
        {
            var scope = Regex.Match(request.Headers.Authorization.ToString() + " " + request.Query["X-Amz-Credential"],
                @"([^\s=,/]+)/\d{8}/[^/]+/([^/]+)/aws4_request");
            return scope.Success ? (scope.Groups[1].Value, scope.Groups[2].Value) : (null, null);
        }
    }
}
