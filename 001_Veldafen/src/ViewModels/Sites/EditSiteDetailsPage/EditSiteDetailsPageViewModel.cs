/*
 * Backs the page for viewing and editing a site's name and address, and for deleting or sharing
 * the site. On navigation it loads either the site passed in as siteVMToEdit, together with its
 * stored address, or the current site. Rename and delete run through actions from
 * IEditSiteDetailsPageActionFactory. Those actions report their busy state back through the
 * ChangeSiteDetailsPageIsBusyTo event that the constructor subscribes to.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Veldafen.Models;
using Veldafen.Models.Sites;
using Veldafen.Services.Errors;
using Veldafen.Site.Address;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.ViewModels.Actions;
using Veldafen.ViewModels.Sites.EditSiteDetailsPage.ButtonActions.Factory;

namespace Veldafen.ViewModels.Sites.EditSiteDetailsPage
{
	public class EditSiteDetailsPageViewModel : PageViewModelBase, ICanBeBusyWithText
	{
		private string _siteName;
		private string _siteAddress;
		private bool _isBusy;
		private string _isBusyText;

		private bool _isSiteNameCorrectLength;

		/// <summary>
		/// Site is the site being edited; SiteVm is set only when one was passed in, and it is what
		/// the share page receives.
		/// </summary>
		private Models.Sites.Site _site;
		private SiteViewModel _siteVm;
		
		public DelegateCommand ContinueEditSiteDetailsButtonTappedCommand { get; set; }
		public DelegateCommand SaveSiteDetailsButtonTappedCommand { get; set; }
		public DelegateCommand NavigateToAddSiteUsersPageCommand { get; set; }
		public DelegateCommand DeleteButtonTappedCommand { get; set; }
		public DelegateCommand BackButtonTappedCommand { get; set; }
		public string SiteName
		{
			get => _siteName;
			set => SetProperty(ref _siteName, value);
		}
		public string SiteAddress
		{
			get => _siteAddress;
			set => SetProperty(ref _siteAddress, value);
		}
		
		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}

		public string IsBusyText
		{
			get => _isBusyText;
			set => SetProperty(ref _isBusyText, value);
		}
		
		
		public bool IsSiteNameCorrectLength
		{
			get => _isSiteNameCorrectLength;
			set
			{
				SetProperty(ref _isSiteNameCorrectLength, value);
				RaisePropertyChanged(nameof(IsSiteNameCorrectLength));
			}
		}
		
		public Models.Sites.Site Site
		{
			get => _site;
			set => SetProperty(ref _site, value);
		}
		
		public SiteViewModel SiteVm
		{
			get => _siteVm;
			set => SetProperty(ref _siteVm, value);
		}
		
		private readonly IPageDialogService _pageDialogService;
		private readonly ICurrentSiteRepo _currentSiteRepo;
		private readonly IEditSiteDetailsPageActionFactory _editSiteDetailsPageActionFactory;
		private readonly ISiteAddressRepo _siteAddressRepo;


		public EditSiteDetailsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, 
			IEventAggregator eventAggregator, ICurrentSiteRepo currentSiteRepo, 
			IEditSiteDetailsPageActionFactory editSiteDetailsPageActionFactory, ISiteAddressRepo siteAddressRepo) :
				base(eventAggregator, navigationService)
		{
			_pageDialogService = pageDialogService;

			_currentSiteRepo = currentSiteRepo;
			_editSiteDetailsPageActionFactory = editSiteDetailsPageActionFactory;
			_siteAddressRepo = siteAddressRepo;
			
			// These two commands re-query whether they can run whenever IsBusy changes.
			ContinueEditSiteDetailsButtonTappedCommand = new DelegateCommand(OnContinueSiteDetailsButtonTapped).ObservesProperty(() => IsBusy);
			DeleteButtonTappedCommand = new DelegateCommand(OnDeleteButtonTapped).ObservesProperty(() => IsBusy);
			BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
			SaveSiteDetailsButtonTappedCommand = new DelegateCommand(OnContinueGetExistingSiteWithNewName);
			NavigateToAddSiteUsersPageCommand = new DelegateCommand(NavigateToShareSitePage);
			// The subscription lets the rename and delete actions, which hold no reference to this
			// view model, drive IsBusy and IsBusyText.
			eventAggregator.GetEvent<Services.ChangeSiteDetailsPageIsBusyTo>().Subscribe(OnChangeSiteDetailsPageIsBusyTo);
		}

		private void OnChangeSiteDetailsPageIsBusyTo(BusyInfo busyInfo)
		{
			IsBusy = busyInfo.IsBusy;
			IsBusyText = busyInfo.BusyMessage;
		}

		public override void OnNavigatingTo(INavigationParameters parameters)
		{
			base.OnNavigatingTo(parameters);
			SetUpSite(parameters);
		}

		/// <summary>
		/// A passed siteVMToEdit takes precedence over the current site, and only that branch loads
		/// an address, keyed by the site's Guid; otherwise SiteAddress keeps whatever it held. If
		/// the parameter is not a SiteViewModel or a lookup throws, the exception is caught:
		/// SiteName is cleared, IsSiteNameCorrectLength is set false, and the exception goes to
		/// analytics.
		/// </summary>
		internal void SetUpSite(INavigationParameters parameters)
		{
			try
			{
				if(parameters != null && parameters.ContainsKey("siteVMToEdit"))
				{
					SiteVm = parameters["siteVMToEdit"] as SiteViewModel;
					Site = SiteVm.Site;
				
					SiteAddress = _siteAddressRepo.LoadAddress(Services.Constants.Settings.GetAddressKeyWith(SiteVm.Site.Guid));
				}
				else
				{
					Site = _currentSiteRepo.GetCurrentSite();
				}
				
				SiteName = Site.Name;
			}
			catch (Exception ex)
			{
				SiteName = string.Empty;
				IsSiteNameCorrectLength = false;
				TrackAnalytics(ex);
			}
		}
		
		private async void NavigateToShareSitePage()
		{
			var navParam = new NavigationParameters();
			navParam.Add("siteVMToEdit", SiteVm);
			
			await Services.Utilities.TestableNavigateAsyncByString(NavigationService, "NewShareSitePage", navParam);
		}

		private async void OnBackButtonTapped()
		{
			await Services.Utilities.TestableGoBackAsync(NavigationService);
		}

		/// <summary>
		/// Builds the renamed site from the current site rather than from Site, so the typed name
		/// is applied to whatever site the repository reports as current.
		/// </summary>
		private async void OnContinueSiteDetailsButtonTapped()
		{
			var action = _editSiteDetailsPageActionFactory.GetAction("OnContinueSiteDetailsButtonTapped");
			var siteWithNewName = GetSiteWithNewName();
			await action.Execute(siteWithNewName);
		}

		private Models.Sites.Site GetSiteWithNewName()
		{
			var siteWithNewName = _currentSiteRepo.GetCurrentSite().Clone();
			siteWithNewName.Name = SiteName;
			return siteWithNewName;
		}
		
		/// <summary>
		/// The address is saved before the rename action runs, under the key built from the edited
		/// site's Guid, so it is stored even if the rename then fails.
		/// </summary>
		private async void OnContinueGetExistingSiteWithNewName()
		{
			var siteWithNewName = GetExistingSiteWithNewName();
			
			//Save the entered address
			_siteAddressRepo.SaveAddress(Services.Constants.Settings.GetAddressKeyWith(siteWithNewName.Guid), SiteAddress);
			
			await _editSiteDetailsPageActionFactory.GetAction("OnContinueSiteDetailsButtonTapped").Execute(siteWithNewName);
		}

		/// <summary>
		/// Sets the typed name on the result of Site.Clone rather than assigning SiteName to Site.
		/// </summary>
		private Models.Sites.Site GetExistingSiteWithNewName()
		{
			var siteWithNewName = Site.Clone();
			siteWithNewName.Name = SiteName;
			return siteWithNewName;
		}

		/// <summary>
		/// Nothing happens unless the dialog's delete button is chosen; the delete action then
		/// receives Site itself.
		/// </summary>
		private async void OnDeleteButtonTapped()
		{
			var userConfirmsTheDeletion = await UserConfirmsTheDeletion();

			if (!userConfirmsTheDeletion) return;

			await _editSiteDetailsPageActionFactory.GetAction("OnDeleteButtonTapped").Execute(Site);
		}

		/// <summary>
		/// DisplayAlertAsync with accept and cancel texts resolves to true only for the accept
		/// button.
		/// </summary>
		private async Task<bool> UserConfirmsTheDeletion()
		{
			return await _pageDialogService.DisplayAlertAsync(Views.Resources.Languages.AppResources.EditSiteDetailsPageDialogBox_DeleteTitle_Text,
																	Views.Resources.Languages.AppResources.EditSiteDetailsPageDialogBox_DeleteInstruction_Text,
																	Views.Resources.Languages.AppResources.Generic_DeletePrompt_Text,
																	Views.Resources.Languages.AppResources.Generic_DialogBox_Cancel);
		}

		private static void TrackAnalytics(Exception exception)
		{
			Services.Utilities.PublishExceptionToAnalytics(exception);
		}
	}
}
