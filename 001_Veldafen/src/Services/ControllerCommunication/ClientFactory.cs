/*
 * Chooses how the app reaches its controllers. In cloud mode it builds an MQTT-over-WebSocket
 * bridge authenticated through Cognito; otherwise it builds a direct HTTP client. A new client
 * object is built on every call.
 */
using System.Net.Http;
using Veldafen.Services.Aws;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas.SecureMqttPublish;
using Veldafen.Services.Aws.WebSocket;
using Veldafen.Services.Data.AuthenticationData;

namespace Veldafen.Services.ControllerCommunication
{
    public class ClientFactory : IClientFactory
    {
        private readonly IAuthenticationData _authenticationData;
        private readonly IAwsCognitoService _awsCognitoService;
        private readonly ISecureMqttPublish _secureMqttPublish;

        public ClientFactory(IAuthenticationData authenticationData, IAwsCognitoService awsCognitoService,
            ISecureMqttPublish secureMqttPublish)
        {
            _authenticationData = authenticationData;
            _awsCognitoService = awsCognitoService;
            _secureMqttPublish = secureMqttPublish;
        }

        /// <summary>
        /// The mode is checked again on each call, so a switch between cloud and Wi-Fi takes effect
        /// on the next request without rebuilding the factory.
        /// </summary>
        public IClientWrapper GetClient()
        {
            if (_authenticationData.IsVeldafenAppInCloudMode())
                return new MqttHttpBridge(
                    new MqttWebSocketClientWrapper(new MqttClientWrapper(), _secureMqttPublish),
                    _awsCognitoService);

            return new HttpClientWrapper();
        }
    }
}
