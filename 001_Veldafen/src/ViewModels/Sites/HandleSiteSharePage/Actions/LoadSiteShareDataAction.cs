/*
 * Prepares the site-share prompt when the page appears. PerformAction fetches the invitations,
 * throws if there are none, and publishes prompt text built from the first invitation's inviter
 * email and site name. Its error-case step navigates to MainPage.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Models.Sites;
using Veldafen.Models.Sites.Sharing;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Veldafen.Site.Sharing;
using Prism.Events;
using Prism.Navigation;
using System;

namespace Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions {
	public class LoadSiteShareDataAction : HandleSiteShareAction {
		private readonly IAppSettings _appSettings;

		public LoadSiteShareDataAction(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ISiteShareRepo siteShareRepo, IAppSettings appSettings)
				: base(eventAggregator, navigationService, errorHandler, siteShareRepo) {
			_appSettings = appSettings;
		}

		protected override async Task PerformAction() {
			var siteShareInvitations = await SiteShareRepo.GetSiteShareInvitations();
			// Runs before the list is indexed at 0 below, so an empty list fails with this
			// explicit message rather than an index error.
			AssertThatSiteShareIsActive(siteShareInvitations);
			LoadSiteSharePromptText(siteShareInvitations[0]);
		}

		/// <summary>
		/// The only action in this group whose error case does more than nothing: it leaves for
		/// MainPage.
		/// </summary>
		protected override async Task PerformAdditionalErrorCaseActions() {
			await Services.Utilities.BasicNavigateTo("MainPage", NavigationService);
		}

		private void LoadSiteSharePromptText(SiteShareInvitation siteShare) {
			bool isNewDashboardEnabled = _appSettings.IsNewDashboardEnabled();
			string siteSharePromptText = "";
			// The new dashboard uses a localized format string, passing the inviter email and the
			// site name as its first and second arguments. Otherwise a fixed English sentence is
			// built; for example, site name Home gives "<inviter email> has requested to share
			// 'Home' site with you. Do you accept?".
			if (isNewDashboardEnabled) {
				siteSharePromptText = String.Format(Veldafen.Views.Resources.Languages.AppResources.HandleSiteSharePage_AcceptInvitation_Text, siteShare.InviterEmail, siteShare.Site.Name);
			} else {
				siteSharePromptText = siteShare.InviterEmail + " has requested to share '" + siteShare.Site.Name + "' site with you. Do you accept?";
			}
			SetSiteSharePromptTextTo(siteSharePromptText);
		}

		private void AssertThatSiteShareIsActive(List<SiteShareInvitation> siteShareInvitations) {
			if (siteShareInvitations.Count == 0) {
				throw new System.Exception("There are no active site invitations");
			}
		}
	}
}
