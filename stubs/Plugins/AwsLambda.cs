// Stand-in for AWSSDK.Lambda (Amazon.Lambda, Amazon.Lambda.Model): a synchronous invoke, sent as the
// real service's REST call.
// Wire form: POST {endpoint}/2015-03-31/functions/{FunctionName}/invocations
//   headers: X-Amz-Invocation-Type: RequestResponse, Content-Type: application/json, and the
//            Signature Version 4 headers for signing name "lambda" (see AwsHttp.cs)
//   body:    InvokeRequest.Payload as it is (the function's JSON input)
//   reply:   2xx with the function's JSON output as the body, which becomes InvokeResponse.Payload,
//            and for a function that failed the X-Amz-Function-Error header, which becomes
//            InvokeResponse.FunctionError; any other status throws AmazonServiceException.
// Endpoint: AWS_ENDPOINT_URL_LAMBDA, else AWS_ENDPOINT_URL, else https://lambda.<region>.amazonaws.com.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Lambda.Model;
using Amazon.Runtime;
using Stubs;

namespace Amazon.Lambda
{
    /// <summary>Invokes Lambda functions.</summary>
    public interface IAmazonLambda : IDisposable
    {
        Task<InvokeResponse> InvokeAsync(InvokeRequest request, CancellationToken cancellationToken = default);
    }

    /// <summary>How a function is invoked; only the synchronous form is used.</summary>
    public class InvocationType : ConstantClass
    {
        public static readonly InvocationType RequestResponse = new InvocationType("RequestResponse");

        public InvocationType(string value) : base(value)
        {
        }
    }

    /// <summary>A Lambda client bound to one set of credentials and one region.</summary>
    public class AmazonLambdaClient : IAmazonLambda
    {
        private readonly AWSCredentials _credentials;
        private readonly RegionEndpoint _region;

        public AmazonLambdaClient(AWSCredentials credentials, RegionEndpoint region)
        {
            _credentials = credentials;
            _region = region;
        }

        public AmazonLambdaClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : this(new BasicAWSCredentials(awsAccessKeyId, awsSecretAccessKey), region)
        {
        }

        public async Task<InvokeResponse> InvokeAsync(InvokeRequest request, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(AwsHttp.Endpoint("LAMBDA", "lambda", _region)
                + "/2015-03-31/functions/" + Uri.EscapeDataString(request.FunctionName) + "/invocations");
            var headers = new Dictionary<string, string>
            {
                ["X-Amz-Invocation-Type"] = (request.InvocationType ?? InvocationType.RequestResponse).Value
            };
            string functionError = null;
            var reply = await AwsHttp.PostAsync(uri, "lambda", _region, _credentials, request.Payload ?? string.Empty,
                "application/json", headers, cancellationToken,
                replyHeaders => functionError = replyHeaders.TryGetValues("X-Amz-Function-Error", out var values) ? values.First() : null);
            return new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes(reply)), FunctionError = functionError };
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.Lambda.Model
{
    public class InvokeRequest
    {
        public string FunctionName { get; set; }

        public InvocationType InvocationType { get; set; }

        /// <summary>The function's JSON input.</summary>
        public string Payload { get; set; }
    }

    public class InvokeResponse
    {
        /// <summary>The function's JSON output.</summary>
        public MemoryStream Payload { get; set; }

        /// <summary>Set where the function failed ("Unhandled"): Payload then holds the error.</summary>
        public string FunctionError { get; set; }
    }
}
