/*
 * Backs a page where the user picks one named group for a schedule event and then moves on to
 * colour selection or event editing. On navigation it loads groups, preferring the session's
 * cached controller groups and otherwise fetching them, keeps only those with a name, marks the
 * requested one and clears the busy state set in the constructor. Selection lives in each group's
 * IsSelected flag, and both the back and next handlers read the first flagged group. Next also
 * forwards the schedule and event received on arrival, so OnNavigatingTo must have run first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Veldafen.Models;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using static Veldafen.Services.Utilities;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels
{
    public class SelectGroupForScheduleEventPageViewModel : PageViewModelBase, ICanBeBusy
    {
        readonly ISessionData _sessionData;
        ObservableCollection<VeldafenGroup> _availableGroups;
        bool _isBusy;
        string _modalBusyText;
        VeldafenSchedule _schedule;
        VeldafenScheduleEvent _scheduleEvent;

        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand NewBackButtonTappedCommand { get; }
        public DelegateCommand NextButtonTappedCommand { get; }
        public DelegateCommand<VeldafenGroup> ToggleGroupSelectionCommand { get; }
        public ObservableCollection<VeldafenGroup> AvailableGroups
        {
            get => _availableGroups;
            set => SetProperty(ref _availableGroups, value);
        }
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
        public string ModalBusyText
        {
            get => _modalBusyText;
            private set => SetProperty(ref _modalBusyText, value);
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

        public SelectGroupForScheduleEventPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService, ISessionData sessionData)
            :base(eventAggregator, navigationService)
        {
            // Starts busy so the loading spinner shows until MarkTheSelectedGroup resets IsBusy
            // and the text at the end of OnNavigatingTo.
            IsBusy = true;
            ModalBusyText = AppResources.SelectGroupForScheduleEventPage_LoadingGroupsSpinner_Text;

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            NewBackButtonTappedCommand = new DelegateCommand(NewOnBackButtonTapped);
            NextButtonTappedCommand = new DelegateCommand(OnNextButtonTapped);
            ToggleGroupSelectionCommand = new DelegateCommand<VeldafenGroup>(ToggleGroupSelection);

            _sessionData = sessionData;
        }

        /// <summary>
        /// Reads the optional "schedule" and "scheduleEvent" parameters; a value of another type
        /// becomes null through the as cast, and a missing key leaves the previous value in place.
        /// </summary>
        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // An empty or null cache falls back to fetching. Either way, groups with a null or
            // empty Name are dropped, so AvailableGroups holds named groups only.
            if (_sessionData.ControllerGroups is not null && _sessionData.ControllerGroups.Count != 0)
            {
                AvailableGroups = new ObservableCollection<VeldafenGroup>(_sessionData.ControllerGroups.Where(g => !string.IsNullOrEmpty(g.Name)));
            }
            else
            {
                var groups = await _sessionData.GetGroupsForUseInAppAsync();
                AvailableGroups = new ObservableCollection<VeldafenGroup>(groups.Where(g => !string.IsNullOrEmpty(g.Name)));
            }

            if (parameters.ContainsKey("schedule"))
            {
                this.Schedule = parameters["schedule"] as VeldafenSchedule;
            }

            if (parameters.ContainsKey("scheduleEvent"))
            {
                this.ScheduleEvent = parameters["scheduleEvent"] as VeldafenScheduleEvent;
            }

            MarkTheSelectedGroup(parameters);
        }

        private void OnPageAppearing()
        {
            SubscribeToEvents();
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Returns the selected group under the key "groupsSelected"; with nothing selected, the
        /// previous page receives an empty parameter set.
        /// </summary>
        private async void OnBackButtonTapped()
        {
            VeldafenGroup selectedGroup = null;

            foreach (var group in AvailableGroups)
            {
                if (group.IsSelected)
                {
                    selectedGroup = group;
                    break;
                }
            }

            var navigationParameters = new NavigationParameters();
            if (selectedGroup is not null)
            {
                navigationParameters.Add("groupsSelected", selectedGroup);
            }

            await NavigationService.TestableGoBackAsyncWithParams(navigationParameters);
        }

        private async void NewOnBackButtonTapped()
        {
            await NavigationService.TestableGoBackAsync();
        }

        private async void OnNextButtonTapped()
        {
            VeldafenGroup selectedGroup = null;

            foreach (var group in AvailableGroups)
            {
                if (group.IsSelected)
                {
                    selectedGroup = group;
                    break;
                }
            }

            //determine the intent of the user here..(editing existing schedule event? or creating a new one?

            var scheduleHasEvents = Schedule.ScheduleEvents.Any(x => x.IsSelected);

            // One event in Schedule flagged IsSelected yields "editExistingScheduleEvent", and
            // none yields "creatingNewScheduleEvent". Schedule must have been supplied on
            // navigation, since ScheduleEvents is read from it directly.
            var userIntent = "";

            if (scheduleHasEvents)
            {
                userIntent = "editExistingScheduleEvent";
            }
            else
            {
                userIntent = "creatingNewScheduleEvent";
            }


            var navigationParameters = new NavigationParameters();

            // Schedule, event, intent and colour are sent only with a selected group; with no
            // selection the target page receives none of them.
            if (selectedGroup is not null)
            {
                navigationParameters.Add("group", selectedGroup);
                navigationParameters.Add("groupEditedParameter", selectedGroup);
                navigationParameters.Add("NavigatingFromScheduleEvent", "");
                navigationParameters.Add("selectedVeldafenColor", selectedGroup.GroupColor);
                navigationParameters.Add("schedule", Schedule);
                navigationParameters.Add("scheduleEvent", ScheduleEvent);
                navigationParameters.Add("userIntent", userIntent);
            }

            // A selected group with no GroupColor, or no selection at all, goes straight to
            // NewAddEditScheduleEventPage, while a group with a colour goes to NewSelectColorPage
            // first.
            if (selectedGroup?.GroupColor is null)
            {
                await NavigationService.TestableNavigateAsyncByString("NewAddEditScheduleEventPage", navigationParameters);
            }
            else
            {
                await NavigationService.TestableNavigateAsyncByString("NewSelectColorPage", navigationParameters);
            }
        }

        /// <summary>
        /// Keeps a single selection: every group is cleared, then the tapped one is set, so tapping
        /// the selected group leaves it selected instead of turning it off.
        /// </summary>
        private void ToggleGroupSelection(VeldafenGroup selectedGroup)
        {
            foreach (var groupToHilite in AvailableGroups)
            {
                groupToHilite.IsSelected = false;
            }

            selectedGroup.IsSelected = true;
        }

        private void MarkTheSelectedGroup(INavigationParameters parameters)
        {
            UnmarkAllGroups();

            MarkSelectedGroupIfItExists(parameters);

            IsBusy = false;
            ModalBusyText = string.Empty;
        }

        /// <summary>
        /// Matches "groupIndex" against GroupNumberInt, not list position. With no such key nothing
        /// is selected; a non-int value or a number matching no group selects the first group if
        /// any exist. Example: groupIndex 5 with groups numbered 2, 5, 7 selects the second item;
        /// groupIndex 9 selects the first.
        /// </summary>
        private void MarkSelectedGroupIfItExists(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("groupIndex"))
            {
                return;
            }

            var groupParameter = parameters["groupIndex"];
            if (groupParameter is int)
            {
                var groupIndex = (int)groupParameter;

                var selectedGroup = (from g in AvailableGroups where g.GroupNumberInt == groupIndex select g).FirstOrDefault();
                if (selectedGroup is not null)
                {
                    selectedGroup.IsSelected = true;
                }
                else if (AvailableGroups.Count > 0)
                {
                    SelectFirstGroup();
                }
            }
            else if (AvailableGroups.Count > 0)
            {
                SelectFirstGroup();
            }
        }

        /// <summary>
        /// Callers check that AvailableGroups is non-empty first, since index 0 is read without a
        /// guard.
        /// </summary>
        private void SelectFirstGroup() => AvailableGroups[0].IsSelected = true;

        private void UnmarkAllGroups()
        {
            foreach (var availableGroups in AvailableGroups)
            {
                availableGroups.IsSelected = false;
            }
        }
    }
}
