/*
 * Renames a site, refreshes site controllers when a rename happened, then navigates back,
 * reporting its busy state to the edit-site page through the same event as the delete action.
 */
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Veldafen.Models.Sites;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.Renamer;
using Veldafen.ViewModels.Actions;
using Veldafen.ViewModels.Sites.SitesPage.Actions;

namespace Veldafen.ViewModels.Sites.EditSiteDetailsPage.ButtonActions
{
	public class RenameAndGoBack : PageAction, ISiteAction
	{
		private readonly ICurrentSiteRepo _currentSiteRepo;
		private readonly ISiteRenamer _siteRenamer;
		private Models.Sites.Site _selectedSite;

		public RenameAndGoBack(IEventAggregator eventAggregator, INavigationService navigationService,
			IErrorHandler errorHandler, ICurrentSiteRepo currentSiteRepo, ISiteRenamer siteRenamer):
				base(eventAggregator, navigationService, errorHandler)
		{
			_currentSiteRepo = currentSiteRepo;
			_siteRenamer = siteRenamer;
		}
		
		/// <summary>
		/// The site is kept in a field for RenameSiteAndSaveToDatabase, which runs later from
		/// PerformAction.
		/// </summary>
		public async Task Execute(Models.Sites.Site selectedSite)
		{
			_selectedSite = selectedSite;
			await base.Execute();
		}
		
		protected override async Task PerformAction()
		{
			await RenameSiteAndSaveToDatabase();
			await Services.Utilities.TestableGoBackAsync(NavigationService);
		}

		protected override Task PerformAdditionalErrorCaseActions()
		{
			return DoNothingMore();
		}

		protected override void SetPageIsBusyTo(bool isBusy)
		{
			var busyMessage = isBusy ? Views.Resources.Languages.AppResources.EditSiteDetailsPage_RenameSiteSpinner_Text : string.Empty;
			var busyInfo = new BusyInfo () {IsBusy = isBusy, BusyMessage = busyMessage };
			EventAggregator.GetEvent<Services.ChangeSiteDetailsPageIsBusyTo>().Publish(busyInfo);
		}
		
		private async Task RenameSiteAndSaveToDatabase()
		{

			// For the current site (same Guid) the one-argument rename is used, and only when the
			// name differs. Saving an unchanged name, such as "A" to "A", renames nothing and
			// publishes no refresh, though the page still goes back. Any other site goes through
			// the overload that also takes the site, with no name comparison.
			if (_selectedSite.Guid == _currentSiteRepo.GetCurrentSite().Guid)
			{
				if (_currentSiteRepo.GetCurrentSite().Name != _selectedSite.Name)
				{
					await _siteRenamer.Execute(_selectedSite.Name);
					EventAggregator.GetEvent<Services.RefreshSiteControllersEvent>().Publish();
				}
			}
			else
			{
				await _siteRenamer.Execute(_selectedSite.Name, _selectedSite);
				EventAggregator.GetEvent<Services.RefreshSiteControllersEvent>().Publish();
			}
		}
	}
}
