/*
 * Base for the Sites page actions. It holds the current-site repo, reports busy state through the
 * ChangeSitesPageIsBusyTo event, and offers SaveSiteSelection, which each site-taking action calls
 * first.
 */
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Veldafen.ViewModels.Actions;
using Prism.Events;
using Prism.Navigation;
using System.Threading.Tasks;

namespace Veldafen.ViewModels.Sites.SitesPage.Actions {
	public abstract class SitesPageAction : PageAction {
		protected readonly ICurrentSiteRepo CurrentSiteRepo;

		protected SitesPageAction(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ICurrentSiteRepo currentSiteRepo) : base(eventAggregator, navigationService, errorHandler) {

			CurrentSiteRepo = currentSiteRepo;
		}

		protected override void SetPageIsBusyTo(bool isBusy) {
			EventAggregator.GetEvent<Services.ChangeSitesPageIsBusyTo>().Publish(isBusy);
		}

		/// <summary>
		/// The refresh event is published only after the repo call has completed, so subscribers
		/// run after the new current site is stored.
		/// </summary>
		protected async Task SaveSiteSelection(Models.Sites.Site selectedSite) {
			await CurrentSiteRepo.SetCurrentSiteTo(selectedSite);
			EventAggregator.GetEvent<Services.RefreshSiteControllersEvent>().Publish();
		}
	}
}
