/*
 * Hands out a new LoadingSpinner on each call, so no spinner instance is shared.
 */
using Veldafen.Services.Factories.Interfaces;
using Veldafen.ViewModels.Helpers;
using Prism;

namespace Veldafen.Services.Factories
{
    public class LoadingSpinnerFactory : ILoadingSpinnerFactory
    {
        public LoadingSpinner CreateLoadingSpinner()
        {
            return new LoadingSpinner();
        }
    }
}
