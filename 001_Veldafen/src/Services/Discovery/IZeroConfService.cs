/*
 * Declares async discovery that returns the controllers found as a list of VeldafenController.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Veldafen.Models.Controller;

namespace Veldafen.Services.Discovery
{
    public interface IZeroConfService
    {
        Task<IList<VeldafenController>> DiscoverControllersAsync();
    }
}
