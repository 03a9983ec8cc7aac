/*
 * Backs the page for adding a controller by hand from an IP address and port, with the port
 * starting at "80". Externally set validity flags and IsBusy gate the save command. Saving builds
 * a controller and asks the session data for its name. If a usable name comes back, the controller
 * is marked as manually added, put in the in-memory list and saved to the database, the global
 * system type is reset, and the page navigates back. Otherwise the user gets an error alert. Event
 * subscriptions are tied to the page appearing and disappearing.
 */
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Database;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels
{
    public class AddControllerPageViewModel : PageViewModelBase
    {
        #region --- Constructor ---
        private readonly IPageDialogService _pageDialogService;
        private readonly ISessionData _sessionData;
        private readonly IVeldafenRepository _veldafenRepository;
        private readonly IVeldafenSystemTypeService _veldafenSystemTypeService;

        public DelegateCommand SaveControllerCommand { get; }

        public DelegateCommand BackButtonTappedCommand { get; }

        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }

        string _ipAddress;
        public string IpAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }

        string _port;
        public string Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        bool _ipAddressIsValid;
        public bool IpAddressIsValid
        {
            get => _ipAddressIsValid;
            set => SetProperty(ref _ipAddressIsValid, value);
        }

        bool _portIsValid;
        public bool PortIsValid
        {
            get => _portIsValid;
            set => SetProperty(ref _portIsValid, value);
        }

        bool _portIsNotEmpty;
        public bool PortIsNotEmpty
        {
            get => _portIsNotEmpty;
            set => SetProperty(ref _portIsNotEmpty, value);
        }

        bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public AddControllerPageViewModel(
            IPageDialogService pageDialogService, 
            IEventAggregator eventAggregator, 
            INavigationService navigationService, 
            ISessionData sessionData,
            IVeldafenRepository veldafenRepository,
            IVeldafenSystemTypeService veldafenSystemTypeService)
            : base(eventAggregator, navigationService)
        {
            // Observing IsBusy as well as the three validity flags makes the button disable itself
            // while a save runs, so a second tap cannot start another save.
            SaveControllerCommand = new DelegateCommand(SaveController, CanSaveController)
                .ObservesProperty(() => IpAddressIsValid)
                .ObservesProperty(() => PortIsValid)
                .ObservesProperty(() => PortIsNotEmpty)
                .ObservesProperty(() => IsBusy);

            BackButtonTappedCommand = new DelegateCommand(BackButtonTapped);

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);

            // Default port, so the port field starts filled in. PortIsValid and PortIsNotEmpty
            // still start false until set from outside.
            Port = "80";

            _pageDialogService = pageDialogService;
            _sessionData = sessionData;
            _veldafenRepository = veldafenRepository;
            _veldafenSystemTypeService = veldafenSystemTypeService;
        }

        public bool CanSaveController()
        {
            // All three flags must be true and no save may be in progress. For example, a valid IP
            // with an empty port gives false.
            return PortIsValid && PortIsNotEmpty && IpAddressIsValid && !IsBusy;
        }

        internal async void SaveController()
        {
            await SaveControllerAsync();
        }

        internal async Task SaveControllerAsync()
        {
            IsBusy = true;

            var controller = new VeldafenController()
            {
                IpAddress = IpAddress,
                Port = Port
            };

            // The name is resolved from the IP address and port just entered. Its result decides
            // between saving and showing the error alert.
            string controllerName = await _sessionData.GetNameForController(controller);

            // Continues only when the helper finds no null or whitespace in the returned name.
            if (!Utilities.ContainsNullOrWhiteSpaceStrings(controllerName))
            {
                controller.Name = controllerName;
                controller.IsManuallyAdded = true;

                _sessionData.AddLocalControllerToInMemoryControllerList(controller);

                await _veldafenRepository.SaveVeldafenControllerToDatabase(controller);

                // The system type is recomputed from ControllersFound only after the new
                // controller has been added in memory and saved.
                _veldafenSystemTypeService.SetGlobalVeldafenSystemType(_sessionData.ControllersFound);

                // Navigation back starts without being awaited. IsBusy is cleared only after it
                // has been started.
                NavigateBackWithParams();
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppStrings.SAVE_CONTROLLER_ERROR_TITLE,
                    AppStrings.SAVE_CONTROLLER_ERROR_MESSAGE,
                    AppStrings.OK_BUTTON_TEXT);
            }

            IsBusy = false;
        }

        void OnPageAppearing()
        {
            // Subscriptions follow the page's visible lifetime, paired with the unsubscribe in
            // OnPageDisappearing.
            SubscribeToEvents();
        }

        void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        void BackButtonTapped()
        {
            NavigateBackWithParams();
        }

        void NavigateBackWithParams()
        {
            // Tells the previous page that it is returning from "AddControllerPage", both after a
            // save and after the back button.
            var parameters = new NavigationParameters
            {
                { "navigatedFromPage", "AddControllerPage" }
            };
            Utilities.TestableGoBackAsyncWithParams(NavigationService, parameters, useModalNavigation: false);
        }
        #endregion
    }
}
