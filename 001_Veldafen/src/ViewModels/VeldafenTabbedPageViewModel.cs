/*
 * When the tabbed main page initializes, it queries responding WiFi-connected Lxtwo controllers
 * and then tells the user once about controllers reported as having low WiFi. The queries to those
 * controllers run concurrently and are awaited together, so all of them finish before the
 * low-signal list is read. Any exception from either step goes to the error handler and does not
 * escape this async void method.
 */
using Amazon;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services;
using Veldafen.Services.Aws;
using Veldafen.Services.Constants;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data.Controller;
using Veldafen.Services.Errors;
using Veldafen.Services.State.Interfaces;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Views.Resources.Languages;
using Plugin.Settings;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veldafen.ViewModels
{
    public class VeldafenTabbedPageViewModel : PageViewModelBase
    {
        private readonly IControllerCommAndData _controllerCommAndData;
        private readonly IControllerCommunicationService _controllerCommunicationService;
        private readonly IWiFiConnectionStateService _wifiConnectionStateService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IErrorHandler _errorHandler;

        public VeldafenTabbedPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IControllerCommAndData controllerCommAndData,
            IControllerCommunicationService controllerCommunicationService,
            IWiFiConnectionStateService wifiConnectionStateService,
            IPageDialogService pageDialogService,
            IErrorHandler errorHandler)
            : base(eventAggregator, navigationService)
        {
            _controllerCommAndData = controllerCommAndData;
            _controllerCommunicationService = controllerCommunicationService;
            _wifiConnectionStateService = wifiConnectionStateService;
            _pageDialogService = pageDialogService;
            _errorHandler = errorHandler;
        }

        public override async void Initialize(INavigationParameters navParams)
        {
            // The base call sets the initialize flag and runs OnNavigatingTo synchronously. The
            // checks below continue after Initialize has already returned to its caller.
            base.Initialize(navParams);

            try
            {
                await CheckWiFiSignal();
                await AlertUserOfControllersWithLowWiFi();
            }
            catch (Exception ex)
            {
                _errorHandler.TrackAndPublishToAnalytics(ex);
            }
        }

        private async Task CheckWiFiSignal() =>
            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async (controller) =>
            {
                // Only controllers that meet all three conditions are queried. For the others, the
                // lambda completes at once without any call.
                if (controller.IsResponding && controller.VeldafenControllerType == ControllerType.Lxtwo && controller.ConnectionType == "WiFi")
                {
                    await _controllerCommunicationService.GetName(controller, 5);
                }
            }));

        private async Task AlertUserOfControllersWithLowWiFi()
        {
            // ToList takes the names once, so the same list builds the message and is then marked
            // as notified.
            var controllersWithLowWiFi = _wifiConnectionStateService.GetNonNotifiedControllers()
                .ToList();

            if (controllersWithLowWiFi.Count > 0)
            {
                // Starts from the localized text and appends each name on a new line. For example,
                // controllers A and B give the text, then "\nA", then "\nB".
                var lowWiFiControllerMessage = controllersWithLowWiFi.Aggregate(
                    AppResources.LowWiFiSignalPopUp_Text,
                    (current, controllerName) => current + "\n" + controllerName);

                await _pageDialogService.DisplayAlertAsync(
                    AppResources.LowWiFiSignalPopUp_Title,
                    lowWiFiControllerMessage,
                    AppResources.Generic_OK_Button);
                // The controllers are marked only after the alert is awaited, so if the alert
                // throws, they stay unmarked.
                _wifiConnectionStateService.SetControllersAsNotified(controllersWithLowWiFi);

                // The analytics event carries only its name, not the list of controllers.
                var azureAnalyticsData = new AzureAnalyticsData("Controllers With Low WiFi", null);
                EventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(azureAnalyticsData);
            }
        }
    }
}
