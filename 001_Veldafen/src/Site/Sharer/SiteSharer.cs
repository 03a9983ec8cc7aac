/*
 * Shares a site with one invitee through a cloud Lambda call. Each public Execute overload records
 * the site and the invitee email in fields, then awaits the parameterless Execute inherited from
 * CloudFunction. The overrides build the request from those fields, name the share function and
 * parse the JSON reply into ShareSiteLambdaResponse. The site is only read; it is never changed or
 * written back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Models.Sites.ShareSite;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Veldafen.Site.CurrentSite.Interfaces;
using Newtonsoft.Json;


namespace Veldafen.Site.Sharer
{
    public class SiteSharer : CloudFunction, ISiteSharer
    {
        #region --------------- private variables -------------
        
        /// <summary>
        /// Every Execute overload sets both fields before the inherited call, and SetupRequest
        /// reads them.
        /// </summary>
        private Models.Sites.Site _siteToShare;
        
        private string _inviteeEmail;

        private readonly ICurrentSiteRepo _currentSiteRepo;

        #endregion
        
        #region ----------------------- constructors -------------------------

        public SiteSharer(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService, ICurrentSiteRepo currentSiteRepo)
            : base(amazonLambdaClient, awsCognitoService)
        {
            _currentSiteRepo = currentSiteRepo;
        }
        #endregion

        #region -------------------------- public methods -------------------

        // share current site
        public async Task Execute(string inviteeEmail)
        {
            // The current site object is used as is, without a clone, because sharing only reads
            // its Name and Guid.
            _siteToShare = _currentSiteRepo.GetCurrentSite();
            _inviteeEmail = inviteeEmail;
            await Execute();
        }


        // share specified site
        public async Task Execute(string inviteeEmail, Models.Sites.Site siteToShare)
        {
            _siteToShare = siteToShare;
            _inviteeEmail = inviteeEmail;
            await Execute();
        }
        
        #endregion

        #region -------------------------- private methods ------------------

        protected override object SetupRequest()
        {
            return new ShareSiteLambdaRequest
            {
                SiteInfo = new Models.Sites.Site()
                {
                    Name = _siteToShare.Name,
                    Guid = _siteToShare.Guid
                },

                InviteeEmailList = new List<string>()
                {
                    _inviteeEmail
                }

            };
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.ShareSiteLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            return JsonConvert.DeserializeObject<ShareSiteLambdaResponse>(responseStream);
        }

        #endregion

        #region ---------------------------- delegates ----------------------

        #endregion


    }
}
