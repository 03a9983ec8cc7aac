using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Stubs.Cloud;
using Veldafen.Models.Controller;
using Veldafen.Services.ControllerCommunication;
using Xunit;
using static Veldafen.Tests.AppHarness;

namespace Veldafen.Tests
{
    /// <summary>
    /// With cloud access on, the dashboard runs the site's controller through the cloud
    /// (MQTT over WebSocket to the broker of the cloud stand-in in this process, TLS on
    /// 127.0.0.1:443: stubs/Cloud/setup.sh must have run).
    /// </summary>
    public sealed class CloudControllerTests : IDisposable
    {
        private const string Email = "tom@example.com";
        private const string Serial = "1000000130";
        private readonly CloudStandIn _cloud = new CloudStandIn(new CloudSettings { Log = TextWriter.Null });

        public CloudControllerTests()
        {
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_LAMBDA", "https://127.0.0.1");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY", "https://127.0.0.1");
            _cloud.Start();
        }

        public void Dispose()
        {
            _cloud.Dispose();
        }

        /// <summary>Logs in with a current site that has the controller, then waits for its groups on the dashboard.</summary>
        private AppHarness LogIn()
        {
            var site = new CloudSite { Guid = "site-130", Name = "Lake House", Members = { Email }, Controllers = { new CloudController { Serial = Serial, Name = "Porch" } } };
            _cloud.State.Sites.Add(site);
            var controller = AppHarness.Controller(130, "lxtwo-porch", Serial);
            controller.Mdns = false;
            var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["AwsCurrentSiteGuid"] = site.Guid }, controller);
            _cloud.Controllers[Serial] = (command, request) => Task.FromResult(app.Controllers[0].Answer(command, request));
            Until(app, "== Home ==", $"tap Settings\ntoggle Veldafen Cloud Mode\ntype Email {Email}\ntype Password secret\ntap Log In");
            Until(app, "Front Path", "tap Groups");
            return app;
        }

        /// <summary>Runs the commands, then waits until the screen shows the text.</summary>
        private static void Until(AppHarness app, string text, string commands = "")
        {
            app.Run(commands);
            Eventually(() => app.Screen.Render().Contains(text), 20);
        }

        [Fact]
        public void DashboardRunsTheSiteControllerThroughTheCloud()
        {
            using var app = LogIn();
            var controller = app.Controllers[0];

            Until(app, "Evening", "tap Themes");
            app.Run("tap TurnOnThemeButton");
            Eventually(() => controller.Themes[0].On, 20);

            // The Lights switch of the nav bar, next to the page title.
            Until(app, "[switch on]");
            app.Run("toggle Themes");
            Eventually(() => controller.Themes.All(t => !t.On) && controller.Commands.Any(c => c.Name == "ExtinguishAll"), 20);

            app.Run("tap Groups\ntype Front Path Garden Path");
            Eventually(() => controller.Groups[0].Name == "Garden Path", 20);
        }

        [Fact]
        public async Task ACommandWhoseReplyNeverComesFailsAfterTheTimeout()
        {
            using var app = LogIn();
            // The app's own requests share the user's MQTT client id; a second connection ends the first.
            app.WaitQuiet();
            _cloud.Lambdas.ControllerReplied -= _cloud.Broker.Publish;

            var controller = VeldafenCloudController.Create(Serial, "Porch");
            int asked = app.Controllers[0].Commands.Count(c => c.Name == "ControllerName");
            var watch = Stopwatch.StartNew();
            var result = await app.Resolve<IVeldafenHttpUtilities>().PostCommandToControllerAsync(controller, "ControllerName", "", 1);

            Assert.False(result.CallWasSuccessful);
            Assert.False(controller.IsResponding);
            Assert.InRange(watch.Elapsed.TotalSeconds, 9, 20);
            // The controller got the command (the app's own refreshes may come after it).
            Assert.True(app.Controllers[0].Commands.Count(c => c.Name == "ControllerName") > asked);
        }
    }
}
