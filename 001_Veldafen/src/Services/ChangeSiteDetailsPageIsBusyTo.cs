/*
 * Prism event whose payload is a ViewModels.BusyInfo instance.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeSiteDetailsPageIsBusyTo : PubSubEvent<ViewModels.BusyInfo>
    {
        public ChangeSiteDetailsPageIsBusyTo()
        {
        }
    }
}
