/*
 * Prism event with a single string payload for its subscribers.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class ThemeDeletedEvent : PubSubEvent<string>
    {
        public ThemeDeletedEvent()
        {
        }
    }
}
