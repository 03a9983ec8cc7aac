/*
 * Runs when the Sites page appears. It first asks the invitation detector to navigate to the
 * site-share handler page if any invitations exist. After that call completes it always goes on to
 * load the sites, wrap each one in a SiteViewModel and publish the list. Finally it publishes the
 * repo's current site as the selection. SitesPageViewModel receives both events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Veldafen.Site.Sharing.Detector;
using Veldafen.ViewModels.Actions;
using Veldafen.ViewModels.Sites.SitesPage.Actions;
using Prism.Events;
using Prism.Navigation;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.Loader;
using Veldafen.Site.Address;

namespace Veldafen.ViewModels.Sites.SitesPage.Actions {
	public class OnSitesPageAppearing : SitesPageAction {
		private readonly ISitesLoader _sitesLoader;
		private readonly ISiteShareInvitationDetector _siteShareInvitationDetector;
		private readonly ISiteAddressRepo _siteAddressRepo;

		public OnSitesPageAppearing(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ICurrentSiteRepo currentSiteRepo,
				ISitesLoader sitesLoader, 
				ISiteShareInvitationDetector siteShareInvitationDetector,
				ISiteAddressRepo siteAddressRepo)
				: base(eventAggregator, navigationService, errorHandler, currentSiteRepo) {
			_sitesLoader = sitesLoader;
			_siteShareInvitationDetector = siteShareInvitationDetector;
			_siteAddressRepo = siteAddressRepo;
		}

		/// <summary>
		/// The list is published before the current site, so the view model's Guid lookup for the
		/// selection has entries to match against.
		/// </summary>
		protected override async Task PerformAction() {
			await _siteShareInvitationDetector.NavToSiteShareHandlerPageIfAnyInvitations(NavigationService);
			await PopulateSitesList();
			SetupCurrentlySelectedSite();
		}

		protected override Task PerformAdditionalErrorCaseActions() {
			return DoNothingMore();
		}

		private async Task PopulateSitesList() {
			// The loader's dictionary maps each site Guid to its name. Its enumeration order does
			// not matter, because the view model sorts the list by name.
			Dictionary<string, string> loadedSitesData = await _sitesLoader.Execute();

			ObservableCollection<SiteViewModel> newSitesList = new ObservableCollection<SiteViewModel>();
			foreach (KeyValuePair<string, string> siteData in loadedSitesData) {
				// Every entry starts unchecked. Its address is loaded under SiteAddress_ plus the
				// Guid; for example, Guid abc gives SiteAddress_abc.
				SiteViewModel siteViewModel = new SiteViewModel(EventAggregator, NavigationService) {
					IsChecked = false,
					Site = new Models.Sites.Site { Name = siteData.Value, Guid = siteData.Key },
					Address = _siteAddressRepo.LoadAddress("SiteAddress_" + siteData.Key)
				};
				newSitesList.Add(siteViewModel);
			}

			SetSitesPageSitesListTo(newSitesList);
		}

		private void SetSitesPageSitesListTo(ObservableCollection<SiteViewModel> sitesList) {
			EventAggregator.GetEvent<Services.ChangeSitesListTo>().Publish(sitesList);
		}
		
		private void SetupCurrentlySelectedSite() {
			Models.Sites.Site currentSite = CurrentSiteRepo.GetCurrentSite();
			SetSitesPageSelectedSiteTo(currentSite);
		}

		private void SetSitesPageSelectedSiteTo(Models.Sites.Site currentSite) {
			EventAggregator.GetEvent<Services.ChangeSelectedSiteTo>().Publish(currentSite);
		}
	}
}
