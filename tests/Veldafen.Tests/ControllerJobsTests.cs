using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Controller;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Database;
using Veldafen.Services.Discovery;
using Xunit;
using static Veldafen.Tests.AppHarness;

namespace Veldafen.Tests
{
    /// <summary>Jobs 2-5: discover and list controllers, add one by IP address, its details, remove it; the list survives a restart.</summary>
    public class ControllerJobsTests
    {
        /// <summary>Starts the app on the classic main page and waits until its first load of controllers is done.</summary>
        private static AppHarness Started(params ControllerSettings[] controllers)
        {
            var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 }, controllers);
            Eventually(() => !app.Screen.Render().Contains("Loading controllers"), 30);
            return app;
        }

        /// <summary>Runs the commands, then waits until the shown page holds every text.</summary>
        private static string RunUntil(AppHarness app, string commands, params string[] texts)
        {
            app.Run(commands);
            // Polls up to 30 seconds until the page holds every text at once; the texts may appear
            // in any order.
            Eventually(() => texts.All(app.Screen.Render().Contains), 30);
            return app.Screen.Render();
        }

        /// <summary>
        /// Blocks on the repository's task and returns the controllers stored at that moment.
        /// </summary>
        private static IList<VeldafenController> Saved(AppHarness app) => app.Resolve<IVeldafenRepository>().GetAllControllersFromDatabase().Result;

        [Fact]
        public void DiscoveredControllersAreListedAndPullToRefreshFindsANewOne()
        {
            using var app = Started(AppHarness.Controller(12, "lxtwo-ctl12"));
            RunUntil(app, "tap Controllers", "lxtwo-ctl12 Connected");

            // This controller starts only after the app's first load, so the pull to refresh is
            // what lists it.
            var late = new ControllerStandIn(AppHarness.Controller(13, "lxzdc-ctl13"));
            late.Start();
            app.Controllers.Add(late);
            RunUntil(app, "pull", "lxzdc-ctl13 Connected", "lxtwo-ctl12 Connected");
            // A discovered controller is saved too, marked as not added by hand.
            Assert.Contains(Saved(app), c => c.IpAddress == "127.0.0.13" && !c.IsManuallyAdded);
        }

        [Fact]
        public void ControllerAddedByIpAddressIsListedAndSaved()
        {
            ControllerSettings settings = AppHarness.Controller(14, "lxtwo-ctl14");
            settings.Mdns = false;
            using var app = Started(settings);

            string shown = app.Run("tap Controllers\ntap AddControllerButton\ntype xxx.xxx.xxx.xxx 127.0.0.14\ntap Save");
            Assert.Contains("lxtwo-ctl14 Connected", shown);
            // The saved entry carries port 80, the manual flag and the name lxtwo-ctl14.
            Assert.Contains(Saved(app), c => c.IpAddress == "127.0.0.14" && c.Port == "80" && c.IsManuallyAdded && c.Name == "lxtwo-ctl14");
        }

        [Fact]
        public void AddControllerPageRefusesABadAddressAndOneWhereNoControllerAnswers()
        {
            using var app = Started();
            app.Run("tap Controllers\ntap AddControllerButton");
            // Each of these, the empty string included, must show the address message and keep
            // Save disabled: a part above 255, three or five parts, or a letter.
            foreach (string bad in new[] { "127.0.0.300", "127.0.0", "127.0.0.1.5", "12a.0.0.1", "" })
            {
                string shown = app.Run("type xxx.xxx.xxx.xxx " + bad);
                Assert.Contains("Enter a valid IP address.", shown);
                Assert.Contains("[button: Save] (disabled)", shown);
            }

            // Even with a valid address, the port 8x leaves Save disabled.
            Assert.Contains("[button: Save] (disabled)", app.Run("type xxx.xxx.xxx.xxx 127.0.0.16\ntype PortEntry 8x"));
            // Five tries a second apart before the alert.
            RunUntil(app, "type PortEntry 80\ntap Save", "-- alert: Unable to Save Controller --");
            Assert.DoesNotContain(Saved(app), c => c.IpAddress == "127.0.0.16");
        }

        [Fact]
        public void DetailsShowNameConnectionFirmwareAndChassisLoad()
        {
            using var app = Started();
            ControllerSettings settings = AppHarness.Controller(17, "lxtwo-ctl17");
            settings.Rssi = 64;
            settings.Firmware["FpApp"] = "10.07";
            settings.Firmware["WiFiChip"] = "1.2.31";
            app.AddController(settings).Answer("IlluminateAll", "");

            // Waits for the firmware version 10.07, then checks the other detail texts on that
            // same render.
            string shown = RunUntil(app, "tap Controllers\ntap lxtwo-ctl17", "10.07");
            foreach (string text in new[] { "lxtwo-ctl17", "127.0.0.17", "Connected", "WiFi", "64", "1.2.31" })
            {
                Assert.Contains(text, shown);
            }

            // Four lit groups draw 4 x 0.4 A of the chassis' 8 A.
            Assert.Contains("Load %" + Environment.NewLine + "20", app.Run("tap View Chassis Load Details"));
        }

        [Fact]
        public void RemovingAStoppedControllerTakesItOffTheListAndOutOfTheDatabase()
        {
            using var app = Started();
            app.AddController(AppHarness.Controller(18, "lxtwo-ctl18"));
            // Host 19 is stopped right after it is added, so the pull lists it as Not Connected.
            app.AddController(AppHarness.Controller(19, "lxtwo-ctl19")).Stop();
            RunUntil(app, "tap Controllers\npull", "lxtwo-ctl19 Not Connected");

            string shown = app.Run("tap lxtwo-ctl19\ntap Delete Controller");
            // Deleting it drops it from both the list and the database, while host 18 stays.
            Assert.DoesNotContain("lxtwo-ctl19", shown);
            Assert.Contains("lxtwo-ctl18 Connected", shown);
            IList<VeldafenController> saved = Saved(app);
            Assert.DoesNotContain(saved, c => c.IpAddress == "127.0.0.19");
            Assert.Contains(saved, c => c.IpAddress == "127.0.0.18");
        }

        [Fact]
        public void ControllersAddedByIpAddressComeBackAfterARestart()
        {
            using var app = Started();
            app.AddController(AppHarness.Controller(10, "lxtwo-ctl10"));
            app.AddController(AppHarness.Controller(11, "lxzdc-ctl11"));

            // Launch starts the app again; both controllers must come back as Connected.
            app.Launch();
            Eventually(() => !app.Screen.Render().Contains("Loading controllers"), 30);
            RunUntil(app, "tap Controllers", "lxtwo-ctl10 Connected", "lxzdc-ctl11 Connected");
        }

        [Fact]
        public void DiscoveryTakesControllersAndTheirTypeFromTheMdnsName()
        {
            var standIns = new[] { "lxtwo-ctl5", "lxzdc-ctl6", "veldafen-ctl7", "printer-ctl8" }
                .Select((name, i) => new ControllerStandIn(AppHarness.Controller(5 + i, name))).ToList();
            try
            {
                standIns.ForEach(c => c.Start());
                IList<VeldafenController> found = new ZeroConfService(new ZeroConfInstanceService()).DiscoverControllersAsync().Result;

                // Single fails the test when a host is found not at all, or more than once, on
                // port 80.
                ControllerType TypeAt(int host) => found.Single(c => c.IpAddress == "127.0.0." + host && c.Port == "80").VeldafenControllerType;
                Assert.Equal(ControllerType.Lxtwo, TypeAt(5));
                Assert.Equal(ControllerType.Lxzdc, TypeAt(6));
                // The prefixes lxtwo, lxzdc and veldafen give the three types, and the printer's
                // name is not taken as a controller.
                Assert.Equal(ControllerType.Veldafen, TypeAt(7));
                Assert.DoesNotContain(found, c => c.IpAddress == "127.0.0.8");
            }
            finally
            {
                standIns.ForEach(c => c.Dispose());
            }
        }
    }
}
