/*
 * Saves the chosen site as current without navigating anywhere. Execute stores the site for the
 * argument-less PerformAction and then runs the base Execute.
 */
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace Veldafen.ViewModels.Sites.SitesPage.Actions {
	public class SaveCurrentSiteAndSetAsActive : SitesPageAction, ISiteAction {
		private Models.Sites.Site _selectedSite;

		public SaveCurrentSiteAndSetAsActive(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ICurrentSiteRepo currentSiteRepo)
				: base(eventAggregator, navigationService, errorHandler, currentSiteRepo) {	
		}

		public async Task Execute(Models.Sites.Site selectedSite) {
			_selectedSite = selectedSite;
			await base.Execute();
		}

		protected override async Task PerformAction() {
			await SaveSiteSelection(_selectedSite);
		}

		protected override Task PerformAdditionalErrorCaseActions() {
			return DoNothingMore();
		}

		/// <summary>
		/// Explicit interface implementation that forwards to the public Execute, so calls made
		/// through ISiteAction also store the site before the base Execute runs.
		/// </summary>
		Task ISiteAction.Execute(Models.Sites.Site selectedSite) {
			return Execute(selectedSite);
		}
	}
}
