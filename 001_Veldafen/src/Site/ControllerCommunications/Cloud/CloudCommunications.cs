/*
 * Declares seven interface and class pairs, where each class implements the interface with its own
 * name plus a leading I. No pair declares a member, a field or a constructor, so each class is
 * built through the default parameterless constructor and shares nothing with the others, and an
 * interface reference exposes only what every object has.
 */
namespace Veldafen.Site.ControllerCommunications.Cloud
{
    // Registered in App; nothing resolves or calls them yet.
    public interface ICloudControllerClientFactory
    {
    }

    public class CloudControllerClientFactory : ICloudControllerClientFactory
    {
    }

    public interface ICloudEndpoints
    {
    }

    public class CloudEndpoints : ICloudEndpoints
    {
    }

    public interface ICloudTopicNameGeneration
    {
    }

    public class CloudTopicNameGeneration : ICloudTopicNameGeneration
    {
    }

    public interface IIoTPublisher
    {
    }

    public class IoTPublisher : IIoTPublisher
    {
    }

    public interface ISendMqttMessageCommand
    {
    }

    public class SendMqttMessageCommand : ISendMqttMessageCommand
    {
    }

    public interface IReceiveMqttMessageCommand
    {
    }

    public class ReceiveMqttMessageCommand : IReceiveMqttMessageCommand
    {
    }

    public interface ISendCloudRequestCommand
    {
    }

    public class SendCloudRequestCommand : ISendCloudRequestCommand
    {
    }
}
