// Stand-in for Amazon S3: the firmware bucket veldafen-firmware-prod, read by anyone. Its objects are
// the files of a folder (by default the "firmware" folder beside the program, see Cloud.csproj),
// each key a file name. Requests come in both styles the SDK and the controllers send:
//   virtual-host: Host veldafen-firmware-prod.s3.amazonaws.com, GET /?list-type=2 or GET /<key>
//   path-style (AWS_ENDPOINT_URL_S3=https://127.0.0.1): GET /veldafen-firmware-prod?list-type=2 or GET /veldafen-firmware-prod/<key>
// ListObjectsV2 answers S3's XML, max-keys (default 1000) keys a page in key order, with a
// continuation token; GET of a key answers the file's bytes. Anything else gets S3's XML error.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace Stubs.Cloud
{
    /// <summary>The bucket; Folder holds its objects.</summary>
    public class S3Bucket
    {
        public const string BucketName = "veldafen-firmware-prod";
        private const string VirtualHostSuffix = ".s3.amazonaws.com";
        private static readonly XNamespace Ns = "http://s3.amazonaws.com/doc/2006-03-01/";
        private readonly Action<string> _print;

        public S3Bucket(Action<string> print)
        {
            _print = print;
        }

        public string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "firmware");

        public Task HandleAsync(HttpContext context)
        {
            string host = context.Request.Host.Host;
            string path = context.Request.Path.Value?.TrimStart('/') ?? string.Empty;
            string bucket;
            string key;
            if (host.EndsWith(VirtualHostSuffix, StringComparison.OrdinalIgnoreCase))
            {
                bucket = host.Substring(0, host.Length - VirtualHostSuffix.Length);
                key = path;
            }
            else
            {
                string[] parts = path.Split('/', 2);
                bucket = parts[0];
                key = parts.Length > 1 ? parts[1] : string.Empty;
            }

            if (bucket != BucketName)
            {
                return ErrorAsync(context, 404, "NoSuchBucket", "The specified bucket does not exist.");
            }
            // Only GET is served, so a HEAD of an object, which S3 answers with the object's
            // headers, gets 405 here.
            if (context.Request.Method != "GET")
            {
                return ErrorAsync(context, 405, "MethodNotAllowed", "The specified method is not allowed against this resource.");
            }
            if (key.Length > 0)
            {
                return GetObjectAsync(context, key);
            }
            // A bucket GET without list-type=2, which S3 answers as a version 1 listing, gets 501
            // here.
            if (context.Request.Query["list-type"] == "2")
            {
                return ListObjectsV2Async(context);
            }
            return ErrorAsync(context, 501, "NotImplemented", "Only ListObjectsV2 is served.");
        }

        private async Task ListObjectsV2Async(HttpContext context)
        {
            string maxKeysText = context.Request.Query["max-keys"];
            int maxKeys = 1000;
            // A max-keys above 1000 is taken as given here, whereas S3 returns at most 1000 keys a
            // page.
            if (maxKeysText != null && (!int.TryParse(maxKeysText, out maxKeys) || maxKeys < 0))
            {
                await ErrorAsync(context, 400, "InvalidArgument", "Provided max-keys not an integer or within integer range.");
                return;
            }

            string token = context.Request.Query["continuation-token"];
            string after = string.Empty;
            if (token != null)
            {
                try
                {
                    after = Encoding.UTF8.GetString(Convert.FromBase64String(token));
                }
                catch (FormatException)
                {
                    await ErrorAsync(context, 400, "InvalidArgument", "The continuation token provided is incorrect.");
                    return;
                }
            }

            // The prefix, delimiter and start-after parameters are ignored here, while S3 applies
            // each of them to the listing.
            FileInfo[] files = new DirectoryInfo(Folder).GetFiles()
                .Where(f => string.CompareOrdinal(f.Name, after) > 0)
                .OrderBy(f => f.Name, StringComparer.Ordinal)
                .ToArray();
            FileInfo[] page = files.Take(maxKeys).ToArray();
            bool truncated = page.Length > 0 && files.Length > page.Length;

            var result = new XElement(Ns + "ListBucketResult",
                new XElement(Ns + "Name", BucketName),
                new XElement(Ns + "Prefix"),
                new XElement(Ns + "KeyCount", page.Length),
                new XElement(Ns + "MaxKeys", maxKeys),
                new XElement(Ns + "IsTruncated", truncated ? "true" : "false"),
                token == null ? null : new XElement(Ns + "ContinuationToken", token),
                page.Select(f => new XElement(Ns + "Contents",
                    new XElement(Ns + "Key", f.Name),
                    new XElement(Ns + "LastModified", f.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")),
                    new XElement(Ns + "ETag", ETag(File.ReadAllBytes(f.FullName))),
                    new XElement(Ns + "Size", f.Length),
                    new XElement(Ns + "StorageClass", "STANDARD"))),
                truncated ? new XElement(Ns + "NextContinuationToken", Convert.ToBase64String(Encoding.UTF8.GetBytes(page.Last().Name))) : null);
            _print($"s3: listed {page.Length} keys of {BucketName}{(truncated ? " (more follow)" : string.Empty)}");
            await ReplyXmlAsync(context, 200, result);
        }

        private async Task GetObjectAsync(HttpContext context, string key)
        {
            string file = Path.Combine(Folder, key);
            // A key holding a slash is refused here, while S3 keys may contain slashes.
            if (key.Contains('/') || !File.Exists(file))
            {
                _print($"s3: no key {key}");
                await ErrorAsync(context, 404, "NoSuchKey", "The specified key does not exist.", key);
                return;
            }

            byte[] bytes = await File.ReadAllBytesAsync(file);
            _print($"s3: sent {key} ({bytes.Length} bytes)");
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength = bytes.Length;
            context.Response.Headers.ETag = ETag(bytes);
            context.Response.Headers.LastModified = File.GetLastWriteTimeUtc(file).ToString("R");
            // A Range header is ignored and the whole file is sent with 200, whereas S3 answers a
            // range request with 206 and only the bytes asked for.
            await context.Response.Body.WriteAsync(bytes);
        }

        private static string ETag(byte[] bytes) => "\"" + Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant() + "\"";

        private static Task ErrorAsync(HttpContext context, int status, string code, string message, string key = null)
        {
            return ReplyXmlAsync(context, status, new XElement("Error",
                new XElement("Code", code),
                new XElement("Message", message),
                key == null ? null : new XElement("Key", key),
                new XElement("RequestId", Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant())));
        }

        private static Task ReplyXmlAsync(HttpContext context, int status, XElement body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/xml";
            return context.Response.WriteAsync("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + body.ToString(SaveOptions.DisableFormatting));
        }
    }
}
