/*
 * Tests Settings, the side menu and the pages they open. Each test starts the app and reads the
 * rendered screen, the resolved app settings, and what the phone showed outside the app. The
 * constructor sends PhoneHost.Show into this instance's list and Dispose hands it back to the
 * console, so each test sees only the e-mails and browser opens it caused. Seen builds the start
 * settings, and WaitForControllers holds a test until the session lists its controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Stubs;
using Veldafen.Helpers;
using Veldafen.Services.Data;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>
    /// Jobs 1 and 17: the Settings switches, feedback e-mail, help links, What's New, support
    /// videos and the side menu (NewFlyoutPage), run from the phone.
    /// </summary>
    public sealed class SettingsJobsTests : IDisposable
    {
        /// <summary>What the phone showed outside the app: composed e-mails and opened URLs.</summary>
        private readonly List<string> _shown = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty list and
        /// its own hook.
        /// </summary>
        public SettingsJobsTests()
        {
            PhoneHost.Show = text =>
            {
                // Show may be called off the test thread, so additions to the list are locked.
                lock (_shown)
                {
                    _shown.Add(text);
                }
            };
        }

        public void Dispose()
        {
            // Restores console output, so later tests no longer write into this instance's list.
            PhoneHost.Show = Console.WriteLine;
        }

        private static Dictionary<string, object> Seen(bool cloud = false, bool newDashboard = false)
        {
            // The What's New key is preset so start skips that page; cloud mode and the new
            // dashboard stay off unless a test asks for them.
            return new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["AwsIsEnabled"] = cloud, ["NewDashboard"] = newDashboard };
        }

        /// <summary>Waits, as a user would, until the app has found the stand-in controller.</summary>
        private static void WaitForControllers(AppHarness app)
        {
            // Waits by name for the controller the harness was started with.
            string name = app.Controllers[0].Name;
            var session = app.Resolve<ISessionData>();
            // Reads the session's found list on the main thread, up to 150 times 200 ms apart, and
            // ends without failing if the controller never shows.
            for (int i = 0; i < 150 && !MainThread.Invoke(() => session.ControllersFound.Any(c => c.Name == name)); i++)
            {
                Thread.Sleep(200);
            }

            app.Screen.WaitIdle();
        }

        [Fact]
        public void NewDashboardSwitchOpensItOnTheNextStartAndTheMenuGoesBackToTheOriginalApp()
        {
            // Cloud mode without a login: each dashboard start says the credentials are not valid.
            using var app = AppHarness.Start(Seen(cloud: true));
            // The first OK dismisses the credentials alert; after the switch's OK the new
            // dashboard already shows, as the Home heading proves.
            app.Run("tap OK\ntap settings\ntoggle New Dashboard\ntap OK");
            Assert.StartsWith("== Home ==", app.Screen.Render());

            // Starting the app again shows the setting was kept, not just applied to this run.
            app.Launch();
            Assert.StartsWith("== Home ==", app.Run("tap OK"));

            // "Original App" in the menu turns the setting off, so the next start must show the
            // classic page with its Groups tile.
            string shown = app.Run("tap hamburger_icon\ntap Original App\ntap OK");
            Assert.Contains("[tap: Groups]", shown);
            Assert.False(app.Resolve<IAppSettings>().IsNewDashboardEnabled());
            app.Launch();
            Assert.Contains("[tap: Groups]", app.Run("tap OK"));
        }

        [Fact]
        public void FavoritesSwitchShowsTheDashboardSectionAndTurnsItOff()
        {
            using var app = AppHarness.Start(Seen(cloud: true));

            Assert.Contains("Favorites is a beta feature", app.Run("tap OK\ntap settings\ntoggle Favorites"));
            // OK on the beta notice, Back, then OK on the start alert return to the dashboard,
            // which now has the Favorites section.
            Assert.Contains("Favorites", app.Run("tap OK\ntap Back\ntap OK"));
            Assert.True(app.Resolve<IAppSettings>().IsFavoritesEnabled());

            Assert.DoesNotContain("Favorites", app.Run("tap settings\ntoggle Favorites\ntap Back\ntap OK"));
            Assert.False(app.Resolve<IAppSettings>().IsFavoritesEnabled());
        }

        [Fact]
        public void NewDashboardNeedsCloudAccessSoTheSwitchGoesBackOff()
        {
            using var app = AppHarness.Start(Seen());

            // Without cloud mode, turning on the new dashboard is refused with an alert.
            Assert.Contains("-- alert: Cloud Access Required --", app.Run("tap settings\ntoggle New Dashboard"));
            string shown = app.Run("tap OK");
            // Carriage returns are stripped so the check holds for any line ending; both switches
            // must read off.
            Assert.Contains("Veldafen Cloud Mode\n[switch off]\nEarly Access\nNew Dashboard\n[switch off]", shown.Replace("\r", ""));
            Assert.False(app.Resolve<IAppSettings>().IsNewDashboardEnabled());
        }

        [Fact]
        public void SendFeedbackComposesTheEmailWithDeviceAndControllerDetails()
        {
            // Started with one controller, so the e-mail has a controller line to check.
            using var app = AppHarness.Start(Seen(), AppHarness.Controller(90, "lxtwo-sj90"));
            WaitForControllers(app);

            app.Run("tap settings\ntap Send Feedback");

            // Assert.Single fails if anything else was shown, so exactly one e-mail was composed
            // and nothing else was opened.
            string email = Assert.Single(_shown).Replace("\r", "");
            Assert.StartsWith("e-mail to: VeldafenFeedback@vendor.example\nsubject: Veldafen Feedback\nFeedback:\n", email);
            Assert.Contains("----- Please do not delete device information -----\nDevice Platform = Android\n", email);
            Assert.Contains("[lxtwo-sj90]: Chassis=", email);
        }

        [Fact]
        public void SendFeedbackFromTheMenuWithoutAMailAccountSaysSo()
        {
            using var app = AppHarness.Start(Seen(newDashboard: true));
            // Set before the menu tap, so the send check finds no mail account.
            PhoneHost.HasMailAccount = false;

            Assert.Contains("-- alert: Cannot Send Email --", app.Run("tap hamburger_icon\ntap Send Feedback"));
            Assert.Empty(_shown);
        }

        [Fact]
        public void HelpLinksOpenInTheBrowserAndWhatsNewOpensFromSettings()
        {
            using var app = AppHarness.Start(Seen());

            app.Run("tap settings\ntap Quick Start Guide\ntap Cloud Support\ntap Veldafen Technology");
            // The three opens must appear in the order the links were tapped.
            Assert.Equal(new[]
            {
                "browser: https://www.lighting-vendor.example/files/cloud-quick-start-guide.pdf",
                "browser: https://www.lighting-vendor.example/support/cloud-connecting",
                "browser: https://www.lighting-vendor.example/technology"
            }, _shown);
            Assert.StartsWith("== What's New ==", app.Run("tap What's New"));
            // Back from What's New returns to Settings, whose Send Feedback button shows.
            Assert.Contains("[button: Send Feedback]", app.Run("back"));
        }

        [Fact]
        public void WhatsNewIsShownOncePerVersionAndLeftWithBack()
        {
            // An older seen key makes What's New open on start.
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 103 });
            Assert.StartsWith("== What's New ==", app.Screen.Render());

            Assert.Contains("[tap: Groups]", app.Run("back"));
            // Leaving the page stores 104, so the next start skips it.
            Assert.Equal(104, Settings.LastSeenWhatsNewVersion);
            app.Launch();
            Assert.Contains("[tap: Groups]", app.Screen.Render());
        }

        [Fact]
        public void SupportVideosShowOneVideoAtATime()
        {
            using var app = AppHarness.Start(Seen(newDashboard: true));

            string shown = app.Run("tap hamburger_icon\ntap Support Videos\ntap Copy Theme");
            Assert.Contains("Copy+Theme+-+Final.mp4", shown);

            shown = app.Run("tap Creating Colors");
            Assert.DoesNotContain("Copy+Theme", shown);
            // Exactly one rendered line names a video file, so opening a second video replaces the
            // first.
            Assert.Single(shown.Replace("\r", "").Split('\n'), line => line.EndsWith(".mp4"));
        }

        [Fact]
        public void FlyoutMenuReachesEachDestination()
        {
            using var app = AppHarness.Start(Seen(newDashboard: true));

            Assert.Contains("[button: Original App]", app.Run("tap hamburger_icon"));
            Assert.StartsWith("== Home ==", app.Run("tap icon_close_filled"));
            Assert.StartsWith("== Controller List ==", app.Run("tap hamburger_icon\ntap Controller List"));
            // Assign Lights answers with the LAM alert here instead of opening a page.
            Assert.Contains("-- alert: LAM Required --", app.Run("back\ntap Assign Lights"));
            Assert.StartsWith("== Support Videos ==", app.Run("tap OK\ntap Support Videos"));
            // Support Site opens the browser; Sites then pushes the new sites list, checked as the
            // top of the navigation stack.
            app.Run("back\ntap Support Site\ntap Sites");
            Assert.Equal("browser: https://www.vendor.example/support/control/veldafen-app-beta", Assert.Single(_shown));
            Assert.IsType<Views.NewSitesListPage>(MainThread.Invoke(() => Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last()));
        }

        [Fact]
        public void PowerButtonSetBackToNoneIsNotTakenForAThemeOfThatName()
        {
            using var app = AppHarness.Start(Seen(), AppHarness.Controller(91, "lxtwo-sj91"));
            // "None" is the picker's "no option selected" entry, and here also a theme's name.
            app.Controllers[0].Answer("ThemeListAdd", "{\"ThemeIndex\":39,\"Name\":\"None\"}");
            WaitForControllers(app);

            // Picking All Lights and then None must leave no option set, not a theme called None.
            app.Run("tap settings\npick Power Button All Lights\npick Power Button None\ntap Back");
            Assert.Contains("-- alert: No Power Button Option Selected --", app.Run("toggle MasterPowerSwitch"));
            // The switch sends no IlluminateTheme for that theme.
            Assert.DoesNotContain(app.Controllers[0].Commands, c => c.Name == "IlluminateTheme");
        }
    }
}
