/*
 * Loads the site share invitations waiting for the user from a cloud function and returns them as
 * a list. The request carries no parameters. The response is parsed and then rebuilt into
 * SiteShareInvitation objects, which are held in a field until Execute returns them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Models.Sites.GetSiteShare;
using Veldafen.Models.Sites.Sharing;
using Veldafen.Models.Sites.Sharing.GetSiteShare;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Newtonsoft.Json;

namespace Veldafen.Site.Sharing.Loader
{
    /// <summary>
    /// Class for handling the communication between the app and the lambda function to load
    /// the site shared.
    /// </summary>
    public class SiteShareLoader : CloudFunction, ISiteShareLoader
    {
        private List<SiteShareInvitation> _siteShareInvitations;

        /// <summary>
        /// Initializes a new instance of the <see cref=" SiteShareLoader"/> class.
        /// </summary>
        /// <param name="amazonLambdaClient">The amazon lambda client.</param>
        /// <param name="awsCognitoService">The aws cognito service.</param>
        public SiteShareLoader(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService) : base(amazonLambdaClient, awsCognitoService)
        {
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through ISiteShareLoader. The
        /// bare Execute() call inside cannot bind to this member, so it resolves to the inherited
        /// CloudFunction method rather than recursing.
        /// </summary>
        async Task<List<SiteShareInvitation>> ISiteShareLoader.Execute()
        {
            await Execute();
            return _siteShareInvitations;
        }

        protected override object SetupRequest()
        {
            return new GetSiteShareLambdaRequest();
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.GetSiteShareInvitationsLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            var siteShareResponse = JsonConvert.DeserializeObject<GetSiteShareLambdaResponse>(responseStream);
            StoreSiteInvitations(siteShareResponse);
            return siteShareResponse;
        }

        /// <summary>
        /// Builds a new list on every call and replaces the field, so results from earlier runs are
        /// not kept. Each copy carries only the site Guid, the site Name and InviterEmail. An empty
        /// SiteShareInvitationList gives an empty list, and a null list makes the foreach throw.
        /// </summary>
        private void StoreSiteInvitations(GetSiteShareLambdaResponse getSiteShareResponse)
        {
            var siteShareInvitations = new List<SiteShareInvitation>();

            foreach (var siteShareInvitation in getSiteShareResponse.SiteShareInvitationList)
            {
                var tempSiteShareInvitation = new SiteShareInvitation
                {
                    Site = new Models.Sites.Site
                    {
                        Guid = siteShareInvitation.Site.Guid,
                        Name = siteShareInvitation.Site.Name,
                    },
                    InviterEmail = siteShareInvitation.InviterEmail
                };
                siteShareInvitations.Add(tempSiteShareInvitation);
            }

            _siteShareInvitations = siteShareInvitations;
        }
    }
}
