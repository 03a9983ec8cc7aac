/*
 * Prism event whose payload is an observable collection of SiteViewModel items.
 */
using System.Collections.ObjectModel;
using Veldafen.ViewModels.Sites;
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeSitesListTo : PubSubEvent<ObservableCollection<SiteViewModel>>
    {
        public ChangeSitesListTo()
        {
        }
    }
}
