/*
 * Tests schedules against one controller, both through scripted page flows and by calling
 * VeldafenSchedule and VeldafenScheduleEvent directly. Start repeats the group tests' setup for a
 * single controller, can first delete its Evening theme, and also loads the schedule list so the
 * Schedules page has programs to edit. The page tests compare the exact request the controller
 * last got in a SetSchedule command. The direct tests check that schedule JSON reads and writes
 * back unchanged, and that days and times are shown as expected.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Stubs;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Data.Controller;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>Schedules on the classic and the new pages, and the schedule JSON they rest on.</summary>
    public class ScheduleJobsTests
    {
        /// <summary>
        /// Starts the app, adds a controller on 127.0.0.60 by its address and lets the app run that one
        /// only (discovery may find other developers' controllers), with its lists loaded from it.
        /// </summary>
        private static AppHarness Start(bool newDashboard, bool withoutThemeA = false)
        {
            // Builds fresh settings with the What's New key preset, so start lands on the usual
            // page.
            var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["NewDashboard"] = newDashboard });
            // Up to 150 polls, 200 ms apart; the loop ends without failing if loading never
            // finishes.
            for (int i = 0; i < 150 && app.Screen.Render().Contains("Loading controllers"); i++)
            {
                Thread.Sleep(200);
            }

            var controller = app.AddController(AppHarness.Controller(60, "lxtwo-sched"));
            if (withoutThemeA)
            {
                // Answer makes the controller handle a command itself, so Evening is deleted
                // before the app reads the theme list below.
                controller.Answer("ThemeListDelete", "{\"Name\":\"Evening\"}");
            }

            var comm = app.Resolve<IControllerCommAndData>();
            var session = app.Resolve<ISessionData>();
            MainThread.RunAsync(async () =>
            {
                // Keeps only the controller at the added address, so Controllers[0] and the app
                // mean the same controller.
                comm.ControllersFound = new ConcurrentBag<VeldafenController>(comm.ControllersFound.Where(c => c.IpAddress == "127.0.0.60"));
                await comm.OnDiscoveryStoppedAsync();
                await session.GetThemesForUseInApp();
                await session.GetGroupsForUseInAppAsync();
                // Loads the programs, so the Schedules page has rows to edit.
                await session.GetScheduleListOrchestratorAsync();
            }).Wait();
            app.Screen.WaitIdle();
            return app;
        }

        /// <summary>
        /// Last picks the newest matching command, so a test that saves more than once checks the
        /// final request; it throws if no SetSchedule was sent.
        /// </summary>
        private static string LastSetSchedule(AppHarness app) => app.Controllers[0].Commands.Last(c => c.Name == "SetSchedule").Request;

        [Fact]
        public void ClassicPagesSaveASunriseGroupEventWithDaysAndASpecialEventThenClearIt()
        {
            using var app = Start(newDashboard: false);
            // Saving an event with no group, theme or all-lights choice is refused with the app's
            // own message.
            Assert.Contains(AppStrings.NO_GROUP_THEME_ALL_LIGHTS_SELECTED_MESSAGE, app.Run("tap Schedules\ntap 1st editScheduleButton\ntap icon\ntap Save"));
            // After OK, deleting the program's only event is refused as well.
            Assert.Contains("A program must have at least one event.", app.Run("tap OK\ntap Delete"));
            // Builds a sunrise event 1 hour 45 minutes before, with intensity 80, for the first
            // group ticked. It also unticks one day and sets a date range that crosses the year
            // end, with the exclusive box ticked.
            string shown = app.Run(@"tap Cancel
                tap 1st icon
                tap Groups
                tap 1st unchecked
                tap Back
                pick Sunrise
                pick -1
                pick 45
                slide Off 80
                tap Save
                tap T
                tap ic_calendar
                tap icon
                pick Start Date Dec
                pick Start Date 20
                pick End Date Jan
                pick End Date 6
                tap unchecked
                tap Done
                tap Back
                tap Save");

            // The list shows the range by month name, while the request carries it as two-digit
            // month/day.
            Assert.Contains("Dec 20 - Jan 6", shown);
            // Days starts at Sunday (see the day-name test: index 1 is Mon, index 6 is Sat), so
            // the 0 in third place is the Tuesday unticked by "tap T". Entries is the event count,
            // 1, and the ticked exclusive box is written as 1.
            const string sent = "{\"Program\":0,\"StartDate\":\"12/20\",\"EndDate\":\"01/06\",\"Exclusive\":1,\"Days\":[1,1,0,1,1,1,1],\"Entries\":1,"
                + "\"Schedule\":[{\"Type\":2,\"TimeOrOffset\":\"-01:45\",\"GroupOrTheme\":0,\"Number\":2,\"Color\":1,\"Intensity\":80}]}";
            Assert.Equal(sent, LastSetSchedule(app));
            // Parses and rewrites the schedule the controller stored; identical text shows the
            // stored form survives the round trip.
            Assert.Equal(sent, VeldafenSchedule.ToJson(VeldafenSchedule.FromJson(app.Controllers[0].Schedules.Single().ToString())));

            app.Run("tap 1st editScheduleButton\ntap Clear\ntap OK");
            // Clear empties the program, so the stored program reports 0 entries.
            Assert.Equal(0, (int)app.Controllers[0].Schedules.Single()["Entries"]);
        }

        [Fact]
        public void ClassicCalendarWarnsOfAnExclusiveProgramOverlappingOneThatRunsIntoTheNewYear()
        {
            using var app = Start(newDashboard: false);
            const string daysAndEvent = "\"Days\":[1,1,1,1,1,1,1],\"Schedule\":[{\"Type\":1,\"TimeOrOffset\":\"18:00\",\"GroupOrTheme\":0,\"Number\":1,\"Color\":1,\"Intensity\":80}]}";
            // Both programs are set directly on the controller: program 0 is exclusive with a
            // range that wraps past the year end, and program 1 is not exclusive.
            app.Controllers[0].Answer("SetSchedule", "{\"Program\":0,\"StartDate\":\"12/20\",\"EndDate\":\"01/06\",\"Exclusive\":1," + daysAndEvent);
            app.Controllers[0].Answer("SetSchedule", "{\"Program\":1,\"StartDate\":\"02/01\",\"EndDate\":\"02/10\",\"Exclusive\":0," + daysAndEvent);
            // Reloads the schedule list, so the app knows both programs before the pages open.
            MainThread.RunAsync(() => app.Resolve<ISessionData>().GetScheduleListOrchestratorAsync()).Wait();

            // The new range lies early in the year and is ticked exclusive, so it meets the
            // exclusive range that wraps into the new year; the overlap check must count that wrap
            // for the alert to show.
            string shown = app.Run(@"tap Schedules
                tap 1st editScheduleButton
                tap ic_calendar
                tap 2nd icon
                pick Start Date Jan
                pick Start Date 2
                pick End Date Jan
                pick End Date 10
                tap unchecked
                tap Done");
            Assert.Contains("-- alert: Overlapping Exclusive Programs --", shown);
        }

        [Fact]
        public void NewPagesCheckTheOffsetThenSaveAThemeEventThatReopensAsSaved()
        {
            using var app = Start(newDashboard: true, withoutThemeA: true);
            // An 8 hour 15 minute offset at sunset, with neither before nor after chosen, gets the
            // before/after message first.
            string shown = app.Run("tap Schedule\ntap 1st editScheduleButton\ntap icon\ntap At sunset\ntap 2nd icon\npick 8 hours\npick 15 minutes\ntap Done");
            Assert.Contains(AppStrings.INVALID_SCHEDULE_EVENT_BEFORE_AFTER_MESSAGE, shown);
            // With before chosen, 8 hours 15 minutes is still refused as an offset; 8 hours 0
            // minutes is then accepted below.
            Assert.Contains(AppStrings.INVALID_SCHEDULE_EVENT_OFFSET_MESSAGE, app.Run("tap OK\npick before\ntap Done"));
            Assert.Contains("8 hours, 0 min before", app.Run("tap OK\npick 0 minutes\ntap Done"));

            // Picks the second theme, sets it Off, then saves the event and the program.
            app.Run("tap Lighting Effect\ntap 2nd icon\ntap Done\npick Off\ntap Save\ntap Save");
            // Only the request's tail is checked: GroupOrTheme 1 marks a theme event (the classic
            // group event sends 0), "before" gives the minus sign in -08:00, and Off gives colour
            // and intensity 0.
            Assert.EndsWith("[{\"Type\":2,\"TimeOrOffset\":\"-08:00\",\"GroupOrTheme\":1,\"Number\":1,\"Color\":0,\"Intensity\":0}]}", LastSetSchedule(app));

            // Reopened, the event shows its own Off; leaving the theme list (Theme A is gone) goes back.
            Assert.Contains("[picker : Off]", app.Run("tap 1st editScheduleButton\ntap icon"));
            // Backing out of the theme list returns to the event page, shown by its prompt.
            Assert.Contains("What lighting effect", app.Run("tap Lighting Effect\ntap 2nd icon\ntap Back"));
        }

        [Theory]
        [InlineData("{\"Status\":0,\"Program\":3,\"StartDate\":\"12/20\",\"EndDate\":\"01/06\",\"Exclusive\":true,\"Days\":[1,0,0,0,0,0,1],\"Entries\":9,"
            + "\"Schedule\":[{\"Type\":3,\"TimeOrOffset\":\"-00:15\",\"GroupOrTheme\":1,\"Number\":2,\"Color\":0,\"Intensity\":1}]}",
            "{\"Program\":3,\"StartDate\":\"12/20\",\"EndDate\":\"01/06\",\"Exclusive\":1,\"Days\":[1,0,0,0,0,0,1],\"Entries\":1,"
            + "\"Schedule\":[{\"Type\":3,\"TimeOrOffset\":\"-00:15\",\"GroupOrTheme\":1,\"Number\":2,\"Color\":0,\"Intensity\":1}]}")]
        [InlineData("{\"Program\":9,\"StartDate\":\"none\",\"EndDate\":\"none\",\"Exclusive\":0,\"Days\":[0,0,0,0,0,0,0],\"Entries\":0,\"Schedule\":[]}",
            "{\"Program\":9,\"StartDate\":\"none\",\"EndDate\":\"none\",\"Exclusive\":0,\"Days\":[0,0,0,0,0,0,0],\"Entries\":0,\"Schedule\":[]}")]
        public void ScheduleJsonIsWrittenAsTheControllerReadsItAndReadsBackTheSame(string reply, string written)
        {
            // The first reply has Status, Exclusive as true, and Entries 9 with only one event
            // listed. When written back, Status is dropped, Exclusive becomes 1 and Entries is
            // recounted as 1.
            VeldafenSchedule schedule = VeldafenSchedule.FromJson(reply);

            Assert.Equal(written, VeldafenSchedule.ToJson(schedule));
            // IsEqualTo compares the parsed schedules, so the written text reads back as the same
            // schedule.
            Assert.True(VeldafenSchedule.FromJson(written).IsEqualTo(schedule));
        }

        [Theory]
        [InlineData("[0,1,0,0,0,0,1]", "Mon, Sat")]
        [InlineData("[1,1,1,1,1,1,1]", "Every day")]
        [InlineData("[0,0,0,0,0,0,0]", "Create Schedule")]
        [InlineData("[1,1,1]", "Create Schedule")]
        public void DaysShowAsDayNamesTheWholeWeekOrAPromptWhenNoneOrNotSeven(string days, string shown)
        {
            // Only Days is given. A seven-entry array names the days that are set, all seven read
            // "Every day", and none set or any other length gives the prompt text.
            var schedule = VeldafenSchedule.FromJson("{\"Days\":" + days + "}");

            Assert.Equal(shown, schedule.DaysOnOrOffByAbbreviatedName);
        }

        [Theory]
        [InlineData(ScheduleEventType.Time, "13:05", "1:05 PM", "1:05 PM")]
        [InlineData(ScheduleEventType.Time, "00:30", "12:30 AM", "12:30 AM")]
        [InlineData(ScheduleEventType.Sunset, "-00:15", "-0:15", "15 min before")]
        [InlineData(ScheduleEventType.Sunrise, "+01:30", "+1:30", "1 hour, 30 min after")]
        [InlineData(ScheduleEventType.Sunrise, "-02:45", "-2:45", "2 hours, 45 min before")]
        [InlineData(ScheduleEventType.Sunset, "-00:00", "-0:00", "At sunset")]
        public void TimesShowIn12HoursAndOffsetsKeepTheirSign(ScheduleEventType type, string timeOrOffset, string shortText, string longText)
        {
            // No schedule is needed; the event formats its own time. Clock times become 12-hour
            // ("13:05" gives "1:05 PM"). Offsets keep their sign in the short form, and the long
            // form says before or after, or names the event when the offset is zero.
            var scheduleEvent = new VeldafenScheduleEvent { EventType = type, TimeOrOffset = timeOrOffset };

            Assert.Equal((shortText, longText), (scheduleEvent.TimeOrOffsetString, scheduleEvent.TimeOrOffsetDisplayString));
        }
    }
}
