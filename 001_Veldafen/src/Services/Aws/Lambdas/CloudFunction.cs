/*
 * Base class for a single Lambda call made with the user's Cognito credentials. Execute serializes
 * the subclass's request object, fetches credentials, invokes the named function synchronously and
 * checks the reply. Subclasses supply the request object, the function name and the
 * deserialization of the payload, and keep whatever parsed response they need. The three private
 * fields carry state between these steps, so they hold valid values only during and after one
 * Execute run.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Constants;
using Newtonsoft.Json;

namespace Veldafen.Services.Aws.Lambdas
{
    public abstract class CloudFunction
    {
        private readonly IAmazonLambdaClientWrapper _awsLambda;
        private readonly IAwsCognitoService _awsCognito;

        /// <summary>
        /// Set by SendRequest and read by HandleResponse.
        /// </summary>
        private InvokeResponse _response;
        private InvokeRequest _request;
        private Credentials _userCredentials;

        protected CloudFunction(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService)
        {
            _awsLambda = amazonLambdaClient;
            _awsCognito = awsCognitoService;
        }

        public async Task Execute()
        {
            SerializeRequest();
            await GetUsersCloudCredentials();
            await SendRequest();
            HandleResponse();
        }
        
        private void SerializeRequest()
        {
            var rawRequest       = SetupRequest();
            var serializedRequest = JsonConvert.SerializeObject(rawRequest);

            _request = new InvokeRequest
            {
                FunctionName   = GetLambdaFunctionName(),
                InvocationType = InvocationType.RequestResponse,
                Payload        = serializedRequest,
            };
        }

        private async Task GetUsersCloudCredentials()
        {
            _userCredentials = await _awsCognito.GetAwsUserCredentialsAsync();
        }

        private async Task SendRequest()
        {
            // Missing credentials stop the call with an ApplicationException before any invoke is
            // attempted.
            if (_userCredentials != null)
            {
                var response = await _awsLambda.InvokeAsyncWithUserCredentials(_request, _userCredentials);
                _response     = response;
            }
            else
            {
                throw new ApplicationException("User credentials are not valid.");
            }
        }

        private void HandleResponse()
        {
            // A FunctionError reported by Lambda is checked first, before the payload is parsed at
            // all.
            if (!string.IsNullOrEmpty(_response.FunctionError))
            {
                throw new ApplicationException($"Lambda function failed: {_response.FunctionError}");
            }

            var streamReader = new StreamReader(_response.Payload);
            var responseToBeSavedByTheImplementingClass = DeserializeAndStoreResponse(streamReader.ReadToEnd());

            // Past a function error, only an explicit Succeeded == false throws; a null response or missing LambdaResult
            // is treated as success.
            if (responseToBeSavedByTheImplementingClass?.LambdaResult?.Succeeded == false)
            {
                throw new ApplicationException(responseToBeSavedByTheImplementingClass.LambdaResult?.Message);
            }
        }

        protected abstract object SetupRequest();
        protected abstract string GetLambdaFunctionName();
        /// <summary>
        /// Receives the whole payload as a JSON string; the return value is used only for the
        /// success check, so storing the parsed result is the implementer's job.
        /// </summary>
        protected abstract ILambdaResponse DeserializeAndStoreResponse(string responseStream);
    }
}
