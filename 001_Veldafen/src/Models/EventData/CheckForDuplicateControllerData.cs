/*
 * Bundles a concurrent bag of known controllers, the controller being added and the name of the
 * calling method.
 */
using System.Collections.Concurrent;
using Veldafen.Models.Controller;

namespace Veldafen.Models.EventData
{
    public class CheckForDuplicateControllerData
    {
        public string OriginatingMethod { get; set; }
        public ConcurrentBag<VeldafenController> ControllerList { get; set; }
        public VeldafenController ControllerBeingAdded { get; set; }
    }
}
