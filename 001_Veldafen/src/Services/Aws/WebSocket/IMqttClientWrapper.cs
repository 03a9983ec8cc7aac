using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Client;

namespace Veldafen.Services.Aws.WebSocket
{
    public interface IMqttClientWrapper
    {
        bool IsConnected { get; }

        /// <summary>
        /// A subscriber receives every incoming message, whatever its topic.
        /// </summary>
        event EventHandler<MqttApplicationMessageReceivedEventArgs> ApplicationMessageReceived;

        Task<MqttClientConnectResult> ConnectAsync(IMqttClientOptions options);
        Task DisconnectAsync();
        void Dispose();
        Task PublishAsync(string topic, string payload);
        /// <summary>
        /// The handler passed when subscribing should be the same one passed when unsubscribing.
        /// </summary>
        Task<IList<MqttSubscribeResult>> SubscribeAsync(string topic, EventHandler<MqttApplicationMessageReceivedEventArgs> messageReceivedAction);
        Task UnsubscribeAsync(string topic, EventHandler<MqttApplicationMessageReceivedEventArgs> messageReceivedAction);
    }
}
