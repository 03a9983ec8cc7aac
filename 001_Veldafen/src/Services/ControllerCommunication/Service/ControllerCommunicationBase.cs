/*
 * Sends commands to a lighting controller over HTTP with retries and reports one analytics event
 * per command through the Prism event aggregator. Derived services may call ValidateController so
 * that a bad controller throws, then PostCommandToControllerAsync, then ThrowIfUnsuccessfulApiCall
 * when a failed call should become an exception. PostCommandToControllerAsync returns the result
 * of its last attempt. The HTTP helper is private, so any command a derived class sends goes
 * through the retry loop; the event aggregator is shared with subclasses for their own events.
 */
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Constants;
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Veldafen.Services.ControllerCommunication.Service
{
	public abstract class ControllerCommunicationBase
	{
        private readonly IVeldafenHttpUtilities _veldafenHttpClient;
        protected readonly IEventAggregator EventAggregator;

        protected ControllerCommunicationBase(IVeldafenHttpUtilities veldafenHttpClient, IEventAggregator eventAggregator)
        {
            _veldafenHttpClient = veldafenHttpClient;
            EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Throws a generic Exception with a fixed message when the controller is null or its
        /// IpAddress or Port is null or blank. Many derived methods instead return silently on the
        /// same input.
        /// </summary>
        protected static void ValidateController(VeldafenController controller)
        {
            if (Utilities.ContainsNullValues(controller) ||
                 Utilities.ContainsNullOrWhiteSpaceStrings(controller?.IpAddress, controller?.Port))
            {
                throw new Exception(AppStrings.INVALID_CONTROLLER_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        /// Repeats until one attempt succeeds or the attempts are used up, passing the 1-based
        /// attempt number to the HTTP helper. The object returned is the result of the last attempt
        /// made.
        /// </summary>
        protected async Task<VeldafenJsonResultBase> PostCommandToControllerAsync(VeldafenController controller,
            string apiCommand, string content, int attempts = 5)
        {
            VeldafenJsonResultBase results = null;
            var analyticsData = new AzureAnalyticsData("", null);

            for (int attempt = 0; attempt < attempts; attempt++)
            {
                int attemptNumber = attempt + 1;

                // Linear backoff: the first attempt starts at once and each later one waits
                // attempt times the factor. With five attempts the waits are 0, 1, 2, 3 and 4
                // factors.
                await Task.Delay(attempt * VeldafenConstants.RetryBackoffFactorMilliseconds);

                results = await _veldafenHttpClient.PostCommandToControllerAsync(controller, apiCommand, content, attemptNumber);

                if (results.CallWasSuccessful)
                {
                    analyticsData.EventType = "Successful Controller Command";
                    analyticsData.EventArgs = new Dictionary<string, string>
                    {
                        { "API Command", apiCommand },
                        { "Controller Name", controller.Name },
                        { "Command Duration", results.ApiCallDurationMilliseconds}
                    };

                    break;
                }
                
                // Only the final failed attempt records the failure event; earlier failures are
                // simply retried.
                if (attemptNumber == attempts)
                {
                    analyticsData.EventType = "Full Command Failure After Retries";
                    analyticsData.EventArgs = new Dictionary<string, string>
                    {
                        { "API Command", apiCommand },
                        { "Controller Name", controller.Name },
                        { "Exception Message", results?.Exceptions.FirstOrDefault()?.Message }
                    };
                }

                string exceptionFullName = results?.Exceptions.FirstOrDefault()?.GetType().FullName;
                Console.WriteLine("results.Exceptions.FirstOrDefault()?.GetType().FullName = " + exceptionFullName);
                // After each failed attempt, JsonReturned is rewritten according to the exact type
                // of the first exception. A JSON read error clears it. A plain System.Exception,
                // not a subclass since FullName is compared, replaces it with that exception's
                // text. Any other type leaves it as it was.
                if (results.Exceptions.Count >= 1)
                {
                    switch (exceptionFullName)
                    {
                        case "Newtonsoft.Json.JsonReaderException":
                            results.JsonReturned = string.Empty;
                            break;
                        case "System.Exception":
                            results.JsonReturned = results.Exceptions[0].ToString();
                            break;
                    }
                }
            }

            // Published once per command, after the loop, carrying either the success event or the
            // final-failure event.
            EventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsData);

            return results;
        }

        /// <summary>
        /// Returns quietly on success. Otherwise it rethrows the first recorded exception, or, if
        /// none was recorded, throws one naming the derived class and the method, e.g. "Exception
        /// in ControllerCommunicationService.RenameGroup: " followed by the result's string form.
        /// </summary>
        protected void ThrowIfUnsuccessfulApiCall(string methodName, VeldafenJsonResultBase veldafenResults)
        {
            if (veldafenResults.CallWasSuccessful) return;

            if (veldafenResults.Exceptions.Any())
            {
                throw veldafenResults.Exceptions.First();
            }

            throw new Exception($"Exception in {GetType().Name}.{methodName}: {veldafenResults}");
        }
    }
}
