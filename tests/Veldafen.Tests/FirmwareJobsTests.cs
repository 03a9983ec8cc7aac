using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Stubs;
using Stubs.Cloud;
using Stubs.Controller;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>
    /// The firmware update at the start, against the cloud stand-in's bucket on 127.0.0.1:443
    /// (AWS_ENDPOINT_URL_S3; the controllers fetch at the bucket's host name) holding the files of
    /// stubs/Cloud/firmware, of the stand-in controller's own versions (FpApp 10.03, WiFiApp 02.10,
    /// WiFiChip 1.2.29, Chassis 01.07, ...).
    /// </summary>
    public sealed class FirmwareJobsTests : IDisposable
    {
        private readonly CloudStandIn _cloud = new CloudStandIn(new CloudSettings { Log = TextWriter.Null });

        public FirmwareJobsTests()
        {
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "https://127.0.0.1");
            _cloud.Start();
        }

        public void Dispose()
        {
            _cloud.Dispose();
        }

        /// <summary>Starts the app with the controller on 127.0.0.120, its versions the bucket's but for <paramref name="versions"/> (part=version).</summary>
        private static AppHarness Start(params string[] versions)
        {
            ControllerSettings settings = AppHarness.Controller(120, "lxtwo-firmware");
            foreach (string pair in versions)
            {
                // "FpApp=10.02" sets FpApp to 10.02; a pair without '=' throws
                // IndexOutOfRangeException.
                settings.Firmware[pair.Split('=')[0]] = pair.Split('=')[1];
            }

            return AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 }, settings);
        }

        /// <summary>Waits, as a user would, until the shown page (or alert) holds <paramref name="text"/>.</summary>
        private static string WaitFor(AppHarness app, string text, int seconds)
        {
            var watch = Stopwatch.StartNew();
            string shown = app.Screen.Render();
            // Polls every 250 ms; on timeout the assert fails and reports the text sought along
            // with the whole screen.
            while (!shown.Contains(text) && watch.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(250);
                shown = app.Screen.Render();
            }

            Assert.True(shown.Contains(text), $"\"{text}\" is not shown:\n{shown}");
            return shown;
        }

        /// <summary>Waits until the start's firmware check has read the bucket; returns the versions it read.</summary>
        private static VeldafenFirmware WaitForFirmwareCheck(AppHarness app)
        {
            var watch = Stopwatch.StartNew();
            // Null versions mean the check has not read the bucket yet; after 30 seconds the null
            // is returned as it is.
            while (app.Resolve<IVeldafenFirmwareUpdateService>().GetLastAwsFirmwareVersions() == null && watch.Elapsed.TotalSeconds < 30)
            {
                Thread.Sleep(250);
            }

            app.Screen.WaitIdle();
            return app.Resolve<IVeldafenFirmwareUpdateService>().GetLastAwsFirmwareVersions();
        }

        private static FirmwareUpdatePageViewModel UpdatePage()
        {
            return MainThread.Invoke(() =>
            {
                // The update page is the top modal page; when it is wrapped in a NavigationPage,
                // its current page holds the view model.
                Page page = Application.Current.MainPage.Navigation.ModalStack.Last();
                return (FirmwareUpdatePageViewModel)(page is NavigationPage navigation ? navigation.CurrentPage : page).BindingContext;
            });
        }

        [Fact]
        public void OffersTheNewerFirmwareSendsItFollowsTheControllerAndReportsTheResultThenOffersNothing()
        {
            // FpApp 10.02 and Chassis 01.06 are older than the bucket's 10.03 and 01.07, so an
            // update is offered.
            using var app = Start("FpApp=10.02", "Chassis=01.06");

            WaitFor(app, "Firmware Update Available", 30);
            app.Run("tap Update Now");
            string shown = WaitFor(app, "[button: Updating...] (disabled)", 10);
            // Carriage returns are dropped so the four versions match with either line ending.
            Assert.Contains("10.03\n02.10\n1.2.29\n01.07", shown.Replace("\r", string.Empty));
            WaitFor(app, "(busy)", 5);

            shown = WaitFor(app, "[button: Done]", 90);
            Assert.DoesNotContain("Failed", shown);
            Assert.Equal("10.03", app.Controllers[0].Firmware["FpApp"]);
            Assert.Equal("01.07", app.Controllers[0].Firmware["Chassis"]);
            FirmwareUpdatePageViewModel page = UpdatePage();
            // Facepack and chassis were updated and show checked; WiFi was already current and has
            // no image.
            Assert.Equal(("checked.png", "checked.png", null), (page.FacepackStatusImage, page.ChassisStatusImage, page.WifiStatusImage));

            // The next start finds the controller's versions equal to the bucket's.
            app.Run("tap Done");
            app.Launch();
            // After the relaunch the check reads 10.03 from the bucket and, since the controller
            // now matches it, offers nothing.
            Assert.Equal("10.03", WaitForFirmwareCheck(app).FpAppWithDots);
            Assert.DoesNotContain("Firmware Update Available", app.Screen.Render());
        }

        [Fact]
        public void AControllerThatStopsAnsweringAfterTheOfferIsReportedAsAFailedUpdate()
        {
            // Only WiFiApp is older, so only the WiFi part is updated.
            using var app = Start("WiFiApp=02.09");

            WaitFor(app, "Firmware Update Available", 30);
            app.Controllers[0].Stop();
            app.Run("tap Update Now");

            WaitFor(app, "One or more firmware updates failed", 30);
            app.Run("tap Not Now");
            WaitFor(app, "[button: Done]", 5);
            // The failed WiFi part shows the delete icon as its status.
            Assert.Equal("ic_Cells_Editing_Delete.png", UpdatePage().WifiStatusImage);
        }

        /// <summary>The file-name-to-version rule, read by the app's listing of the bucket (a controller newer than any file, so nothing is offered).</summary>
        public sealed class FileNames : IClassFixture<FileNames.Bucket>
        {
            private readonly Bucket _bucket;

            public FileNames(Bucket bucket)
            {
                _bucket = bucket;
            }

            /// <summary>
            /// IClassFixture builds this once for all FileNames cases and disposes it after the
            /// last one.
            /// </summary>
            public sealed class Bucket : IDisposable
            {
                public Bucket()
                {
                    Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "https://127.0.0.1");
                    Cloud.S3.Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "veldafen-bucket-" + Guid.NewGuid().ToString("N"))).FullName;
                    Cloud.Start();
                    // Every controller version is at 99.99, newer than any file name used here, so
                    // no case leads to an offer.
                    App = Start("FpBoot=99.99", "FpApp=99.99", "WiFiBoot=99.99", "WiFiApp=99.99", "WiFiChip=99.99.99", "Chassis=99.99");
                    WaitForFirmwareCheck(App);
                }

                public CloudStandIn Cloud { get; } = new CloudStandIn(new CloudSettings { Log = TextWriter.Null });

                public AppHarness App { get; }

                public void Dispose()
                {
                    App.Dispose();
                    Cloud.Dispose();
                    Directory.Delete(Cloud.S3.Folder, true);
                }
            }

            [Theory]
            [InlineData("l2fp1005.hex", "FpApp", "10.05")]
            [InlineData("L2CH0109.HEX", "Chassis", "01.09")]
            [InlineData("chip_01_2_031.bin", "WiFiChip", "1.2.31")]
            [InlineData("notes.txt", "FpApp", null)]
            public void ABucketFileGivesThePartAndVersionItsNameCarries(string key, string part, string version)
            {
                // The cases share one bucket, so each case empties it and writes only its own
                // file.
                foreach (string file in Directory.GetFiles(_bucket.Cloud.S3.Folder))
                {
                    File.Delete(file);
                }

                File.WriteAllText(Path.Combine(_bucket.Cloud.S3.Folder, key), ":00000001FF\n");
                var service = _bucket.App.Resolve<IVeldafenFirmwareUpdateService>();

                // The check runs on a pool thread, and the listing it reads sets the last bucket
                // versions.
                Assert.False(Task.Run(() => service.GetFirmwareUpdateInfo()).Result.IsFirmwareUpdateRequiredAndRequested);
                VeldafenFirmware bucket = service.GetLastAwsFirmwareVersions();
                // Reflection reads the property named by the part plus WithDots, e.g.
                // FpAppWithDots, which holds 10.05 for l2fp1005.hex and null for notes.txt.
                Assert.Equal(version, typeof(VeldafenFirmware).GetProperty(part + "WithDots").GetValue(bucket));
            }
        }
    }
}
