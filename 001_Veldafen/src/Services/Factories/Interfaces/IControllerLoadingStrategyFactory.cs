/*
 * Declares a parameterless factory method that returns a ControllerLoadingStrategy.
 */
using Veldafen.Services.Strategies.ControllerLoadingStrategies;

namespace Veldafen.Services.Factories.Interfaces
{
    public interface IControllerLoadingStrategyFactory
    {
        ControllerLoadingStrategy CreateStrategy();
    }
}
