/*
 * Switches every light on, or every light off, across all controllers.
 */
using System.Threading.Tasks;

namespace Veldafen.Services.CommandHandlers.Interfaces
{
    public interface ITurnOnOffAllLightsCommandHandler
    {
        Task IlluminateAllLightsOnAllControllers();
        Task TurnOffAllLightsOnAllControllers();
    }
}
