/*
 * Asynchronously reports whether the device has internet access.
 */
using System.Threading.Tasks;

namespace Veldafen.Services.Connectivity
{
    public interface IVeldafenConnectivityService
    {
        Task<bool> IsDeviceConnectedToInternet();
    }
}
