/*
 * Lets the user pick one theme for a schedule event and passes the choice back or forward through
 * Prism navigation. OnNavigatingTo loads the themes from session data, fetching them only when the
 * session holds none. It wraps each theme in a favorites-aware ThemeViewModel, then reads the
 * themeIndex, schedule and scheduleEvent parameters and marks one theme selected. The IsSelected
 * flag on the VeldafenTheme objects is the shared selection state: the radio-button command keeps
 * a single one set, and the back and done handlers read it to build the parameters they send.
 * OnNavigatingTo must have run before those handlers, since they read AvailableThemes and
 * Schedule.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Site.Favorites;
using Veldafen.Site.Theme;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using static Veldafen.Services.Utilities;

namespace Veldafen.ViewModels
{
    public class SelectThemeForScheduleEventPageViewModel : PageViewModelBase
    {
        #region FIELDS
        private readonly ISessionData _sessionData;
        private readonly IFavoritesRepo _favoritesRepo;
        private readonly IThemeViewModelFactory _themeViewModelFactory;

        private string _modalBusyText;
        private bool _isGettingThemes;
        /// <summary>
        /// ThemeIndex of the event's theme when the page opened (0 when the event had none).
        /// </summary>
        private int? _originalThemeIndex;
        private VeldafenSchedule _schedule;
        private VeldafenScheduleEvent _scheduleEvent;
        /// <summary>
        /// Model themes whose IsSelected flags are the page's selection; every handler reads the
        /// choice from here, not from the wrapper list.
        /// </summary>
        private ObservableCollection<VeldafenTheme> _availableThemes = new ObservableCollection<VeldafenTheme>();
        /// <summary>
        /// Favorites-aware wrappers built from the same themes; selection is never read from this
        /// collection.
        /// </summary>
        private ObservableCollection<ThemeViewModel> _availableThemesVM = new ObservableCollection<ThemeViewModel>();
        #endregion //End Of Fields


        #region PROPERTIES
        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand NewOnBackButtonTappedCommand { get; set; }
        public DelegateCommand<VeldafenTheme> LeftRadioButtonCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand OnPressingDoneCommand { get; }

        public ObservableCollection<VeldafenTheme> AvailableThemes
        {
            get => _availableThemes;
            set => SetProperty(ref _availableThemes, value);
        }

        public ObservableCollection<ThemeViewModel> AvailableThemesVM
        {
            get => _availableThemesVM;
            set => SetProperty(ref _availableThemesVM, value);
        }

        public string ModalBusyText
        {
            get => _modalBusyText;
            private set => SetProperty(ref _modalBusyText, value);
        }

        public bool IsGettingThemes
        {
            get => _isGettingThemes;
            set => SetProperty(ref _isGettingThemes, value);
        }

        public int? OriginalThemeIndex
        {
            get => _originalThemeIndex;
            set => SetProperty(ref _originalThemeIndex, value);
        }

        public VeldafenSchedule Schedule
        {
            get => _schedule;
            set => SetProperty(ref _schedule, value);
        }

        public VeldafenScheduleEvent ScheduleEvent
        {
            get => _scheduleEvent;
            set => SetProperty(ref _scheduleEvent, value);
        }
        #endregion //END OF PROPERTIES

        #region METHODS
        public SelectThemeForScheduleEventPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISessionData sessionData,
            IThemeViewModelFactory themeViewModelFactory,
            IFavoritesRepo favoritesRepo)
            : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _themeViewModelFactory = themeViewModelFactory;
            _favoritesRepo = favoritesRepo;

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            NewOnBackButtonTappedCommand = new DelegateCommand(NewOnBackButtonTapped);
            LeftRadioButtonCommand = new DelegateCommand<VeldafenTheme>(OnLeftRadioButtonTapped);
            OnPressingDoneCommand = new DelegateCommand(UpdatingSelectedThemeForEvent);
        }

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Themes are fetched only when the session cache is null or empty; IsGettingThemes is
            // true just while that fetch is awaited.
            if (_sessionData.ControllerThemes == null || _sessionData.ControllerThemes.Count == 0)
            {
                ModalBusyText = AppStrings.LOADING_THEMES_TEXT;
                IsGettingThemes = true;
                var themes = await _sessionData.GetThemesForUseInApp();
                IsGettingThemes = false;

                AvailableThemes = new ObservableCollection<VeldafenTheme>(themes);
                foreach (var item in AvailableThemes)
                {
                    AvailableThemesVM.Add(_themeViewModelFactory.GetThemeViewModel(item));
                    // The sync runs over the whole wrapper list after each Add, so every wrapper
                    // has its favorite state by the end of the loop.
                    _favoritesRepo.SyncFavoritesThemesWith(AvailableThemesVM);
                }
            }
            else
            {
                AvailableThemes = new ObservableCollection<VeldafenTheme>(_sessionData.ControllerThemes);
                foreach (var item in AvailableThemes)
                {
                    AvailableThemesVM.Add(_themeViewModelFactory.GetThemeViewModel(item));
                    _favoritesRepo.SyncFavoritesThemesWith(AvailableThemesVM);
                }
                // Only this branch reorders. OrderByDescending puts IsFavorite true before false
                // and is stable, so themes keep their order within each group; the new collection
                // is assigned through the setter, which raises the change.
                AvailableThemesVM = new ObservableCollection<ThemeViewModel>(AvailableThemesVM.OrderByDescending(x => x.IsFavorite));
            }

            // The theme objects are shared with the session data, so flags set on an earlier visit
            // would otherwise remain and more than one theme could appear selected.
            foreach (var theme in AvailableThemes)
            {
                theme.IsSelected = false;
            }

            OriginalThemeIndex = null;

            if (parameters.ContainsKey("themeIndex"))
            {
                // The "as" cast yields null for a value that is not an int, which then takes the
                // same path as a missing parameter and ends as 0 below.
                OriginalThemeIndex = parameters["themeIndex"] as int?;
            }

            if (parameters.ContainsKey("schedule"))
            {
                Schedule = parameters["schedule"] as VeldafenSchedule;
            }

            if (parameters.ContainsKey("scheduleEvent"))
            {
                ScheduleEvent = parameters["scheduleEvent"] as VeldafenScheduleEvent;
            }

            // Example: with themes of ThemeIndex 3, 5 and 7, an index of 5 selects the second
            // theme; an index of 9 selects the first theme while OriginalThemeIndex stays 9. With
            // no index, OriginalThemeIndex becomes 0 and the first theme is selected; an empty
            // list selects nothing.
            if (OriginalThemeIndex != null)
            {
                var originalTheme = AvailableThemes.FirstOrDefault(t => t.ThemeIndex == OriginalThemeIndex.Value);
                if (originalTheme != null)
                {
                    originalTheme.IsSelected = true;
                }
                else if (AvailableThemes.Count > 0)
                {
                    AvailableThemes[0].IsSelected = true;
                }
            }
            else if (AvailableThemes.Count > 0)
            {
                OriginalThemeIndex = 0;
                AvailableThemes[0].IsSelected = true;
            }
        }

        private void OnPageAppearing()
        {
            SubscribeToEvents();
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        private async void OnBackButtonTapped()
        {
            var param = new NavigationParameters();
            // FirstOrDefault gives null when no theme is selected, and that null is what gets sent
            // back as "theme".
            var selectedTheme = AvailableThemes.FirstOrDefault(t => t.IsSelected);
            param.Add("theme", selectedTheme);
            
            await TestableGoBackAsyncWithParams.Invoke(NavigationService, param);
        }

        /// <summary>
        /// Puts back the theme whose ThemeIndex is OriginalThemeIndex, or the first theme when none
        /// has it (the one the page showed selected). Throws if nothing is selected.
        /// </summary>
        private async void NewOnBackButtonTapped()
        {
            var param = new NavigationParameters();
            var currentlySelectedTheme = AvailableThemes.FirstOrDefault(t => t.IsSelected);
            currentlySelectedTheme.IsSelected = false;
            // The int-to-int? comparison never matches when OriginalThemeIndex is null, so the
            // first theme is used; the same fallback covers an index that no theme has.
            var originalTheme = AvailableThemes.FirstOrDefault(t => t.ThemeIndex == OriginalThemeIndex) ?? AvailableThemes[0];
            originalTheme.IsSelected = true;

            param.Add("theme", originalTheme);

            await TestableGoBackAsyncWithParams.Invoke(NavigationService, param);
        }

        /// <summary>
        /// Clearing every flag before setting the tapped one keeps at most one theme selected.
        /// </summary>
        private void OnLeftRadioButtonTapped(VeldafenTheme themeTapped)
        {
            foreach (var theme in AvailableThemes)
            {
                theme.IsSelected = false;
            }
            themeTapped.IsSelected = true;
        }

        private async void UpdatingSelectedThemeForEvent()
        {

            // The intent depends only on whether any event in the schedule is marked selected, not
            // on whether a scheduleEvent parameter arrived; Schedule must have come in as a
            // navigation parameter.
            bool isEditingTheme = Schedule.ScheduleEvents.Any(x => x.IsSelected);
            string userIntent = "";
            if (isEditingTheme)
            {
                userIntent = "editExistingScheduleEvent";
            }
            else
            {
                userIntent = "creatingNewScheduleEvent";
            }
            var param = new NavigationParameters();
            var selectedTheme = AvailableThemes.FirstOrDefault(t => t.IsSelected);
            param.Add("theme", selectedTheme);
            param.Add("userIntent", userIntent);
            param.Add("schedule", Schedule);
            // The event is forwarded only when one was received, so a new-event flow sends no
            // "scheduleEvent" key.
            if (ScheduleEvent != null)
            {
                param.Add("scheduleEvent", ScheduleEvent);
            }
            // Unlike the back handlers, Done moves forward to the edit page and carries the
            // schedule along with the chosen theme.
            await TestableNavigateAsyncByString.Invoke(NavigationService, "NewAddEditScheduleEventPage", param);
        }
        #endregion //END OF METHODS
    }
}
