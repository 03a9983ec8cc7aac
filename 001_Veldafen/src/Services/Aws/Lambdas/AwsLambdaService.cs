/*
 * Runs two fixed Lambda calls with the signed-in user's Cognito credentials: one asks that an auth
 * code be sent to a controller, and the other verifies a code and adds the controller to a site.
 * Each public method performs the same three steps in order: build and store the InvokeRequest,
 * fetch and store credentials, then invoke and inspect the result. The steps pass data through
 * instance fields rather than parameters, so the execute step depends on the two earlier steps
 * having run for the same call.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Veldafen.Models;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Constants;
using Newtonsoft.Json;

namespace Veldafen.Services.Aws.Lambdas
{
    public class AwsLambdaService : IAwsLambdaService
    {
        private readonly IAmazonLambdaClientWrapper _amazonLambdaClient;
        private readonly IAwsCognitoService _awsCognitoService;
        /// <summary>
        /// Set by the setup methods and read by the execute methods; each public call replaces it.
        /// </summary>
        private InvokeRequest _request;
        /// <summary>
        /// Filled from Cognito before each invoke; null until the first call fetches it.
        /// </summary>
        private Credentials _awsAppUserCredentials = null;

        public AwsLambdaService(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService)
        {
            _amazonLambdaClient = amazonLambdaClient;
            _awsCognitoService = awsCognitoService;
        }

        public async Task SendAuthCodeToControllerAsync(string serialNumber)
        {
            SetupSendAuthControllerRequest(serialNumber);
            await GetUsersCloudCredentials();
            await ExecuteSendAuthCodeToControllerRequest();
        }
        
        public async Task VerifyAuthCodeAndAddControllerAsync(string authCode, string controllerSerialNumber, string siteGuid)
        {
            SetupVerifyAuthCodeAndAddControllerRequest(authCode, controllerSerialNumber, siteGuid);
            await GetUsersCloudCredentials();
            await ExecuteVerifyAuthCodeAndAddControllerRequest();
        }

        private async Task GetUsersCloudCredentials()
        {
            _awsAppUserCredentials = await _awsCognitoService.GetAwsUserCredentialsAsync();
        }

        #region SendAuthCodeToController

        private void SetupSendAuthControllerRequest(string serialNumber)
        {
            var sendAuthCodeToControllerLambdaRequest = new SendAuthCodeToControllerLambdaRequest
            {
                SerialNumber = serialNumber
            };

            var serializedRequest = JsonConvert.SerializeObject(sendAuthCodeToControllerLambdaRequest);

            // RequestResponse makes the invoke synchronous, so the response payload carries the
            // function's JSON result for the execute step.
            _request = new InvokeRequest
            {
                FunctionName = AwsConstants.SendAuthCodeToControllerLambdaFunctionName,
                InvocationType = InvocationType.RequestResponse,
                Payload = serializedRequest
            };
        }
        
        private async Task ExecuteSendAuthCodeToControllerRequest()
        {
            var response = await _amazonLambdaClient.InvokeAsyncWithUserCredentials(_request, _awsAppUserCredentials);
            // The payload stream is read to its end as one JSON string and mapped onto the
            // response type.
            var streamReader = new StreamReader(response.Payload);
            var sendAuthCodeToControllerLambdaResponse = JsonConvert.DeserializeObject<SendAuthCodeToControllerLambdaResponse>(streamReader.ReadToEnd());

            // A LambdaResult with Succeeded false becomes an ApplicationException carrying the
            // function's own message; the response's FunctionError is not consulted here.
            if (!sendAuthCodeToControllerLambdaResponse.LambdaResult.Succeeded)
            {
                throw new ApplicationException(sendAuthCodeToControllerLambdaResponse.LambdaResult.Message);
            }
        }
        
        #endregion

        #region VerifyAuthCodeAndAddController
        
        /// <summary>
        /// Packs the three values into the request model; CurrentSiteGuid receives the siteGuid
        /// argument.
        /// </summary>
        private void SetupVerifyAuthCodeAndAddControllerRequest(string authCode, string controllerSerialNumber, string currentSiteGuid)
        {
            var verifyAuthCodeAndAddControllerLambdaRequest = new VerifyAuthCodeAndAddControllerLambdaRequest
            {
                AuthCode = authCode,
                ControllerSerialNumber = controllerSerialNumber,
                CurrentSiteGuid = currentSiteGuid
            };
        
            var serializedRequest = JsonConvert.SerializeObject(verifyAuthCodeAndAddControllerLambdaRequest);
        
            _request = new InvokeRequest
            {
                FunctionName = AwsConstants.VerifyAuthCodeAndAddControllerLambdaFunctionName,
                InvocationType = InvocationType.RequestResponse,
                Payload = serializedRequest
            };
        }
        
        private async Task ExecuteVerifyAuthCodeAndAddControllerRequest()
        {
            // Uses the request and credentials stored by the two earlier steps of
            // VerifyAuthCodeAndAddControllerAsync.
            var response = await _amazonLambdaClient.InvokeAsyncWithUserCredentials(_request, _awsAppUserCredentials);
            var streamReader = new StreamReader(response.Payload);
            var verifyAuthCodeAndAddControllerLambdaResponse = JsonConvert.DeserializeObject<VerifyAuthCodeAndAddControllerLambdaResponse>(streamReader.ReadToEnd());

            if (!verifyAuthCodeAndAddControllerLambdaResponse.LambdaResult.Succeeded)
            {
                throw new ApplicationException(verifyAuthCodeAndAddControllerLambdaResponse.LambdaResult.Message);
            }
        }
        
        #endregion
    }
}
