/*
 * Prism event whose payload is a Models.Sites.Site instance.
 */
using Veldafen.Models.Sites;
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeSelectedSiteTo: PubSubEvent<Models.Sites.Site>
    {
        public ChangeSelectedSiteTo()
        {
        }
    }
}
