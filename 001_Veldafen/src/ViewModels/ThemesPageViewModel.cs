/*
 * Backs the theme list page. It loads themes from session data into a collection of theme view
 * models, keeps favorites in step with a favorites repo, and turns user actions into work for the
 * controllers (through the session data) or into navigation to a details page. Page appearing
 * subscribes to events, reloads the list and may hand off to the setup wizard's schedule step.
 * Page disappearing saves favorites and unsubscribes. Turning a theme on, copying and deleting
 * show a modal busy overlay and send exceptions to the error handler, while a status tracker
 * records whether a list load is running when favorites are saved.
 */
using Veldafen;
using Veldafen.Services;
using Veldafen.Site.Theme;
using System;
using System.Threading.Tasks;
using Veldafen.Services.Constants;
using Veldafen.Services.Errors;
using Veldafen.Services.StatusTracker;
using Veldafen.Site.Favorites;
using Veldafen.Models;
using System.Linq;
using System.Collections.ObjectModel;
using Prism.Navigation;
using Prism.Commands;
using Prism.Events;
using Veldafen.Helpers;
using Prism.Services;
using Veldafen.Services.Data;
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms.Internals;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// Command handlers are async void, so callers cannot await them. Error handling lives either
    /// in the handler itself or in the Task method it awaits.
    /// </summary>
    public class ThemesPageViewModel : PageViewModelBase
    {
        // MARK: - Private Variables

        private readonly IDeviceService _deviceService;

        private readonly IErrorHandler _errorHandler;

        private readonly IFavoritesRepo _favoritesRepo;

        private readonly IPageDialogService _pageDialogService;

        private readonly ISessionData _sessionData;

        /// <summary>
        /// Builds the ObservableCollection that ThemeVmList is set to, both on page load and on a
        /// refresh from the controllers.
        /// </summary>
        private readonly IThemeViewModelFactory _themeViewModelFactory;

        private readonly IBrowser _browser;

        private readonly ISetupWizard _setupWizard;

        private bool _isBusy;

        private bool _isCopyThemeButtonVisible;

        private bool _isDeleteButtonVisible;

        private bool _isFavoritesToggleVisible;

        private string _modalBusyText;

        private bool _shouldShowModalBusyView;

        /// <summary>
        /// Set to Started at the start of PopulateThemesList and to Stopped at its end. Its
        /// IsInProgress value goes to SaveFavoritesIn on disappearing and pull-to-refresh, so the
        /// repo is told whether a load is running when it gets the list.
        /// </summary>
        private readonly ThreadSafeStatusTracker _isThemesLoadInProgress;

        private bool _isHelpTextVisible;

        private readonly IControllerUtilities _controllerUtilities;

        // MARK: - Constructors

        public ThemesPageViewModel(IEventAggregator eventAggregator,
                                    INavigationService navigationService,
                                    ISessionData sessionData,
                                    IPageDialogService pageDialogService,
                                    IDeviceService deviceService,
                                    IFavoritesRepo favoritesRepo,
                                    IErrorHandler errorHandler,
                                    IThemeViewModelFactory themeViewModelFactory,
                                    IBrowser browser,
                                    ISetupWizard setupWizard,
                                    IControllerUtilities controllerUtilities) : base(eventAggregator, navigationService)
        {
            EventAggregator = eventAggregator;
            NavigationService = navigationService;
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _deviceService = deviceService;
            _favoritesRepo = favoritesRepo;
            _errorHandler = errorHandler;
            _themeViewModelFactory = themeViewModelFactory;
            _browser = browser;
            _setupWizard = setupWizard;
            _controllerUtilities = controllerUtilities;

            _isThemesLoadInProgress = new ThreadSafeStatusTracker();

            // Commands without the New prefix target "ThemeDetailsPage" and a settings sheet with
            // a delete entry. The New ones target "NewThemeDetailsPage" and a sheet that offers
            // sort by favorites instead of delete.
            AddThemeCommand = new DelegateCommand(AddTheme);
            NewAddThemeCommand = new DelegateCommand(NewAddTheme);
            TurnThemeOnCommand = new DelegateCommand<ThemeViewModel>(TurnThemeOn);
            PullToRefreshCommand = new DelegateCommand(PullToRefresh);
            EditThemeCommand = new DelegateCommand<ThemeViewModel>(EditTheme);
            NewEditThemeCommand = new DelegateCommand<ThemeViewModel>(NewEditTheme);
            DeleteThemeCommand = new DelegateCommand<ThemeViewModel>(DeleteTheme);
            ShowThemeSettingsCommand = new DelegateCommand(ShowThemeSettings);
            NewShowThemeSettingsCommand = new DelegateCommand(NewShowThemeSettings);
            CopyThemeCommand = new DelegateCommand<ThemeViewModel>(CopyTheme);
            NewCopyThemeCommand = new DelegateCommand<ThemeViewModel>(NewCopyTheme);
            SelectFavoriteButtonTappedCommand = new DelegateCommand<ThemeViewModel>(OnSelectFavoriteButtonTapped);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
        }

        // MARK: - Properties

        public DelegateCommand AddThemeCommand { get; }

        public DelegateCommand NewAddThemeCommand { get; }

        public DelegateCommand<ThemeViewModel> TurnThemeOnCommand { get; }

        public DelegateCommand PullToRefreshCommand { get; }

        public DelegateCommand<ThemeViewModel> EditThemeCommand { get; }

        public DelegateCommand<ThemeViewModel> NewEditThemeCommand { get; }

        public DelegateCommand<ThemeViewModel> DeleteThemeCommand { get; }

        public DelegateCommand ShowThemeSettingsCommand { get; }

        public DelegateCommand NewShowThemeSettingsCommand { get; }

        public DelegateCommand<ThemeViewModel> CopyThemeCommand { get; }

        public DelegateCommand<ThemeViewModel> NewCopyThemeCommand { get; }

        public DelegateCommand<ThemeViewModel> SelectFavoriteButtonTappedCommand { get; }

        public DelegateCommand OnPageAppearingCommand { get; }

        public DelegateCommand OnPageDisappearingCommand { get; }

        public ObservableCollection<ThemeViewModel> ThemeVmList
        {
            get => _themeVmList;
            set => SetProperty(ref _themeVmList, value);
        }
        /// <summary>
        /// Starts as an empty collection so the list has a value to bind to before the first load.
        /// Later code still checks for null because the factory's result replaces it.
        /// </summary>
        private ObservableCollection<ThemeViewModel> _themeVmList = new ObservableCollection<ThemeViewModel>();

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsHelpTextVisible
        {
            get => _isHelpTextVisible;
            set => SetProperty(ref _isHelpTextVisible, value);
        }

        public bool IsDeleteButtonVisible
        {
            get => _isDeleteButtonVisible;
            set => SetProperty(ref _isDeleteButtonVisible, value);
        }

        public bool ShouldShowModalBusyView
        {
            get => _shouldShowModalBusyView;
            set => SetProperty(ref _shouldShowModalBusyView, value);
        }

        public string ModalBusyText
        {
            get => _modalBusyText;
            set => SetProperty(ref _modalBusyText, value);
        }

        public bool IsCopyThemeButtonVisible
        {
            get => _isCopyThemeButtonVisible;
            set => SetProperty(ref _isCopyThemeButtonVisible, value);
        }

        public bool IsFavoritesToggleVisible
        {
            get => _isFavoritesToggleVisible;
            set => SetProperty(ref _isFavoritesToggleVisible, value);
        }

        /// <summary>
        /// Any exception from the steps below ends the sequence and is shown through the error
        /// handler.
        /// </summary>
        public async void OnPageAppearing()
        {
            try
            {
                SubscribeToEvents();

                // Must be set before RefreshThemesProperties, because this flag decides whether
                // item images are refreshed there.
                IsFavoritesToggleVisible = _favoritesRepo.IsFavoritesFeatureEnabled();

                RefreshThemesProperties();
                await PopulateThemesList();

                // This is async void and not awaited, so it runs on after this handler returns and
                // catches its own errors.
                NavigateToSchedulePageIfAppropriate();
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        public async void OnPageDisappearing()
        {
            try
            {
                // The in-progress flag tells the repo whether PopulateThemesList is still running
                // at the moment the page goes away.
                _favoritesRepo.SaveFavoritesIn(ThemeVmList, _isThemesLoadInProgress.IsInProgress());
                SetHiddenButtonVisibilityFalse();
                UnsubscribeFromEvents();
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }

        public override void SubscribeToEvents()
        {
            UnsubscribeFromEvents(); // To prevent accidental duplicate subscriptions
            base.SubscribeToEvents();
            EventAggregator.GetEvent<ThemeDeletedEvent>().Subscribe(OnThemeDeleted);
            EventAggregator.GetEvent<DisplayInfoAlertEvent>().Subscribe(OnDisplayInfoAlert);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            EventAggregator.GetEvent<ThemeDeletedEvent>().Unsubscribe(OnThemeDeleted);
            EventAggregator.GetEvent<DisplayInfoAlertEvent>().Unsubscribe(OnDisplayInfoAlert);
        }

        // Used to update UI when controllers respond - ORTHOGONAL to other processes
        internal async Task RefreshThemeListFromControllersAsync()
        {
            // Set before the fetch and cleared in finally, so it drops back to false whether the
            // fetch succeeds or throws.
            IsBusy = true;

            try
            {
                var sessionThemes = await _sessionData.GetSyncedThemeListFromControllersAsync();
                ThemeVmList = _themeViewModelFactory.GetThemeVmCollection(sessionThemes);
            }
            catch
            {
                // Any exception from the fetch or the factory is handled as no controllers being
                // found, and the exception itself is not passed to the error handler.
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
            finally
            {
                IsBusy = false;
            }
        }

        internal async Task<bool> CanAddNewTheme()
        {
            // When ThemeVmList is null, ?.Count gives null and this comparison is false, so no
            // dialog shows and the last line returns false. Example: with the list at exactly
            // MaxNumberOfThemes items, the limit dialog shows and false is returned.
            if (ThemeVmList?.Count >= VeldafenConstants.MaxNumberOfThemes)
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppStrings.THEME_LIMIT_DIALOG_TITLE,
                    AppStrings.THEME_LIMIT_DIALOG_MESSAGE,
                    AppStrings.OK_BUTTON_TEXT);

                return false;
            }

            // Below the limit, the answer comes from the same session check that gates delete mode
            // and copy mode.
            return ThemeVmList != null && Utilities.CanProceedWithCommandThatWouldModifyTheme(_sessionData);
        }

        internal async Task DeleteThemeAsync(ThemeViewModel themeVmToDelete)
        {
            // With both an accept and a cancel text given, the dialog returns true only for the
            // accept button.
            var userCanDeleteThisTheme = await _pageDialogService.DisplayAlertAsync(
                    AppStrings.DELETE_THEME_CONFIRMATION_TITLE,
                    AppStrings.DELETE_THEME_CONFIRMATION_MESSAGE,
                    AppResources.Generic_DeletePrompt_Text, // Text for the two buttons generally seen on a confirmation pop-up
                    AppResources.Generic_DialogBox_Cancel);

            if (userCanDeleteThisTheme)
            {
                ShouldShowModalBusyView = true;
                ModalBusyText = AppResources.ThemesPage_DeleteThemeBusyModal_Text;

                try
                {
                    // The controllers are asked to delete first. The image and the list entry are
                    // removed only if that call returns without throwing, so a delete that throws
                    // leaves the theme in the list.
                    Validate(themeVmToDelete);
                    await _sessionData.DeleteThemeFromAllControllers(themeVmToDelete.Theme);
                    themeVmToDelete.RemoveImage();
                    ThemeVmList.Remove(themeVmToDelete);
                }
                catch (Exception ex)
                {
                    await _errorHandler.TrackAndShowPopUpFor(ex);
                }
                finally
                {
                    ShouldShowModalBusyView = false;
                    ModalBusyText = string.Empty;
                }
            }
        }

        internal async void TurnThemeOn(ThemeViewModel themeToTurnOn)
        {
            // A null view model passes a null theme on, which ValidateInputs rejects inside the
            // try of TurnThemeOnAsync.
            await TurnThemeOnAsync(themeToTurnOn?.Theme);
        }

        internal async Task TurnThemeOnAsync(VeldafenTheme themeToTurnOn)
        {
            try
            {
                // Validation runs before the overlay text is set or the overlay shown. A null
                // theme or bad list goes straight to the error handler, though the finally block
                // still waits out the delay.
                ValidateInputs(themeToTurnOn);
                ModalBusyText = string.Format(AppResources.Generic_ApplyingSpecificTheme_Text, themeToTurnOn.Name);
                ShouldShowModalBusyView = true;
                await themeToTurnOn.TurnOn(_sessionData);
                // Clears LastThemeTurnedOn on every item except the one whose Theme compares equal
                // with == to the theme just turned on.
                foreach (var themeVm in ThemeVmList)
                    themeVm.LastThemeTurnedOn = themeVm.Theme == themeToTurnOn;
                // Sets IsThemeOn true, so a second turn-on of the same theme keeps it on.
                themeToTurnOn.IsThemeOn = true;
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
            finally
            {
                // The delay runs on success and on failure alike, keeping the overlay up for
                // TurnOnThemeDelayMilliseconds before it is hidden.
                await Task.Delay(VeldafenConstants.TurnOnThemeDelayMilliseconds);
                ShouldShowModalBusyView = false;
            }
        }

        internal string GenerateUniqueNameForCopiedTheme(VeldafenTheme themeToCopy)
        {
            // Throws if the list is null or any item is null or has a null name, so the Any checks
            // below can read every item's Name.
            ValidateThemesList();

            // The first candidate uses the source's ThemeIndexLetter, and each later pass rebuilds
            // it from ThemeIndexLetter + i, starting at i = 2. Example: if the first candidate
            // already names a theme and the one built with i = 2 does not, the next pass breaks
            // and returns that second name.
            var stringToAppendToCopiedTheme = string.Format(AppResources.CopyOfTheme_Text, themeToCopy.ThemeIndexLetter);
            for (var i = 2; i <= VeldafenConstants.MaxNumberOfThemes; i++)
            {
                if (!ThemeVmList.Any(t => t.Name == stringToAppendToCopiedTheme))
                    break;
                stringToAppendToCopiedTheme = string.Format(AppResources.CopyOfTheme_Text, themeToCopy.ThemeIndexLetter + i);
            }
            return stringToAppendToCopiedTheme;
        }

        internal void EnableDeleteMode()
        {
            // When the session check fails, the method returns without touching the buttons,
            // leaving whichever mode was already active.
            var canProceed = Utilities.CanProceedWithCommandThatWouldModifyTheme(_sessionData);
            if (!canProceed)
                return;

            // Copy mode and delete mode exclude each other: enabling one hides the other's button.
            IsCopyThemeButtonVisible = false;
            IsDeleteButtonVisible = true;
        }

        internal void CancelActionSheet()
        {
            SetHiddenButtonVisibilityFalse();
        }

        internal async void SortThemesByName()
        {
            if (ThemeVmList != null)
            {
                // A new collection is assigned rather than sorting in place, so the bound list is
                // replaced through the property setter. OrderBy is stable, so themes with equal
                // names keep their previous relative order, and a null item's null key sorts
                // first.
                ThemeVmList = new ObservableCollection<ThemeViewModel>(ThemeVmList.OrderBy(t => t?.Name));
                // The new order is then sent to the controllers and saved, with failures handled
                // inside SendSortOrderToControllers.
                await SendSortOrderToControllers(ThemeVmList);
            }
            else
            {
                // A null list is replaced by an empty one, and nothing is sent to the controllers.
                ThemeVmList = new ObservableCollection<ThemeViewModel>();
            }
        }

        internal async void SortThemesByIndex()
        {
            if (ThemeVmList != null)
            {
                // Same as the name sort, keyed on ThemeIndex; a null item gives a null key, which
                // sorts ahead of any index.
                ThemeVmList = new ObservableCollection<ThemeViewModel>(ThemeVmList.OrderBy(t => t?.ThemeIndex));
                await SendSortOrderToControllers(ThemeVmList);
            }
            else
            {
                ThemeVmList = new ObservableCollection<ThemeViewModel>();
            }
        }

        internal async void SortByFavorites()
        {
            if (ThemeVmList != null)
            {
                // The key is the negated favorite flag, and false sorts before true, so favorites
                // come first. Example: A (not favorite), B (favorite) and C (favorite) get keys
                // true, false and false, and end as B, C, A, with B staying before C because the
                // sort is stable.
                ThemeVmList = new ObservableCollection<ThemeViewModel>(ThemeVmList.OrderBy(t => !t?.IsFavorite));
                await SendSortOrderToControllers(ThemeVmList);
            }
            else
            {
                ThemeVmList = new ObservableCollection<ThemeViewModel>();
            }
        }

        internal async Task SendSortOrderToControllers(ObservableCollection<ThemeViewModel> orderedThemeVmList)
        {
            try
            {
                // The repo converts the view models into a theme collection in display order.
                // Storage is rewritten only after the controllers accept the new order, and a
                // failure in any of the three steps goes to the shared no-controller alert helper.
                var orderedThemeCollection = _favoritesRepo.ConvertToThemeCollection(orderedThemeVmList);
                await _sessionData.ReorderThemesOnAllControllers(orderedThemeCollection);
                await _sessionData.ResaveThemesToSecureStorage();
            }
            catch
            {
                await Utilities.AlertUserToNoControllerSituationAndNavigateToControllersAsync(
                    _deviceService,
                    _pageDialogService,
                    NavigationService,
                    _browser);
            }
        }

        internal void EnableCopyThemeMode()
        {
            var canProceed = Utilities.CanProceedWithCommandThatWouldModifyTheme(_sessionData);
            if (!canProceed)
                return;

            IsDeleteButtonVisible = false;
            IsCopyThemeButtonVisible = true;
        }

        // MARK: - Private Methods

        async void ShowThemeSettings()
        {
            // Without a responsive controller the handler returns and no sheet is shown.
            if(!_sessionData.HasAtLeastOneResponsiveController())
                return;
            
            // Each button runs its action when picked. The sort actions are async void, so they
            // return to the sheet at their first await.
            var sortByNameButton = ActionSheetButton.CreateButton(AppStrings.THEME_SETTINGS_SORT_BY_NAME, SortThemesByName);
            var sortByIndexButton = ActionSheetButton.CreateButton(AppStrings.THEME_SETTINGS_SORT_BY_LETTER, SortThemesByIndex);
            var copyThemeButton = ActionSheetButton.CreateButton(AppStrings.THEME_SETTINGS_COPY_THEME, EnableCopyThemeMode);
            var deleteButton = ActionSheetButton.CreateButton(AppStrings.THEME_SETTINGS_DELETE, EnableDeleteMode);
            var cancelActionSheet = ActionSheetButton.CreateButton(AppResources.Generic_DialogBox_Cancel, CancelActionSheet);

            await _pageDialogService.DisplayActionSheetAsync(
                AppStrings.THEME_SETTINGS_ACTION_SHEET_TITLE,
                sortByNameButton,
                sortByIndexButton,
                copyThemeButton,
                deleteButton,
                cancelActionSheet);
        }

        async void NewShowThemeSettings()
        {
            if(!_sessionData.HasAtLeastOneResponsiveController())
                return;
            
            // Unlike ShowThemeSettings, this sheet offers sort by favorites and has no delete
            // entry.
            var sortByNameButton = ActionSheetButton.CreateButton(AppResources.ThemesPage_SortByName_Text, SortThemesByName);
            var sortByIndexButton = ActionSheetButton.CreateButton(AppResources.ThemesPage_SortByLetter_Text, SortThemesByIndex);
            var sortByFavorites = ActionSheetButton.CreateButton(AppResources.ThemesPage_SortByFavorites_Text, SortByFavorites);
            var copyThemeButton = ActionSheetButton.CreateButton(AppStrings.THEME_SETTINGS_COPY_THEME, EnableCopyThemeMode);
            var cancelActionSheet = ActionSheetButton.CreateButton(AppResources.Generic_DialogBox_Cancel, CancelActionSheet);

            await _pageDialogService.DisplayActionSheetAsync(
                AppStrings.THEME_SETTINGS_ACTION_SHEET_TITLE,
                sortByNameButton,
                sortByIndexButton,
                sortByFavorites,
                copyThemeButton,
                cancelActionSheet);
        }

        async void CopyTheme(ThemeViewModel themeVmToCopy)
        {
            try
            {
                // A null view model passes a null theme on, which CopyThemeAsync rejects by
                // throwing before the overlay appears.
                await CopyThemeAsync(themeVmToCopy?.Theme);
            }
            catch (Exception ex)
            {
                ShouldShowModalBusyView = false;
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        /// <summary>
        /// Throws on a null theme or a bad list; the caller shows the error and clears the overlay
        /// when an exception escapes.
        /// </summary>
        async Task CopyThemeAsync(VeldafenTheme themeToCopy)
        {
            ValidateInputs(themeToCopy);

            ModalBusyText = AppStrings.COPY_THEME_MODAL_TEXT;
            ShouldShowModalBusyView = true;

            //copying def themes causes a freeze because they dont have groups attatched
            if (themeToCopy.GroupsInTheme == null || themeToCopy.GroupsInTheme.Count < 1)
            {
                await _sessionData.GetGroupsForThemeFromAllControllersAsync(themeToCopy.ThemeIndex);
            }

            // CanAddNewTheme may show the limit dialog while the copy overlay is still up, because
            // the overlay is only cleared after this branch.
            if (await CanAddNewTheme())
            {
                // The clone gets a name from GenerateUniqueNameForCopiedTheme and ThemeIndex -1 in
                // place of the source's index. It is handed to the details page with userIntent
                // "copyTheme" and is not saved by this method.
                var newCopiedTheme = themeToCopy.CloneFromTheme();
                newCopiedTheme.Name = GenerateUniqueNameForCopiedTheme(themeToCopy);
                newCopiedTheme.ThemeIndex = -1;

                var navParams = new NavigationParameters { { "userIntent", "copyTheme" }, { "theme", newCopiedTheme } };
                await Utilities.TestableNavigateAsyncByString(NavigationService, "ThemeDetailsPage", navParams, false);
            }
            else
            {
                // When the limit is reached or the session check fails, copy mode is turned off so
                // the copy buttons disappear.
                IsCopyThemeButtonVisible = false;
            }

            ShouldShowModalBusyView = false;

        }

        async void NewCopyTheme(ThemeViewModel themeVmToCopy)
        {
            try
            {
                await NewCopyThemeAsync(themeVmToCopy?.Theme);
            }
            catch (Exception ex)
            {
                ShouldShowModalBusyView = false;
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        /// <summary>
        /// Same steps as CopyThemeAsync, except that it navigates to "NewThemeDetailsPage".
        /// </summary>
        async Task NewCopyThemeAsync(VeldafenTheme themeToCopy)
        {
            ValidateInputs(themeToCopy);

            ModalBusyText = AppStrings.COPY_THEME_MODAL_TEXT;
            ShouldShowModalBusyView = true;

            //copying def themes causes a freeze because they dont have groups attatched
            if (themeToCopy.GroupsInTheme == null || themeToCopy.GroupsInTheme.Count < 1)
            {
                await _sessionData.GetGroupsForThemeFromAllControllersAsync(themeToCopy.ThemeIndex);
            }

            if (await CanAddNewTheme())
            {
                var newCopiedTheme = themeToCopy.CloneFromTheme();
                newCopiedTheme.Name = GenerateUniqueNameForCopiedTheme(themeToCopy);
                newCopiedTheme.ThemeIndex = -1;

                var navParams = new NavigationParameters { { "userIntent", "copyTheme" }, { "theme", newCopiedTheme } };
                await Utilities.TestableNavigateAsyncByString(NavigationService, "NewThemeDetailsPage", navParams, false);
            }
            else
            {
                IsCopyThemeButtonVisible = false;
            }

            ShouldShowModalBusyView = false;
        }

        /// <summary>
        /// Throws a plain Exception with a localized message, which callers' catch blocks pass to
        /// the error handler for display.
        /// </summary>
        void ValidateInputs(VeldafenTheme theme)
        {
            if (theme == null)
            {
                throw new Exception(AppResources.ThemesPage_NullThemeActionErrorDialogBox_Text);
            }

            ValidateThemesList();
        }

        void ValidateThemesList()
        {
            // The null-conditional catches both a null item and a null name, and one such item
            // rejects the whole list.
            if (ThemeVmList == null || ThemeVmList.Any(themeVm => themeVm?.Name == null))
            {
                throw new Exception(AppResources.ThemesPage_NullThemeVmListErrorDialogBox_Text);
            }
        }


        private async void DeleteTheme(ThemeViewModel themeVmToDelete)
        {
            await DeleteThemeAsync(themeVmToDelete);
        }

        private async void AddTheme()
        {
            if (await CanAddNewTheme())
            {
                // No parameters are passed, whereas edit passes a "theme" and copy passes a
                // "theme" plus a "userIntent".
                await Utilities.TestableNavigateAsyncByString(NavigationService, "ThemeDetailsPage", navigationParams: null, useModalNavigation: false);
            }
        }

        private async void NewAddTheme()
        {
            if (await CanAddNewTheme())
            {
                await Utilities.TestableNavigateAsyncByString(NavigationService, "NewThemeDetailsPage", navigationParams: null, useModalNavigation: false);
            }
        }

        private async void EditTheme(ThemeViewModel themeVmToEdit)
        {
            try
            {
                // Validate throws for a null view model or one whose Theme is null, so the theme
                // passed on is never null.
                Validate(themeVmToEdit);
                var navigationParams = new NavigationParameters { { "theme", themeVmToEdit.Theme } };
                await Utilities.TestableNavigateAsyncByString(NavigationService, "ThemeDetailsPage", navigationParams, false);
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }

        private async void NewEditTheme(ThemeViewModel themeVmToEdit)
        {
            try
            {
                Validate(themeVmToEdit);
                var navigationParams = new NavigationParameters { { "theme", themeVmToEdit.Theme } };
                await Utilities.TestableNavigateAsyncByString(NavigationService, "NewThemeDetailsPage", navigationParams, false);
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }

        void RefreshThemesProperties()
        {
            // Runs over the items already in the list, before PopulateThemesList replaces the
            // collection. Names are refreshed on every item, images only when the favorites toggle
            // is visible.
            ThemeVmList?.ForEach(themeVm =>
            {
                themeVm.RefreshName();
            });

            if (IsFavoritesToggleVisible)
            {
                ThemeVmList?.ForEach(themeVm =>
                {
                    themeVm.RefreshImage();
                });
            }
        }

        private async void PullToRefresh()
        {
            try
            {
                // Favorites are saved before the list is cleared, so the current toggles reach the
                // repo before the items are dropped.
                _favoritesRepo.SaveFavoritesIn(ThemeVmList, _isThemesLoadInProgress.IsInProgress());
                ThemeVmList?.Clear();
                // The result of this call is discarded; PopulateThemesList rebuilds the list from
                // _sessionData.ControllerThemes after PreCacheThemes.
                await _sessionData.GetSyncedThemeListFromControllersAsync();
                await PopulateThemesList();
                // IsBusy is cleared on success here, and in the catch after an exception.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        private async Task PopulateThemesList()
        {
            // Started is recorded before anything else, and Stopped only as the last step. The
            // buttons are hidden so neither copy mode nor delete mode carries over into a reload.
            _isThemesLoadInProgress.UpdateStatusToBe(ThreadStatus.Started);
            SetHiddenButtonVisibilityFalse();

            await _sessionData.PreCacheThemes();
            // Replaces the collection with one built from the session's cached themes, and the
            // favorites repo then applies saved favorites to these new items.
            ThemeVmList = _themeViewModelFactory.GetThemeVmCollection(_sessionData.ControllerThemes);

            // A null or empty result shows the help text; this method only ever sets it to true.
            if (ThemeVmList == null || ThemeVmList.Count == 0)
            {
                IsHelpTextVisible = true;
            }

            _favoritesRepo.SyncFavoritesThemesWith(ThemeVmList);
            _isThemesLoadInProgress.UpdateStatusToBe(ThreadStatus.Stopped);
        }

        private void OnSelectFavoriteButtonTapped(ThemeViewModel themeVm)
        {
            try
            {
                Validate(themeVm);
                // The flag is flipped on the view model only, and it reaches the repo when
                // favorites are saved on disappearing or pull-to-refresh.
                themeVm.IsFavorite = !themeVm.IsFavorite;
            }
            catch (Exception e)
            {
                // The handler is synchronous, so the returned task is not awaited.
                _errorHandler.TrackAndShowPopUpFor(e);
            }
        }

        void OnThemeDeleted(string themeName)
        {
            // Matches by name and removes only the first match; a name that is not in the list is
            // ignored.
            var themeVm = ThemeVmList.FirstOrDefault(themeVm2 => themeVm2?.Name == themeName);
            if (themeVm != null)
            {
                ThemeVmList.Remove(themeVm);
            }
        }

        void OnDisplayInfoAlert(InfoAlertArgs infoAlertArgs)
        {
            // The alert is started but not awaited, so the handler returns before the user
            // dismisses it.
            _pageDialogService.DisplayAlertAsync(infoAlertArgs.Title, infoAlertArgs.Message, AppStrings.OK_BUTTON_TEXT);
        }

        void SetHiddenButtonVisibilityFalse()
        {
            // Called on load, on page disappearing and on cancel from the settings sheet, so that
            // neither the delete nor the copy button stays visible.
            IsDeleteButtonVisible = false;
            IsCopyThemeButtonVisible = false;
        }

        static void Validate(ThemeViewModel themeVm)
        {
            if (themeVm?.Theme == null)
            {
                throw new Exception(AppResources.ThemesPage_NullThemeErrorDialogBox_Text);
            }
        }

        public async void NavigateToSchedulePageIfAppropriate()
        {
            try
            {
                // Schedules are fetched only when the wizard reports it is in progress. Timelines
                // are then fetched one at a time in list order until one has no events. Example:
                // with three schedules where the second has no events, two timelines are fetched
                // and the second schedule is opened in "NewScheduleDetailsPage".
                var isSetupWizardInProgress = await _setupWizard.CreateScheduleIfAppropriate();
                if (isSetupWizardInProgress)
                {
                    ShouldShowModalBusyView = true;
                    var schedules = await _sessionData.GetScheduleListOrchestratorAsync();
                    if (schedules != null)
                    {
                        VeldafenSchedule firstProgramWithNoEvents = null;
                        foreach (var program in schedules)
                        {
                            var programTimeline = await _sessionData.GetScheduleFromAllControllersAsync(program.ScheduleIndex);

                            if (programTimeline.ScheduleEvents.Count == 0)
                            {
                                firstProgramWithNoEvents = program;
                                break;
                            }
                        }


                        ShouldShowModalBusyView = false;
                        if (firstProgramWithNoEvents != null)
                        {
                            //Navigate to Program with no events
                            var navParams = new NavigationParameters();
                            navParams.Add("schedule", firstProgramWithNoEvents);
                            await Utilities.TestableNavigateAsyncByString(NavigationService, "NewScheduleDetailsPage", navParams, false);

                        }
                        else
                        {
                            // When every schedule already has events, the wizard is deactivated
                            // before the alert is shown.
                            _setupWizard.Deactivate();
                            await _pageDialogService.DisplayAlertAsync("No Programs Available", "All Programs Already Have Events", "OK");
                        }
                    }

                    ShouldShowModalBusyView = false;
                }
            }
            catch (Exception ex)
            {
                // Clears the overlay on any exception from the wizard, the schedule list or a
                // timeline fetch.
                ShouldShowModalBusyView = false;
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }
    }
}
