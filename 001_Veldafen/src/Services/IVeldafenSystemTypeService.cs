/*
 * Derives and sets an app-wide system type from a collection of controllers.
 */
using System.Collections.Concurrent;
using Veldafen.Models.Controller;

namespace Veldafen.Services
{
    public interface IVeldafenSystemTypeService
    {
        void SetGlobalVeldafenSystemType(ConcurrentBag<VeldafenController> controllers);
    }
}
