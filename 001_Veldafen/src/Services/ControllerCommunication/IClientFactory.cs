/*
 * Supplies IClientWrapper instances through a single method, GetClient.
 */
namespace Veldafen.Services.ControllerCommunication;

public interface IClientFactory
{
	IClientWrapper GetClient();
}
