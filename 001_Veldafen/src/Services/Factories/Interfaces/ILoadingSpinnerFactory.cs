/*
 * Declares a parameterless factory method that returns a LoadingSpinner.
 */
using Veldafen.ViewModels.Helpers;

namespace Veldafen.Services.Factories.Interfaces
{
    public interface ILoadingSpinnerFactory
    {
        LoadingSpinner CreateLoadingSpinner();
    }
}
