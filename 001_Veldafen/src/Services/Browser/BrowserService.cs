/*
 * Opens web pages for the app and reports each attempt to analytics through the Prism event
 * aggregator. The two entry points differ only in launch mode: the platform default or an external
 * browser. Each starts the open without awaiting it and shows an alert if building the Uri or
 * starting the call throws. In every case it publishes whether the call was started.
 */
using System;
using System.Collections.Generic;
using Veldafen.Models;
using Veldafen.Services.Constants;
using Veldafen.Views.Resources.Languages;
using Prism.Events;
using Prism.Services;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.Services.Browser
{
    public class BrowserService : IBrowserService
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IBrowser _browser;

        public BrowserService( IPageDialogService pageDialogService, IEventAggregator eventAggregator, IBrowser browser )
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _browser = browser;
        }

        public void OpenWebpage( string url, string analyticsEventType )
        {
            // The flag is set only once OpenAsync has returned its task, which is discarded, so it
            // reports that the open was started, not that the page loaded.
            var openUriCallSucceeded = false;

            try
            {
                // new Uri throws for a null or relative string, and that lands in the catch below
                // with the flag still false.
                _ = _browser.OpenAsync( new Uri( url ) );
                openUriCallSucceeded = true;
            }
            catch ( Exception )
            {
                _ = _pageDialogService.DisplayAlertAsync( AppResources.Generic_DialogBox_FatalExceptionTitle, AppStrings.OPEN_URI_ERROR, AppStrings.OK_BUTTON_TEXT );
            }
            finally
            {
                // Because this runs in finally, analytics gets one event per call whether or not
                // the open was started.
                PublishOpeningWebsiteToAnalytics( analyticsEventType, openUriCallSucceeded );
            }
        }

        public void OpenExternalWebpage( string url, string analyticsEventType )
        {
            var openUriCallSucceeded = false;

            try
            {
                _ = _browser.OpenAsync( new Uri( url ), Xamarin.Essentials.BrowserLaunchMode.External );
                openUriCallSucceeded = true;
            }
            catch ( Exception )
            {
                _ = _pageDialogService.DisplayAlertAsync( AppResources.Generic_DialogBox_FatalExceptionTitle, AppStrings.OPEN_URI_ERROR, AppStrings.OK_BUTTON_TEXT );
            }
            finally
            {
                PublishOpeningWebsiteToAnalytics( analyticsEventType, openUriCallSucceeded );
            }
        }

        /// <summary>
        /// Sends one key holding the flag as "True" or "False", tagged with the caller's event
        /// type.
        /// </summary>
        private void PublishOpeningWebsiteToAnalytics( string analyticsEventType, bool openUriCallSucceeded )
        {
            var analyticsData = new Dictionary<string, string>
            {
                { "Open URI Succeeded", openUriCallSucceeded.ToString() }
            };

            var azureAnalyticsData = new AzureAnalyticsData( analyticsEventType, analyticsData );

            _eventAggregator
                .GetEvent<AnalyticsServiceTrackedEventRequestedEvent>()
                .Publish( azureAnalyticsData );
        }
    }
}
