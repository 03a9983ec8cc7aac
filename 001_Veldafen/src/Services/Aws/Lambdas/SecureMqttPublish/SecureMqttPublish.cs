using System.Threading;
using System.Threading.Tasks;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Constants;
using Veldafen.Site.CurrentSite.Interfaces;
using Newtonsoft.Json;

namespace Veldafen.Services.Aws.Lambdas.SecureMqttPublish
{
    /// <summary>
    /// Hands a message for one controller of the current site to the cloud function that
    /// publishes it on that controller's MQTT topic.
    /// </summary>
    public class SecureMqttPublish : CloudFunction, ISecureMqttPublish
    {
        private readonly ICurrentSiteRepo _currentSiteRepo;

        /// <summary>
        /// One publish at a time: this instance is shared, and CloudFunction keeps each call's
        /// request in fields.
        /// </summary>
        private readonly SemaphoreSlim _publishGate = new SemaphoreSlim(1, 1);
        private SecureMqttPublishLambdaRequest _publishRequest;

        public SecureMqttPublish(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService, ICurrentSiteRepo currentSiteRepo)
            : base(amazonLambdaClient, awsCognitoService)
        {
            _currentSiteRepo = currentSiteRepo;
        }

        public async Task PublishToController(string controllerSerialNumber, string message)
        {
            await _publishGate.WaitAsync();
            try
            {
                _publishRequest = new SecureMqttPublishLambdaRequest
                {
                    ControllerSerialNumber = controllerSerialNumber,
                    Message = message,
                    CurrentSiteGuid = _currentSiteRepo.GetCurrentSite().Guid
                };

                await Execute();
            }
            finally
            {
                _publishGate.Release();
            }
        }

        protected override object SetupRequest()
        {
            return _publishRequest;
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.SecureMqttPublishLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            return JsonConvert.DeserializeObject<SecureMqttPublishLambdaResponse>(responseStream);
        }
    }
}
