/*
 * Gives view models extension-method syntax for four Utilities helpers. Each method passes its
 * arguments unchanged, in the same order, to the static Utilities member of the same name and
 * returns that member's task, so awaiting either form gives the same result. Defaults declared
 * here are passed on explicitly, so Utilities receives null, null and true when a caller leaves
 * them out.
 */
using System.Threading.Tasks;
using Veldafen.Services;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// Extension forms of Utilities members that view models also call as navigationService.X(...)
    /// or deviceService.X(...). The navigation ones go through the Utilities delegates, so a
    /// swapped delegate is used here too.
    /// </summary>
    public static class UtilitiesExtensions
    {
        public static Task<INavigationResult> TestableNavigateAsyncByString(this INavigationService navigationService, string name,
            INavigationParameters navigationParams = null, bool? useModalNavigation = null, bool animated = true)
        {
            return Utilities.TestableNavigateAsyncByString(navigationService, name, navigationParams, useModalNavigation, animated);
        }

        public static Task<INavigationResult> TestableGoBackAsyncWithParams(this INavigationService navigationService,
            INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return Utilities.TestableGoBackAsyncWithParams(navigationService, parameters, useModalNavigation, animated);
        }

        public static Task<INavigationResult> TestableGoBackAsync(this INavigationService navigationService)
        {
            return Utilities.TestableGoBackAsync(navigationService);
        }

        /// <summary>
        /// The device service is the extension target only for call syntax; all four services reach
        /// Utilities in the order they are received.
        /// </summary>
        public static Task AlertUserToNoControllerSituationAndNavigateToControllersAsync(this IDeviceService deviceService,
            IPageDialogService pageDialogService, INavigationService navigationService, IBrowser browser)
        {
            return Utilities.AlertUserToNoControllerSituationAndNavigateToControllersAsync(deviceService, pageDialogService, navigationService, browser);
        }
    }
}
