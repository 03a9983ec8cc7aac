/*
 * Runs controller discovery through session data and broadcasts the result to the controller page
 * as Prism events. StartDiscovery publishes that discovery is active, fills the session's found
 * controllers, reports sync status to analytics, publishes that discovery is inactive, then
 * publishes a fresh list. The other queries read the same ControllersFound collection, so their
 * answers reflect the last discovery.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Services;
using Veldafen.Services.Data;
using Veldafen.Site.Sync;
using SyncAnalytics = Veldafen.Site.Sync.SyncAnalytics;
using Prism.Events;

namespace Veldafen.ViewModels.Controller.ControllerPage.Discovery
{
    public class ControllerDiscovery : IControllerDiscovery
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISessionData _sessionData;
        private readonly SyncAnalytics.IPublishControllersSyncedStatusToAnalytics
            _publishControllersSyncedStatusToAnalytics;

        public ControllerDiscovery(
            IEventAggregator eventAggregator,
            ISessionData sessionData,
            SyncAnalytics.IPublishControllersSyncedStatusToAnalytics publishControllersSyncedStatusToAnalytics)
        {
            _eventAggregator = eventAggregator;
            _sessionData = sessionData;
            _publishControllersSyncedStatusToAnalytics = publishControllersSyncedStatusToAnalytics;
        }

        /// <summary>
        /// The active flag is cleared whether discovery and the analytics publish succeed or
        /// throw, so the page does not keep showing discovery as active.
        /// </summary>
        public async Task StartDiscovery()
        {
            SetControllerPageIsDiscoveryActiveTo(true);
            try
            {
                await _sessionData.DiscoverAndPopulateControllersFoundAsync();
                // The analytics call is awaited inside the try, so a failure here also skips the
                // list refresh below even though discovery itself finished.
                await _publishControllersSyncedStatusToAnalytics.Execute();
            }
            finally
            {
                SetControllerPageIsDiscoveryActiveTo(false);
            }
            // This line is reached only when both awaits succeed. On an exception the active flag
            // is still cleared, and the exception goes to the caller.
            RefreshControllerList();
        }

        public void RefreshControllerList()
        {
            // A new collection is built from ControllersFound each time, so subscribers get a copy
            // and later session changes appear only after the next refresh.
            SetControllerPageControllerListTo(
                new ObservableCollection<Models.Controller.VeldafenController>(_sessionData.ControllersFound));
        }

        public bool NoControllersPreviouslyFound()
            => _sessionData.ControllersFound.Count <= 0;


        /// <summary>
        /// Returns false when no controllers were found. For example, three controllers with one
        /// not responding gives true.
        /// </summary>
        public bool AnyPreviouslyFoundControllersAreNotResponding()
            => _sessionData.ControllersFound.Any(c => !c.IsResponding);

        private void SetControllerPageIsDiscoveryActiveTo(bool isDiscoveryActive)
            => _eventAggregator
                .GetEvent<Services.SetControllerPageIsDiscoveryActiveTo>()
                .Publish(isDiscoveryActive);

        private void SetControllerPageControllerListTo(
            ObservableCollection<Models.Controller.VeldafenController> controllers)
            => _eventAggregator
                .GetEvent<Services.SetControllerPageControllerListTo>()
                .Publish(controllers);
    }
}
