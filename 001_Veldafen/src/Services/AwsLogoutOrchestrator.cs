/*
 * Logs the app out of the cloud, either when LogoutFromAwsRequestedEvent is published or when
 * LogoutAsync is called directly. A logout clears browser cookies, switches cloud access off in
 * app settings, then empties the current site, the site-share memory, the feature-flag cache and
 * the session's found controllers. Any exception from these steps goes to the error handler, which
 * tracks it and shows a popup instead of rethrowing.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Services.Aws.Lambdas.GetFeatureFlags;
using Veldafen.Services.Browser;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.Sharing;
using Prism.Events;

namespace Veldafen.Services
{
	public class AwsLogoutOrchestrator : IAwsLogoutOrchestrator
	{
		private readonly ISessionData _sessionData;
		private readonly IEventAggregator _eventAggregator;
		private readonly ICurrentSiteRepo _currentSiteRepo;
		private readonly ISiteShareRepo _siteShareRepo;
		private readonly IGetFeatureFlags _getFeatureFlags;
		private readonly IClearCookies _clearCookies;
		private readonly IErrorHandler _errorHandler;
		private readonly IAppSettings _appSettings;

		public AwsLogoutOrchestrator(ISessionData sessionData,
            IEventAggregator eventAggregator,
            ICurrentSiteRepo currentSiteRepo,
            ISiteShareRepo siteShareRepo,
			IGetFeatureFlags getFeatureFlags,
			IClearCookies clearCookies,
			IErrorHandler errorHandler,
			IAppSettings appSettings)
        {
			_sessionData = sessionData;
			_eventAggregator = eventAggregator;
			_currentSiteRepo = currentSiteRepo;
			_siteShareRepo = siteShareRepo;
			_getFeatureFlags = getFeatureFlags;
			_clearCookies = clearCookies;
			_errorHandler = errorHandler;
			_appSettings = appSettings;

			// Subscribing in the constructor means a publish of LogoutFromAwsRequestedEvent
			// reaches LogoutAsync as soon as this instance has been built.
			_eventAggregator.GetEvent<LogoutFromAwsRequestedEvent>().Subscribe(OnLogoutFromAwsRequested);
		}

        /// <summary>
        /// async void lets this method match the payloadless event's handler signature; LogoutAsync
        /// catches exceptions from the logout steps itself.
        /// </summary>
        private async void OnLogoutFromAwsRequested()
        {
			await LogoutAsync();
        }

		public async Task LogoutAsync()
		{
			try
			{
				// Steps run in order and a throw skips the rest, so if clearing cookies fails,
				// cloud access stays enabled and the cached cloud data is kept.
				_clearCookies.Execute();
				SetCloudModeEnabledToBe(false);
				await ClearCloudData();
			}
			catch (Exception e)
			{
				// Failures are reported to the user rather than rethrown, so a caller awaiting
				// LogoutAsync sees it finish normally after a failed step.
				await _errorHandler.TrackAndShowPopUpFor(e);
			}
		}

		private void SetCloudModeEnabledToBe(bool isEnabled)
		{
			_appSettings.SetCloudAccessIsEnabled(isEnabled);
		}

		private async Task ClearCloudData()
		{
			_currentSiteRepo.ClearCurrentSite();
			_siteShareRepo.ClearAppMemory();
            _getFeatureFlags.ClearCache();
            _sessionData.ClearControllersFound();
		}
	}
}
