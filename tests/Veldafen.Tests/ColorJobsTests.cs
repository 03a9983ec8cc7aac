using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Stubs;
using Stubs.Controller;
using Veldafen.Models.Controller;
using Veldafen.Services.Data;
using Veldafen.Services.Data.Controller;
using Veldafen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static Veldafen.Tests.AppHarness;

namespace Veldafen.Tests
{
    /// <summary>Colours, on the classic pages (Colors tab) and the new ones (a group's colour).</summary>
    public class ColorJobsTests
    {
        /// <summary>
        /// Starts the app, adds a controller on 127.0.0.<paramref name="host"/> by its address and lets
        /// the app run that one only (discovery may find other developers' controllers), with its
        /// lists loaded from it.
        /// </summary>
        internal static AppHarness Start(int host, bool newDashboard = false)
        {
            var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["NewDashboard"] = newDashboard });
            // Waits up to 30 seconds for the start's controller load to leave the screen before
            // the test's controller is added.
            Eventually(() => !app.Screen.Render().Contains("Loading controllers"), 30);
            app.AddController(AppHarness.Controller(host, "lxtwo-cj" + host));
            var comm = app.Resolve<IControllerCommAndData>();
            var session = app.Resolve<ISessionData>();
            // These steps run on the main thread in order. The found list is cut to one controller
            // before discovery is ended and themes, groups and colours are loaded from it, and
            // Wait blocks until all are done.
            MainThread.RunAsync(async () =>
            {
                comm.ControllersFound = new ConcurrentBag<VeldafenController>(comm.ControllersFound.Where(c => c.IpAddress == "127.0.0." + host));
                await comm.OnDiscoveryStoppedAsync();
                await session.GetThemesForUseInApp();
                await session.GetGroupsForUseInAppAsync();
                await session.GetColorsFromAllControllersAsync();
            }).Wait();
            app.Screen.WaitIdle();
            return app;
        }

        /// <summary>Runs the commands, each as soon as the screen offers what it names (as a user waits for a page).</summary>
        internal static string Run(AppHarness app, string commands)
        {
            foreach (string line in commands.Split('\n'))
            {
                // Each line is retried up to 50 times, 200 ms apart (about 10 seconds), while it
                // throws InvalidOperationException; any other exception fails the test at once.
                for (int i = 0; ; i++)
                {
                    try
                    {
                        app.Run(line);
                        break;
                    }
                    catch (InvalidOperationException e) when (i < 50)
                    {
                        Thread.Sleep(200);
                        // The last failure is rethrown with the rendered screen attached, showing
                        // what the page held.
                        if (i == 49)
                        {
                            throw new InvalidOperationException(e.Message + " on\n" + app.Screen.Render());
                        }
                    }
                }
            }

            return app.Screen.Render();
        }

        /// <summary>
        /// The as cast gives null when the topmost page's view model is of another type.
        /// </summary>
        internal static T Shown<T>() where T : class => MainThread.Invoke(() => Platform.ShownPages.Last().BindingContext as T);

        /// <summary>
        /// Single throws when no colour, or more than one, has the id.
        /// </summary>
        private static ColorState Color(AppHarness app, int id) => app.Controllers[0].Colors.Single(c => c.Id == id);

        private static bool Is(ColorState color, int hue, int sat) => color.Hue == hue && color.Sat == sat;

        [Fact]
        public void ColorListShowsTheControllersColoursThenFreeSlotsAndWheelColours()
        {
            using var app = Start(50);
            string shown = Run(app, "tap Colors");

            // The controller's three colours lead a list of 260 entries. Index 3 is a free slot
            // (hue 180, saturation 0, not a wheel), and index 250 is a wheel entry.
            Assert.Contains("- C1 C2 C3", shown);
            var list = Shown<ColorsPageViewModel>().ColorList;
            Assert.Equal(260, list.Count);
            Assert.Equal((200, 90), (list[1].HueInt, list[1].SaturationInt));
            Assert.Equal((180, 0, false), (list[3].HueInt, list[3].SaturationInt, list[3].IsColorWheel));
            Assert.True(list[250].IsColorWheel);
        }

        [Fact]
        public void ButtonsStepHueAndSaturationAndSaveSendsThem()
        {
            using var app = Start(51);
            // Colour 1 starts at hue 30, saturation 40. Two hue steps up and one saturation step
            // down give 32 and 39, so each tap moves a value by one.
            Run(app, "tap Colors\ntap 1st EditColorButton\ntap IncreaseHueButton\ntap IncreaseHueButton\ntap DecreaseSatButton\ntap Save");

            Eventually(() => Is(Color(app, 1), 32, 39));
        }

        [Fact]
        public void NewPageStepperAndFieldEditAGroupsColour()
        {
            using var app = Start(52, newDashboard: true);
            string shown = Run(app, "tap Groups\ntap C1\ntap 1st icon\nslide Hue 45\ntype SatEntry 55");
            Assert.Contains("[stepper 45]", shown);

            Run(app, "tap Save");
            Eventually(() => Is(Color(app, 1), 45, 55));
        }

        [Fact]
        public void CanvasTouchPicksTheColourUnderTheFinger()
        {
            using var app = Start(53);

            // The spectrum is the screen's width (411 dp: 1.14 a hue) and 300 high (3 a saturation step).
            string shown = Run(app, "tap Colors\ntap 1st EditColorButton\ntouch ColorSpectrumCanvas 200,40");
            // At 1.14 a hue, x 200 gives hue 175; y 40 is about 13 saturation steps of 3, and the
            // saturation entry must read 87.
            Assert.Contains("[entry : 175]", shown);
            Assert.Contains("[entry : 87]", shown);
            Run(app, "tap Save");

            Eventually(() => Is(Color(app, 1), 175, 87));
        }

        [Fact]
        public void TestGroupIsLitWithTheColourAndCleared()
        {
            using var app = Start(54);
            // Colour 2 starts at hue 200, saturation 90 (list index 1), and only its hue is
            // changed to 10.
            Run(app, "tap Colors\ntap 2nd EditColorButton\ntype HueEntry 10\ntap Turn On Test Group");
            Eventually(() => app.Controllers[0].TestGroup == (1, 2) && Is(Color(app, 2), 10, 90));

            Run(app, "tap Turn Off Test Group");
            Eventually(() => app.Controllers[0].TestGroup == null);
        }

        [Fact]
        public void DeletedColourBecomesAFreeSlotOnTheController()
        {
            using var app = Start(55, newDashboard: true);
            // The first Delete only asks for confirmation; the alert's own Delete removes the
            // colour.
            Assert.Contains("Are you sure you want to delete this color?", Run(app, "tap Groups\ntap C2\ntap 2nd icon\ntap Delete"));
            Run(app, "tap Delete");

            // The freed slot takes the free slot values, hue 180 and saturation 0.
            Eventually(() => Is(Color(app, 2), 180, 0));
        }

        [Theory]
        [InlineData("HueEntry 400")]
        [InlineData("SatEntry 5x")]
        public void ColourOutOfRangeOrNotANumberIsRefusedWithAMessage(string field)
        {
            using var app = Start(56);
            // Hue 400 is out of range and 5x is not a number. In both cases Save alerts and sends
            // nothing, so colour 1 keeps 30 and 40.
            string shown = Run(app, "tap Colors\ntap 1st EditColorButton\ntype " + field + "\ntap Save");

            Assert.Contains("Unable to Save Color", shown);
            Assert.True(Is(Color(app, 1), 30, 40));
            Assert.Contains("Edit Color", Run(app, "tap OK"));
        }

        [Fact]
        public void ColourWheelSlotCannotBeEdited()
        {
            using var app = Start(57);
            // The 251st button is index 250, a colour wheel entry.
            string shown = Run(app, "tap Colors\ntap 251st EditColorButton");

            Assert.Contains("Cannot Edit Color Wheel", shown);
            Assert.DoesNotContain(app.Controllers[0].Commands, c => c.Name == "ColorListSet");
        }

        [Fact]
        public void BackFromANewColourPageAfterATestPutsTheOriginalColourBack()
        {
            using var app = Start(58, newDashboard: true);
            // Start Test sends hue 90 with colour 1's saturation of 40 before any Save; Back
            // without saving must send hue 30 back.
            Run(app, "tap Groups\ntap C1\ntap 1st icon\nslide Hue 90\ntap Start Test");
            Eventually(() => Is(Color(app, 1), 90, 40));

            Run(app, "tap Back");
            Eventually(() => Is(Color(app, 1), 30, 40));
        }
    }
}
