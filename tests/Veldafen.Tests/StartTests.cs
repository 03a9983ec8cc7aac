/*
 * Starts the app with and without the NewDashboard setting and checks the type of the first page
 * and of its binding context. ShownPage reads Application.Current.MainPage on the main thread and
 * unwraps a NavigationPage to its root, so either start page is compared the same way.
 */
using System.Collections.Generic;
using Stubs;
using Veldafen.ViewModels;
using Veldafen.ViewModels.MainPage;
using Veldafen.Views;
using Xamarin.Forms;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>The start page, classic or the new dashboard.</summary>
    public class StartTests
    {
        private static Page ShownPage()
        {
            return MainThread.Invoke(() =>
            {
                Page page = Application.Current.MainPage;
                return page is NavigationPage navigation ? navigation.RootPage : page;
            });
        }

        [Fact]
        public void StartsOnTheClassicMainPageWithItsViewModel()
        {
            // Only the What's New key is set and NewDashboard is left out, so the classic page is
            // what start shows by default.
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 });

            Page page = ShownPage();
            Assert.IsType<MainPage>(page);
            Assert.IsType<MainPageViewModel>(page.BindingContext);
        }

        [Fact]
        public void StartsOnTheNewDashboardWhenThatSettingIsOn()
        {
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["NewDashboard"] = true });

            Page page = ShownPage();
            Assert.IsType<Views.Pages.NewVeldafenTabbedPage>(page);
            Assert.IsType<VeldafenTabbedPageViewModel>(page.BindingContext);
        }
    }
}
