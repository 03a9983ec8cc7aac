// Stand-in for the AWS IoT device gateway: an MQTT broker over WebSocket at wss://iot-endpoint.example/mqtt
// (MQTTnet.Server, reached through MQTTnet.AspNetCore's WebSocket adapter on the cloud's TLS listener).
// A connection must be presigned with Signature Version 4 in the query string (the session token
// appended after signing, as the device gateway takes it) by a user's unexpired Cognito credentials,
// else 403. Each reply a controller gives to a SecureMqttPublish command is published, not retained,
// on com/hunter/FromDevice/Veldafen/{serial}.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using MQTTnet;
using MQTTnet.AspNetCore;
using MQTTnet.Server;

namespace Stubs.Cloud
{
    /// <summary>The IoT broker: Start() before the cloud listens, Publish() a controller's reply.</summary>
    public class IotBroker
    {
        public const string HostName = "iot-endpoint.example";
        public const string ReplyTopicPrefix = "com/hunter/FromDevice/Veldafen/";

        private readonly CloudState _state;
        private readonly Action<string> _print;
        private readonly MqttWebSocketServerAdapter _adapter = new MqttWebSocketServerAdapter();
        private MqttServer _server;

        public IotBroker(CloudState state, Action<string> print)
        {
            _state = state;
            _print = print;
        }

        public void Start()
        {
            _server = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().Build(), new[] { _adapter });
            _server.StartAsync().GetAwaiter().GetResult();
        }

        public void Stop()
        {
            _server?.StopAsync().GetAwaiter().GetResult();
            _server?.Dispose();
            _server = null;
        }

        /// <summary>Publishes a controller's reply on its FromDevice topic.</summary>
        public void Publish(string serial, string reply)
        {
            _print($"iot: {ReplyTopicPrefix}{serial} <- {reply}");
            var message = new MqttApplicationMessageBuilder().WithTopic(ReplyTopicPrefix + serial).WithPayload(reply).Build();
            _server.InjectApplicationMessage(new InjectedMqttApplicationMessage(message)).GetAwaiter().GetResult();
        }

        public async Task HandleAsync(HttpContext context)
        {
            if (context.Request.Path != "/mqtt" || !context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            var query = context.Request.Query;
            var accessKeyId = Http.Credential(context.Request).AccessKeyId;
            Account account;
            lock (_state.Lock)
            {
                account = _state.Accounts.Values.FirstOrDefault(a => a.AccessKeyId != null && a.AccessKeyId == accessKeyId
                    && a.SessionToken == query["X-Amz-Security-Token"] && a.Expiration > DateTime.UtcNow);
            }
            if (account == null || !SignedBy(context.Request, account.SecretKey))
            {
                _print("iot: connection refused (" + (account == null ? "no valid credentials" : "bad signature") + ")");
                context.Response.StatusCode = 403;
                return;
            }

            _print($"iot: {account.Email} connected");
            using var socket = await context.WebSockets.AcceptWebSocketAsync(MqttSubProtocolSelector.SelectSubProtocol(context.Request));
            await _adapter.RunWebSocketConnectionAsync(socket, context);
        }

        /// <summary>Whether the query's X-Amz-Signature is the SigV4 signature of this GET (host signed) with the secret key.</summary>
        private static bool SignedBy(HttpRequest request, string secretKey)
        {
            var query = request.Query;
            var scope = query["X-Amz-Credential"].ToString().Split('/', 2).Last();
            var signedQuery = string.Join("&", query.Where(p => p.Key != "X-Amz-Signature" && p.Key != "X-Amz-Security-Token")
                .OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            var canonicalRequest = $"GET\n{request.Path}\n{signedQuery}\nhost:{request.Host.Host}\n\nhost\n{Hex(SHA256.HashData(Array.Empty<byte>()))}";
            var stringToSign = $"AWS4-HMAC-SHA256\n{query["X-Amz-Date"]}\n{scope}\n{Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonicalRequest)))}";
            var key = Encoding.UTF8.GetBytes("AWS4" + secretKey);
            foreach (var part in scope.Split('/'))
            {
                key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(part));
            }
            return Hex(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(stringToSign))) == query["X-Amz-Signature"];
        }

        private static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();
    }
}
