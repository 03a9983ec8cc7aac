/*
 * Builds an AWS Lambda client for the given credentials.
 */
using Amazon.Lambda;
using Amazon.Runtime;

namespace Veldafen.Services.Aws.Lambdas
{
    public interface IAmazonLambdaClientFactory
    {
        IAmazonLambda Create(AWSCredentials credentials);
    }
}
