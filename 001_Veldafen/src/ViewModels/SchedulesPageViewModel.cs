/*
 * Backs the schedule list page. When the page appears, it subscribes to events and fills an empty
 * list from the session's schedule cache. It then shows help text when no schedule has events or
 * active days, and may return to the tabbed dashboard if the setup wizard says so. Pull-to-refresh
 * swaps the list for the orchestrator's result. The two edit commands pass the tapped schedule
 * under the key "schedule" to one of two detail pages. Subscriptions are added on appearing and
 * removed on disappearing, so the two page commands must be wired as a pair.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services.Data;
using static Veldafen.Services.Utilities;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// <see cref="SchedulesPageViewModel"/> is a view model class that acts as the connection between the
    /// <see cref="SchedulesPage.xaml.cs"/> code behind file and Veldafen Controllers.
    /// </summary>
    public class SchedulesPageViewModel : PageViewModelBase
    {
        #region class fields

        private readonly ISessionData _sessionData;
        private bool _isRefreshActive;
        private bool _showHelpText;
        private ISetupWizard _setupWizard;
        /// <summary>
        /// Starts as an empty collection so the Count and All checks in OnPageAppearing work before
        /// anything loads. A refresh replaces the whole instance, so bindings rely on the setter's
        /// change notification.
        /// </summary>
        private ObservableCollection<VeldafenSchedule> _scheduleList = new ObservableCollection<VeldafenSchedule>();
        #endregion

        #region constructor / destructor

        public SchedulesPageViewModel(IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISessionData sessionData,
            ISetupWizard setupWizard)
            : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _setupWizard = setupWizard;
            PullToRefreshCommand = new DelegateCommand(PullToRefresh);
            EditScheduleCommand = new DelegateCommand<VeldafenSchedule>(EditSchedule);
            NewEditScheduleCommand = new DelegateCommand<VeldafenSchedule>(NewEditSchedule);

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
        }

        #endregion

        #region public properties

        public DelegateCommand PullToRefreshCommand { get; }
        public DelegateCommand<VeldafenSchedule> EditScheduleCommand { get; }
        public DelegateCommand<VeldafenSchedule> NewEditScheduleCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }

        public ObservableCollection<VeldafenSchedule> ScheduleList
        {
            get { return _scheduleList; }
            set { SetProperty(ref _scheduleList, value); }
        }

        public bool IsRefreshActive
        {
            get { return _isRefreshActive; }
            set { SetProperty(ref _isRefreshActive, value); }
        }

        public bool ShowHelpText
        {
            get { return _showHelpText; }
            set { SetProperty(ref _showHelpText, value); }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Appends to the list without clearing it, so it is only safe to call while the list is
        /// empty, which is how OnPageAppearing calls it. PreCacheSchedules is awaited first so that
        /// ControllerSchedules is filled before it is read.
        /// </summary>
        async Task PopulateScheduleListUsingCache()
        {
            // Prefills the scheduleList with cached data to improve the users experience instead of waiting
            // for sequential requests to be fulfilled across multiple controllers/schedules.
            await _sessionData.PreCacheSchedules();
            foreach (var schedule in _sessionData.ControllerSchedules)
            {
                ScheduleList.Add(schedule);
            }
        }

        public async Task NavigateBackToDashboardIfAppropriate()
        {
            if (await _setupWizard.NavigateBackToDashboardIfAppropriate())
            {
                // Runs only when the wizard reports true; it opens the tabbed page without
                // animation.
                await TestableNavigateAsyncByString.Invoke(NavigationService, "NewVeldafenTabbedPage", null, animated: false);
            }
        }

        #endregion

        #region private methods

        void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        async void OnPageAppearing()
        {
            SubscribeToEvents();
            ShowHelpText = false;

            // The cache is loaded only on the first appearance, or after a refresh returned
            // nothing; later appearances keep the list already shown.
            if (ScheduleList.Count == 0)
            {
                // This call is awaited, so the help-text check below runs on the list after the
                // cache loop has added its items.
                await PopulateScheduleListUsingCache();
            }

            // No schedules found?  Display help text.
            if (ScheduleList.All(x => x.EventsCount == 0))
            {
                // Take with the full count keeps every day entry, so a zero sum means no day is
                // switched on. For example, two schedules with no events and all-zero day flags
                // show help text, while one event on any schedule hides it. An empty list passes
                // both All checks and also shows the help text.
                if (ScheduleList.All(x => x.DaysOnOrOff.Take(x.DaysOnOrOff.Count).Sum() == 0))
                {
                    ShowHelpText = true;
                }
            }
            // Runs whether or not help text was shown, after the list is settled.
            await NavigateBackToDashboardIfAppropriate();
        }

        void EditSchedule(VeldafenSchedule programToEdit)
        {
            var navigationParams = new NavigationParameters
            {
                {"schedule", programToEdit}
            };

            // Passes the tapped schedule, which may be null, unchanged to the details page.
            TestableNavigateAsyncByString.Invoke(NavigationService, "ScheduleDetailsPage", navigationParams, animated: false);
        }

        void NewEditSchedule(VeldafenSchedule programToEdit)
        {
            var navigationParams = new NavigationParameters
            {
                {"schedule", programToEdit}
            };

            // Identical to EditSchedule apart from the destination page name.
            TestableNavigateAsyncByString.Invoke(NavigationService, "NewScheduleDetailsPage", navigationParams, animated: false);
        }

        async void PullToRefresh()
        {
            // Drives the refresh indicator; it is cleared only after the awaited refresh
            // completes.
            IsRefreshActive = true;
            await RefreshScheduleListAsync();
            IsRefreshActive = false;
        }

        async Task RefreshScheduleListAsync()
        {
            // Help text is shown and the list emptied up front, so a null result leaves an empty
            // page with help text. A non-null result hides the help and installs a new collection
            // built from it.
            ShowHelpText = true;
            ScheduleList.Clear();
            var result = await _sessionData.GetScheduleListOrchestratorAsync();
            if (result != null)
            {
                ShowHelpText = false;
                ScheduleList = new ObservableCollection<VeldafenSchedule>(result);
            }
        }

        #endregion
    }
}
