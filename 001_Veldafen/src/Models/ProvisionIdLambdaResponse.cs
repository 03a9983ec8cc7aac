/*
 * Lambda reply carrying the result, the request it answers, and a Cognito identity id with its
 * credentials; those last two are public fields, not properties.
 */
using Veldafen.Services.Aws.Lambdas;
using System;
using Amazon.CognitoIdentity.Model;

namespace Veldafen.Models
{
    [Serializable]
    public class ProvisionIdLambdaResponse
        : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }

        public string CognitoId;
        public Credentials CognitoCredentials;
    }
}
