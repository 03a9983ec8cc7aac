/*
 * Chooses how controllers get loaded, based on the app's mode. The mode is checked on each
 * CreateStrategy call, so a mode change takes effect the next time a strategy is made. Cloud mode
 * gets a strategy built on the controller data, the event aggregator and the dialogs. Otherwise
 * the WiFi strategy gets the local repository and the zeroconf discovery service. Each call
 * returns a new strategy instance, so no state is carried from one load to the next.
 */
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Data.Controller;
using Veldafen.Services.Database;
using Veldafen.Services.Discovery;
using Veldafen.Services.Factories.Interfaces;
using Veldafen.Services.Strategies.ControllerLoadingStrategies;
using Prism.Events;
using Prism.Services;

namespace Veldafen.Services.Factories
{
    public class ControllerLoadingStrategyFactory : IControllerLoadingStrategyFactory
    {
        private readonly IAuthenticationData _authenticationData;
        private readonly IControllerCommAndData _controllerCommAndData;
        private readonly IVeldafenRepository _veldafenRepository;
        private readonly IZeroConfService _zeroConfService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEventAggregator _eventAggregator;
        private readonly Veldafen.Services.ControllerCommunication.Service.IControllerCommunicationService _controllerCommunicationService;

        public ControllerLoadingStrategyFactory(IAuthenticationData authenticationData, 
            IControllerCommAndData controllerCommAndData, 
            IVeldafenRepository veldafenRepository,
            IZeroConfService zeroConfService, IPageDialogService pageDialogService,
            IEventAggregator eventAggregator, Veldafen.Services.ControllerCommunication.Service.IControllerCommunicationService controllerCommunicationService)
        {
            _authenticationData = authenticationData;
            _controllerCommAndData = controllerCommAndData;
            _veldafenRepository = veldafenRepository;
            _zeroConfService = zeroConfService;
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _controllerCommunicationService = controllerCommunicationService;
        }

        public ControllerLoadingStrategy CreateStrategy()
        {
            // Example: with cloud mode off, the WiFi strategy is returned, and it is the only one
            // handed the local database and network discovery.
            if (_authenticationData.IsVeldafenAppInCloudMode())
                return new CloudControllerLoadingStrategy(_controllerCommAndData, _eventAggregator, _pageDialogService);
            return new WifiControllerLoadingStrategy(_controllerCommAndData, _eventAggregator, _veldafenRepository, _zeroConfService);
        }
    }
}
