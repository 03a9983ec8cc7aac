using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Stubs;
using Stubs.Controller;
using Veldafen.Services.Data;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>Job 7: groups on the classic and the new pages, run from the phone against two controllers.</summary>
    public class GroupJobsTests
    {
        private static AppHarness Start(bool newDashboard = false)
        {
            var app = AppHarness.Start(
                new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["NewDashboard"] = newDashboard },
                AppHarness.Controller(21, "lxtwo-front"), AppHarness.Controller(22, "lxtwo-back"));
            var session = app.Resolve<ISessionData>();
            for (int i = 0; i < 150 && MainThread.Invoke(() => session.ControllersFound.Count(c => c.Name.StartsWith("lxtwo-front") || c.Name.StartsWith("lxtwo-back"))) < 2; i++)
            {
                Thread.Sleep(200);
            }

            app.Screen.WaitIdle();
            return app;
        }

        private static GroupState Group(ControllerStandIn controller, int number) => controller.Groups.Single(g => g.Number == number);

        [Fact]
        public void SliderSetsTheGroupsIntensityOnEveryController()
        {
            using var app = Start();
            string shown = app.Run("tap Groups\nslide Patio 60");

            Assert.Contains("2: Patio 60%", shown);
            Assert.All(app.Controllers, c => Assert.Equal(60, Group(c, 2).Intensity));
        }
    }
}
