/*
 * Accepts the first pending site-share invitation and then leaves the share prompt. PerformAction
 * reads the invitation list, keeps the first invitation's site, accepts that invitation through
 * the repo, clears the shared prompt text and navigates. With the new dashboard on it goes to
 * MySites and passes the site's Guid as HighlightNewSharedSiteGuid; otherwise it goes to SitesPage
 * with no parameters.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Veldafen.Site.Sharing;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions {
	public class AcceptSiteShareAction : HandleSiteShareAction {
		private IAppSettings _appSettings;

		public AcceptSiteShareAction(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ISiteShareRepo siteShareRepo,
				IAppSettings appSettings)
				: base(eventAggregator, navigationService, errorHandler, siteShareRepo) {
			_appSettings = appSettings;
		}

		protected override async Task PerformAction() {
			var siteShareList = await SiteShareRepo.GetSiteShareInvitations();
			// The first invitation is read before accepting it, so the site's Guid is already held
			// for the highlight parameter; an empty list makes this index throw.
			var siteShareForFirstInvite = siteShareList[0];
			var siteForFirstInvite = siteShareForFirstInvite.Site;
			await SiteShareRepo.AcceptFirstSiteShareInvitation();
			ClearSiteSharePromptTextForNextUse();

			var navigationParameters = new NavigationParameters();
			navigationParameters.Add("HighlightNewSharedSiteGuid", siteForFirstInvite.Guid);

			if (_appSettings.IsNewDashboardEnabled()) {
				await Services.Utilities.BasicNavigateTo("MySites", NavigationService, navigationParameters);
			} else {
				await Services.Utilities.BasicNavigateTo("SitesPage", NavigationService);
			}
		}

		/// <summary>
		/// Returns DoNothingMore(), so this action adds no step of its own to the error case.
		/// </summary>
		protected override Task PerformAdditionalErrorCaseActions() {
			return DoNothingMore();
		}
	}
}
