/*
 * Tests themes on one controller per test; each test passes its own number to Start, and Start,
 * Run and Eventually come in through the static imports. Theme and Groups read the controller's
 * stored themes, and Groups writes a theme as "number:intensity" pairs so one string compares its
 * whole group list. The controller applies a change after the page sends it, so most checks poll
 * with Eventually instead of asserting at once. The cloud tests start a local cloud service, point
 * the AWS endpoints at it, and pass its calls for the site's controller on to the test controller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Stubs;
using Stubs.Cloud;
using Stubs.Controller;
using Xunit;
using static Veldafen.Tests.AppHarness;
using static Veldafen.Tests.ColorJobsTests;

namespace Veldafen.Tests
{
    /// <summary>Themes, on the classic pages (Themes tab) and the new ones.</summary>
    public class ThemeJobsTests
    {
        /// <summary>
        /// Returns null when no theme has that name, which the delete test waits for; string
        /// equality here is exact and case-sensitive.
        /// </summary>
        private static ThemeState Theme(AppHarness app, string name) => app.Controllers[0].Themes.SingleOrDefault(t => t.Name == name);

        /// <summary>
        /// Example: a theme holding group 1 at 70 and group 3 at 40 gives "1:70 3:40", in the
        /// controller's order.
        /// </summary>
        private static string Groups(ThemeState theme) => string.Join(" ", theme.Groups.Select(g => g.GroupNumber + ":" + g.Intensity));

        [Fact]
        public void PlayButtonTurnsAThemeOnAndThePowerSwitchTurnsItOff()
        {
            using var app = Start(50);
            string shown = Run(app, "tap Themes");
            // Carriage returns are stripped, so the name and letter lines compare alike for any
            // line ending.
            Assert.Contains("[button: Party]\nTheme B", shown.Replace("\r", ""));

            // Plays the second theme in the list, Party.
            Run(app, "tap 2nd ic_PlayThemes");
            // The user flips the switch once it shows the lights on.
            Eventually(() => Theme(app, "Party").On && app.Controllers[0].Groups.Single(g => g.Number == 4).Intensity == 100 && app.Screen.Render().Contains("[switch on]"));

            // One toggle must turn the theme off and bring every group to 0.
            Run(app, "toggle MasterPowerSwitch");
            Eventually(() => !Theme(app, "Party").On && app.Controllers[0].Groups.All(g => g.Intensity == 0));
        }

        [Fact]
        public void ClassicAddSavesNameLetterGroupsIntensitiesAndPicture()
        {
            using var app = Start(51);
            // The photo picker returns this file; its three bytes are stored with the theme
            // letter.
            PhoneHost.PhotoFile = Path.Combine(app.DataDirectory, "photo.png");
            File.WriteAllBytes(PhoneHost.PhotoFile, new byte[] { 1, 2, 3 });
            // The box taps leave the theme with groups 1 and 3, the two slid next.
            Run(app, "tap Themes\ntap Add Theme\ntype Enter Theme Name Dusk\npick Theme Letter E\ntap + Add Group\ntap 2nd checked\ntap 3rd checked\ntap Back");
            Run(app, "slide 1: Front Path 70\nslide 3: Trees 40\ntap Add Image\ntap Save");

            // The new theme must sit at index 4 with exactly group 1 at 70 and group 3 at 40.
            Eventually(() => Theme(app, "Dusk")?.Index == 4 && Groups(Theme(app, "Dusk")) == "1:70 3:40");
            // The picture is saved in settings under a key ending in the letter E, as the
            // JSON-escaped base64 of bytes 1, 2, 3.
            Assert.Contains("_THEME_LETTER_E\": \"\\\"AQID\\\"\"", File.ReadAllText(Path.Combine(app.DataDirectory, "settings.json")));
        }

        [Fact]
        public void NewEditRenamesTheThemeAndSetsAGroupsIntensity()
        {
            using var app = Start(52, newDashboard: true);
            // Renames Party to Fiesta and slides Pool (group 4) to 40; the theme must keep index
            // 1.
            Run(app, "tap Themes\ntap Party\ntype Enter name Fiesta\nslide 4: Pool 40\ntap Save");

            Eventually(() => Theme(app, "Fiesta")?.Index == 1 && Groups(Theme(app, "Fiesta")) == "2:100 4:40");
        }

        [Fact]
        public void ClassicEditSavesAnIntensityAsSoonAsTheSliderIsReleased()
        {
            using var app = Start(53);
            // No Save is tapped; releasing the slider alone sends the new intensity.
            Run(app, "tap Themes\ntap Evening\nslide 1: Front Path 30");

            // Group 1 goes from 80 to 30, while groups 2 and 3 keep 60 and 100.
            Eventually(() => Groups(Theme(app, "Evening")) == "1:30 2:60 3:100");
        }

        [Fact]
        public void ClassicCopyMakesANewThemeWithTheSameGroups()
        {
            using var app = Start(54);
            // Copy fills in the name "Copy of Theme A" before Save.
            Assert.Contains("Copy of Theme A", Run(app, "tap Themes\ntap settings\ntap Copy Theme\ntap 1st ic_cells_editing_copy"));
            Run(app, "tap Save");

            // The copy must sit at index 2 with the source's groups, 1:80 2:60 3:100.
            Eventually(() => Theme(app, "Copy of Theme A")?.Index == 2 && Groups(Theme(app, "Copy of Theme A")) == "1:80 2:60 3:100");
        }

        [Fact]
        public void NewSortByNameSendsTheOrderToTheController()
        {
            using var app = Start(55, newDashboard: true);
            // Autumn is added directly on the controller; the pull refreshes the list so it is
            // included in the sort.
            app.Controllers[0].Answer("ThemeListAdd", "{\"Name\":\"Autumn\",\"ThemeIndex\":2}");
            Run(app, "tap Themes\npull\ntap svg_groups_ellipsis\ntap Sort by Name");

            // The controller's own order must become alphabetical.
            Eventually(() => string.Join(",", app.Controllers[0].Themes.Select(t => t.Name)) == "Autumn,Evening,Party");
        }

        [Fact]
        public void NewDeleteFromTheThemesDetailsClearsAndDeletesIt()
        {
            using var app = Start(56, newDashboard: true);
            Assert.Contains("Are you sure you want to delete this theme?", Run(app, "tap Themes\ntap Party\ntap Delete"));
            Run(app, "tap Delete");

            Eventually(() => Theme(app, "Party") == null);
            // Each command is sent once, with the clear before the delete.
            Assert.Equal(new[] { "ThemeClear", "ThemeListDelete" }, app.Controllers[0].Commands.Select(c => c.Name).Where(n => n.StartsWith("ThemeClear") || n.StartsWith("ThemeListDelete")));
        }

        /// <summary>Save checks, in turn, a name and a group, a name not yet used and a name of letters and digits only.</summary>
        [Theory]
        [InlineData("Dusk", false, "The theme could not be saved. Please try again.")]
        [InlineData("party", true, "Please enter a valid theme name.")]
        [InlineData("Front-Yard", true, "The theme name contains characters that are not allowed.")]
        public void ClassicSaveRefusesAThemeTheFormChecksWithAMessage(string name, bool withGroups, string message)
        {
            // The name and group choice come from the row: Dusk with no group, "party" clashing
            // with Party regardless of case, or a name with a hyphen.
            using var app = Start(57);
            Run(app, "tap Themes\ntap Add Theme\ntype Enter Theme Name " + name + (withGroups ? "\ntap + Add Group\ntap Back" : ""));

            Assert.Contains(message, Run(app, "tap Save"));
            Assert.Contains("Add Theme", Run(app, "tap OK"));
            // After OK the form stays open, and the controller still has only its 2 themes.
            Assert.Equal(2, app.Controllers[0].Themes.Count);
        }

        /// <summary>A controller that restricts theme changes: the details page warns, and Save sends it nothing.</summary>
        [Fact]
        public void RestrictedControllerBringsAWarningAndKeepsItsThemes()
        {
            ControllerSettings restricted = AppHarness.Controller(61, "lxtwo-cj61");
            // Set before Start, so the app meets the controller already restricted.
            restricted.Restricted = true;
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 }, restricted);

            Assert.StartsWith("-- alert: Theme Changes Restricted --", Run(app, "tap Themes\ntap Evening"));
            Run(app, "tap OK\ntype Enter Theme Name Dusk\nslide 1: Front Path 30\ntap Save");
            // Nothing is expected to change, so there is nothing to poll for; the test waits for
            // traffic to stop and then checks.
            app.WaitQuiet();
            // Evening keeps its original intensities.
            Assert.Equal("1:80 2:60 3:100", Groups(Theme(app, "Evening")));
        }

        [Fact]
        public void NewAddAsksForANameBeforeGroups()
        {
            using var app = Start(58, newDashboard: true);

            // Adding groups before naming the theme is refused with this message.
            Assert.Contains("A theme name is required.", Run(app, "tap Themes\ntap Add Theme\ntap + Add Group"));
        }
    
        /// <summary>
        /// Starts the app with the favourites setting on and logs in, with cloud access (the
        /// favourites need it) to a site whose controller the cloud stand-in reaches.
        /// </summary>
        private static AppHarness StartInCloudMode(CloudStandIn cloud)
        {
            // These standard AWS SDK variables point Lambda and Cognito Identity at the local
            // service for the whole process.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_LAMBDA", "https://127.0.0.1");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY", "https://127.0.0.1");
            cloud.Start();
            // The site's controller has the serial given to the test controller below, so the
            // cloud can reach it.
            cloud.State.Sites.Add(new CloudSite { Guid = "site-59", Name = "Cabin", Members = { "fay@example.com" }, Controllers = { new CloudController { Serial = "1000000059", Name = "Porch" } } });
            var controller = AppHarness.Controller(59, "lxtwo-cj59", "1000000059");
            controller.Mdns = false;
            var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["AwsCurrentSiteGuid"] = "site-59", ["IsFavoritesEnabled"] = true }, controller);
            // Each cloud call for that serial is answered by the test controller itself, so cloud
            // and local share one state.
            cloud.Controllers["1000000059"] = (command, request) => Task.FromResult(app.Controllers[0].Answer(command, request));
            // Logs in as the site's member.
            Run(app, "tap Settings\ntoggle Veldafen Cloud Mode\ntype Email fay@example.com\ntype Password secret\ntap Log In");
            // A larger limit than the other waits, since login and loading the site come first.
            Eventually(() => app.Screen.Render().Contains("== Home =="), 30);
            return app;
        }

        /// <summary>A theme marked on the new themes page has its tile on the new dashboard; the tile turns it on.</summary>
        [Fact]
        public void FavoriteThemeInCloudModeGetsATileOnTheNewDashboard()
        {
            using var cloud = new CloudStandIn(new CloudSettings { Log = TextWriter.Null });
            using var app = StartInCloudMode(cloud);
            Run(app, "tap Themes");
            Eventually(() => app.Screen.Render().Contains("Party"), 20);

            // Marks the second theme, Party, as a favourite, then opens Home.
            Run(app, "tap 2nd icon\ntap Home");
            Eventually(() => app.Screen.Render().Contains("[tap: B Party (Theme B)]"), 20);
            // Only the marked theme gets a tile.
            Assert.DoesNotContain("Evening", app.Screen.Render());

            Run(app, "tap B Party (Theme B)");
            // Tapping the tile must turn Party on at the controller.
            Eventually(() => Theme(app, "Party").On);
        }

        /// <summary>The same on the classic themes page and dashboard.</summary>
        [Fact]
        public void FavoriteThemeInCloudModeGetsATileOnTheClassicDashboard()
        {
            using var cloud = new CloudStandIn(new CloudSettings { Log = TextWriter.Null });
            using var app = StartInCloudMode(cloud);
            // Switches to the classic app before opening the themes page.
            Run(app, "tap hamburger_icon\ntap Original App\ntap Themes");
            Eventually(() => app.Screen.Render().Contains("Party"), 20);
            // After Party is marked and the page is left, its tile shows on the classic dashboard.
            Assert.Contains("- B Party (Theme B)", Run(app, "tap 2nd Favorite\nback"));
            Assert.DoesNotContain("Evening", app.Screen.Render());

            // "B" is Party's theme letter, the tile's tap target.
            Run(app, "tap B");
            Eventually(() => Theme(app, "Party").On);
        }
    }
}
