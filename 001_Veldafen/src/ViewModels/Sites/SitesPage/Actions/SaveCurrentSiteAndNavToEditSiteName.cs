/*
 * Saves the chosen site as current and opens EditSiteDetailsPage. Execute keeps the site in a
 * field for the argument-less PerformAction and then runs the base Execute. Saving is awaited
 * before navigating, so the save has completed before the edit page opens.
 */
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Prism.Events;
using Prism.Navigation;
using System.Threading.Tasks;

namespace Veldafen.ViewModels.Sites.SitesPage.Actions {
	public class SaveCurrentSiteAndNavToEditSiteName : SitesPageAction, ISiteAction {
		private Models.Sites.Site _selectedSite;

		public SaveCurrentSiteAndNavToEditSiteName(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ICurrentSiteRepo currentSiteRepo) : base(eventAggregator, navigationService, errorHandler, currentSiteRepo) {
		}

		public async Task Execute(Models.Sites.Site selectedSite) {
			_selectedSite = selectedSite;
			await base.Execute();
		}

		protected override async Task PerformAction() {
			await SaveSiteSelection(_selectedSite);
			await Services.Utilities.BasicNavigateTo("EditSiteDetailsPage", NavigationService);
		}

		protected override Task PerformAdditionalErrorCaseActions() {
			return DoNothingMore();
		}
	}
}
