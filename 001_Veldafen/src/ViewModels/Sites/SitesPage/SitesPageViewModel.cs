/*
 * Backs the Sites page. Its commands either navigate directly or hand the selected site to actions
 * fetched from the factory. Those actions report back through Prism events that replace the list,
 * set the selection and toggle the busy flag. Checkbox events keep at most one site checked and
 * selected. A site Guid received by navigation is highlighted when the list arrives.
 */
using Prism.Navigation;
using Prism.Events;
using Prism.Commands;
using System.Collections.ObjectModel;
using Veldafen.Services;
using Veldafen.Models.Sites;
using System;
using System.Linq;
using Veldafen.ViewModels.Sites.SitesPage.Actions.Factory;
using Veldafen.Site.Images;

namespace Veldafen.ViewModels.Sites.SitesPage {
    public class SitesPageViewModel : PageViewModelBase, ICanBeBusy {

        #region Dependencies and Properties
        private readonly ISitesPageActionFactory _sitesPageActionFactory;
        private readonly IImageDataRepo _imageDataRepo;
        #endregion

        #region Commands
        public DelegateCommand AddNewSiteTappedCommand { get; private set; }
        public DelegateCommand NewAddNewSiteTappedCommand { get; private set; }
        public DelegateCommand BackButtonTappedCommand { get; private set; }
        public DelegateCommand OnPageAppearingCommand { get; private set; }
        public DelegateCommand ContinueButtonTappedCommand { get; private set; }
        public DelegateCommand EditButtonTappedCommand { get; private set; }
        public DelegateCommand ShareSiteButtonTappedCommand { get; private set; }
        #endregion

        #region Notifier Properties
        /// <summary>
        /// Replaced as a whole object in OnChangeSitesListTo; the plain setter raises nothing, so
        /// that handler raises the change itself.
        /// </summary>
        public ObservableCollection<SiteViewModel> SitesList { get; set; }

        public DelegateCommand<SiteViewModel> OnSiteTappedCommand { get; private set; }
        public DelegateCommand<SiteViewModel> OnSelectSiteCommand { get; private set; }

        /// <summary>
        /// Backing field for SelectedSite; SelectSite writes it directly, so the setter's IsChecked
        /// step is skipped when the change comes from the checkbox itself.
        /// </summary>
        private SiteViewModel _selectedSite;

        /// <summary>
        /// Computed from the field, so every path that changes the selection must raise this name
        /// by hand.
        /// </summary>
        public bool IsASiteSelected => _selectedSite != null;

		/// <summary>
		/// Set in OnNavigatedTo and compared with each site Guid when the list arrives; it is empty
		/// when navigation brought no parameters.
		/// </summary>
		private string siteGuidToHighlight { get; set; }

        public String AddNewSiteText => "+ " + Views.Resources.Languages.AppResources.AddSite_Text;

		public SiteViewModel SelectedSite {
            get { return _selectedSite; }
            // A non-null selection is also marked checked; clearing to null leaves checkboxes
            // alone. IsASiteSelected is raised because it depends on this value.
            set {
                SetProperty(ref _selectedSite, value);
                if (_selectedSite != null) {
                    _selectedSite.IsChecked = true;
                }
                RaisePropertyChanged("IsASiteSelected");
            }
        }

        private bool _isBusy;
        public bool IsBusy {
            get {
                return _isBusy;
            }

            set {
                SetProperty(ref _isBusy, value);
            }
        }
        #endregion

        #region Instantiation
        /// <summary>
        /// Commands and event subscriptions are set up here, and SitesList starts empty, so
        /// handlers that loop over it never meet null.
        /// </summary>
        public SitesPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService, ISitesPageActionFactory sitesPageActionFactory, IImageDataRepo imageDataRepo) : base(eventAggregator, navigationService) {
            _sitesPageActionFactory = sitesPageActionFactory;
            _imageDataRepo = imageDataRepo;
            SetupCommandsActions();
            SetupEvents(eventAggregator);
            SitesList = new ObservableCollection<SiteViewModel>();
        }
		#endregion

		#region Lifecycle Methods
		public override async void OnNavigatedTo(INavigationParameters parameters) {
			base.OnNavigatedTo(parameters);
			siteGuidToHighlight = getSiteGuidToHighlight(parameters);
		}

		/// <summary>
		/// Null or empty parameters give an empty string, which matches no site Guid.
		/// </summary>
		private string getSiteGuidToHighlight(INavigationParameters parameters) {
			if (parameters == null || parameters.Count == 0) {
				return "";
			}

			return parameters.GetValue<string>("HighlightNewSharedSiteGuid");
		}

		#endregion

		#region Assignment
		private void SetupCommandsActions() {
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            AddNewSiteTappedCommand = new DelegateCommand(OnAddNewSiteButtonTapped);
            NewAddNewSiteTappedCommand = new DelegateCommand(NewOnAddNewSiteButtonTapped);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnSiteTappedCommand = new DelegateCommand<SiteViewModel>(OnSiteTapped);
            OnSelectSiteCommand = new DelegateCommand<SiteViewModel>(OnSelectSite);
            ContinueButtonTappedCommand = new DelegateCommand(OnContinueButtonTapped);
            EditButtonTappedCommand = new DelegateCommand(OnEditButtonTapped);
            ShareSiteButtonTappedCommand = new DelegateCommand(OnShareSiteButtonTapped);
        }

		private void SetupEvents(IEventAggregator eventAggregator) {
            eventAggregator.GetEvent<Services.SiteCheckboxToggledEvent>().Subscribe(OnSiteCheckboxToggled);
            // Receives the busy flag that SitesPageAction publishes and copies it to IsBusy.
            eventAggregator.GetEvent<Services.ChangeSitesPageIsBusyTo>().Subscribe((isBusy) => OnChangeHandleSiteSharePageIsBusyTo(isBusy));
            eventAggregator.GetEvent<Services.ChangeSitesListTo>().Subscribe((sitesList) => OnChangeSitesListTo(sitesList));
            eventAggregator.GetEvent<Services.ChangeSelectedSiteTo>().Subscribe((currentSite) => OnChangeSelectedSiteTo(currentSite));
            eventAggregator.GetEvent<Services.RefreshSiteControllersEvent>();
        }
		#endregion

		#region Command Events
		private async void OnAddNewSiteButtonTapped() {
            await Utilities.BasicNavigateTo("AddSiteDetailsPage", NavigationService);
        }

		private async void NewOnAddNewSiteButtonTapped() {
			await Utilities.TestableNavigateAsyncByString(NavigationService, "AddNewSitePage", null, false, true);
		}

        /// <summary>
        /// Passes the tapped site view model under the key siteVMToEdit.
        /// </summary>
        private async void OnSiteTapped(SiteViewModel siteVm) {
            var navParams = new NavigationParameters {
                { "siteVMToEdit", siteVm}
            };
            await Utilities.TestableNavigateAsyncByString(NavigationService, "NewEditSiteDetailsPage", navParams, false, true);
        }

        private async void OnBackButtonTapped() {
            await Utilities.TestableGoBackAsync(NavigationService);
		}

        /// <summary>
        /// Needs a selected site: with none, SelectedSite is null and reading .Site throws. The
        /// same holds for the Continue and Edit handlers below.
        /// </summary>
        private async void OnShareSiteButtonTapped() {
            await _sitesPageActionFactory.GetNavAction("OnShareSiteButtonTapped").Execute(SelectedSite.Site);
        }

        private async void OnContinueButtonTapped() {
            await _sitesPageActionFactory.GetNavAction("OnContinueButtonTapped").Execute(SelectedSite.Site);
        }

        private async void OnEditButtonTapped() {
            await _sitesPageActionFactory.GetNavAction("OnEditButtonTapped").Execute(SelectedSite.Site);
        }
		#endregion

		#region Lifecycle Action Events
		/// <summary>
		/// Runs the OnSitesPageAppearing action, which publishes the list and selection handled
		/// further down.
		/// </summary>
		public async void OnPageAppearing() {
            await _sitesPageActionFactory.GetAction("OnPageAppearing").Execute();
        }
        /// <summary>
        /// Checking a box selects that site and unchecks the rest; unchecking clears the selection
        /// only if that site was the selected one. For example, with A selected, checking B selects
        /// B and unchecks A, while unchecking an unselected C changes nothing.
        /// </summary>
        private void OnSiteCheckboxToggled(SiteViewModel siteWithCheckboxToggled) {
            if (siteWithCheckboxToggled.IsChecked) {
                SelectSite(siteWithCheckboxToggled);
                UncheckCheckBoxesThatAreNotSelected(siteWithCheckboxToggled);
            } else {
                EnsureNoSiteIsSelected(siteWithCheckboxToggled);
            }
        }
        #endregion

        #region Methods that Perform Logic
        private void SelectSite(SiteViewModel siteWithCheckboxToggled) {
            _selectedSite = siteWithCheckboxToggled;
            RaisePropertyChanged("SelectedSite");
            RaisePropertyChanged("IsASiteSelected");
        }

        private void EnsureNoSiteIsSelected(SiteViewModel siteWithCheckboxToggled) {
            if (_selectedSite == siteWithCheckboxToggled) {
                DeselectAllSites();
            }
        }

        /// <summary>
        /// Goes through the setter, so IsASiteSelected is raised and no checkbox is set.
        /// </summary>
        private void DeselectAllSites() {
            SelectedSite = null;
        }

        private void UncheckCheckBoxesThatAreNotSelected(SiteViewModel siteWithCheckboxToggled) {
            foreach (SiteViewModel siteVM in SitesList) {
                if (siteVM != siteWithCheckboxToggled) {
                    siteVM.IsChecked = false;
                }
            }
        }
        #endregion

        #region Dispatched Events Received Methods
        /// <summary>
        /// Matches by Guid, because the list holds new view models; no match selects null, and a
        /// null currentSite makes the lambda throw.
        /// </summary>
        private void OnChangeSelectedSiteTo(Models.Sites.Site currentSite) {
            SelectedSite = SitesList.FirstOrDefault(svm => svm.Site.Guid == currentSite.Guid);
        }

        private void OnChangeHandleSiteSharePageIsBusyTo(bool isBusy) {
            IsBusy = isBusy;
        }

        /// <summary>
        /// Sorts by name with OrderBy, loads each image under SiteImage_ plus the Guid and flags
        /// the site whose Guid came in the navigation parameter.
        /// </summary>
        private void OnChangeSitesListTo(ObservableCollection<SiteViewModel> sitesList) {
            SitesList = new ObservableCollection<SiteViewModel>(sitesList.OrderBy(x => x.Site.Name));
            foreach (SiteViewModel siteViewModel in SitesList) {
				siteViewModel.SiteImage = _imageDataRepo.LoadImage("SiteImage_" + siteViewModel.Site.Guid);
				if (siteViewModel.Site.Guid == siteGuidToHighlight) {
					siteViewModel.IsHighlighted = true;
				}
            }

            RaisePropertyChanged("SitesList");
        }

        /// <summary>
        /// A null argument is ignored. Otherwise it runs the OnContinueButtonTapped action, which
        /// saves the site and navigates by its controller count.
        /// </summary>
        private async void OnSelectSite(SiteViewModel selectedSite) {
            if (selectedSite != null) {
                await _sitesPageActionFactory.GetNavAction("OnContinueButtonTapped").Execute(selectedSite.Site);
            }
        }

    }
    #endregion

}
