/*
 * Prism event with a single string payload for its subscribers.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class NavToTabRequestedEvent : PubSubEvent<string>
    {
        public NavToTabRequestedEvent()
        {
        }
    }
}
