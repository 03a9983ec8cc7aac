/*
 * Tracks, per site, which WiFi-connected controllers have a weak signal and whether each has been
 * reported. UpdateControllersWithLowWiFi adds or removes a controller as readings arrive,
 * GetNonNotifiedControllers returns those still to report, and SetControllersAsNotified marks them
 * once reported. All three reach the same nested dictionary through
 * GetControllersWithLowWiFiForCurrentSite, so the site the repo returns at call time decides which
 * set is read or changed.
 */
using System.Collections.Generic;
using System.Linq;
using Veldafen.Models.Controller;
using Veldafen.Services.State.Interfaces;
using Veldafen.Site.CurrentSite.Interfaces;

namespace Veldafen.Services.State
{
    public class WiFiConnectionStateService : IWiFiConnectionStateService
    {
        /// <summary>
        /// Rssi values at or above this count as adequate; for example 65 enters the low set and 70
        /// leaves it.
        /// </summary>
        private const int LOW_SIGNAL_STRENGTH_THRESHOLD = 70;

        private readonly ICurrentSiteRepo _currentSiteRepo;
        /// <summary>
        /// Site Guid to (controller name to notified flag), where false means the low signal has
        /// not been reported yet.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, bool>> _controllersWithLowWiFiForEachSite;

        public WiFiConnectionStateService(ICurrentSiteRepo currentSiteRepo)
        {
            _currentSiteRepo = currentSiteRepo;
            _controllersWithLowWiFiForEachSite = new Dictionary<string, Dictionary<string, bool>>();
        }

        public void UpdateControllersWithLowWiFi(VeldafenController controller)
        {
            if (controller.ConnectionType != "WiFi")
            {
                return;
            }

            var controllersWithLowWiFi = GetControllersWithLowWiFiForCurrentSite();

            // Recovery drops the entry, so a later fall below the threshold is reported again.
            if (controller.Rssi >= LOW_SIGNAL_STRENGTH_THRESHOLD)
            {
                controllersWithLowWiFi.Remove(controller.Name);
                return;
            }

            // An existing entry keeps its flag, so repeated low readings do not bring a second
            // notification.
            if (!controllersWithLowWiFi.ContainsKey(controller.Name))
            {
                controllersWithLowWiFi.Add(controller.Name, false);
            }
        }

        public IEnumerable<string> GetNonNotifiedControllers()
        {
            var controllersWithLowWiFiForCurrentSite = GetControllersWithLowWiFiForCurrentSite();
            return controllersWithLowWiFiForCurrentSite.Keys.Where(key => !controllersWithLowWiFiForCurrentSite[key]);
        }

        public void SetControllersAsNotified(IEnumerable<string> notifiedControllerNames)
        {
            var notifiedControllerNamesList = notifiedControllerNames.ToList();
            if (!notifiedControllerNamesList.Any())
            {
                return;
            }

            var controllersWithLowWiFiForCurrentSite = GetControllersWithLowWiFiForCurrentSite();
            foreach (var name in notifiedControllerNamesList)
            {
                // The indexer also adds a name that was not yet tracked, marked as notified.
                controllersWithLowWiFiForCurrentSite[name] = true;
            }
        }

        private Dictionary<string, bool> GetControllersWithLowWiFiForCurrentSite()
        {
            var currentSiteGuid = _currentSiteRepo.GetCurrentSite().Guid;
            if (!_controllersWithLowWiFiForEachSite.ContainsKey(currentSiteGuid))
            {
                _controllersWithLowWiFiForEachSite[currentSiteGuid] = new Dictionary<string, bool>();
            }

            return _controllersWithLowWiFiForEachSite[currentSiteGuid];
        }
    }
}
