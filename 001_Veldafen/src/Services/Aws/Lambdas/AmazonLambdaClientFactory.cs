/*
 * Builds an Amazon Lambda client from the given credentials, bound to the region endpoint held in
 * AwsConstants.
 */
using Amazon.Lambda;
using Amazon.Runtime;
using Veldafen.Services.Constants;

namespace Veldafen.Services.Aws.Lambdas
{
    public class AmazonLambdaClientFactory : IAmazonLambdaClientFactory
    {
        public IAmazonLambda Create( AWSCredentials credentials ) => new AmazonLambdaClient( credentials, AwsConstants.AwsRegionEndpoint );
    }
}
