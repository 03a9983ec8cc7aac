/*
 * Runs controller discovery again after navigation back to a page, but only when the parameters
 * ask for it and the app is in cloud mode. The request comes from the
 * "shouldRefreshCloudControllers" entry that detail pages set when going back. Discovery failures
 * are shown in a popup through the error handler instead of reaching the caller.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Errors;
using Veldafen.ViewModels.Controller.ControllerPage.Discovery;
using Prism.Navigation;

namespace Veldafen.ViewModels.Controller.ControllerPage.Cloud
{
    public class CloudControllerDiscovery : ICloudControllerDiscovery
    {
        private readonly IAuthenticationData _authenticationData;
        private readonly IControllerDiscovery _controllerDiscovery;
        private readonly IErrorHandler _errorHandler;

        public CloudControllerDiscovery(
            IControllerDiscovery controllerDiscovery,
            IAuthenticationData authenticationData,
            IErrorHandler errorHandler)
        {
            _authenticationData = authenticationData;
            _controllerDiscovery = controllerDiscovery;
            _errorHandler = errorHandler;
        }

        public async Task RediscoverIfRequestedAsync(INavigationParameters navParams)
        {
            try
            {
                // ContainsKey is checked first so the indexer is only read when the key exists.
                // Cloud mode is checked only once a refresh has been requested.
                if (navParams.ContainsKey("shouldRefreshCloudControllers")
                    && IsRefreshCloudControllersRequested(navParams)
                    && _authenticationData.IsVeldafenAppInCloudMode())
                {
                    await _controllerDiscovery.StartDiscovery();
                }
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }

        private static bool IsRefreshCloudControllersRequested(INavigationParameters navParams)
        {
            // A value that is not a bool makes this unboxing cast throw, and the catch above turns
            // that exception into a popup.
            return (bool)navParams["shouldRefreshCloudControllers"];
        }
    }
}
