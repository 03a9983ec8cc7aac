/*
 * Prism event with a single bool payload for its subscribers.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeHandleSiteSharePageIsBusyTo : PubSubEvent<bool>
    {
        public ChangeHandleSiteSharePageIsBusyTo()
        {
        }
    }
}
