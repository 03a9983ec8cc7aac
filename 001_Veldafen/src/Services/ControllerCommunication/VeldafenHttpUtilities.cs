/*
 * Posts commands to controllers and wraps the outcome in a result object. It builds an http URI
 * from the controller's address, port and command, waits until no other call holds that address,
 * and posts through the client the factory supplies. It then reads the Status field from the JSON
 * reply. Errors after URI building are recorded in the result rather than thrown, and the
 * controller status and an analytics event are published before the address is released. A second
 * post method returns the raw status, reason and body, and rethrows errors after reporting them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using Prism.Events;

namespace Veldafen.Services.ControllerCommunication
{
    /// <summary>
    /// Sends API commands to controllers, allowing at most one request in flight per IP address.
    /// The busy flag is checked and set in one atomic step, so only one caller can claim an address.
    /// </summary>
    public class VeldafenHttpUtilities : IVeldafenHttpUtilities
    {
        private readonly IClientFactory _clientFactory;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Maps an IP address to whether a command to it is in flight. Entries are added on first
        /// use and never removed in this class.
        /// </summary>
        internal readonly ConcurrentDictionary<string, bool> IpAddressIsBusyDict;

        public VeldafenHttpUtilities(IEventAggregator eventAggregator, IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            IpAddressIsBusyDict = new ConcurrentDictionary<string, bool>();
            _eventAggregator = eventAggregator;
        }

        public async Task<VeldafenJsonResultBase> PostCommandToControllerAsync(VeldafenController controller,
            string apiCommand, string content,
            int attemptNumber)
        {
            var azureAnalyticsData = new AzureAnalyticsData("API Call", null);
            azureAnalyticsData.EventArgs.Add("API Command", apiCommand);

            // Returns null when the controller, its address, its port or the command is missing.
            // The result then carries an error message instead of an exception.
            var uri = BuildUriForControllerCommand(controller, apiCommand);

            var veldafenResults = new VeldafenJsonResultBase
            {
                ContentSent = content,
                Controller = controller,
                UriSent = uri?.ToString(),
                AttemptCount = attemptNumber
            };

            if (uri == null)
            {
                veldafenResults.FriendlyErrorMessages.Add("Request arguments resulted in a null uri");
                return veldafenResults;
            }

            var stringContent = new StringContent(content);
            var analyticsResponseString = "";

            // Seeds the address as free on first use. If another caller adds it between the check
            // and TryAdd, TryAdd returns false and the existing entry stays.
            if (!IpAddressIsBusyDict.ContainsKey(controller.IpAddress))
                IpAddressIsBusyDict.TryAdd(controller.IpAddress, false);

            // TryUpdate swaps false to true only if the value is still false, so exactly one
            // waiting caller wins. The others poll every 100 ms until the finally block resets the
            // flag. There is no time limit on this wait.
            while (!IpAddressIsBusyDict.TryUpdate(controller.IpAddress, true, false))
                // this is a really ugly way to lock until we know that the ip address is NOT busy, then we can send an API command to it using the lines just below
                await Task.Delay(100);

            var stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                using (var response = await _clientFactory.GetClient().PostAsync(uri, stringContent, controller))
                {
                    azureAnalyticsData.EventArgs.Add("HTTP Response Code", response.ToString());
                    var jsonString = await ResponseContentReadAsStringAsync(response);
                    veldafenResults.JsonReturned = jsonString;

                    // Expects a JSON object with a Status token. For example, {"Status":"200"}
                    // sets StatusCodeReturned to 200, while a missing or non-numeric Status leaves
                    // it at its default. A body that is not valid JSON throws into the catch.
                    var responseString = (string) JObject.Parse(jsonString).SelectToken("Status");
                    analyticsResponseString = responseString;
                    if (int.TryParse(responseString, out var i)) veldafenResults.StatusCodeReturned = i;

                    // Reached only after the reply parsed, so a controller counts as responding
                    // once it returns readable JSON.
                    controller.IsResponding = true;
                }
            }
            catch (Exception e)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Uri", veldafenResults.UriSent);
                properties.Add("Attempt Count", veldafenResults.AttemptCount.ToString());
                properties.Add("API Command", apiCommand);
                properties.Add("Content Sent", veldafenResults.ContentSent);
                Crashes.TrackError(e, properties);

                // A JSON parse failure means the controller did answer, so only other exceptions
                // mark it as not responding.
                if (!string.Equals(e.GetType().FullName, "Newtonsoft.Json.JsonReaderException"))
                    controller.IsResponding = false;
                azureAnalyticsData.EventArgs.Add("API Call Exception", e.Message);
                Utilities.PublishExceptionToAnalytics(e);
                veldafenResults.FriendlyErrorMessages.Add($"{e.GetType().FullName}: {e.Message}");
                veldafenResults.Exceptions.Add(e);
            }
            finally
            {
                // Runs on success and on failure. The busy flag is cleared last, so the next
                // waiter for this address can proceed even after an exception.
                PublishControllerStatus(controller);
                azureAnalyticsData.EventArgs.Add("Veldafen Return Status Code", analyticsResponseString);
                _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(azureAnalyticsData);
                IpAddressIsBusyDict[controller.IpAddress] = false;
            }

            // The stopwatch started after the wait loop, so the duration covers the post, parsing
            // and the finally block, but not time spent waiting for the address. It is formatted
            // with the invariant culture, e.g. "153.2".
            stopwatch.Stop();
            veldafenResults.ApiCallDurationMilliseconds =
                stopwatch.Elapsed.TotalMilliseconds.ToString(CultureInfo.InvariantCulture);
            return veldafenResults;
        }

        /// <summary>
        /// Unlike PostCommandToControllerAsync, this takes no address lock and passes no controller
        /// to the client.
        /// </summary>
        public async Task<VeldafenHttpResponseMessage> PostAsync(Uri uri, HttpContent content)
        {
            var veldafenHttpResponseMessage = new VeldafenHttpResponseMessage();

            try
            {
                using (var response = await _clientFactory.GetClient().PostAsync(uri, content, null))
                {
                    veldafenHttpResponseMessage.StatusCode = response.StatusCode;
                    veldafenHttpResponseMessage.ReasonPhrase = response.ReasonPhrase;
                    veldafenHttpResponseMessage.ContentAsString = await ResponseContentReadAsStringAsync(response);
                }
            }
            catch (Exception e)
            {
                Utilities.PublishExceptionToAnalytics(e);
                throw;
            }

            return veldafenHttpResponseMessage;
        }

        internal void PublishControllerStatus(VeldafenController controller)
        {
            // Subscribers only receive controllers that have a non-blank IP address.
            if (controller == null || string.IsNullOrWhiteSpace(controller.IpAddress)) return;

            _eventAggregator.GetEvent<ControllerStatusEvent>().Publish(controller);
        }

        /// <summary>
        /// Throws rather than returning empty when the response is null or declares a zero content
        /// length, so callers end up in their catch blocks. A response without a Content-Length
        /// header is still read.
        /// </summary>
        public static async Task<string> ResponseContentReadAsStringAsync(HttpResponseMessage responseMessage)
        {
            if (responseMessage == null)
                throw new Exception("No responseMessage received from controller");

            // Content is never null on .NET 5 and later: a response given no content reads back as empty.
            if (responseMessage.Content == null || responseMessage.Content.Headers.ContentLength == 0)
                throw new Exception("No content in responseMessage received from controller");

            return await responseMessage.Content.ReadAsStringAsync();
        }

        internal static Uri BuildUriForControllerCommand(VeldafenController controller, string apiCommand)
        {
            if (Utilities.ContainsNullValues(controller) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port, apiCommand))
                return null;

            return new Uri(
                $"http://{controller.IpAddress}:{controller.Port}/{apiCommand}.json");
        }
    }
}
