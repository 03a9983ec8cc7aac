using System;
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;
using Veldafen.Services.Aws.Lambdas.SecureMqttPublish;
using Veldafen.Services.Aws.WebSocket.Partial;
using MQTTnet;

namespace Veldafen.Services.Aws.WebSocket
{
    /// <summary>
    /// Runs one request and reply over MQTT: connect through a SigV4-signed WebSocket URL,
    /// subscribe to the controller's reply topic, publish, poll for the reply, then disconnect.
    /// </summary>
    public class MqttWebSocketClientWrapper : IMqttWebSocketClientWrapper
    {
        /// <summary>
        /// Poll interval for the reply wait, in milliseconds.
        /// </summary>
        private const ushort TICKS = 100;

        private readonly IMqttClientWrapper _mqttClientWrapper;
        private readonly ISecureMqttPublish _secureMqttPublish;
        private MqttClientOptions _mqttClientOptions;
        internal SigV4Parameters SigV4Parameters;
        internal string ClientId;
        private string _responseData;
        private string _requestUrl;
        private long _mqttRequestTimeStamp;

        public MqttWebSocketClientWrapper( IMqttClientWrapper mqttClientWrapper, ISecureMqttPublish secureMqttPublish )
        {
            _mqttClientWrapper = mqttClientWrapper;
            _secureMqttPublish = secureMqttPublish;
        }

        public void InitializeSigV4Parameters( Credentials credentials, string cognitoId )
        {
            SigV4Parameters = new SigV4Parameters
            {
                // Set Default Values
                Host = "iot-endpoint.example",
                Region = "us-east-1",
                AccessKey = credentials.AccessKeyId,
                SecretKey = credentials.SecretKey,
                SessionToken = credentials.SessionToken,
            };

            ClientId = cognitoId;
        }

        /// <summary>
        /// Returns the reply payload, or null when no reply arrived in time or any step threw.
        /// Exceptions go to analytics, not to the caller, and disconnect always runs.
        /// </summary>
        public async Task<string> PubSubAsync( string veldafenControllerSerialNumber, string message )
        {
            try
            {
                // Cleared before connecting, so a call that throws returns null and only a reply to
                // this request ends the wait, even one that comes during the publish call.
                _responseData = null;

                await ConnectAsync(); //create a connection

                // Subscribes before publishing, so a fast reply on this topic has a handler.
                await _mqttClientWrapper.SubscribeAsync( $"com/hunter/FromDevice/Veldafen/{veldafenControllerSerialNumber}", MqttMessageReceivedAsync ); //subscribe to a topic

                await _secureMqttPublish.PublishToController( veldafenControllerSerialNumber, message );

                await WaitForControllerResponseOrTimeout();
            }
            catch ( Exception exception )
            {
                Utilities.PublishExceptionToAnalytics( exception, null );
            }
            finally
            {
                await DisconnectAsync(); //Disconnects to the websocket
            }

            return _responseData;
        }

        #region Internals

        private async Task ConnectAsync()
        {
            if ( _mqttClientWrapper != null && SigV4Parameters != null )
            {
                var currentRequestTimeStamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // Options and the signed URL are rebuilt only when first needed or once
                // Timeout has passed since they were built; each call connects, since each
                // call ends by disconnecting. The difference is in whole seconds, scaled to
                // milliseconds, so 12 s becomes 12000.
                if ( _mqttClientOptions is null || MqttConnectionExpired( ( currentRequestTimeStamp - _mqttRequestTimeStamp ) * 1000 ) )
                {
                    // Signed from the credentials set by InitializeSigV4Parameters.
                    _requestUrl = SigV4Util.GetSignedUrl( SigV4Parameters );

                    _mqttClientOptions = new MqttClientOptionsBuilder()
                            .WithWebSocketServer( o => o.WithUri( _requestUrl ) )
                            .WithClientId( ClientId )
                            .WithCleanSession()
                            .WithTlsOptions( o => o.UseTls() )
                            .WithTimeout( TimeSpan.FromSeconds( 10 ) )
                            .Build();

                    _mqttRequestTimeStamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                }

                await _mqttClientWrapper.ConnectAsync( _mqttClientOptions );
            }
            else
            {
                throw new ApplicationException( "ERROR: MqttClient or Sigv4Parameters are not initialized" );
            }
        }

        /// <summary>
        /// The first reply detaches this handler, so later messages on the topic stop updating the
        /// response.
        /// </summary>
        private Task MqttMessageReceivedAsync( MqttApplicationMessageReceivedEventArgs e )
        {
            async Task fireAndForget() => await _mqttClientWrapper.UnsubscribeAsync( e.ApplicationMessage.Topic, MqttMessageReceivedAsync );
            Task.Run( fireAndForget ); // Fire and forget async call
            _responseData = e.ApplicationMessage.ConvertPayloadToString();
            return Task.CompletedTask;
        }

        private async Task WaitForControllerResponseOrTimeout()
        {
            // Time is counted by adding TICKS each pass, not by the clock. With a 10 s
            // Timeout, that is at most 100 waits of 100 ms.
            for ( var millisecondsPassed = (long) 0;
                  string.IsNullOrEmpty( _responseData ) && !MqttConnectionExpired( millisecondsPassed );
                  millisecondsPassed += TICKS )
            {
                await Task.Delay( TICKS );
            }
        }

        /// <summary>
        /// Reads _mqttClientOptions, so it is valid only after ConnectAsync has built them.
        /// </summary>
        private bool MqttConnectionExpired( long timePassedInMilliSeconds ) => timePassedInMilliSeconds >= _mqttClientOptions.Timeout.TotalMilliseconds;

        private async Task DisconnectAsync()
        {
            // Skipped when no connection was made, for example when ConnectAsync threw.
            if ( _mqttClientWrapper != null && _mqttClientWrapper.IsConnected )
            {
                await _mqttClientWrapper.DisconnectAsync();
            }
        }

        #endregion
    }

    public class SigV4Parameters
    {
        public string Host { get; set; }
        public string Region { get; set; }
        public string AccessKey { get; set; }
        public string SecretKey { get; set; }
        public string SessionToken { get; set; }
    }
}
