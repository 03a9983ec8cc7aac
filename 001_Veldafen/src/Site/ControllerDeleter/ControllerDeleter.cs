/*
 * Removes a controller from the current cloud site by means of a Lambda call built on
 * CloudFunction. Execute(string) stores the current site's Guid and the serial number in fields,
 * then awaits the base Execute(). The overrides supply the request object, the Lambda function
 * name and the parsing of the JSON response.
 */
using System.Threading.Tasks;
using Veldafen.Models.Sites.DeleteControllerFromSite;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Veldafen.Site.CurrentSite.Interfaces;
using Newtonsoft.Json;

namespace Veldafen.Site.ControllerDeleter
{
    public class ControllerDeleter : CloudFunction, IControllerDeleter
    {
        /// <summary>
        /// SetupRequest reads these fields, so Execute(string) must set them before the base
        /// Execute() runs.
        /// </summary>
        private string _siteGuid;
        private string _controllerSerialNumber;

        private readonly ICurrentSiteRepo _currentSiteRepo;

        public ControllerDeleter(IAmazonLambdaClientWrapper amazonLambdaClient,
            IAwsCognitoService awsCognitoService, ICurrentSiteRepo currentSiteRepo) : base(amazonLambdaClient, awsCognitoService)
        {
            _currentSiteRepo = currentSiteRepo;
        }

        public async Task Execute(string controllerSerialNumber)
        {
            // The site is looked up at call time, so the deletion targets whichever site is
            // current at that moment.
            _siteGuid = _currentSiteRepo.GetCurrentSite().Guid;
            _controllerSerialNumber = controllerSerialNumber;

            await Execute();
        }

        protected override object SetupRequest()
        {
            return new DeleteControllerFromSiteLambdaRequest
            {
                CurrentSiteGuid = _siteGuid,
                ControllerSerialNumber = _controllerSerialNumber,
            };
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.DeleteControllerFromSiteLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            // The response JSON is parsed into DeleteControllerFromSiteLambdaResponse and returned
            // as an ILambdaResponse.
            return JsonConvert.DeserializeObject<DeleteControllerFromSiteLambdaResponse>(responseStream);
        }
    }
}
