// Stand-in for the vendor cloud: the host. One TLS listener (127.0.0.1:443 by default, with one
// certificate for every host name, see setup.sh) hands each request to a service: by the Host
// name the code fixes, else by the AWS signing service of the request's credential scope. To add
// a service, give it a file of its own and one line in the Routes table.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Stubs.Cloud
{
    /// <summary>
    /// The cloud. Start() listens; the state lives in State while it runs. Controllers maps a serial
    /// number to the controller's answer function (command name, request JSON → reply JSON): in a
    /// test, ControllerStandIn.Answer; from the command line, an HTTP relay to the controller.
    /// </summary>
    public class CloudStandIn : IDisposable
    {
        private static readonly HttpClient RelayClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private WebApplication _app;

        public CloudStandIn(CloudSettings settings)
        {
            Settings = settings;
            Cognito = new Cognito(State, Print);
            Lambdas = new Lambdas(State, Cognito, settings.BetaUsers, serial => Controllers.TryGetValue(serial, out var answer) ? answer : null, Print);
            S3 = new S3Bucket(Print);
            Broker = new IotBroker(State, Print);
            Lambdas.ControllerReplied += Broker.Publish;
            Routes = new Dictionary<string, Func<HttpContext, Task>>(StringComparer.OrdinalIgnoreCase)
            {
                ["sso.lightingvendor.example"] = new Sso(State, Print).HandleAsync,
                ["cognito-identity"] = Cognito.HandleAsync,
                ["lambda"] = Lambdas.HandleAsync,
                [S3Bucket.BucketName + ".s3.amazonaws.com"] = S3.HandleAsync,
                ["s3"] = S3.HandleAsync,
                [IotBroker.HostName] = Broker.HandleAsync
            };
            foreach (var controller in settings.ControllerUrls)
            {
                Controllers[controller.Key] = async (command, request) =>
                {
                    using var reply = await RelayClient.PostAsync($"{controller.Value}/{command}.json", new StringContent(request, Encoding.UTF8, "application/json"));
                    return await reply.Content.ReadAsStringAsync();
                };
            }
        }

        public CloudSettings Settings { get; }
        public CloudState State { get; } = new CloudState();
        public Cognito Cognito { get; }
        public Lambdas Lambdas { get; }
        public S3Bucket S3 { get; }
        public IotBroker Broker { get; }

        /// <summary>Host name, or AWS signing service name → the service that answers.</summary>
        public Dictionary<string, Func<HttpContext, Task>> Routes { get; }

        /// <summary>Serial number → the controller's answer to one command (name, request JSON).</summary>
        public ConcurrentDictionary<string, Func<string, string, Task<string>>> Controllers { get; } = new ConcurrentDictionary<string, Func<string, string, Task<string>>>();

        public void Start()
        {
            var certificate = X509Certificate2.CreateFromPemFile(Settings.CertificateFile, Settings.KeyFile);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(Settings.Address, Settings.Port, listen => listen.UseHttps(certificate)));
            _app = builder.Build();
            _app.UseWebSockets();
            _app.Run(RouteAsync);
            Broker.Start();
            _app.StartAsync().GetAwaiter().GetResult();
            Print($"listening on https://{Settings.Address}:{Settings.Port}/ for {string.Join(", ", Routes.Keys)}");
        }

        public void Stop()
        {
            _app?.StopAsync().GetAwaiter().GetResult();
            _app?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            _app = null;
            Broker.Stop();
        }

        public void Dispose() => Stop();

        private Task RouteAsync(HttpContext context)
        {
            // An anonymous S3 request to the endpoint's address names the bucket in its path.
            if (Routes.TryGetValue(context.Request.Host.Host, out var service) || Routes.TryGetValue(Http.Credential(context.Request).Service ?? string.Empty, out service)
                || (context.Request.Path.StartsWithSegments("/" + S3Bucket.BucketName) && Routes.TryGetValue("s3", out service)))
            {
                return service(context);
            }
            Print($"no service for {context.Request.Host} {context.Request.Path}");
            return Http.ReplyAsync(context, 404, new JObject { ["message"] = "no such service" });
        }

        private void Print(string line) => Settings.Log?.WriteLine("[cloud] " + line);
    }
}
