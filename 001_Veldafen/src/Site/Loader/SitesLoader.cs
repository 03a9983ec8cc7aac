/*
 * Fetches the user's sites from a cloud function and returns them as a string-to-string
 * dictionary. The overrides give CloudFunction an empty GetSitesLambdaRequest, the sites function
 * name and a JSON parser. The parsed response is kept in a field so that Execute can return its
 * Sites map once the base call has finished.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Newtonsoft.Json;

namespace Veldafen.Site.Loader
{
    /// <summary>
    /// Class for handling the communication between the app and the lambda function to load the site.
    /// </summary>
    public class SitesLoader : CloudFunction , ISitesLoader
    {
        private GetSitesLambdaResponse _getSitesResponse;
        public SitesLoader(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService) 
            : base(amazonLambdaClient, awsCognitoService)
        {
        }

        /// <summary>
        /// Declared with new, so this hides the inherited Execute rather than overriding it. A
        /// caller holding the object typed as CloudFunction runs the base method and gets no
        /// dictionary.
        /// </summary>
        new public async Task<Dictionary<string, string>> Execute()
        {
            await base.Execute();
            return _getSitesResponse.Sites;
        }

        protected override object SetupRequest()
        {
            return new GetSitesLambdaRequest();
        }

        protected override string GetLambdaFunctionName() 
        {
            return AwsConstants.GetSitesLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            _getSitesResponse = JsonConvert.DeserializeObject<GetSitesLambdaResponse>(responseStream);
            return _getSitesResponse;
        }
    }
}
