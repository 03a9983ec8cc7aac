using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Models.Sites.Sharing;
using Veldafen.Models.Sites.Sharing.HandleSiteShare;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Newtonsoft.Json;

namespace Veldafen.Site.Sharing.Handler
{
    /// <summary>
    /// Class for handling the communication between the app and the lambda function to accept or decline
    /// the site share request.
    /// </summary>
    public class SiteShareInvitationHandler : CloudFunction, ISiteShareInvitationHandler
    {
        private SiteShareInvitation _siteShare;
        private InvitationActionType _action;

        /// <summary>
        /// Initializes a new instance of the <see cref=" SiteShareInvitationHandler"/> class.
        /// </summary>
        /// <param name="amazonLambdaClient">The amazon lambda client.</param>
        /// <param name="awsCognitoService">The aws cognito service.</param>
        public SiteShareInvitationHandler(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService) : base(amazonLambdaClient, awsCognitoService)
        {
        }

        /// <summary>
        /// Executes with the specified site share.
        /// </summary>
        /// <param name="siteShare">The site share.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public async Task Execute(SiteShareInvitation siteShare, InvitationActionType action)
        {
            // SetupRequest reads both fields, so they are set before the base Execute.
            _siteShare = siteShare;
            _action = action;
            await Execute();
        }
        
        protected override object SetupRequest()
        {
            // Always sends a single-entry list, so each call handles exactly one invitation and
            // one action.
            return new HandleSiteShareLambdaRequest
            {
                SiteShareInvitationList = new List<SiteShareInvitationAction>
                {
                    new SiteShareInvitationAction
                    {
                        // Only the site Name and Guid go with the action; the inviter email is not
                        // sent. _siteShare.Site must not be null.
                        Site = new Models.Sites.Site
                        {
                            Name = _siteShare.Site.Name,
                            Guid = _siteShare.Site.Guid,
                        },
                        InvitationAction = _action
                    }
                },
            };
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.HandleSiteShareInvitationLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            // The response is returned to the base but not kept, so Execute gives the caller
            // nothing back.
            return JsonConvert.DeserializeObject<HandleSiteShareLambdaResponse>(responseStream);
        }
    }
}
