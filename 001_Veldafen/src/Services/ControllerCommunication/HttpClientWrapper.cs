/*
 * Sends controller requests straight over HTTP. Each instance owns one HttpClient, set up once in
 * the constructor, and posts the given content to the given URI unchanged.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Veldafen.Models.Controller;

namespace Veldafen.Services.ControllerCommunication
{
    public class HttpClientWrapper : IClientWrapper
    {
        private readonly HttpClient _httpClient;

        public HttpClientWrapper()
        {
            _httpClient = new HttpClient();
            // After 10000 ms without an answer, the post fails with a timeout exception, which the
            // callers' catch blocks handle.
            _httpClient.Timeout = TimeSpan.FromMilliseconds(10000);
            _httpClient.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json")); //ACCEPT header
        }

        public async Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent httpContent, VeldafenController c)
        {
            return await _httpClient.PostAsync(uri, httpContent);
        }
    }
}
