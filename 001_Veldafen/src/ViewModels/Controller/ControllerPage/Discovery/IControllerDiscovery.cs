/*
 * Starts controller discovery asynchronously, refreshes the list, and reports whether none were
 * found or some stopped responding.
 */
using System.Threading.Tasks;

namespace Veldafen.ViewModels.Controller.ControllerPage.Discovery
{
    public interface IControllerDiscovery
    {
        Task StartDiscovery();

        void RefreshControllerList();

        bool NoControllersPreviouslyFound();

        bool AnyPreviouslyFoundControllersAreNotResponding();
    }
}
