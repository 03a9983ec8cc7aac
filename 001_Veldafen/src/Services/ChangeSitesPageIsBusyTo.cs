/*
 * Prism event with a single bool payload for its subscribers.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeSitesPageIsBusyTo : PubSubEvent <bool>
    {
        public ChangeSitesPageIsBusyTo()
        {
        }
    }
}
