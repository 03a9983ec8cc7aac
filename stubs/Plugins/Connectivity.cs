// Stand-in for Plugin.Connectivity: the app only registers the plugin's instance; nothing of it is called.
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>The phone's network state (no member is used by the app).</summary>
    public interface IConnectivity
    {
    }
}

namespace Plugin.Connectivity
{
    /// <summary>Gives the phone's connectivity.</summary>
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation : IConnectivity
    {
    }
}
