using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Veldafen.Services.Connectivity
{
    /// <summary>
    /// Answers whether the phone has a usable network connection (any interface that is up,
    /// other than loopback and tunnels).
    /// </summary>
    public class VeldafenConnectivityService : IVeldafenConnectivityService
    {
        public Task<bool> IsDeviceConnectedToInternet()
        {
            return Task.FromResult(NetworkInterface.GetIsNetworkAvailable());
        }
    }
}
