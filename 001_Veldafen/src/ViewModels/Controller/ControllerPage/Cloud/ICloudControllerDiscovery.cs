/*
 * Rediscovers cloud controllers asynchronously when the navigation parameters request it.
 */
using System.Threading.Tasks;

using Prism.Navigation;

namespace Veldafen.ViewModels.Controller.ControllerPage.Cloud
{
    public interface ICloudControllerDiscovery
    {
        Task RediscoverIfRequestedAsync(INavigationParameters navParams);
    }
}
