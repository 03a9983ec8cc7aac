/*
 * Wraps an MQTTnet client: connect with options, publish string payloads, and subscribe or
 * unsubscribe topics together with a handler delegate. Received messages also raise
 * ApplicationMessageReceived, and IsConnected reports the current connection state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MQTTnet;

namespace Veldafen.Services.Aws.WebSocket
{
    public interface IMqttClientWrapper
    {
        bool IsConnected { get; }

        event EventHandler<MqttApplicationMessageReceivedEventArgs> ApplicationMessageReceived;

        Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options);
        Task DisconnectAsync();
        void Dispose();
        Task PublishAsync(string topic, string payload);
        Task<MqttClientSubscribeResult> SubscribeAsync(string topic, Func<MqttApplicationMessageReceivedEventArgs, Task> messageReceivedAction);
        Task UnsubscribeAsync(string topic, Func<MqttApplicationMessageReceivedEventArgs, Task> messageReceivedAction);
    }
}
