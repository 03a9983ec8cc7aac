/*
 * Gathers theme checksums from every found controller and returns a list of 16-bit values keyed by
 * controller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Veldafen.Models.Controller;

namespace Veldafen.Site.Sync
{
    public interface IGetThemeChecksumsCommand
    {
        Task<Dictionary<VeldafenController, List<ushort>>> GetThemeCheckSumsFromAllControllersFoundAsync();
    }
}
