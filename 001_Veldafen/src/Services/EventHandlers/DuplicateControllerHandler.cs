/*
 * Listens for duplicate-check events on the Prism event aggregator. When the controller being
 * added already appears in the given list, it publishes an analytics event naming that controller
 * and the originating method. In cloud mode a duplicate is a matching serial number; otherwise it
 * is a matching IP address. Nothing is blocked or returned, so the check only feeds analytics.
 */
using Veldafen.Services.Data.AuthenticationData;
using Prism.Events;
using System.Linq;
using Veldafen.Models;
using System.Collections.Generic;
using Veldafen.Models.EventData;

namespace Veldafen.Services.EventHandlers {
    public class DuplicateControllerHandler {
        private readonly IEventAggregator _eventAggregator;
        private readonly IAuthenticationData _authenticationData;

        public DuplicateControllerHandler(IEventAggregator eventAggregator, IAuthenticationData authenticationData) {
            _eventAggregator = eventAggregator;
            _authenticationData = authenticationData;
            // By default Prism holds this subscription by a weak reference, so events arrive only
            // while something else keeps this object alive.
            _eventAggregator.GetEvent<CheckForDuplicateControllerEvent>().Subscribe(HandleEvent);
        }

        private void HandleEvent(CheckForDuplicateControllerData checkForDuplicateControllerData) {
            // A missing list or a missing controller ends the check without any analytics.
            if (checkForDuplicateControllerData.ControllerList == null || checkForDuplicateControllerData.ControllerBeingAdded == null)
                return;

            var isDuplicateFound = 
                _authenticationData.IsVeldafenAppInCloudMode() ? 
                    CheckForDuplicateCloudController(checkForDuplicateControllerData) : 
                        CheckForDuplicateWiFiController(checkForDuplicateControllerData);

            if (!isDuplicateFound)
                return;

            // A missing origin is logged as "Unknown Method" rather than left out.
            var originatingMethod = checkForDuplicateControllerData.OriginatingMethod ?? "Unknown Method";

            var azureAnalyticsData = new AzureAnalyticsData {
                EventType = "Duplicate Controller",
                EventArgs = new Dictionary<string, string>()
                {
                    { "Originating Method", originatingMethod},
                    { "Duplicate Controller Name", checkForDuplicateControllerData.ControllerBeingAdded.Name }
                }
            };
            _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(azureAnalyticsData);
        }

        private static bool CheckForDuplicateCloudController(CheckForDuplicateControllerData checkForDuplicateControllerData) {
            // Example: adding serial X to a list that holds a controller with serial X counts as a
            // duplicate, even if the IP addresses differ.
            return checkForDuplicateControllerData.ControllerList.Any(c => c.SerialNumber == checkForDuplicateControllerData.ControllerBeingAdded.SerialNumber);
        }

        private static bool CheckForDuplicateWiFiController(CheckForDuplicateControllerData checkForDuplicateControllerData) {
            return checkForDuplicateControllerData.ControllerList.Any(c => c.IpAddress == checkForDuplicateControllerData.ControllerBeingAdded.IpAddress);
        }
    }
}
