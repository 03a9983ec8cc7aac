/*
 * Deletes a given site through the site deleter, tells listeners to refresh site controllers, then
 * navigates back, reporting its busy state to the edit-site page through an event.
 */
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Veldafen.Models.Sites;
using Veldafen.Services.Errors;
using Veldafen.Site.Deleter;
using Veldafen.ViewModels.Actions;
using Veldafen.ViewModels.Sites.SitesPage.Actions;

namespace Veldafen.ViewModels.Sites.EditSiteDetailsPage.ButtonActions
{
	public class DeleteAndGoBack : PageAction, ISiteAction
	{
		private readonly ISiteDeleter _siteDeleter;
		private Models.Sites.Site _selectedSite;

		public DeleteAndGoBack(IEventAggregator eventAggregator, INavigationService navigationService,
			IErrorHandler errorHandler, ISiteDeleter siteDeleter) :
				base(eventAggregator, navigationService, errorHandler)
		{
			_siteDeleter = siteDeleter;
		}
		
		/// <summary>
		/// The site is stored first because PerformAction reads it from the field, not from a
		/// parameter.
		/// </summary>
		public async Task Execute(Models.Sites.Site selectedSite)
		{
			_selectedSite = selectedSite;
			await base.Execute();
		}
		
		protected override async Task PerformAction()
		{
			await DeleteSiteAndSaveToDatabase();
			await Services.Utilities.TestableGoBackAsync(NavigationService);
		}

		protected override Task PerformAdditionalErrorCaseActions()
		{
			return DoNothingMore();
		}

		/// <summary>
		/// Publishes ChangeSiteDetailsPageIsBusyTo, which EditSiteDetailsPageViewModel turns into
		/// its IsBusy and IsBusyText; the spinner text is sent only while busy, and an empty string
		/// otherwise.
		/// </summary>
		protected override void SetPageIsBusyTo(bool isBusy)
		{
			var busyMessage = isBusy ? Views.Resources.Languages.AppResources.EditSiteDetailsPage_DeleteSiteSpinner_Text : string.Empty;
			var busyInfo = new BusyInfo () {IsBusy = isBusy, BusyMessage = busyMessage };
			EventAggregator.GetEvent<Services.ChangeSiteDetailsPageIsBusyTo>().Publish(busyInfo);
		}
		
		/// <summary>
		/// The refresh event is published only after Delete has completed; if Delete throws, the
		/// event is skipped.
		/// </summary>
		private async Task DeleteSiteAndSaveToDatabase()
		{

			await _siteDeleter.Delete(_selectedSite);
			EventAggregator.GetEvent<Services.RefreshSiteControllersEvent>().Publish();
		}
	}
}
