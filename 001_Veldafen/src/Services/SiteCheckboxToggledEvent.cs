/*
 * Prism event that delivers a SiteViewModel payload to subscribers.
 */
using Veldafen.ViewModels.Sites;
using Prism.Events;

namespace Veldafen.Services
{
    public class SiteCheckboxToggledEvent: PubSubEvent<SiteViewModel>
    {
        public SiteCheckboxToggledEvent()
        {
        }
    }
}
