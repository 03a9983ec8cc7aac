/*
 * Shows the chassis entries passed in by navigation and leads back to the previous page. When the
 * page is navigated to, it reads a ChassisObject array under the "ChassisList" key, which
 * ControllerDetailPageViewModel fills from its chassis status, and exposes it as an observable
 * collection for binding. The back command pops the page without asking for a cloud controller
 * refresh.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Errors;
using static Veldafen.Services.Utilities;
using Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetupControllerDetailPage;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Controller.ControllerDetailPage.ChassisStatus
{
    public class ChassisStatusPageViewModel : PageViewModelBase
    {
        private readonly IErrorHandler _errorHandler;
        private ObservableCollection<ChassisObject> _chassisList;

        public ObservableCollection<ChassisObject> ChassisList
        {
            get => _chassisList;
            set
            {
                _chassisList = value;
                // The setter notifies on every assignment, even of the same collection, because it
                // does not compare the old and new values.
                RaisePropertyChanged(nameof(ChassisList));
            }
        }

        public ChassisStatusPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IErrorHandler errorHandler)
            : base(eventAggregator, navigationService)
        {

            _errorHandler = errorHandler;
            BackButtonTappedCommand = new DelegateCommand(BackButtonTapped);
            WireUpCommands();
        }

        public DelegateCommand BackButtonTappedCommand { get; set; }
        public DelegateCommand OnPageAppearingCommand { get; private set; }

        public override async void OnNavigatingTo(INavigationParameters navParams)
        {
            base.OnNavigatingTo(navParams);
            // The sender must pass an array under exactly this key. It is copied into a new
            // collection and assigned whole, so bindings see a single ChassisList change.
            ChassisList = new ObservableCollection<ChassisObject>(navParams.GetValue<ChassisObject[]>("ChassisList").ToList());
        }

        private void NavigateBack(bool refreshControllers)
        {
            var parameters = new NavigationParameters
            {
                {"navigatedFromPage", "ControllerDetailPage"},
                {"shouldRefreshCloudControllers", refreshControllers}
            };
            // The call is not awaited, so NavigateBack returns before navigation completes.
            TestableGoBackAsyncWithParams.Invoke(NavigationService, parameters, false, true);
        }

        private void BackButtonTapped() => NavigateBack(false);
        private void WireUpCommands()
        {
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
        }

        private void OnPageAppearing()
        {
        }
    }
}
