using System.Collections.Generic;
using System.Threading.Tasks;

using Veldafen.Models.Controller;
using Veldafen.ViewModels.Controller.ControllerPage.Sync;

namespace Veldafen.Site.Sync
{
    public interface IGetThemeChecksumsCommand
    {
        /// <summary>
        /// Maps each found controller to its theme checksums.
        /// </summary>
        Task<Dictionary<VeldafenController, List<ushort>>> GetThemeCheckSumsFromAllControllersFoundAsync();
    }
}
