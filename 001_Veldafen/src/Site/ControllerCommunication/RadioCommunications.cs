/*
 * Declares four interface and class pairs, where each class implements the interface with its own
 * name plus a leading I. None of them declares members or holds state, and each class gets the
 * public parameterless default constructor.
 */
namespace Veldafen.Site.ControllerCommunication
{
    // Registered in App; nothing resolves or calls them yet.
    public interface IAllRadioCommunications
    {
    }

    public class AllRadioCommunications : IAllRadioCommunications
    {
    }

    public interface IGatewayRadioCommunications
    {
    }

    public class GatewayRadioCommunications : IGatewayRadioCommunications
    {
    }

    public interface ITerminalRadioCommunications
    {
    }

    public class TerminalRadioCommunications : ITerminalRadioCommunications
    {
    }

    public interface ISameNetworkCommunications
    {
    }

    public class SameNetworkCommunications : ISameNetworkCommunications
    {
    }
}
