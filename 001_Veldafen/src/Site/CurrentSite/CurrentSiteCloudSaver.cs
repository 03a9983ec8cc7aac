/*
 * Sends a chosen current-site identifier to a cloud Lambda function by way of the CloudFunction
 * base class. Execute(string) keeps the identifier in a field, then awaits the base Execute; the
 * overrides supply the request object, the function name and the JSON reply parser.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Veldafen.Site.CurrentSite.Interfaces;
using Newtonsoft.Json;

namespace Veldafen.Site.CurrentSite
{
    public class CurrentSiteCloudSaver : CloudFunction, ICurrentSiteCloudSaver
    {
        /// <summary>
        /// Set by Execute(string) and read by SetupRequest.
        /// </summary>
        private string _currentSiteGuid;

        public CurrentSiteCloudSaver(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService) : base(amazonLambdaClient, awsCognitoService)
        {
        }

        public async Task Execute(string currentSiteGuid)
        {
            // Assigned before awaiting the base Execute so the request built from this field
            // carries the new guid.
            _currentSiteGuid = currentSiteGuid;
            await Execute();
        }

        protected override object SetupRequest()
        {
            return new SetCurrentSiteLambdaRequest
            {
                SiteGuid = _currentSiteGuid
            };
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.SetCurrentSiteLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            // Only parses the reply JSON into SetCurrentSiteLambdaResponse; nothing is stored
            // here.
            return JsonConvert.DeserializeObject<SetCurrentSiteLambdaResponse>(responseStream);
        }
    }
}
