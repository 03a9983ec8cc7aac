namespace Veldafen.Site.ControllerCommunication.Common.SendExpectRecCommand
{
    // Registered in App; nothing resolves or calls it yet.
    public interface ISendExpectRecCommand
    {
    }

    public class SendExpectRecCommand : ISendExpectRecCommand
    {
    }
}
