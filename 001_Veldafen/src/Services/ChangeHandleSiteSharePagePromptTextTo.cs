/*
 * Prism event with a single string payload for its subscribers.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeHandleSiteSharePagePromptTextTo : PubSubEvent<string>
    {
        public ChangeHandleSiteSharePagePromptTextTo()
        {
        }
    }
}
