/*
 * Fills the controller detail page when it opens, talking to the page only through
 * event-aggregator events. PerformAction first sets custom-name visibility from the app mode. If
 * the navigation parameters carry a controller, it publishes it, sets delete-button visibility,
 * refreshes RSSI and connection info, and finally publishes firmware and chassis status. Each step
 * passes the newest controller instance on, and steps that need a live controller are skipped when
 * it is not responding.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;
using Veldafen.ViewModels.ControllerDetailPage.Actions;
using Prism.Events;
using Prism.Navigation;
using Prism;

namespace Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetupControllerDetailPage
{
    public class SetupControllerDetailPageData : ControllerDetailAction, ISetupControllerDetailPageData
    {
        private INavigationParameters _navParams;
        private readonly IAuthenticationData _authenticationData;
        private readonly ISessionData _sessionData;
        private readonly IFirmware _firmware;

        public SetupControllerDetailPageData(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IErrorHandler errorHandler,
            IAuthenticationData authenticationData,
            ISessionData sessionData,
            IFirmware firmware)
            : base(eventAggregator, navigationService, errorHandler)
        {
            _authenticationData = authenticationData;
            _sessionData = sessionData;
            _firmware = firmware;
        }

        public async Task Execute(INavigationParameters navParams)
        {
            // Stored for PerformAction, which base.Execute calls with no arguments.
            _navParams = navParams;
            await base.Execute();
        }

        protected override async Task PerformAction()
        {
            var isVeldafenAppInWifiMode = _authenticationData.IsVeldafenAppInWifiMode();
            UpdateCustomControllerNameVisibility(isVeldafenAppInWifiMode);

            // Without a "controller" entry, only the custom-name visibility is published.
            if (!_navParams.ContainsKey("controller")) return;

            // A value that is not a VeldafenController throws here and goes through the base
            // class's error path.
            var controller = (VeldafenController) _navParams["controller"];
            SetControllerTo(controller);
            UpdateDeleteControllerButtonVisibility(controller.IsResponding, isVeldafenAppInWifiMode);
            var updatedController = await UpdateControllerRssiAndConnectionInfo(controller);
            await UpdateControllerFirmwareInfo(updatedController);
        }

        private void UpdateCustomControllerNameVisibility(bool isVeldafenAppInWiFiMode)
        {
            var isCustomNameVisible = !isVeldafenAppInWiFiMode;
            SetCustomControllerNameVisibilityTo(isCustomNameVisible);
        }

        protected override Task PerformAdditionalErrorCaseActions() => DoNothingMore();

        /// <summary>
        /// Hidden only in Wi-Fi mode with a responding controller: Wi-Fi and responding gives
        /// false, while Wi-Fi and not responding, or not Wi-Fi, gives true.
        /// </summary>
        private void UpdateDeleteControllerButtonVisibility(bool controllerIsResponding, bool isVeldafenAppInWiFiMode) =>
            SetDeleteControllerButtonVisibilityTo(!isVeldafenAppInWiFiMode || !controllerIsResponding);

        private async Task<VeldafenController> UpdateControllerRssiAndConnectionInfo(VeldafenController controller)
        {
            var updatedController = controller;
            if (!controller.IsResponding)
                return updatedController;

            // The result replaces the controller published earlier, and this newer instance is the
            // one checked and queried for firmware.
            updatedController = await _sessionData.GetControllerRssiAndConnectionTypeAsync(controller, 5);
            SetControllerTo(updatedController);
            return updatedController;
        }

        private async Task UpdateControllerFirmwareInfo(VeldafenController updatedController)
        {
            // Placeholders are published before any fetch, so a non-responding controller, or a
            // fetch that returns null, leaves unknown firmware and default chassis status on the
            // page.
            SetControllerDetailFirmwareTo(VeldafenFirmware.GetUnknownFirmwareInstance());
            SetControllerDetailChassisStatusTo(VeldafenChassisStatus.GetDefaultValues());

            if (!updatedController.IsResponding)
                return;

            // The two requests run one after the other, and neither result is published until both
            // have returned.
            var retrievedFirmware = await _firmware.GetFirmwareVersionsForControllerAsync(updatedController);
            var retrievedChassisStatus = await _firmware.GetChassisStatusForControllerAsync(updatedController);
            SetControllerDetailFirmwareTo(retrievedFirmware);
            SetControllerDetailChassisStatusTo(retrievedChassisStatus);
        }

        private void SetControllerTo(VeldafenController controller)
        {
            EventAggregator.GetEvent<ChangeControllerDetailTo>().Publish(controller);
        }

        private void SetDeleteControllerButtonVisibilityTo(bool isVisible)
        {
            EventAggregator.GetEvent<ChangeDeleteControllerButtonVisibilityTo>().Publish(isVisible);
        }

        private void SetCustomControllerNameVisibilityTo(bool isVisible)
        {
            EventAggregator.GetEvent<ChangeIsCustomControllerNameVisibilityTo>().Publish(isVisible);
        }

        private void SetControllerDetailFirmwareTo(VeldafenFirmware veldafenFirmware)
        {
            // A null result is dropped, leaving whatever was last published.
            if (veldafenFirmware != null)
                EventAggregator.GetEvent<ChangeControllerDetailFirmwareTo>().Publish(veldafenFirmware);
        }

        private void SetControllerDetailChassisStatusTo(VeldafenChassisStatus veldafenChassisStatus)
        {
            if (veldafenChassisStatus != null)
                EventAggregator.GetEvent<ChangeControllerDetailChassisTo>().Publish(veldafenChassisStatus);
        }
    }
}
