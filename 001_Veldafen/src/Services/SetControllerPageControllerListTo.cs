/*
 * Prism event whose payload is an observable collection of VeldafenController items, passed to
 * subscribers as published.
 */
using System.Collections.ObjectModel;
using Veldafen.Models.Controller;
using Prism.Events;

namespace Veldafen.Services
{
    public class SetControllerPageControllerListTo : PubSubEvent<ObservableCollection<VeldafenController>>
    {
        public SetControllerPageControllerListTo()
        {
        }
    }
}
