/*
 * Publishes a text message to the controller with the given serial number.
 */
using System.Threading.Tasks;

namespace Veldafen.Services.Aws.Lambdas.SecureMqttPublish
{
    public interface ISecureMqttPublish
    {
        Task PublishToController(string controllerSerialNumber, string message);
    }
}
