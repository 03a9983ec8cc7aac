/*
 * Renames a site through a cloud Lambda call. Each public Execute overload stores the target site
 * in _site with its new name, then awaits the parameterless Execute inherited from CloudFunction.
 * The overrides supply what that call needs: SetupRequest builds the request from _site,
 * GetLambdaFunctionName names the rename function, and DeserializeAndStoreResponse parses the JSON
 * reply. Only the current-site overload writes the renamed copy back to ICurrentSiteRepo, and only
 * after the call returns without throwing.
 */
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Models.Sites.RenameSite;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Veldafen.Site.CurrentSite.Interfaces;
using Newtonsoft.Json;


namespace Veldafen.Site.Renamer
{
    public class SiteRenamer : CloudFunction, ISiteRenamer
    {
        #region --------------- private variables -------------
        
        /// <summary>
        /// Holds the site for the call in progress. Each Execute overload overwrites it before
        /// calling Execute(), and SetupRequest reads it, so it has to be set first.
        /// </summary>
        private Models.Sites.Site _site;
        
        private readonly ICurrentSiteRepo _currentSiteRepo;
        
        #endregion
        
        #region ----------------------- constructors -------------------------

        public SiteRenamer(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService,
            ICurrentSiteRepo currentSiteRepo) : base(amazonLambdaClient, awsCognitoService)
        {
            _currentSiteRepo = currentSiteRepo;
        }
        #endregion

        #region -------------------------- public methods -------------------

        // rename current site
        public async Task Execute(string newSiteName)
        {
            // A copy of the current site is renamed, so if the call throws the local name stays as
            // it was.
            _site = _currentSiteRepo.GetCurrentSite().Clone();
            _site.Name = newSiteName;
            await Execute();
            // This line is reached only when the awaited call completes, so a failed rename leaves
            // the repo's current site unchanged.
            await _currentSiteRepo.SetCurrentSiteTo(_site);
        }

        
        // rename specified site
        public async Task Execute(string newSiteName, Models.Sites.Site siteToRename)
        {
            // Unlike the overload above, this renames the caller's own object before the call and
            // does not update the current site repo.
            _site = siteToRename;
            _site.Name = newSiteName;
            await Execute();
        }
        
        #endregion

        #region -------------------------- private methods ------------------

        protected override object SetupRequest()
        {
            // Only the new name and the site Guid go into the request.
            return new RenameSiteLambdaRequest
            {
                NewSiteName = _site.Name,
                SiteGuid = _site.Guid
            };
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.RenameSiteLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            return JsonConvert.DeserializeObject<RenameSiteLambdaResponse>(responseStream);
        }

        #endregion

        #region ---------------------------- delegates ----------------------

        #endregion


    }
}
