/*
 * Prism event whose payload is an observable collection of raw JSON objects.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeChassisListTo : PubSubEvent<ObservableCollection<JObject>>
    {
        public ChangeChassisListTo()
        {
        }
    }
}
