/*
 * Prism event with a single bool payload for its subscribers.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeIsCustomControllerNameVisibilityTo : PubSubEvent<bool>
    {
        public ChangeIsCustomControllerNameVisibilityTo()
        {
        }
    }
}
