using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Plugin.Settings;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Veldafen.Services
{
    /// <summary>
    /// Shared helpers: argument checks, analytics, theme letters, colours, and navigation.
    /// The Testable* navigation members are delegate fields, so a test can swap them; view models
    /// also reach them as INavigationService extensions (UtilitiesExtensions).
    /// </summary>
    public static class Utilities
    {
        public delegate Task<INavigationResult> NavigateAsyncByStringDelegate(INavigationService navigationService, string name,
            INavigationParameters navigationParams = null, bool? useModalNavigation = null, bool animated = true);

        public delegate Task<INavigationResult> NavigateAsyncByUriDelegate(INavigationService navigationService, Uri uri);

        public delegate Task<INavigationResult> GoBackAsyncWithParamsDelegate(INavigationService navigationService,
            INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        public delegate Task<INavigationResult> GoBackAsyncDelegate(INavigationService navigationService);

        public delegate Task<INavigationResult> GoBackToRootAsyncDelegate(INavigationService navigationService, INavigationParameters parameters = null);

        public delegate string GetNavigationUriDelegate(INavigationService navigationService);

        public static NavigateAsyncByStringDelegate TestableNavigateAsyncByString =
            (navigationService, name, navigationParams, useModalNavigation, animated) =>
                navigationService.NavigateAsync(name, navigationParams, useModalNavigation, animated);

        /// <summary>
        /// An absolute URI (e.g. "app:///NavigationPage/X") resets the navigation stack.
        /// </summary>
        public static NavigateAsyncByUriDelegate TestableNavigateAsyncByUri =
            (navigationService, uri) => navigationService.NavigateAsync(uri);

        public static GoBackAsyncWithParamsDelegate TestableGoBackAsyncWithParams =
            (navigationService, parameters, useModalNavigation, animated) =>
                navigationService.GoBackAsync(parameters, useModalNavigation, animated);

        public static GoBackAsyncDelegate TestableGoBackAsync =
            navigationService => navigationService.GoBackAsync();

        public static GoBackToRootAsyncDelegate TestableGoBackToRootAsync =
            (navigationService, parameters) => navigationService.GoBackToRootAsync(parameters);

        /// <summary>
        /// The current navigation stack as a URI path, e.g. "/NavigationPage/MainPage/NewControllerListPage".
        /// </summary>
        public static GetNavigationUriDelegate TestableGetNavigationUri =
            navigationService => navigationService.GetNavigationUriPath();

        public static Task<INavigationResult> BasicNavigateTo(string pageName, INavigationService navigationService,
            INavigationParameters parameters = null)
        {
            return navigationService.NavigateAsync(pageName, parameters);
        }

        /// <summary>
        /// True when the array itself or any of its values is null.
        /// </summary>
        public static bool ContainsNullValues(params object[] values)
        {
            return values == null || values.Any(value => value == null);
        }

        /// <summary>
        /// True when the array itself is null or any string is null, empty or white space.
        /// </summary>
        public static bool ContainsNullOrWhiteSpaceStrings(params string[] strings)
        {
            return strings == null || strings.Any(string.IsNullOrWhiteSpace);
        }

        /// <summary>
        /// Publishes the exception as an "Exception" analytics event. Its message, cut to
        /// ANALYTICS_MAX_MESSAGE_LENGTH, is added to a copy of the given properties.
        /// </summary>
        public static void PublishExceptionToAnalytics(this Exception exception, Dictionary<string, string> properties = null)
        {
            var eventArgs = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            var message = exception?.Message ?? string.Empty;
            if (message.Length > Constants.Analytics.ANALYTICS_MAX_MESSAGE_LENGTH)
            {
                message = message.Substring(0, Constants.Analytics.ANALYTICS_MAX_MESSAGE_LENGTH);
            }
            eventArgs[Constants.Analytics.ANALYTICS_EXCEPTION_MESSAGE_ARGS_KEY] = message;

            var analyticsData = new AzureAnalyticsData(Constants.Analytics.ANALYTICS_EXCEPTION_EVENT_TYPE, eventArgs);
            Globals.GlobalEventAggregator?.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsData);
        }

        /// <summary>
        /// 0 gives "A", 25 "Z", 26 "AA", 39 "AN" (spreadsheet-column letters). A negative index
        /// gives an empty string.
        /// </summary>
        public static string ConvertIndexToLetter(int index)
        {
            var letters = string.Empty;
            for (var number = index + 1; number > 0; number = (number - 1) / 26)
            {
                letters = (char)('A' + (number - 1) % 26) + letters;
            }
            return letters;
        }

        /// <summary>
        /// The inverse of ConvertIndexToLetter: "A" gives 0, "AA" 26. Null or empty gives -1.
        /// </summary>
        public static int ConvertLetterToIndex(this string letters)
        {
            var number = 0;
            foreach (var letter in letters ?? string.Empty)
            {
                number = number * 26 + (char.ToUpperInvariant(letter) - 'A' + 1);
            }
            return number - 1;
        }

        /// <summary>
        /// Black text on light colours, white text on dark ones (by perceived luminance).
        /// </summary>
        public static Color GetContrastingTextColor(Color backgroundColor)
        {
            var luminance = 0.299 * backgroundColor.R + 0.587 * backgroundColor.G + 0.114 * backgroundColor.B;
            return luminance > 0.5 ? Color.Black : Color.White;
        }

        /// <summary>
        /// The no-controllers alert of ControllerUtilities: Help opens the support page, OK goes to
        /// the controller list that matches the dashboard setting. Not an extension, so it can be
        /// called by its simple name through using static; UtilitiesExtensions has the extension form.
        /// </summary>
        public static Task AlertUserToNoControllerSituationAndNavigateToControllersAsync(IDeviceService deviceService,
            IPageDialogService pageDialogService, INavigationService navigationService, IBrowser browser)
        {
            var appSettings = new AppSettings(CrossSettings.Current);
            return new ControllerUtilities(deviceService, pageDialogService, navigationService, appSettings, browser)
                .AlertUserToCheckNetworkWhenNoControllersAreFound();
        }

        /// <summary>
        /// The restricted-themes base text followed by the names of the controllers that report a
        /// theme restriction, one a line.
        /// </summary>
        public static string RestrictedThemesErrorMessageBuilder(this ISessionData sessionData)
        {
            var restrictedControllerNames = Globals.ControllerIpThemeRestrictionSettingDict
                .Where(ipAndRestriction => ipAndRestriction.Value)
                .Select(ipAndRestriction => sessionData.GetControllerNameByIpAddress(ipAndRestriction.Key));

            return AppStrings.RESTRICTED_THEMES_ERROR_MESSAGE_BASE + "\n" + string.Join("\n", restrictedControllerNames);
        }

        /// <summary>
        /// False when any controller restricts theme changes; the restricted-themes alert is then
        /// published (DisplayInfoAlertEvent) for the page to show.
        /// </summary>
        public static bool CanProceedWithCommandThatWouldModifyTheme(ISessionData sessionData)
        {
            if (!Globals.ControllerIpThemeRestrictionSettingDict.ContainsValue(true))
            {
                return true;
            }

            var infoAlertArgs = new InfoAlertArgs
            {
                Title = AppStrings.RESTRICTED_THEMES_ERROR_TITLE,
                Message = sessionData.RestrictedThemesErrorMessageBuilder()
            };
            Globals.GlobalEventAggregator?.GetEvent<DisplayInfoAlertEvent>().Publish(infoAlertArgs);
            return false;
        }
    }
}
