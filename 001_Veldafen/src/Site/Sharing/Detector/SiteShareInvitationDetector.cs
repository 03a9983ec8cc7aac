/*
 * Checks whether the user has pending site share invitations and, if there are any, navigates to a
 * page for handling them. The new-dashboard setting decides between the new page and the old one.
 * When nothing is pending, it does nothing.
 */
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Services;
using Prism.Navigation;

namespace Veldafen.Site.Sharing.Detector
{
    public class SiteShareInvitationDetector : ISiteShareInvitationDetector
    {
        private readonly ISiteShareRepo _siteShareRepo;
        private readonly IAppSettings _appSettings;

        public SiteShareInvitationDetector(ISiteShareRepo siteShareRepo, IAppSettings appSettings)
        {
            _siteShareRepo = siteShareRepo;
            _appSettings = appSettings;
        }

        // when true - do not proceed with whatever user is doing, navigate to handle share site page
        public async Task NavToSiteShareHandlerPageIfAnyInvitations(INavigationService navigationService)
        {
            var hasInvitations = await IsActiveShareSiteInvitation();

            // Because && short-circuits, the dashboard setting is consulted only when invitations
            // exist.
            if (hasInvitations && _appSettings.IsNewDashboardEnabled())
            {                
                await Utilities.BasicNavigateTo("NewHandleSiteSharePage", navigationService);

            }
            else if (hasInvitations)
            {
                await Utilities.BasicNavigateTo("HandleSiteSharePage", navigationService);
            }
        }

        private async Task<bool> IsActiveShareSiteInvitation()
        {
            var siteShareInvitations = await _siteShareRepo.GetSiteShareInvitations();
            // With SiteShareRepo the list comes from its cache, so repeated checks reuse a single
            // load until ClearAppMemory runs.
            return siteShareInvitations.Count > 0;
        }
    }
}
