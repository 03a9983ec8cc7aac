/*
 * Saves the chosen site as current and opens ShareSitePage. Execute stores the site in a field,
 * because PerformAction takes no arguments, and then runs the base Execute. The save is awaited
 * first, so the current site is already stored when the share page is opened.
 */
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace Veldafen.ViewModels.Sites.SitesPage.Actions {
	public class SaveCurrentSiteAndNavToShareSitePage : SitesPageAction, ISiteAction {
		private Models.Sites.Site _selectedSite;

		public SaveCurrentSiteAndNavToShareSitePage(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ICurrentSiteRepo currentSiteRepo)
				: base(eventAggregator, navigationService, errorHandler, currentSiteRepo) {	
		}

		public async Task Execute(Models.Sites.Site selectedSite) {
			_selectedSite = selectedSite;
			await base.Execute();
		}

		protected override async Task PerformAction() {
			await SaveSiteSelection(_selectedSite);
            await Services.Utilities.BasicNavigateTo("ShareSitePage", NavigationService);
		}

		protected override Task PerformAdditionalErrorCaseActions() {
			return DoNothingMore();
		}
	}
}
