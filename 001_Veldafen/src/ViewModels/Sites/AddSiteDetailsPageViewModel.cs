/*
 * Lets the user name a new site, saves it through the site saver, then moves on to the next page.
 * The continue command saves, navigates and resets the name, in that order, under the busy flag,
 * and the command is disabled while that flag is set. The next page depends on an app setting.
 * With the new dashboard enabled, the next page receives the site name as a parameter; otherwise
 * the sites list opens with no parameters. Any failure in saving or navigating is sent to
 * analytics and shown to the user as an alert.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Services;
using Veldafen.Site.Saver;
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Veldafen.Helpers;

namespace Veldafen.ViewModels.Sites
{
    public class AddSiteDetailsPageViewModel : PageViewModelBase, ICanBeBusy
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly ISiteSaver _siteSaver;
        private string _siteName;
        private bool _isBusy;
        private bool _isSiteNameCorrectLength;
        private readonly IAppSettings _appSettings;

        public DelegateCommand ContinueSiteButtonTappedCommand { get; set; }
        public DelegateCommand BackButtonTappedCommand { get; set; }

        public string SiteName
        {
            get => _siteName;
            set => SetProperty(ref _siteName, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsSiteNameCorrectLength
        {
            get { return _isSiteNameCorrectLength; }
            set
            {
                SetProperty(ref _isSiteNameCorrectLength, value);
                RaisePropertyChanged(nameof(IsSiteNameCorrectLength));
            }
        }

        public AddSiteDetailsPageViewModel(INavigationService navigationService,
                                            IPageDialogService pageDialogService,
                                            IEventAggregator eventAggregator,
                                            ISiteSaver siteSaver,
                                            IAppSettings appSettings)
            : base(eventAggregator, navigationService)
        {
            _pageDialogService = pageDialogService;
            _siteSaver = siteSaver;
            SiteName = "";
            _appSettings = appSettings;

            // ObservesProperty re-evaluates CanExecute whenever IsBusy changes, so a second tap
            // while a save is running does nothing.
            ContinueSiteButtonTappedCommand = new DelegateCommand(OnCreateSiteButtonTapped, () => !IsBusy)
                                                    .ObservesProperty(() => IsBusy);

            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Each visit starts with the length flag cleared, so a value left from an earlier
            // visit does not carry over.
            IsSiteNameCorrectLength = false;
        }

        private async void OnBackButtonTapped() => await Utilities.TestableGoBackAsync(NavigationService);

        private async void OnCreateSiteButtonTapped()
        {
            IsBusy = true;
            try
            {
                await SaveSiteToDatabase();
                await NavigateToCorrectPageBasedOnUserTypeAfterCreatingSite();
                // Cleared only after saving and navigation both finish. The navigation step reads
                // SiteName for its parameter, so clearing it earlier would pass an empty name. On
                // failure the name stays, so the user can retry.
                SiteName = "";
            }
            catch(Exception e)
            {
                TrackAnalytics(e);
                await ShowAlertPopup(e);
            }
            finally
            {
                // Runs on success and failure alike, which re-enables the continue command.
                IsBusy = false;
            }
        }

        private async Task SaveSiteToDatabase()
        {
            await _siteSaver.Execute(SiteName);
        }

        private async Task NavigateToCorrectPageBasedOnUserTypeAfterCreatingSite()
        {
            var parameters = new NavigationParameters();

            // Example: saving site "Garage" with the new dashboard on opens
            // NewAddAwsControllerPage with CurrentSiteName = "Garage". The sites-list branch below
            // ignores these parameters.
            parameters.Add("CurrentSiteName", SiteName);

            if (_appSettings.IsNewDashboardEnabled())
            {
                await Utilities.BasicNavigateTo("NewAddAwsControllerPage", NavigationService, parameters);
                return;
            }

            await Utilities.BasicNavigateTo("SitesPage", NavigationService);
        }

        private static void TrackAnalytics(Exception exception) => Utilities.PublishExceptionToAnalytics(exception);

        /// <summary>
        /// The alert body is the exception's own message, so the user reads whatever text the saver
        /// or navigation threw.
        /// </summary>
        private async Task ShowAlertPopup(Exception ex) => await _pageDialogService.DisplayAlertAsync(AppResources.Generic_TryAgain_Text,
                                                                                                      ex.Message,
                                                                                                      AppResources.Generic_OK_Button);
    }
}
