/*
 * Saves the chosen site as current, then picks the next screen by how many controllers that site
 * has. Execute stores the site in a field, because PerformAction takes no arguments, and then
 * hands over to the base Execute. PerformAction saves the selection and then navigates.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.SiteControllersLoader;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Sites.SitesPage.Actions {
	public class SaveCurrentSiteAndNavBasedOnControllerCount : SitesPageAction, ISiteAction {
		private readonly ISiteControllersLoader _siteControllersLoader;
		/// <summary>
		/// Holds only the latest site passed to Execute; the factory hands out this same instance
		/// for its command.
		/// </summary>
		private Models.Sites.Site _selectedSite;
		private IAppSettings _appSettings;

		public SaveCurrentSiteAndNavBasedOnControllerCount(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ICurrentSiteRepo currentSiteRepo, ISiteControllersLoader siteControllersLoader,
				IAppSettings appSettings)
				: base(eventAggregator, navigationService, errorHandler, currentSiteRepo) {
			_siteControllersLoader = siteControllersLoader;
			_appSettings = appSettings;
		}

		public async Task Execute(Models.Sites.Site selectedSite) {
			_selectedSite = selectedSite;
			await base.Execute();
		}

		protected override async Task PerformAction() {
			await SaveSiteSelection(_selectedSite);
			await NavigateBasedOnControllerCount();
		}

		protected override Task PerformAdditionalErrorCaseActions() {
			return DoNothingMore();
		}

		/// <summary>
		/// With no controllers it goes to an add-controller page, with one or more to the main
		/// screen; the flag picks the new or old variant. For example, 3 controllers with the new
		/// dashboard on gives NewVeldafenTabbedPage, and 0 with it off gives AddAwsControllerPage.
		/// </summary>
		private async Task NavigateBasedOnControllerCount() {
			// Loads the controllers of the stored site, which SaveSiteSelection has already made
			// current.
			var controllerIdsInSite = await _siteControllersLoader.Execute(_selectedSite.Guid);

			string controllerCountDependentScreenName;
			bool isNewDashboard = _appSettings.IsNewDashboardEnabled();

			if (controllerIdsInSite.Count == 0) {
				controllerCountDependentScreenName = isNewDashboard ? "NewAddAwsControllerPage" : "AddAwsControllerPage";
			} else {
				controllerCountDependentScreenName = isNewDashboard ? "NewVeldafenTabbedPage" : "MainPage";
			}

			await Services.Utilities.BasicNavigateTo(controllerCountDependentScreenName, NavigationService);
		}
	}
}
