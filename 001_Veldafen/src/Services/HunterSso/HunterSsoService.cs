using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services.Constants;
using Newtonsoft.Json;
using Prism.Events;

namespace Veldafen.Services.HunterSso
{
    /// <summary>
    /// Logs in to the single sign-on site with the user's e-mail and password and builds the user
    /// from the login reply (session id, token and user object).
    /// </summary>
    public class HunterSsoService : IHunterSsoService
    {
        /// <summary>
        /// Beside the account pages that the login page opens (user/register, user/password).
        /// </summary>
        private const string SsoLoginUrl = "https://sso.lightingvendor.example/user/login";

        private static readonly HttpClient SsoHttpClient = new HttpClient();
        private readonly IEventAggregator _eventAggregator;

        public HunterSsoService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// A refused login throws UnauthorizedAccessException with the message shown to the user;
        /// any other failing reply throws HttpRequestException, and an incomplete reply the
        /// ArgumentException of HunterSsoUser.
        /// </summary>
        public async Task<HunterSsoUser> LoginToSsoAsync(string username, string password)
        {
            var loginJson = JsonConvert.SerializeObject(new Dictionary<string, string> { { "username", username }, { "password", password } });

            using (var response = await SsoHttpClient.PostAsync(SsoLoginUrl, new StringContent(loginJson, Encoding.UTF8, "application/json")))
            {
                PublishLoginToAnalytics(response);

                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(AppStrings.UNAUTHORIZED_SSO_LOGIN_MESSAGE);
                }

                response.EnsureSuccessStatusCode();

                return new HunterSsoUser(await response.Content.ReadAsStringAsync());
            }
        }

        private void PublishLoginToAnalytics(HttpResponseMessage response)
        {
            var eventArgs = new Dictionary<string, string>
            {
                { Constants.Analytics.ANALYTICS_SSO_RESPONSE_KEY, ((int)response.StatusCode).ToString() },
                { Constants.Analytics.ANALYTICS_SSO_LOGIN_SUCCEEDED_KEY, response.IsSuccessStatusCode.ToString() }
            };

            _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(new AzureAnalyticsData(Constants.Analytics.ANALYTICS_SSO_LOGIN_EVENT_TYPE, eventArgs));
        }
    }
}
