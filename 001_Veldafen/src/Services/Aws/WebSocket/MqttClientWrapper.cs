/*
 * Gives the app an injectable IMqttClientWrapper over one MQTTnet client created in the
 * constructor. Incoming messages reach listeners in two ways. The ApplicationMessageReceived event
 * is re-raised for every message the client gets, and handlers passed to SubscribeAsync are
 * attached to the client's own async event. Publishes use at-least-once delivery without retain.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Diagnostics;
using MQTTnet.Protocol;
using Veldafen.Services.Aws.WebSocket.Partial;

namespace Veldafen.Services.Aws.WebSocket
{
    /// <summary>
    /// Wraps one MQTTnet client, which has its own WebSocket transport. Each call logs to the
    /// console, then delegates.
    /// </summary>
    public class MqttClientWrapper : IMqttClientWrapper
    {
        private readonly IMqttClient _mqttClient;

        public bool IsConnected => _mqttClient.IsConnected;

        public event EventHandler<MqttApplicationMessageReceivedEventArgs> ApplicationMessageReceived;

        public MqttClientWrapper()
        {
            System.Console.WriteLine( $"===> {GetType().Name}.MqttClientWrapper: ctor" );

            var mqttFactory = new MqttClientFactory();
            _mqttClient = mqttFactory.CreateMqttClient();
            // This bridge is attached once for the object's life and returns a completed task, so
            // event listeners run synchronously on the client's receive path.
            _mqttClient.ApplicationMessageReceivedAsync += e =>
            {
                ApplicationMessageReceived?.Invoke( this, e );
                return Task.CompletedTask;
            };
        }

        public async Task<MqttClientConnectResult> ConnectAsync( MqttClientOptions options )
        {
            System.Console.WriteLine( $"===> {GetType().Name}.ConnectAsync" );
            return await _mqttClient.ConnectAsync( options );
        }

        public async Task DisconnectAsync()
        {
            System.Console.WriteLine( $"===> {GetType().Name}.DisconnectAsync" );

            await _mqttClient.DisconnectAsync();
        }

        public void Dispose()
        {
            System.Console.WriteLine( $"===> {GetType().Name}.Dispose" );

            _mqttClient.Dispose();
        }

        public async Task PublishAsync( string topic, string payload )
        {
            System.Console.WriteLine( $"===> {GetType().Name}.PublishAsync" );

            // At-least-once delivery can give the broker a duplicate, and retain false means the
            // payload is not kept for later subscribers.
            await _mqttClient.PublishStringAsync( topic, payload, MqttQualityOfServiceLevel.AtLeastOnce, false );
        }

        public async Task<MqttClientSubscribeResult> SubscribeAsync( string topic, Func<MqttApplicationMessageReceivedEventArgs, Task> messageReceivedAction )
        {
            System.Console.WriteLine( $"===> {GetType().Name}.SubscribeAsync" );

            // The handler is added before subscribing so a message that arrives right after the
            // broker accepts the subscription still reaches it. Each handler sees every message
            // the client receives, not only this topic's, and adding the same handler twice makes
            // it run twice.
            _mqttClient.ApplicationMessageReceivedAsync += messageReceivedAction;
            return await _mqttClient.SubscribeAsync( topic );
        }

        public async Task UnsubscribeAsync( string topic, Func<MqttApplicationMessageReceivedEventArgs, Task> messageReceivedAction )
        {
            System.Console.WriteLine( $"===> {GetType().Name}.UnsubscribeAsync" );

            // Removal goes by delegate equality, so the same method and target given to
            // SubscribeAsync must be passed, or the handler stays attached.
            _mqttClient.ApplicationMessageReceivedAsync -= messageReceivedAction;
            await _mqttClient.UnsubscribeAsync( topic );
        }
    }
}
