/*
 * Holds the schedule and schedule event being edited, and sends the user to pages that choose a
 * group, a theme, or one colour for all lights for that event. Both objects arrive as navigation
 * parameters in OnNavigatingTo and are passed onward by reference with each navigation, so the
 * next page works on the same instances. The group and theme pages get a current index only when
 * the event already targets that kind. Cancel just goes back.
 */
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Data.Controller;
using Veldafen.Services.Errors;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels
{
    public class NewLightingEffectsOptionsPageViewModel : PageViewModelBase
    {
        private readonly ISessionData _sessionData;

        private VeldafenSchedule _schedule;
        private VeldafenScheduleEvent _scheduleEvent;

        public DelegateCommand NewCancelNewScheduleEventCommand { get; }
        public DelegateCommand NavigateToSelectGroupCommand { get; }
        public DelegateCommand NavigateToSelectThemeCommand { get; }
        public DelegateCommand NavigateToSelectColorForAllLightsCommand { get; }

        public VeldafenSchedule Schedule { get => _schedule; set => SetProperty(ref _schedule, value); }
        public VeldafenScheduleEvent ScheduleEvent { get => _scheduleEvent; set => SetProperty(ref _scheduleEvent, value); }


        public NewLightingEffectsOptionsPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISessionData sessionData)
            : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            NewCancelNewScheduleEventCommand = new DelegateCommand(NewOnCancelNewScheduleEventTapped);
            NavigateToSelectGroupCommand = new DelegateCommand(NavigateToGroupSelection);
            NavigateToSelectThemeCommand = new DelegateCommand(NavigateToThemesSelection);
            NavigateToSelectColorForAllLightsCommand = new DelegateCommand(OnAllLightsSelectColorTapped);
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Each key is optional. A missing key keeps the earlier value, and a value of another
            // type becomes null through the as cast.
            if (parameters.ContainsKey("schedule"))
            {
                Schedule = parameters["schedule"] as VeldafenSchedule;
            }

            if (parameters.ContainsKey("scheduleEvent"))
            {
                ScheduleEvent = parameters["scheduleEvent"] as VeldafenScheduleEvent;
            }
        }

        internal void NavigateToGroupSelection()
        {
            int? groupIndex = null;

            // GroupOrThemeNumber is shared by groups and themes, so it is sent as groupIndex only
            // for a group event. For example, a theme event with number 3 sends groupIndex as
            // null.
            if (ScheduleEvent.EventTargetType == Models.ScheduleEventTargetType.Group)
            {
                groupIndex = ScheduleEvent.GroupOrThemeNumber;
            }

            NavigationParameters param = new NavigationParameters
            {
                { "groupIndex", groupIndex },
                { "schedule", Schedule },
                { "scheduleEvent", ScheduleEvent }
            };

            // The task is discarded, so this method returns as soon as navigation starts, without
            // waiting for it.
            _ = Utilities.TestableNavigateAsyncByString.Invoke(
                NavigationService,
                "NewSelectGroupForScheduleEventPage",
                param,
                false,
                true);
        }

        internal void NavigateToThemesSelection()
        {
            int? themeIndex = null;

            // This mirrors the group case, so a group event's number is never passed as a theme
            // index.
            if (ScheduleEvent.EventTargetType == Models.ScheduleEventTargetType.Theme)
            {
                themeIndex = ScheduleEvent.GroupOrThemeNumber;
            }

            NavigationParameters param = new NavigationParameters
            {
                { "themeIndex", themeIndex },
                { "schedule", Schedule },
                { "scheduleEvent", ScheduleEvent }
            };

            _ = Utilities.TestableNavigateAsyncByString.Invoke(
                NavigationService,
                "NewSelectThemeForScheduleEventPage",
                param,
                false,
                true);
        }

        private async void OnAllLightsSelectColorTapped()
        {
            // Groups are loaded first if the session has none cached, whether the list is null or
            // empty, so they are fetched before the colour page opens.
            if (_sessionData.ControllerGroups == null || _sessionData.ControllerGroups.Count == 0)
            {
                await _sessionData.GetGroupsForUseInAppAsync();
            }

            // Along with the schedule objects and the userIntent marker, the event's current
            // colour is passed as selectedVeldafenColor.
            INavigationParameters param = new NavigationParameters
            {
                { "userIntent", "selectColorForAllLightsEvents" },
                { "schedule", Schedule },
                { "scheduleEvent", ScheduleEvent },
                { "selectedVeldafenColor", ScheduleEvent.EventColor },
                { "NavigatingFromScheduleEvent", "" }
            };

            _ = await Utilities.TestableNavigateAsyncByString.Invoke(
                    NavigationService, "NewSelectColorPage", param, false, true);
        }

        private async void NewOnCancelNewScheduleEventTapped()
        {
            await Utilities.TestableGoBackAsyncWithParams.Invoke(NavigationService, null, false, true);
        }
    }
}
