/*
 * Invokes AWS Lambda functions with either the app's developer credentials or a user's Cognito
 * credentials; both calls accept an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;
using Amazon.Lambda.Model;

namespace Veldafen.Services.Aws.Lambdas
{
    public interface IAmazonLambdaClientWrapper
    {
        Task<InvokeResponse> InvokeAsyncWithDeveloperCredentials(InvokeRequest request, CancellationToken cancellationToken = default);
        Task<InvokeResponse> InvokeAsyncWithUserCredentials(InvokeRequest request, Credentials userCredentials, CancellationToken cancellationToken = default);
    }
}
