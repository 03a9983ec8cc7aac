using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Newtonsoft.Json;

namespace Veldafen.Site.Saver
{
    /// <summary>
    /// Class for handling the communication between the app and the lambda function to save the site.
    /// </summary>
    public class SiteSaver : CloudFunction, ISiteSaver
    {
        /// <summary>
        /// Holds the name between Execute and SetupRequest; each call overwrites it.
        /// </summary>
        private string _siteName;
        /// <summary>
        /// Initializes a new instance of the <see cref=" SiteSaver"/> class.
        /// </summary>
        /// <param name="amazonLambdaClient">The amazon lambda client.</param>
        /// <param name="awsCognitoService">The aws cognito service.</param>
        public SiteSaver(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService) : base(amazonLambdaClient, awsCognitoService)
        {
        }

        /// <summary>
        /// Executes with the specified site name.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <returns></returns>
        public async Task Execute(string siteName)
        {
            // Stored first because SetupRequest builds the create request from it.
            _siteName = siteName;
            await Execute();
        }
    
        protected override object SetupRequest()
        {
            return new CreateSiteLambdaRequest {SiteName = _siteName};
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.CreateSiteLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            // Nothing from the response is kept here, so Execute returns no result to its caller.
            return JsonConvert.DeserializeObject<CreateSiteLambdaResponse>(responseStream);
        }
    }
}
