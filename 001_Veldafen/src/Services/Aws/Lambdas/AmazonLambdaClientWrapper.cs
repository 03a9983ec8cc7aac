/*
 * Invokes AWS Lambda functions through one of two credential sources. One is a client built inline
 * from a fixed key pair and the region constant. The other is a client obtained from the injected
 * factory for a given set of Cognito user credentials. Both paths pass the request and
 * cancellation token straight to InvokeAsync and return its response unchanged.
 */
using System;
using Amazon.CognitoIdentity.Model;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using System.Threading;
using System.Threading.Tasks;
using Veldafen.Services.Constants;

namespace Veldafen.Services.Aws.Lambdas
{
    public class AmazonLambdaClientWrapper : IAmazonLambdaClientWrapper
    {
        private readonly IAmazonLambdaClientFactory _amazonLambdaClientFactory;

        public AmazonLambdaClientWrapper(IAmazonLambdaClientFactory amazonLambdaClientFactory)
        {
            _amazonLambdaClientFactory = amazonLambdaClientFactory;
        }

        /// <summary>
        /// A new client is created for every call and disposed by the using block once the awaited
        /// invoke has finished.
        /// </summary>
        public async Task<InvokeResponse> InvokeAsyncWithDeveloperCredentials(InvokeRequest request, CancellationToken cancellationToken = new CancellationToken())
        {
            // Use developer credentials because Cognito assumes a build in iam role as 'unautheticated'.
            using (var lambdaClientWithDeveloperCredentials = new AmazonLambdaClient("YOUR_AWS_ACCESS_KEY_ID", "YOUR_AWS_SECRET_ACCESS_KEY", AwsConstants.AwsRegionEndpoint))
            {
                return await lambdaClientWithDeveloperCredentials.InvokeAsync(request, cancellationToken);
            }
        }

        public async Task<InvokeResponse> InvokeAsyncWithUserCredentials(InvokeRequest request, Credentials userCredentials, CancellationToken cancellationToken = new CancellationToken())
        {
            return await _amazonLambdaClientFactory.Create(userCredentials).InvokeAsync(request, cancellationToken);
        }
    }
}
