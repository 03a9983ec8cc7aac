/*
 * Payloadless Prism event; AwsLogoutOrchestrator runs LogoutAsync whenever it is published.
 */
using Prism.Events;

namespace Veldafen.Services
{
	public class LogoutFromAwsRequestedEvent : PubSubEvent
	{
	}
}
