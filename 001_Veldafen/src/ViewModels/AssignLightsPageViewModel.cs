/*
 * Drives a page where the user adds light fixtures to a chosen group. On navigation it turns off
 * every light on all controllers, waits, starts assignment flashing and, only if all of that
 * succeeded, loads the groups to choose from. Each serial number returned by the LAM service is
 * assigned to the selected group on all controllers, and the device vibrates when that succeeds.
 * When the page disappears, listening is cancelled and flashing stopped before events are
 * unsubscribed. Controller or network failures show the network alert, while a failed
 * serial-number read shows the cannot-assign dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.LightAssignmentModule;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.ViewModels
{
	public class AssignLightsPageViewModel : PageViewModelBase
	{
        readonly ISessionData _sessionData;
        readonly IPageDialogService _pageDialogService;
        readonly IDeviceService _deviceService;
        readonly ILAMService _lamService;
        readonly ITurnOnOffAllLightsCommandHandler _turnOnOffAllLightsCommandHandler;
        readonly IBrowser _browser;
        readonly IControllerUtilities _controllerUtilities;

        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand GetFixtureSerialNumberCommand { get; }
        public DelegateCommand CancelGetFixtureSerialNumberCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }

        ObservableCollection<VeldafenGroup> _listOfAllGroups;
        public ObservableCollection<VeldafenGroup> ListOfAllGroups
        {
            get { return _listOfAllGroups; }
            set { SetProperty(ref _listOfAllGroups, value); }
        }

        VeldafenGroup _selectedGroup;
        public VeldafenGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                SetProperty(ref _selectedGroup, value);
                // ReadyToAssignLights is computed from SelectedGroup and has no backing field, so
                // its change must be raised here or bindings to it would keep the old value.
                RaisePropertyChanged(nameof(ReadyToAssignLights));
            }
        }

        public bool ReadyToAssignLights
        {
            // True as soon as any group is selected; a null selection means no group is chosen
            // yet.
            get { return !(SelectedGroup is null); }
        }

        bool _shouldShowModalBusyView;
        public bool ShouldShowModalBusyView
        {
            get { return _shouldShowModalBusyView; }
            set { SetProperty(ref _shouldShowModalBusyView, value); }
        }

        string _modalBusyText;
        public string ModalBusyText
        {
            get { return _modalBusyText; }
            set { SetProperty(ref _modalBusyText, value); }
        }

        /// <summary>
        /// Pause in milliseconds, 2500 meaning 2.5 seconds, between turning all lights off and
        /// starting assignment flashing in OnNavigatingToAsync.
        /// </summary>
        internal int TurnOffAllLightsDelay = 2500;

        public AssignLightsPageViewModel(IEventAggregator eventAggregator,
                                         INavigationService navigationService,
                                         ISessionData sessionData,
                                         IPageDialogService pageDialogService,
                                         IDeviceService deviceService,
                                         ILAMService lamService,
                                         ITurnOnOffAllLightsCommandHandler turnOnOffAllLightsCommandHandler,
                                         IBrowser browser,
                                         IControllerUtilities controllerUtilities)
            : base(eventAggregator, navigationService)
		{
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _deviceService = deviceService;
            _lamService = lamService;
            _turnOnOffAllLightsCommandHandler = turnOnOffAllLightsCommandHandler;
            _browser = browser;
            _controllerUtilities = controllerUtilities;

            Title = AppStrings.ASSIGN_LIGHTS_PAGE_TITLE;

            ModalBusyText = AppStrings.ASSIGN_LIGHTS_MODAL_BUSY_TEXT;

            BackButtonTappedCommand = new DelegateCommand(BackButtonTapped);
            GetFixtureSerialNumberCommand = new DelegateCommand(GetFixtureSerialNumber);
            CancelGetFixtureSerialNumberCommand = new DelegateCommand(CancelGetFixtureSerialNumber);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
        }

        #region -- Public win Private api's --

        public void OnPageAppearing()
        {
            // Paired with UnsubscribeFromEvents in OnPageDisappearing, so each appearance
            // subscribes once and each disappearance undoes it.
            SubscribeToEvents();
        }

        public async void OnPageDisappearing()
        {
            // Awaited first so listening is cancelled and flashing stopped before events are
            // unsubscribed.
            await TurnOffLamAndLights();
            UnsubscribeFromEvents();
        }

        internal async Task PopulateListOfAllGroups()
        {
            try
            {
                // Replaces the whole collection; on failure ListOfAllGroups keeps its previous
                // value, which is null on the first load.
                ListOfAllGroups = await _sessionData.GetGroupsForUseInAppAsync();
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
        }

        void CancelGetFixtureSerialNumber()
        {
            try
            {
                _lamService.CancelListeningForFixtureSerialNumber();
            }
            catch (Exception error)
            {
                // Errors here are only sent to analytics; the user sees nothing.
                Utilities.PublishExceptionToAnalytics(error);
            }
        }

        /// <summary>
        /// An async void method raises uncaught exceptions on the caller's synchronization context,
        /// so every failure is caught inside it.
        /// </summary>
        internal async void GetFixtureSerialNumber()
        {
            try
            {
                string serialNumber = await _lamService.GetFixtureSerialNumber();
                // A null, empty or whitespace-only result assigns nothing and shows no dialog.
                if (string.IsNullOrWhiteSpace(serialNumber) == false)
                {
                    // AssignLightToGroupAsync catches its own errors, so a failed assignment shows
                    // the network alert rather than the cannot-assign dialog below.
                    await AssignLightToGroupAsync(serialNumber);
                }
            }
            catch (Exception)
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.CANNOT_ASSIGN_LIGHT_DIALOG_TITLE,
                                                           AppStrings.CANNOT_ASSIGN_LIGHT_DIALOG_MESSAGE,
                                                           AppStrings.OK_BUTTON_TEXT);
            }
        }

        internal async Task AssignLightToGroupAsync(string serialNumber)
        {
            try
            {
                await _sessionData.AssignLightToGroupOnAllControllersAsync(SelectedGroup, serialNumber);
                // Runs only when the assignment call completed without throwing.
                VibrateOnSuccess();
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
        }

        internal void VibrateOnSuccess()
        {
            Action vibrateDevice = () => _lamService.PauseRecordingAndVibrateDevice();
            // Queues the vibration on the main thread and does not wait for it to run.
            _deviceService.BeginInvokeOnMainThread(vibrateDevice);
        }

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // The override has to be async void, so the work sits in OnNavigatingToAsync, which
            // returns a Task that can be awaited directly.
            await OnNavigatingToAsync();
        }

        public async Task OnNavigatingToAsync()
        {
            // Stays false if any of the three steps throws, so groups are loaded only after lights
            // were turned off and flashing started.
            bool flashLightsDidSucceed = false;

            // The catch below does not rethrow, so the busy view is hidden again on both the
            // success and the failure path.
            ShouldShowModalBusyView = true;

            try
            {
                await _turnOnOffAllLightsCommandHandler.TurnOffAllLightsOnAllControllers();
                // Order matters: all lights off, a pause of TurnOffAllLightsDelay, then flashing
                // for assignment is turned on.
                await Task.Delay(TurnOffAllLightsDelay);
                await _sessionData.FlashLightsForAssignmentOnAllControllersAsync(true);
                flashLightsDidSucceed = true;
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }

            if (flashLightsDidSucceed)
            {
                await PopulateListOfAllGroups();
            }

            ShouldShowModalBusyView = false;
        }

        async void BackButtonTapped()
        {
            await Utilities.TestableGoBackAsyncWithParams(NavigationService, null, false, true);
        }

        async Task TurnOffLamAndLights()
        {
            try
            {
                // Cancelled before flashing is stopped; if cancelling throws, flashing is not
                // turned off and the network alert is shown.
                _lamService.CancelListeningForFixtureSerialNumber();
                await _sessionData.FlashLightsForAssignmentOnAllControllersAsync(false);
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
        }

        #endregion
    }
}
