/*
 * Drives the app with scripted taps, typing and slides against two local controllers, then checks
 * both the rendered screen text and each controller's own group state. StartWithTwoControllers is
 * shared with other test classes. It seeds settings, waits out the loading screen, adds both
 * controllers, narrows the found list to them on the main thread, and reloads themes and groups
 * before any test runs commands. Most tests are theories that run once on the classic pages and
 * once on the new dashboard, with a different command script for each. Group and AssertOnBoth look
 * up groups by number on every controller, so a change only passes once both controllers hold it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Stubs;
using Stubs.Controller;
using Veldafen.Helpers;
using Veldafen.Models.Controller;
using Veldafen.Services.Data;
using Veldafen.Services.Data.Controller;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>
    /// Groups on the classic pages and on the new dashboard, run from the phone against two
    /// controllers; every change must reach both.
    /// </summary>
    public class GroupJobsTests
    {
        /// <summary>
        /// Starts the app, adds controllers on .21 and .22 by their addresses and lets the app run
        /// those two only (discovery may find other developers' controllers), lists reloaded.
        /// </summary>
        internal static AppHarness StartWithTwoControllers(bool newDashboard, Dictionary<string, object> settings = null)
        {
            // A caller's dictionary is kept and only these two keys are overwritten; a null
            // argument gets a fresh dictionary.
            settings ??= new Dictionary<string, object>();
            // This is the value the What's New test finds stored after that page is left, so the
            // app starts on its usual page rather than What's New.
            settings["last_seen_whats_new_key"] = 104;
            settings["NewDashboard"] = newDashboard;
            var app = AppHarness.Start(settings);
            // Polls at most 150 times, 200 ms apart (about 30 seconds), then carries on without
            // failing even if the loading text is still shown.
            for (int i = 0; i < 150 && app.Screen.Render().Contains("Loading controllers"); i++)
            {
                Thread.Sleep(200);
            }

            // The controllers are added only after loading ends; their numbers give the two
            // addresses kept by the filter below.
            app.AddController(AppHarness.Controller(21, "lxtwo-front"));
            app.AddController(AppHarness.Controller(22, "lxtwo-back"));
            var comm = app.Resolve<IControllerCommAndData>();
            var session = app.Resolve<ISessionData>();
            // The filter, the discovery-stopped handling and both reloads run on the main thread,
            // and Wait blocks until all of them finish, so the lists are loaded before the screen
            // is checked for idle.
            MainThread.RunAsync(async () =>
            {
                // A ConcurrentBag cannot remove chosen items, so it is replaced with a filtered
                // copy; any other controller found on the network is dropped, which keeps every
                // assertion to these two.
                comm.ControllersFound = new ConcurrentBag<VeldafenController>(comm.ControllersFound.Where(c => c.IpAddress == "127.0.0.21" || c.IpAddress == "127.0.0.22"));
                // Called after filtering, so the stopped-discovery handling starts from the
                // narrowed list.
                await comm.OnDiscoveryStoppedAsync();
                await session.GetThemesForUseInApp();
                await session.GetGroupsForUseInAppAsync();
            }).Wait();
            // Lets the screen settle, so the first Run starts from a loaded page.
            app.Screen.WaitIdle();
            return app;
        }

        /// <summary>
        /// Returns null when the controller has no group with that number; the delete test waits
        /// for exactly that.
        /// </summary>
        private static GroupState Group(ControllerStandIn controller, int number) => controller.Groups.SingleOrDefault(g => g.Number == number);

        private static void AssertOnBoth(AppHarness app, int number, string name, int color)
        {
            // Compares name and colour as one pair per controller; a missing group gives (null,
            // -1), which never equals a real expectation. Example: after the bulk add, group 6
            // must read ("Group 6", 1) on both controllers.
            Assert.All(app.Controllers, c => Assert.Equal((name, color), (Group(c, number)?.Name, Group(c, number)?.Color ?? -1)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ListsTheControllersGroups(bool newDashboard)
        {
            using var app = StartWithTwoControllers(newDashboard);
            // A list line shows number, name and intensity, plus a colour tag only when the colour
            // is not 0.
            string shown = app.Run("tap Groups");

            // Group 1 has colour 0, so its line has no tag; group 4 shows C2 for colour 2.
            Assert.Contains("- 1: Front Path 0%", shown);
            Assert.Contains("- 4: Pool 0% C2", shown);
        }

        [Theory]
        [InlineData(false, "tap AddGroupButton\ntype Group Name Deck\ntap Save")]
        [InlineData(true, "tap + Add Group\ntap Next\ntap Save")]
        public void CreatesOneGroup(bool newDashboard, string commands)
        {
            using var app = StartWithTwoControllers(newDashboard);
            string shown = app.Run("tap Groups\n" + commands);

            // On the new dashboard Save is tapped without typing, so the group keeps the default
            // name "Group 5"; the classic form saves the typed "Deck". Both get colour 0.
            string name = newDashboard ? "Group 5" : "Deck";
            Assert.Contains("- 5: " + name + " 0%", shown);
            AssertOnBoth(app, 5, name, 0);
        }

        [Fact]
        public void ClassicBulkAddMakesTheChosenGroupsColourFixtures()
        {
            using var app = StartWithTwoControllers(false);
            // Asks for 3 groups, so 5, 6 and 7 are made; one box is ticked, and the checks below
            // show that only group 6 gets colour 1 while 5 and 7 stay at 0.
            string shown = app.Run("tap Groups\ntap GroupSettingsButton\ntap Add Groups\ntype Number 3\ntap Next\ntap 3rd unchecked\ntap Save");

            Assert.Contains("- 6: Group 6 0% C1", shown);
            AssertOnBoth(app, 5, "Group 5", 0);
            AssertOnBoth(app, 6, "Group 6", 1);
            AssertOnBoth(app, 7, "Group 7", 0);
        }

        [Fact]
        public void SetupWizardAddsGroupsInBulkOnTheNewDashboard()
        {
            using var app = StartWithTwoControllers(true);
            // The wizard is started directly rather than by a tap, on the main thread where the
            // app's page code runs.
            MainThread.Invoke(() => app.Resolve<ISetupWizard>().Activate());
            // The wizard asks when the dashboard shows again (here after the side menu closes).
            Assert.Contains("-- alert: Add Groups --", app.Run("tap hamburger_icon\ntap icon_close_filled"));

            // Makes two groups, 5 and 6, and ticks the third box, so group 6 comes out with colour
            // 1, as in the classic bulk add.
            string shown = app.Run("tap Yes\ntap Multiple Groups\ntype Number 2\ntap Next\ntap 3rd checkbox_unchecked\ntap Save");

            // The wizard's next step comes from the groups tab, which shows the groups just added.
            Assert.Contains("-- alert: Add Themes --", shown);
            // Declining the themes step leaves the groups list on screen for the checks below.
            shown = app.Run("tap No");

            Assert.Contains("- 6: Group 6 0% C1", shown);
            AssertOnBoth(app, 5, "Group 5", 0);
            AssertOnBoth(app, 6, "Group 6", 1);
        }

        [Theory]
        [InlineData(false, "type Trees Garden")]
        [InlineData(true, "tap 3rd disclosure_indicator_b18\ntype Group Name Garden\ntap Save")]
        public void RenamesAGroup(bool newDashboard, string commands)
        {
            using var app = StartWithTwoControllers(newDashboard);
            // On the classic list the name is edited in place by typing into the "Trees" entry;
            // the new dashboard renames through the third group's details page. Either way, group
            // 3 must become Garden.
            string shown = app.Run("tap Groups\n" + commands);

            Assert.Contains("- 3: Garden 0%", shown);
            AssertOnBoth(app, 3, "Garden", 0);
        }

        [Theory]
        [InlineData(false, "tap 4th ic_disclosureindicator\ntap C2\ntap C3\ntap Save")]
        [InlineData(true, "tap C2\ntap C3\ntap Save")]
        public void SetsAGroupsColourOnTheSelectColorPage(bool newDashboard, string commands)
        {
            using var app = StartWithTwoControllers(newDashboard);
            // The classic list reaches the colours through the fourth group's details; the new
            // page offers them directly. Tapping C2 and then C3 must leave colour 3, so the last
            // tap wins.
            string shown = app.Run("tap Groups\n" + commands);

            Assert.Contains("- 4: Pool 0% C3", shown);
            AssertOnBoth(app, 4, "Pool", 3);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SliderSetsTheGroupsIntensity(bool newDashboard)
        {
            using var app = StartWithTwoControllers(newDashboard);
            // Group 2 (Patio) must read intensity 60 on both controllers, and its C1 tag stays on
            // the list.
            string shown = app.Run("tap Groups\nslide Patio 60");

            Assert.Contains("- 2: Patio 60% C1", shown);
            Assert.All(app.Controllers, c => Assert.Equal(60, Group(c, 2).Intensity));
        }

        [Theory]
        [InlineData(false, "tap 3rd ic_disclosureindicator")]
        [InlineData(true, "tap 3rd disclosure_indicator_b18")]
        public void DeletesAGroup(bool newDashboard, string openDetails)
        {
            using var app = StartWithTwoControllers(newDashboard);
            // Delete is tapped twice: once on the details page and once in the confirmation.
            app.Run("tap Groups\n" + openDetails + "\ntap Delete\ntap Delete");

            // The page goes back at once; the list follows when the controllers have deleted it.
            for (int i = 0; i < 50 && app.Controllers.Any(c => Group(c, 3) != null); i++)
            {
                // Polls up to 50 times, 100 ms apart (about 5 seconds), until neither controller
                // has group 3; the assertion below fails if time runs out first.
                Thread.Sleep(100);
            }

            Assert.All(app.Controllers, c => Assert.Null(Group(c, 3)));
            // Half a second more gives the list time to refresh before it is checked for the
            // deleted name.
            Assert.DoesNotContain("Trees", app.Run("wait 0.5"));
        }

        /// <summary>Each form refuses a bad name with its message; nothing reaches the controllers.</summary>
        [Theory]
        [InlineData(false, "tap AddGroupButton\ntap Save", "Check the group name and number.")]
        [InlineData(false, "tap AddGroupButton\ntype Group Name Deck-1\ntap Save", "contains characters that are not allowed")]
        [InlineData(false, "tap AddGroupButton\ntype Group Name patio\ntap Save", "A group named \"patio\" already exists")]
        [InlineData(false, "type Trees", "Group name cannot be empty.")]
        [InlineData(true, "type Trees Pool", "A group named \"Pool\" already exists")]
        [InlineData(true, "tap 3rd disclosure_indicator_b18\ntype Group Name\ntap Save", "Check the group name and number.")]
        [InlineData(false, "tap GroupSettingsButton\ntap Add Groups\ntype Number 248\ntap Next", "so you can add 246 more")]
        public void RefusesABadGroupWithItsMessage(bool newDashboard, string commands, string message)
        {
            using var app = StartWithTwoControllers(newDashboard);
            // The rows cover no name, a hyphen, "patio" against the existing "Patio" (so the
            // duplicate check ignores case), a name emptied in place, and a bulk count of 248,
            // whose message allows only 246 more.
            string shown = app.Run("tap Groups\n" + commands);

            Assert.Contains(message, shown);
            // GroupListGet is the only GroupList command allowed; any other one would mean a
            // refused form still reached a controller.
            Assert.DoesNotContain(app.Controllers.SelectMany(c => c.Commands), c => c.Name.StartsWith("GroupList") && c.Name != "GroupListGet");
        }

        /// <summary>
        /// A group opened from the new theme page is the theme's: the details page shows the
        /// theme placeholder and keeps it after the colour page's back button.
        /// </summary>
        [Fact]
        public void GroupDetailsKnowTheNewThemePageAndTheNewColourPage()
        {
            using var app = StartWithTwoControllers(true);
            // Opens the Evening theme on the new themes page, then the details of its second
            // group.
            string shown = app.Run("tap Themes\ntap Evening\ntap 2nd disclosure_indicator_b18");
            Assert.Contains("[entry Unnamed Group: Patio]", shown);

            // Choosing C1 and going back must keep the theme placeholder and the Remove button, so
            // the page still treats the group as the theme's.
            shown = app.Run("tap C1\ntap Back");
            Assert.Contains("[entry Unnamed Group: Patio]", shown);
            Assert.Contains("[button: Remove]", shown);
        }
    }
}
