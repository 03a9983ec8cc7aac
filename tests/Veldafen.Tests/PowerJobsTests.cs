using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>
    /// The master power switch in the nav bar and the power-button option in Settings,
    /// kept per site, run from the phone against two controllers.
    /// </summary>
    public class PowerJobsTests
    {
        private const string NoSiteOptionKey = "PowerButtonOption_*****No Site Selected*****";

        [Fact]
        public void MasterPowerTurnsAllLightsOnAndOffWithTheOptionChosenInSettings()
        {
            using var app = GroupJobsTests.StartWithTwoControllers(false);
            app.Run("tap settings\npick None All Lights\nback");
            Assert.Contains("\"" + NoSiteOptionKey + "\": \"All Lights\"", File.ReadAllText(Path.Combine(app.DataDirectory, "settings.json")));

            Assert.Contains("[switch on]", app.Run("toggle MasterPowerSwitch"));
            Assert.All(app.Controllers, c => Assert.All(c.Groups, g => Assert.Equal(100, g.Intensity)));

            Assert.Contains("[switch off]", app.Run("toggle MasterPowerSwitch"));
            Assert.All(app.Controllers, c => Assert.All(c.Groups, g => Assert.Equal(0, g.Intensity)));
        }

        /// <summary>The option of the current site is used; another site's option is not.</summary>
        [Fact]
        public void MasterPowerOnTheNewDashboardTurnsOnTheCurrentSitesTheme()
        {
            using var app = GroupJobsTests.StartWithTwoControllers(true, new Dictionary<string, object>
            {
                ["AwsCurrentSiteGuid"] = "site-b",
                ["PowerButtonOption_site-a"] = "All Lights",
                ["PowerButtonOption_site-b"] = "Party"
            });

            Assert.Contains("[switch on]", app.Run("tap Groups\ntoggle Groups"));
            Assert.All(app.Controllers, c => Assert.True(c.Themes.Single(t => t.Name == "Party").On));
            Assert.All(app.Controllers, c => Assert.Equal(0, c.Groups.Single(g => g.Number == 1).Intensity));
        }

        /// <summary>
        /// With no option chosen, or one naming a theme that is gone, the switch tells the user
        /// to choose one, goes back to off and sends nothing; a stale option is forgotten.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Gone")]
        public void MasterPowerWithoutAUsableOptionAsksForOne(string option)
        {
            var settings = new Dictionary<string, object>();
            if (option != null)
            {
                settings[NoSiteOptionKey] = option;
            }

            using var app = GroupJobsTests.StartWithTwoControllers(false, settings);

            Assert.Contains("-- alert: No Power Button Option Selected --", app.Run("toggle MasterPowerSwitch"));
            Assert.Contains("[switch off]", app.Run("tap OK"));
            Assert.DoesNotContain(app.Controllers.SelectMany(c => c.Commands), c => c.Name.StartsWith("Illuminate"));
            Assert.DoesNotContain(NoSiteOptionKey, File.ReadAllText(Path.Combine(app.DataDirectory, "settings.json")));
        }
    }
}
