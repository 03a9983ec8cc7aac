/*
 * Declares a settable observable collection of colors, plus async methods that write one color to
 * all controllers and read colors back from all of them.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Veldafen.Models;

namespace Veldafen.Services.Data.Color
{
    public interface IColorData
    {
        ObservableCollection<VeldafenColor> ControllerColors { get; set; }

        Task AddOrEditColorForAllControllers(VeldafenColor color);

        Task<ObservableCollection<VeldafenColor>> GetColorsFromAllControllersAsync();
    }
}
