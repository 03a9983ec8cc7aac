/*
 * Tracks controllers with low Wi-Fi by name. Controllers are reported one at a time, the names not
 * yet notified are read out, and those names are passed back once notified.
 */
using System.Collections.Generic;

using Veldafen.Models.Controller;

namespace Veldafen.Services.State.Interfaces
{
    public interface IWiFiConnectionStateService
    {
        void UpdateControllersWithLowWiFi(VeldafenController controller);

        IEnumerable<string> GetNonNotifiedControllers();

        void SetControllersAsNotified(IEnumerable<string> notifiedControllerNames);
    }
}
