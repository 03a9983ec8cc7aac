/*
 * Backs the main dashboard page: it exposes the controller time, sunrise and sunset texts, site
 * image, favorite tiles and navigation commands to the view. The constructor wires the commands,
 * subscribes to the controller-refresh event and starts a controller load that is not awaited.
 * That load uses a strategy from the factory to fetch stored controllers, discover more and retry
 * silent ones until the strategy stops. The result decides between a controller list page and the
 * analytics plus firmware path. The static flags IsInitialLaunch and
 * RefreshCloudControllersOnNextPageLoad are shared across instances and decide when loading runs
 * again. Page appearance renews subscriptions, handles cloud-mode site, favorites and refresh
 * work, and then checks the redirect, what's-new and setup-wizard conditions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Models.Sites;
using Veldafen.Services;
using Veldafen.Services.Aws.Lambdas.GetFeatureFlags;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.Constants;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Data.Controller;
using Veldafen.Services.Errors;
using Veldafen.Services.Factories.Interfaces;
using Veldafen.Services.FirmwareUpdate;
using Veldafen.Services.LightAssignmentModule;
using Veldafen.Services.Media;
using Veldafen.Services.Strategies.ControllerLoadingStrategies;
using static Veldafen.Services.Utilities;
using Veldafen.Services.WrappedServices.Interfaces;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.Favorites;
using Veldafen.Site.Favorites.Tile;
using Veldafen.Site.Images;
using Veldafen.Site.Sharing.Detector;
using Veldafen.Site.Sync.SyncAnalytics;
using Veldafen.ViewModels.Helpers;
using Veldafen.ViewModels.MainPage.WhatsNew;
using Veldafen.ViewModels.Sites.SitesPage.Actions.Factory;
using Veldafen.Views;
using Veldafen.Views.Pages;
using Veldafen.Views.Resources.Languages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using Plugin.Settings.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Veldafen.ViewModels.MainPage
{
    public class MainPageViewModel : PageViewModelBase
    {
        /// <summary>
        /// Any exception message containing this text is ignored by OnNavigatingTo and
        /// OnPageAppearing rather than tracked and shown.
        /// </summary>
        private const string INVALID_TARGET_POSITION_ANDROID_CAROUSEL_ERROR_MESSAGE = "Invalid target position";
        /// <summary>
        /// Shared by all instances. The static event handler raises it;
        /// InitializeControllersIfNeeded lowers it after reloading, and
        /// InitializeControllersAsyncIfInitialLaunch only reads it.
        /// </summary>
        internal static bool RefreshCloudControllersOnNextPageLoad;
        /// <summary>
        /// True until the first InitializeControllers call completes, after which new instances
        /// skip the constructor-time load unless overrideIsInitialLaunch is passed.
        /// </summary>
        internal static bool IsInitialLaunch = true;
        private readonly IAudioJackService _audioJackService;
        private readonly IAuthenticationData _authenticationData;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IErrorHandler _errorHandler;
        private readonly IFavoritesRepo _favoritesRepo;
        private readonly IVeldafenFirmwareUpdateService _veldafenFirmwareUpdateService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IPermissionUtils _permissionUtilities;
        private readonly IPublishControllersSyncedStatusToAnalytics _publishControllersSyncedStatusToAnalytics;
        private readonly ISessionData _sessionData;
        private readonly ISiteShareInvitationDetector _siteShareInvitationDetector;
        private readonly IControllerCommAndData _controllerCommAndData;
        private readonly IControllerLoadingStrategyFactory _controllerLoadingStrategyFactory;
        private readonly IPhotoPickerService _photoPickerService;
        private readonly IImageDataRepo _imageDataRepo;
        private readonly IGetFeatureFlags _getFeatureFlags;
        private readonly IDialogServiceWrapper _dialogServiceWrapper;
        private readonly ISitesPageActionFactory _sitesPageActionFactory;
        private readonly IControllerCommunicationService _controllerCommunicationService;
        private readonly ISettings _settingsService;
        private readonly IAppSettings _appSettings;
        private readonly ISetupWizard _setupWizard;
        private readonly IChecksumCommandHandler _checksumCommandHandler;
        private readonly IDeviceInfoService _deviceInfoService;
        private string _currentSiteName;
        private bool _shouldShowSiteButton;
        private bool _isFavoritesSectionVisible;

        private string _controllerTime = "";
        private string _controllerTimeAmPm = "";
        private string _sunrise = "";
        private string _sunriseAmPm = "";
        private string _sunset = "";
        private string _sunsetAmPm = "";
        /// <summary>
        /// An empty collection exists from the start so the view can bind before favorites are set
        /// up.
        /// </summary>
        private ObservableCollection<IFavoriteTile> _favoriteTiles = new ObservableCollection<IFavoriteTile>();
        
        #region Commands

        public DelegateCommand NavToControllersCommand { get; private set; }
        public DelegateCommand NavToGroupsCommand { get; private set; }
        public DelegateCommand NavToColorsCommand { get; private set; }
        public DelegateCommand NavToThemesCommand { get; private set; }
        public DelegateCommand NewNavToThemesCommand { get; private set; }
        public DelegateCommand SideBarButtonTappedCommand { get; private set; }
        public DelegateCommand SettingsButtonTappedCommand { get; private set; }
        public DelegateCommand SiteButtonTappedCommand { get; private set; }
        public DelegateCommand OnPageAppearingCommand { get; private set; }
        public DelegateCommand OnPageDisappearingCommand { get; private set; }
        public DelegateCommand AssignLightsTappedCommand { get; private set; }
        public DelegateCommand NavToSchedulesCommand { get; private set; }
        public DelegateCommand<IFavoriteTile> FavoriteSelectedCommand { get; private set; }
        public DelegateCommand<IFavoriteTile> NewFavoriteSelectedCommand { get; private set; }
        public DelegateCommand SelectSitePictureCommand { get; private set; }
        public DelegateCommand GoToMySitesCommand { get; private set; }
        #endregion

        #region Properties
        public LoadingSpinner LoadingSpinner { get; }

        public ScheduleTile ScheduleTile { get; }

        public ControllerTile ControllerTile { get; }

        public string ControllerTimeText
        {
            get => _controllerTime;
            set => SetProperty(ref _controllerTime, value);
        }

        public string ControllerTimeAmPmText
        {
            get => _controllerTimeAmPm;
            set => SetProperty(ref _controllerTimeAmPm, value);
        }

        public string SunriseText
        {
            get => _sunrise;
            set => SetProperty(ref _sunrise, value);
        }

        public string SunriseAmPmText
        {
            get => _sunriseAmPm;
            set => SetProperty(ref _sunriseAmPm, value);
        }

        public string SunsetText
        {
            get => _sunset;
            set => SetProperty(ref _sunset, value);
        }

        public string SunsetAmPmText
        {
            get => _sunsetAmPm;
            set => SetProperty(ref _sunsetAmPm, value);
        }

        public string CurrentSiteButtonText
        {
            get => _currentSiteName;
            set => SetProperty(ref _currentSiteName, value);
        }

        public bool ShouldShowSiteButton
        {
            get => _shouldShowSiteButton;
            private set => SetProperty(ref _shouldShowSiteButton, value);
        }

        public bool IsFavoritesSectionVisible
        {
            get => _isFavoritesSectionVisible;
            set => SetProperty(ref _isFavoritesSectionVisible, value);
        }

        public ObservableCollection<IFavoriteTile> FavoriteTiles
        {
            get => _favoriteTiles;
            set => SetProperty(ref _favoriteTiles, value);
        }

        public string AddAFavoriteThemeText => "+ " + AppResources.MainPage_AddNewFavoriteTheme_Text;

        /// <summary>
        /// Yields null when the new dashboard is off. Otherwise it returns the stored image for the
        /// current site. A load failure is tracked, reported in a popup and turned into null.
        /// </summary>
        public ImageSource SiteImage
        {
            get
            {
                if (!IsNewDashboardEnabled())
                {
                    return null;
                }

                try
                {
                    return LoadCurrentSiteImage();
                }
                catch (Exception exception)
                {
                    _errorHandler.TrackAndPublishToAnalytics(exception);
                    // The alert task is not awaited because a getter cannot await; the getter
                    // returns null right after starting it.
                    _errorHandler.ShowAlertPopup(AppResources.Generic_TryAgain_Text, AppResources.MainPage_LoadSiteImageError_Text);
                    return null;
                }
            }
        }

        /// <summary>
        /// Computed by calling the SiteImage getter, so every read loads the image again and can
        /// raise the same popup.
        /// </summary>
        public bool HasSiteImage => SiteImage != null;
        #endregion

        #region Constructors
        public MainPageViewModel(
            IPageDialogService pageDialogService, 
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISessionData sessionData,
            IPermissionUtils permissionUtils,
            IAudioJackService audioJackService,
            ICurrentSiteRepo currentSiteRepo,
            IAuthenticationData authenticationData,
            ISiteShareInvitationDetector siteShareInvitationDetector,
            IErrorHandler errorHandler,
            IPublishControllersSyncedStatusToAnalytics publishControllersSyncedStatusToAnalytics,
            IFavoritesRepo favoritesRepo,
            IVeldafenFirmwareUpdateService veldafenFirmwareUpdateService,
            IControllerCommAndData controllerCommAndData,
            ILoadingSpinnerFactory loadingSpinnerFactory,
            IControllerLoadingStrategyFactory controllerLoadingStrategyFactory,
            IPhotoPickerService photoPickerService,
            IImageDataRepo imageDataRepo,
            IGetFeatureFlags getFeatureFlags,
            IDialogServiceWrapper dialogServiceWrapper,
            ISitesPageActionFactory sitesPageActionFactory,
            IBrowser browser,
            IControllerCommunicationService controllerCommunicationService,
            ISettings settingsService,
            IAppSettings appSettings,
            ISetupWizard setupWizard,
            IChecksumCommandHandler checksumCommandHandler,
            IDeviceInfoService deviceInfoService,
            bool overrideIsInitialLaunch = false
        ) : base(eventAggregator, navigationService)
        {
            _pageDialogService = pageDialogService;
            _permissionUtilities = permissionUtils;
            _audioJackService = audioJackService;
            _currentSiteRepo = currentSiteRepo;
            _authenticationData = authenticationData;
            _siteShareInvitationDetector = siteShareInvitationDetector;
            _errorHandler = errorHandler;
            _publishControllersSyncedStatusToAnalytics = publishControllersSyncedStatusToAnalytics;
            _favoritesRepo = favoritesRepo;
            _sessionData = sessionData;
            _veldafenFirmwareUpdateService = veldafenFirmwareUpdateService;
            _controllerCommAndData = controllerCommAndData;
            _controllerLoadingStrategyFactory = controllerLoadingStrategyFactory;
            _photoPickerService = photoPickerService;
            _imageDataRepo = imageDataRepo;
            _getFeatureFlags = getFeatureFlags;
            _dialogServiceWrapper = dialogServiceWrapper;
            _sitesPageActionFactory = sitesPageActionFactory;
            _controllerCommunicationService = controllerCommunicationService;
            _settingsService = settingsService;
            _appSettings = appSettings;
            _setupWizard = setupWizard;
            _checksumCommandHandler = checksumCommandHandler;
            _deviceInfoService = deviceInfoService;
            // A true argument resets the static flag so this instance reloads controllers; false
            // leaves whatever earlier instances set.
            if (overrideIsInitialLaunch) IsInitialLaunch = true;
            LoadingSpinner = loadingSpinnerFactory.CreateLoadingSpinner();
            ScheduleTile = new ScheduleTile(eventAggregator, navigationService);
            // The controller tile shares this view model's navigation, dialog, site,
            // authentication and session services, so both work on one session.
            ControllerTile = new ControllerTile(
                navigationService, 
                pageDialogService, 
                currentSiteRepo, 
                authenticationData,
                sessionData, 
                browser);

            // Five commands come from ControllerTile, so this call must follow the tile's
            // creation.
            WireUpCommands();

            // The subscribed handler only sets the static refresh flag; reloading waits for the
            // next cloud-mode page appearance.
            EventAggregator.GetEvent<RefreshSiteControllersEvent>().Subscribe(OnRequestToRefreshSiteControllers);

            // Loading continues after the constructor returns, with the spinner showing its
            // status.
            InitializeControllersAsyncIfInitialLaunch(); // no need to await
        }
        #endregion

        /// <summary>
        /// Called without await from OnPageAppearing. It navigates to the add-groups page only when
        /// the wizard's AddGroupsIfAppropriate returns true.
        /// </summary>
        public async void DisplaySetupWizardWhenAppropriate()
        {
            if (await _setupWizard.AddGroupsIfAppropriate())
            {
                await NavigationService.NavigateAsync(nameof(NewAddGroupsPage), null, false); 
            }
        }

        /// <summary>
        /// Returns true when the user picks the yes option in the add-groups alert.
        /// </summary>
        private async Task<bool> AskTheUserIfTheyWantToAddGroups()
        {
            return await _pageDialogService.DisplayAlertAsync(AppResources.SetupWizardDialog_AddGroups_Title,
                AppResources.SetupWizardDialog_AddGroups_Message,
                AppResources.HandleSiteSharePage_YesOption_Text,
                AppResources.HandleSiteSharePage_NoOption_Text);
        }

        /// <summary>
        /// Base navigation runs in a try so the carousel error is swallowed and any other error is
        /// tracked and shown.
        /// </summary>
        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);
            }
            catch (Exception e)
            {
                if(!e.Message.Contains(INVALID_TARGET_POSITION_ANDROID_CAROUSEL_ERROR_MESSAGE)) await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }

        /// <summary>
        /// Removing subscriptions before adding them keeps each event handled once however often
        /// the page appears.
        /// </summary>
        public override void SubscribeToEvents()
        {
            UnsubscribeFromEvents();
            base.SubscribeToEvents();
            ScheduleTile.SubscribeToEvents();
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            ScheduleTile.UnsubscribeFromEvents();
        }

        #region Private Methods
        /// <summary>
        /// Looks up the image under "SiteImage_" plus the current site's Guid. The save and delete
        /// methods build the identical key, so they must change together.
        /// </summary>
        private ImageSource LoadCurrentSiteImage()
        {
            Veldafen.Models.Sites.Site currentSite = _currentSiteRepo.GetCurrentSite();
            string imageProperty = "SiteImage_" + currentSite.Guid;

            return _imageDataRepo.LoadImage(imageProperty);
        }

        /// <summary>
        /// The first-launch load happens at most once per process. With the new dashboard on,
        /// controllers are rediscovered if a refresh is pending, loaded if none exist, and then
        /// used for group precaching and time display.
        /// </summary>
        public async Task InitializeControllersAsyncIfInitialLaunch()
        {
            if (IsInitialLaunch)
            {
                await InitializeControllers();
            }

            if (IsNewDashboardEnabled())
            {
                // The flag stays set after this discovery, so cloud-mode page appearance still
                // performs its own reload.
                if (RefreshCloudControllersOnNextPageLoad) await _sessionData.DiscoverAndPopulateControllersFoundAsync();

                // An empty controller list triggers a full load, which can be a second load in the
                // same call on first launch.
                if (_sessionData.ControllersFound.Count == 0)
                {
                    await InitializeControllers();
                }

                await PreCacheGroupsUsingChecksum();
                await SetControllerTimeSunriseSunsetWithHoursMinutes();
            }
            
            // Schedule visibility is refreshed after all loading so it matches the final
            // controller list.
            ScheduleTile.RefreshScheduleButtonVisibility();
        }

        /// <summary>
        /// Fetches checksums from the first found controller, or passes null when there is none.
        /// Failure to parse or precache with the checksum falls back to precaching without one. A
        /// failure inside GetAllChecksums is outside the try and reaches the caller.
        /// </summary>
        private async Task PreCacheGroupsUsingChecksum()
        {
            var checksumResult = await _checksumCommandHandler.GetAllChecksums(_sessionData.ControllersFound.FirstOrDefault());

            try{
                var checksumDataObject = JsonConvert.DeserializeObject<ChecksumData>(checksumResult);
                
                // A null parse result passes null, otherwise the group-list checksum's string
                // form.
                var groupListChecksumString = checksumDataObject?.GroupList.ToString();
                
                await _sessionData.PreCacheGroups(groupListChecksumString);
            }
            catch (Exception _)
            {
                await _sessionData.PreCacheGroups();
            }
        }

        /// <summary>
        /// Requests times from the first found controller and fills the hour:minute and AM/PM
        /// labels for the controller clock, sunrise and sunset. Without controllers it returns at
        /// once and the labels keep their current text.
        /// </summary>
        private async Task SetControllerTimeSunriseSunsetWithHoursMinutes()
        {
            if (_sessionData.ControllersFound.Count == 0)
            {
                return;
            }
            
            VeldafenController firstController = _sessionData.ControllersFound.First();
            
            var controllerTimes = await _controllerCommunicationService.GetTimeDate(firstController, 5);
            
            var controllerTime = ExtractTime("Time");
            var sunriseTime = ExtractTime("Sunrise");
            var sunsetTime = ExtractTime("Sunset");
            
            // Labels change only for fields that extracted successfully; a failed field keeps its
            // previous text, initially "".
            if (controllerTime != string.Empty)
            {
                // Worked example: 07:30 becomes "7:30 AM", split on ':' into "7" and "30 AM",
                // giving minutes "30" and AM/PM " AM" with its leading space.
                var parts = controllerTime.Split(':');
                var hours = parts[0];
                
                var minutes = parts[1].Substring(0, 2);
                var amPm = parts[1].Substring(2);

                ControllerTimeText = $"{hours}:{minutes}";
                ControllerTimeAmPmText = $"{amPm}";
            }
            
            if (sunriseTime != string.Empty)
            {
                var parts = sunriseTime.Split(':');
                var hours = parts[0];
                var minutes = parts[1].Substring(0, 2);
                var amPm = parts[1].Substring(2);
                
                SunriseText = $"{hours}:{minutes}";
                SunriseAmPmText = $"{amPm}";
            }
            
            if (sunsetTime != string.Empty)
            {
                var parts = sunsetTime.Split(':');
                var hours = parts[0];
                var minutes = parts[1].Substring(0, 2);
                var amPm = parts[1].Substring(2);

                SunsetText = $"{hours}:{minutes}";
                SunsetAmPmText = $"{amPm}";
            }

            // Casts the token at the path to DateTime and formats it as "h:mm" plus the culture's
            // AM/PM designator. Any exception, for example a missing token or null response,
            // returns "".
            string ExtractTime(string tokenPath)
            {
                try
                {
                    var time = (DateTime)controllerTimes.SelectToken(tokenPath);
                    return time.ToString("h\\:mm tt");
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
        
        
        /// <summary>
        /// Tab commands are built by ControllerTile.RunIfControllersPresent from each navigation
        /// method; the others are direct DelegateCommands.
        /// </summary>
        private void WireUpCommands()
        {
            NavToGroupsCommand = ControllerTile.RunIfControllersPresent(NavToGroupsTab);
            NavToThemesCommand = ControllerTile.RunIfControllersPresent(NavToThemesTab);
            NewNavToThemesCommand = ControllerTile.RunIfControllersPresent(NewNavToThemesTab);
            NavToColorsCommand = ControllerTile.RunIfControllersPresent(NavToColorsTab);
            NavToSchedulesCommand = ControllerTile.RunIfControllersPresent(NavToSchedulesTab);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            SettingsButtonTappedCommand = new DelegateCommand(SettingsButtonTapped);
            SiteButtonTappedCommand = new DelegateCommand(SiteButtonTapped);
            AssignLightsTappedCommand = new DelegateCommand(OnAssignLightsTapped);
            NavToControllersCommand = new DelegateCommand(ControllerTile.NavToControllers);
            FavoriteSelectedCommand = new DelegateCommand<IFavoriteTile>(OnFavoriteSelected);
            NewFavoriteSelectedCommand = new DelegateCommand<IFavoriteTile>(NewOnFavoriteSelected);
            SelectSitePictureCommand = new DelegateCommand(ShowSitePhotoOptions);
            GoToMySitesCommand = new DelegateCommand(GoToMySites);
        }

        /// <summary>
        /// Subscriptions are renewed before the try, so they stay active even when a step fails.
        /// Visibility is read first because favorites setup depends on it.
        /// </summary>
        private async void OnPageAppearing()
        {
            SubscribeToEvents();

            try
            {
                IsFavoritesSectionVisible = _favoritesRepo.IsFavoritesFeatureEnabled();
                
                // In cloud mode, invitation handling runs first, then site name, then favorites,
                // then any requested controller reload.
                if (_authenticationData.IsVeldafenAppInCloudMode())
                {
                    await _siteShareInvitationDetector.NavToSiteShareHandlerPageIfAnyInvitations(NavigationService);
                    RefreshCurrentSite();
                    SetupFavoritesIfNeeded();
                    await InitializeControllersIfNeeded();
                }

                // These run in every mode. The last two are async void, so the method does not
                // wait for their navigation.
                RedirectToNewDashboardIfIos18AndCloudAccessEnabled();
                ShowWhatsNewPageWhenAppropriate();
                DisplaySetupWizardWhenAppropriate();
            }

            catch (Exception e)
            {
                // Only reported errors clear the spinner; the swallowed carousel error leaves it
                // untouched.
                if(!e.Message.Contains(INVALID_TARGET_POSITION_ANDROID_CAROUSEL_ERROR_MESSAGE))
                {
                    await _errorHandler.TrackAndShowPopUpFor(e);
                    LoadingSpinner.ClearLoadingStatus();
                }
            }
        }

        /// <summary>
        /// Runs its body once: iOS, a version string containing "18." (for example "18.0.1"), the
        /// workaround page not yet shown, and cloud access enabled.
        /// </summary>
        public void RedirectToNewDashboardIfIos18AndCloudAccessEnabled()
        {
            if (_deviceInfoService.IsIos() && 
                _deviceInfoService.GetVersionString().Contains($"{18}.") &&
                !_deviceInfoService.HasWorkaroundPageBeenShown && 
                _appSettings.IsCloudAccessEnabled())
            {
                // Recording the shown flag and enabling the new dashboard before navigation keeps
                // later appearances from repeating the redirect.
                _deviceInfoService.HasWorkaroundPageBeenShown = true;
                _appSettings.SetNewDashboardEnabled(true);
                ShowRedirectPageForIos18();
            }
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// The null-theme check precedes the add-tile check, so an add tile with no Theme throws
        /// instead of navigating. The finally delay and spinner clear run after success, failure
        /// and the add-tile return.
        /// </summary>
        private async void OnFavoriteSelected(IFavoriteTile selectedItem)
        {
            try
            {
                ValidateSelection(selectedItem);
                LoadingSpinner.SetLoadingStatus(selectedItem.SpinnerText);

                if (selectedItem is AddFavoriteTileViewModel)
                {
                    // Navigation is started by an async void method and not awaited.
                    NavToThemesTab();
                    return;
                }
                
                await TurnOnTheme(selectedItem);
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
            finally
            {
                await Task.Delay(VeldafenConstants.TurnOnThemeDelayMilliseconds);
                LoadingSpinner.ClearLoadingStatus();
            }
        }

        /// <summary>
        /// Identical flow to OnFavoriteSelected, but the add tile opens the new themes page from
        /// the root tabbed page.
        /// </summary>
        private async void NewOnFavoriteSelected(IFavoriteTile selectedItem)
        {
            try
            {
                ValidateSelection(selectedItem);
                LoadingSpinner.SetLoadingStatus(selectedItem.SpinnerText);

                if (selectedItem is AddFavoriteTileViewModel)
                {
                    NewNavToThemesTab();
                    return;
                }
                
                await TurnOnTheme(selectedItem);
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
            finally
            {
                await Task.Delay(VeldafenConstants.TurnOnThemeDelayMilliseconds);
                LoadingSpinner.ClearLoadingStatus();
            }
        }
        
        /// <summary>
        /// Looks up the favorite's theme in a freshly synced list and turns that session theme on.
        /// Validate throws first when it is gone.
        /// </summary>
        private async Task TurnOnTheme(IFavoriteTile selectedTheme)
        {
            var themeToTurnOnInSessionData = await GetThemeFromRefreshedSessionData(selectedTheme.Theme);
            Validate(selectedTheme, themeToTurnOnInSessionData);
            await themeToTurnOnInSessionData.TurnOn(_sessionData);
        }

        /// <summary>
        /// With no current match, the stale tile is removed, the shortened list is persisted, and
        /// an exception is thrown for the caller to show.
        /// </summary>
        private void Validate(IFavoriteTile selectedTheme, VeldafenTheme themeToTurnOnInSessionData)
        {
            if (themeToTurnOnInSessionData != null) return;

            // The name is captured before removal and appended to the message text with no
            // separator.
            var removedThemeName = selectedTheme?.Name;
            FavoriteTiles.Remove(selectedTheme);
            _favoritesRepo.SaveFavoritesIn(FavoriteTiles);

            throw new Exception(AppResources.MainPage_SelectedFavoriteNoLongerExists_Text + removedThemeName);
        }

        /// <summary>
        /// Matches on ThemeIndex alone and takes the first hit. Example: a favorite saved with
        /// index 5 turns on whichever controller theme now has index 5.
        /// </summary>
        private async Task<VeldafenTheme> GetThemeFromRefreshedSessionData(VeldafenTheme themeToTurnOn)
        {
            await _sessionData.GetSyncedThemeListFromControllersAsync();

            return _sessionData.ControllerThemes
                .FirstOrDefault(t => t.ThemeIndex == themeToTurnOn.ThemeIndex);
        }

        /// <summary>
        /// Rejects a null tile or a tile with no Theme. The message becomes the popup text in the
        /// selection handlers.
        /// </summary>
        private static void ValidateSelection(IFavoriteTile favoriteViewModelToTurnOn)
        {
            if (favoriteViewModelToTurnOn?.Theme == null)
            { // This is usually the case when a user taps on a favorite placeholder tile
              // where there is no theme assigned to the tile
                throw new Exception(AppResources.FavoritesErrors_SelectNullThemeErrorDialogBox_Text);
            }
        }

        /// <summary>
        /// Clearing the static flag after starting navigation shows the page once across all
        /// instances.
        /// </summary>
        private void ShowWhatsNewPageWhenAppropriate()
        {
            if (WhatsNewPageViewModel.ShouldShow)
            {
                NavToWhatsNew();
                WhatsNewPageViewModel.ShouldShow = false;
            }
        }

        private async void ShowRedirectPageForIos18()
        {
            await NavigationService.TestableNavigateAsyncByString(
                "iOS18Workaround",
                null,
                false,
                false);
        }

        /// <summary>
        /// Hidden favorites empty the current collection in place. Visible favorites replace it
        /// with the current site's list, which notifies the view through FavoriteTiles.
        /// </summary>
        private void SetupFavoritesIfNeeded()
        {
            if (!IsFavoritesSectionVisible)
            {
                FavoriteTiles.Clear();
            }
            else
            {
                FavoriteTiles = _favoritesRepo.GetFavoritesListForCurrentSite();
                // The add tile is appended to the repo's returned collection only on the old
                // dashboard.
                if(!IsNewDashboardEnabled()) FavoriteTiles.Add(new AddFavoriteTileViewModel());
            }
        }

        private async void NavToColorsTab()
        {
            await NavigateToTab(nameof(ColorsPage));
        }

        private async void NavToThemesTab() {
            await NavigateToTab(nameof(ThemesPage));
        }

        private async void NewNavToThemesTab()
        {
            await NavigateToTabPage(nameof(NewThemesPage));
        }

        /// <summary>
        /// The path starts at the root; for NewThemesPage it is
        /// "/NewVeldafenTabbedPage?selectedTab=NewThemesPage".
        /// </summary>
        private async Task NavigateToTabPage(string tabbedName) {
            await BasicNavigateTo("/" + nameof(NewVeldafenTabbedPage) + "?selectedTab=" + tabbedName, NavigationService, null);
        }

        private async void NavToGroupsTab()
        {
            await NavigateToTab(nameof(GroupsPage));
        }

        private async void NavToSchedulesTab()
        {
            await NavigateToTab(nameof(SchedulesPage));
        }

        /// <summary>
        /// Relative tab path; for SchedulesPage it is
        /// "VeldafenTabbedPage?selectedTab=SchedulesPage".
        /// </summary>
        private async Task NavigateToTab(string pageName)
        {
            string path = $"{nameof(VeldafenTabbedPage)}?selectedTab={ pageName }";

            await NavigationService.TestableNavigateAsyncByString(path, null, false);
        }

        private async void NavToWhatsNew()
        {
            await NavigationService.TestableNavigateAsyncByString(
                nameof(WhatsNewPage),
                null,
                false);
        }

        /// <summary>
        /// Only the static flag changes, so the reload is picked up by whichever instance appears
        /// next in cloud mode.
        /// </summary>
        private static void OnRequestToRefreshSiteControllers()
        {
            RefreshCloudControllersOnNextPageLoad = true;
        }

        /// <summary>
        /// Shows the spinner, loads controllers, then signals that discovery stopped and clears the
        /// spinner. The loading call catches its own failures, so these steps always run
        /// afterwards.
        /// </summary>
        private async Task InitializeControllers()
        {
            LoadingSpinner.SetLoadingStatus(AppResources.MainPage_LoadingControllers_Text);
            bool shouldNavigateToControllersPage = await LoadControllersAndCheckIfCommunicating();
            await _controllerCommAndData.OnDiscoveryStoppedAsync();
            LoadingSpinner.ClearLoadingStatus();
            // Set false whatever the load outcome, so the first-launch load is not repeated by
            // later instances.
            IsInitialLaunch = false;

            if (shouldNavigateToControllersPage)
            {
                // The new dashboard uses its own controller list page; the older dashboard uses
                // ControllersPage.
                if (IsNewDashboardEnabled())
                   await NavigationService.TestableNavigateAsyncByString(nameof(NewControllerListPage), new NavigationParameters(), false);
                else
                    await NavigationService.NavigateAsync(nameof(ControllersPage), new NavigationParameters(), false);
            }
            else // the back end systems are much happier when only 1 page (MainPage) is in the navigation stack at any one time
            {
                // Reached only when no controller page opened: sync status goes to analytics, then
                // firmware is checked.
                await _publishControllersSyncedStatusToAnalytics.Execute();
                await UpdateFirmwareIfNeeded();
            }
        }

        /// <summary>
        /// True means open a controller list page. Any exception is tracked, an alert is shown, and
        /// true is returned, so a loading failure also sends the user there.
        /// </summary>
        private async Task<bool> LoadControllersAndCheckIfCommunicating()
        {
            try
            {
                // Earlier results are cleared so this load starts from an empty found list.
                _controllerCommAndData.ClearControllersFound();
                ControllerLoadingStrategy controllerLoadingStrategy =
                    _controllerLoadingStrategyFactory.CreateStrategy();

                var controllersFromDb = await controllerLoadingStrategy.LoadControllersFromDb();
                var controllersFromDiscovery = await controllerLoadingStrategy.DiscoverControllers();

                return await CheckIfControllersAreCommunicating(
                    controllerLoadingStrategy,
                    controllersFromDb,
                    controllersFromDiscovery);
            }
            catch (Exception e)
            {
                _errorHandler.TrackAndPublishToAnalytics(e);
                await _errorHandler.ShowAlertPopup(AppResources.Generic_TryAgain_Text,
                    AppResources.Generic_GetControllerFailureDialogBox_Text);
                return true;
            }
        }

        /// <summary>
        /// Repeats rounds of responsiveness checks on stored and discovered controllers, each round
        /// narrowing to the previous round's failures. Only an all-responsive round or a strategy
        /// refusal ends the loop.
        /// </summary>
        private static async Task<bool> CheckIfControllersAreCommunicating(
            ControllerLoadingStrategy controllerLoadingStrategy,
            IEnumerable<VeldafenController> controllersFromDb,
            IEnumerable<VeldafenController> controllersFromDiscovery)
        {
            while (true)
            {
                // Each of the two checks per round uses 2 attempts.
                const int numberOfAttempts = 2;

                (IEnumerable<VeldafenController> responsiveDbControllers, IEnumerable<VeldafenController> nonResponsiveDbControllers)
                    =
                    await controllerLoadingStrategy.CheckIfControllersAreResponsive(
                        controllersFromDb,
                        numberOfAttempts);

                (var responsiveDiscoveredControllers,
                        IEnumerable<VeldafenController> nonResponsiveDiscoveredControllers)
                    =
                    await controllerLoadingStrategy.CheckIfControllersAreResponsive(
                        controllersFromDiscovery,
                        numberOfAttempts);

                // Controllers that answered are handled in the round they answered, so no
                // controller is handed over twice.
                controllerLoadingStrategy.HandleResponsiveControllersFromDb(responsiveDbControllers);
                await controllerLoadingStrategy.HandleResponsiveDiscoveredControllers(responsiveDiscoveredControllers);
                
                List<VeldafenController>
                    nonResponsiveDbControllersList = nonResponsiveDbControllers.ToList();
                List<VeldafenController>
                    nonResponsiveDiscoveredControllersList =
                        nonResponsiveDiscoveredControllers.ToList();
                // Both failure lists are combined so the strategy gets one retry decision for all
                // silent controllers.
                var nonResponsiveControllers =
                    nonResponsiveDbControllersList.Concat(nonResponsiveDiscoveredControllersList).ToList();

                if (nonResponsiveControllers.Count > 0)
                {
                    bool shouldCheckAgain =
                        await controllerLoadingStrategy.ShouldCheckIfControllersAreResponsiveAgain(
                            nonResponsiveControllers);

                    // When no retry is wanted, only stored controllers get non-responsive
                    // handling, and the strategy's answer decides whether the controller page
                    // opens.
                    if (!shouldCheckAgain)
                    {
                        await controllerLoadingStrategy.HandleNonResponsiveControllersFromDb(
                            nonResponsiveDbControllersList);

                        return controllerLoadingStrategy
                            .ShouldNavigateToControllersPage(); //exit and display the controllers page
                    }
                    // Example: one of two stored and one of three discovered controllers stay
                    // silent. The next round checks just those two.
                    controllersFromDb = nonResponsiveDbControllersList; //retry the loop
                    controllersFromDiscovery = nonResponsiveDiscoveredControllersList; //retry the loop
                }
                else
                {
                    // Every controller answered, so the caller skips the controller page.
                    return false; //all controllers are responsive
                }
            }
        }

        /// <summary>
        /// Opens the firmware page only for non-null info marked required and requested. The
        /// per-controller files travel under the "controllersWithS3Objects" key.
        /// </summary>
        private async Task UpdateFirmwareIfNeeded()
        {
            FirmwareUpdateInfo updateInfo = await _veldafenFirmwareUpdateService.GetFirmwareUpdateInfo();

            if (updateInfo != null && updateInfo.IsFirmwareUpdateRequiredAndRequested)
            {
                NavigationParameters parameters = new NavigationParameters
                {
                    { "controllersWithS3Objects", updateInfo.FirmwareFilesToUpdateByController}
                };
                    
                await NavigationService.TestableNavigateAsyncByString(
                    nameof(FirmwareUpdatePage),
                    parameters,
                    true);
            }
        }

        /// <summary>
        /// Only after a refresh event: tile collections are emptied, controllers reloaded, schedule
        /// visibility refreshed, and the flag lowered last.
        /// </summary>
        private async Task InitializeControllersIfNeeded()
        {
            if (RefreshCloudControllersOnNextPageLoad)
            {
                ControllerTile.ClearControllerCollections();
                await InitializeControllers();
                ScheduleTile.RefreshScheduleButtonVisibility();
                RefreshCloudControllersOnNextPageLoad = false;
            }
        }

        /// <summary>
        /// The site button is shown only after its name is set, and this runs only on the
        /// cloud-mode path.
        /// </summary>
        private void RefreshCurrentSite()
        {
            Veldafen.Models.Sites.Site currentSite = _currentSiteRepo.GetCurrentSite();
            CurrentSiteButtonText = currentSite.Name;
            ShouldShowSiteButton = true;
        }

        private async void SettingsButtonTapped()
        {
            await NavigationService.TestableNavigateAsyncByString(nameof(SettingsPage), null, false);
        }

        private async void SiteButtonTapped()
        {
            await NavigationService.TestableNavigateAsyncByString(nameof(SitesPage), null, false);
        }

        /// <summary>
        /// Checks IsLamPluggedIn before asking for the microphone permission. When it is false, an
        /// alert is shown and no permission is requested.
        /// </summary>
        private async void OnAssignLightsTapped()
        {
            if (!_audioJackService.IsLamPluggedIn())
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.ASSIGN_LIGHTS_LAM_REQUIRED_TITLE,
                    AppStrings.ASSIGN_LIGHTS_LAM_REQUIRED_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            var permissionStatus = await _permissionUtilities.CheckAndRequestPermissions(Permission.Microphone,
                AppStrings.MICROPHONE_PERMISSION_DIALOG_MESSAGE);

            // Only Granted leads to the assign-lights page; denial or other statuses end without
            // feedback.
            if (permissionStatus == PermissionStatus.Granted)
            {
                await NavigationService.TestableNavigateAsyncByString(nameof(AssignLightsPage), null, false);
                return;
            }        
        }
        
        /// <summary>
        /// Skipped entirely on the old dashboard. A null stream from the picker ends the method
        /// without saving.
        /// </summary>
        internal async void SelectPictureForSite()
        {
            if (!IsNewDashboardEnabled())
            {
                return;
            }

            try
            {
                Stream imageStream = await _photoPickerService.GetImageStreamAsync();

                if (imageStream == null)
                {
                    return;
                }

                // The image source's factory hands back this same stream instance each time it is
                // called.
                ImageSource convertedImage = ImageSource.FromStream(() => imageStream);

                Veldafen.Models.Sites.Site currentSite = _currentSiteRepo.GetCurrentSite();
                // The key matches LoadCurrentSiteImage, so SiteImage reads back what is saved
                // here.
                string imageProperty = "SiteImage_" + currentSite.Guid;

                _imageDataRepo.SaveImage(imageProperty, convertedImage);

                // Notifying both properties makes the view re-run the getters and reload from
                // storage.
                RaisePropertyChanged(nameof(SiteImage));
                RaisePropertyChanged(nameof(HasSiteImage));
            }
            catch (Exception exception)
            {
                _errorHandler.TrackAndPublishToAnalytics(exception);
                await _errorHandler.ShowAlertPopup(AppResources.Generic_TryAgain_Text, AppResources.MainPage_SaveSiteImageError_Text);
            }
        }

        public bool IsNewDashboardEnabled()
        {
            return _appSettings.IsNewDashboardEnabled();
        }

        /// <summary>
        /// The action sheet opens only when at least one controller is responsive. Its buttons call
        /// DeleteSitePhoto, SelectPictureForSite or nothing.
        /// </summary>
        private async void ShowSitePhotoOptions()
        {
            if (!_sessionData.HasAtLeastOneResponsiveController())
            {
                return;
            }

            IActionSheetButton deletePhotoButton = ActionSheetButton.CreateButton(text: AppStrings.DELETE_PHOTO_TEXT, action: DeleteSitePhoto);
            IActionSheetButton choosePhotoButton = ActionSheetButton.CreateButton(text: AppStrings.CHOOSE_PHOTO_TEXT, action: SelectPictureForSite);
            IActionSheetButton cancelButton = ActionSheetButton.CreateButton(text: AppResources.Generic_DialogBox_Cancel, action: () => { });

            await _pageDialogService.DisplayActionSheetAsync(
                title: AppStrings.PHOTO_SELECTION_ACTION_SHEET_TITLE,
                deletePhotoButton, 
                choosePhotoButton,
                cancelButton);
        }

        /// <summary>
        /// Removes the current site's stored image under the shared key and notifies both bindings
        /// so the view re-reads them.
        /// </summary>
        internal void DeleteSitePhoto() 
        {
            Veldafen.Models.Sites.Site currentSite = _currentSiteRepo.GetCurrentSite();
            string imageProperty = "SiteImage_" + currentSite.Guid;

            _imageDataRepo.RemoveSiteImage(imageProperty);

            RaisePropertyChanged(nameof(SiteImage));
            RaisePropertyChanged(nameof(HasSiteImage));
        }

        /// <summary>
        /// The navigation call is not awaited, so the command completes as soon as navigation is
        /// started.
        /// </summary>
        private void GoToMySites()
        {
            NavigationService.TestableNavigateAsyncByString(
                nameof(MySites), 
                null, 
                false);
        }
        #endregion
    }
}
