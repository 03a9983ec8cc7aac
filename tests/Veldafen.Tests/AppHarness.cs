using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using Stubs;
using Stubs.Controller;
using Stubs.Phone;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veldafen.Tests
{
    /// <summary>
    /// Starts the app as the phone does (the MainLauncher activity of Veldafen.Droid on the
    /// stand-in platform), with stand-in controllers on loopback and a fresh data folder.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        private AppHarness(string dataDirectory, List<ControllerStandIn> controllers)
        {
            DataDirectory = dataDirectory;
            Controllers = controllers;
        }

        public string DataDirectory { get; }

        public List<ControllerStandIn> Controllers { get; }

        public Screen Screen { get; private set; }

        /// <summary>A stand-in controller's settings on 127.0.0.<paramref name="host"/>.</summary>
        public static ControllerSettings Controller(int host, string name, string serial = null, string type = "lxtwo")
        {
            return new ControllerSettings
            {
                Address = IPAddress.Parse("127.0.0." + host),
                Name = name,
                Serial = serial ?? "10000" + host,
                Type = type,
                UpdateDelayMilliseconds = 200,
                Log = TextWriter.Null
            };
        }

        /// <summary>
        /// Starts the controllers, writes <paramref name="settings"/> into the phone's settings
        /// file (as a former run of the app would have), then launches the app.
        /// </summary>
        public static AppHarness Start(IDictionary<string, object> settings = null, params ControllerSettings[] controllers)
        {
            string data = Path.Combine(Path.GetTempPath(), "veldafen-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            PhoneHost.DataDirectory = data;
            PhoneHost.MicrophoneGranted = true;
            PhoneHost.HasMailAccount = true;
            PhoneHost.LamPluggedIn = false;
            PhoneHost.MicFile = null;
            PhoneHost.PhotoFile = null;
            if (settings != null)
            {
                File.WriteAllText(Path.Combine(data, "settings.json"), Newtonsoft.Json.JsonConvert.SerializeObject(settings));
            }

            var standIns = controllers.Select(c => new ControllerStandIn(c)).ToList();
            standIns.ForEach(c => c.Start());
            var harness = new AppHarness(data, standIns);
            harness.Launch();
            return harness;
        }

        /// <summary>
        /// Starts (or restarts) the app on the same data folder, as a new process would: with
        /// MainPageViewModel's static first-launch flag set, so the start loads the controllers.
        /// </summary>
        public void Launch()
        {
            FieldInfo initialLaunch = typeof(Veldafen.ViewModels.MainPage.MainPageViewModel).GetField("IsInitialLaunch", BindingFlags.NonPublic | BindingFlags.Static);
            initialLaunch.SetValue(null, true);
            Screen?.End();
            Screen = new Screen();
            Launcher.Launch(typeof(Veldafen.Droid.MainActivity).Assembly);
            // As a user waits out the start's spinner: the controllers are loaded and their lights checked.
            Eventually(() => !(bool)initialLaunch.GetValue(null), 30);
            Screen.WaitIdle();
        }

        /// <summary>
        /// Starts a stand-in controller (mDNS off, so discovery doesn't find it) and adds it to the app
        /// as a user does on AddControllerPage, opened over the shown page: its IP address and port
        /// typed, Save tapped. The app names it, lists it and saves it in its database.
        /// </summary>
        public ControllerStandIn AddController(ControllerSettings settings)
        {
            settings.Mdns = false;
            var controller = new ControllerStandIn(settings);
            controller.Start();
            Controllers.Add(controller);
            MainThread.Invoke(() => ((PrismApplication)Application.Current).Container.Resolve<INavigationService>().NavigateAsync("AddControllerPage"));
            Screen.WaitIdle();
            Run($"type xxx.xxx.xxx.xxx {settings.Address}\ntype PortEntry {settings.Port}\ntap Save");
            return controller;
        }

        /// <summary>Waits (up to <paramref name="seconds"/>) until the condition holds, as a user waits for the lights.</summary>
        public static void Eventually(Func<bool> condition, int seconds = 10)
        {
            for (int i = 0; i < seconds * 5 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(200);
            }

            Assert.True(condition());
        }

        /// <summary>Resolves from the app's own container.</summary>
        public T Resolve<T>()
        {
            return MainThread.Invoke(() => ((PrismApplication)Application.Current).Container.Resolve<T>());
        }

        /// <summary>Runs phone commands, one a line, each after the app has settled.</summary>
        public string Run(string commands)
        {
            foreach (string line in commands.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                Screen.Execute(line);
                Screen.WaitIdle();
            }

            return Screen.Render();
        }

        public void Dispose()
        {
            // The app ends with its test: an alert left open, or one it shows later (a command that
            // fails once its controllers are gone), would keep the code awaiting it pending, and the
            // next test's app would then never settle.
            Screen.End();
            // The app's requests still under way finish against live controllers, so an app left
            // running sends nothing into the next test (its settings are then the next app's).
            WaitQuiet();
            Controllers.ForEach(c => c.Dispose());
        }

        /// <summary>
        /// Waits (up to 15 rounds) until the app has sent its controllers nothing for a second and has
        /// settled: none of its work (a pull to refresh between two discoveries, say) is under way.
        /// </summary>
        public void WaitQuiet()
        {
            int Sent() => Controllers.Sum(c => c.Commands.Count);
            bool settled = false;
            for (int i = 0, last = -1; i < 15 && (Sent() != last || !settled); i++)
            {
                last = Sent();
                System.Threading.Thread.Sleep(1000);
                settled = Screen.WaitIdle();
            }
        }
    }
}
