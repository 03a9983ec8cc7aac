/*
 * Deletes a site through a cloud function and then clears the locally stored current site. Delete
 * records the target site before running the inherited Execute. The three overrides supply the
 * CloudFunction base with the request body holding the site guid, the function name, and the JSON
 * response type.
 */
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Models.Sites.DeleteSite;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Veldafen.Site.CurrentSite.Interfaces;
using Newtonsoft.Json;

namespace Veldafen.Site.Deleter
{
    public class SiteDeleter : CloudFunction, ISiteDeleter
    {
        private Models.Sites.Site _site;
        private readonly ICurrentSiteRepo _currentSiteRepo;

        public SiteDeleter(IAmazonLambdaClientWrapper amazonLambdaClient,
                           IAwsCognitoService awsCognitoService,
                           ICurrentSiteRepo currentSiteRepo)
                : base(amazonLambdaClient, awsCognitoService)
        {
            _currentSiteRepo = currentSiteRepo;
        }

        public async Task Delete(Models.Sites.Site selectedSite)
        {
            // SetupRequest reads _site.Guid, so the field is assigned before Execute runs.
            _site = selectedSite;
            await Execute();
            // This clears the current site even when the deleted site was not the selected one. It
            // only runs once Execute completes without throwing.
            _currentSiteRepo.ClearCurrentSite();
        }

        protected override object SetupRequest()
        {
            return new DeleteSiteLambdaRequest
            {
                SiteGuid = _site.Guid
            };
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.DeleteSiteLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            return JsonConvert.DeserializeObject<DeleteSiteLambdaResponse>(responseStream);
        }
    }
}
