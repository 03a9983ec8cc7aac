/*
 * Presents an MQTT publish-and-wait exchange with a controller as an HTTP-style PostAsync, so
 * callers of IClientWrapper can treat it like an HTTP client. Each call fetches Cognito
 * credentials and identity and hands them to the WebSocket wrapper. It then turns the URI's last
 * path segment and the body into a one-key JSON command and publishes it to the controller's
 * serial number. The reply string becomes a synthesized response that has status 200 in both
 * branches, so a missing reply shows only as reason phrase ERROR and null content.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.WebSocket;
using Veldafen.Services.ControllerCommunication;

namespace Veldafen.Services.Aws
{
    public class MqttHttpBridge : IClientWrapper
    {
        private readonly IMqttWebSocketClientWrapper _mqttWebSocketClientWrapper;
        private readonly IAwsCognitoService _awsCognitoService;

        public MqttHttpBridge( IMqttWebSocketClientWrapper mqttWebSocketClientWrapper, IAwsCognitoService awsCognitoService )
        {
            _mqttWebSocketClientWrapper = mqttWebSocketClientWrapper;
            _awsCognitoService = awsCognitoService;
        }

        public async Task<HttpResponseMessage> PostAsync( Uri uri, HttpContent httpContent, VeldafenController veldafenController )
        {
            var cognitoCredentials = await _awsCognitoService.GetAwsUserCredentialsAsync();
            var cognitoIdentity = await _awsCognitoService.GetAwsCognitoIdAsync();

            // This must come before PubSubAsync, whose connect step throws when the parameters are
            // unset; that exception is caught there and the reply comes back null.
            _mqttWebSocketClientWrapper.InitializeSigV4Parameters( cognitoCredentials, cognitoIdentity );

            var mqttCommand = await GetValidCommandString( uri, httpContent );

            var responseStr = await _mqttWebSocketClientWrapper.PubSubAsync( veldafenController.SerialNumber, mqttCommand );

            var requestMsg = new HttpRequestMessage( HttpMethod.Post, uri );

            var response = new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.OK,
                Version = HttpVersion.Version11,
                RequestMessage = requestMsg,
            };

            // A null reply means the wrapper caught an exception or the wait ended with no
            // message, so callers must check ReasonPhrase or Content rather than StatusCode.
            if ( responseStr != null )
            {
                response.ReasonPhrase = "OK";
                response.Content = new StringContent( responseStr );
            }
            else
            {
                response.ReasonPhrase = "ERROR";
                response.Content = null;
            }

            return response;
        }

        private static async Task<string> GetValidCommandString( Uri uri, HttpContent httpContent )
        {
            // Example: path "/api/zones.json" has its last "/" at 4, so the start is 5, and
            // ".json" is found at 10, which gives "zones".
            var command = ExtractStringBetweenStrings( text: uri.AbsolutePath, start: "/", end: ".json" );
            var content = await httpContent.ReadAsStringAsync();

            // Sometimes, it is just an empty string. Happens for some GETs
            // Need to ALWAYS  make sure the Content is there, even if its empty
            // otherwise the controller becomes frozen
            if ( string.IsNullOrWhiteSpace( content ) )
                content = "{}";

            // The body is inserted raw, not escaped, so it must already be JSON: command "zones"
            // with body {"id":1} gives {"zones": {"id":1}}.
            return "{" + $"\"{command}\"" + ": " + $"{content}" + "}";
        }

        internal static string ExtractStringBetweenStrings( string text, string start, string end )
        {
            if ( string.IsNullOrEmpty( text ) )
                return string.Empty;

            start = start ?? string.Empty;
            end = end ?? string.Empty;

            // Starting after the last match keeps only the final segment. When a one-character
            // start is absent, LastIndexOf gives -1, so the search starts at index 0.
            var startIndex = text.LastIndexOf( start, StringComparison.CurrentCulture ) + start.Length;
            var endIndex = text.IndexOf( end, startIndex, StringComparison.CurrentCulture );

            // A missing end, where IndexOf returns -1, or nothing between the markers yields an
            // empty string, which leaves the command key empty.
            if ( startIndex >= endIndex )
                return string.Empty;

            return end == string.Empty ? text.Substring( startIndex ) : text.Substring( startIndex, endIndex - startIndex );
        }
    }
}
