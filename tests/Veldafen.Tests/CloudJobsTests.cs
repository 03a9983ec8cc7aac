using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Settings.Abstractions;
using Stubs;
using Stubs.Cloud;
using Veldafen.Helpers;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.HunterSso;
using Veldafen.Site.CurrentSite.Interfaces;
using Xunit;
using static Veldafen.Tests.AppHarness;

namespace Veldafen.Tests
{
    /// <summary>
    /// Jobs 13-15: log in and out, sites (create, current, rename and address, share, invitations,
    /// photo, delete) and the cloud controllers of a site, run from the phone against the cloud
    /// stand-in in this process (TLS on 127.0.0.1:443: stubs/Cloud/setup.sh must have run).
    /// </summary>
    public sealed class CloudJobsTests : IDisposable
    {
        private const string Email = "anna.smith@example.com";
        private readonly CloudStandIn _cloud = new CloudStandIn(new CloudSettings { Log = TextWriter.Null });

        public CloudJobsTests()
        {
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_LAMBDA", "https://127.0.0.1");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY", "https://127.0.0.1");
            _cloud.Start();
        }

        public void Dispose()
        {
            _cloud.Dispose();
        }

        private Account Account => _cloud.State.Accounts[Email];

        private List<CloudSite> Sites
        {
            get
            {
                lock (_cloud.State.Lock)
                {
                    return _cloud.State.Sites.Where(s => s.Members.Contains(Email)).ToList();
                }
            }
        }

        /// <summary>
        /// Starts the app with the controllers reachable through the cloud and logs in from Settings;
        /// with the name of a current site (kept by an earlier run, with a controller that answers
        /// through the cloud) it goes on to the dashboard or its controller list.
        /// </summary>
        private AppHarness LogIn(string currentSite = null, params Stubs.Controller.ControllerSettings[] controllers)
        {
            var settings = new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 };
            if (currentSite != null)
            {
                var site = new CloudSite { Guid = "site-1", Name = currentSite, Members = { Email }, Controllers = { new CloudController { Serial = "1000000104", Name = "" } } };
                _cloud.State.Sites.Add(site);
                settings["AwsCurrentSiteGuid"] = site.Guid;
                settings["AwsCurrentSiteName"] = site.Name;
                var controller = AppHarness.Controller(104, "lxtwo-site", "1000000104");
                controller.Mdns = false;
                controllers = controllers.Append(controller).ToArray();
            }

            var app = AppHarness.Start(settings, controllers);
            app.Controllers.ForEach(c => _cloud.Controllers[c.Serial] = (command, request) => Task.FromResult(c.Answer(command, request)));
            string shown = Run(app, $"tap Settings\ntoggle Veldafen Cloud Mode\ntype Email {Email}\ntype Password secret\ntap Log In");
            Eventually(() => Shows(app, currentSite == null ? "Welcome!" : "== Home ==", out shown) || shown.Contains("== Controller List =="));
            return app;
        }

        /// <summary>
        /// Runs the commands, each as soon as the screen offers what it names (as a user waits for
        /// a page and dismisses alerts the command does not answer).
        /// </summary>
        private static string Run(AppHarness app, string commands)
        {
            foreach (string line in commands.Split('\n'))
            {
                for (int i = 0; ; i++)
                {
                    try
                    {
                        app.Run(line);
                        break;
                    }
                    catch (InvalidOperationException e)
                    {
                        if (i == 49)
                        {
                            throw new InvalidOperationException(e.Message + " on\n" + app.Screen.Render());
                        }

                        // An alert the command does not answer (from a controller still loading, say) is dismissed.
                        if (app.Screen.Render().StartsWith("-- alert"))
                        {
                            app.Run("back");
                        }

                        Thread.Sleep(200);
                    }
                }
            }

            return app.Screen.Render();
        }

        /// <summary>Runs the commands, then waits until the page has loaded (the screen stays the same for two seconds).</summary>
        private static void Settled(AppHarness app, string commands)
        {
            string shown = Run(app, commands);
            Eventually(() => shown == (shown = Run(app, "wait 2")));
        }

        /// <summary>Whether the screen shows the text; an alert that does not is dismissed.</summary>
        private static bool Shows(AppHarness app, string text, out string shown)
        {
            shown = app.Screen.Render();
            if (!shown.Contains(text) && shown.StartsWith("-- alert"))
            {
                app.Run("back");
            }

            return shown.Contains(text);
        }

        /// <summary>Runs the commands, then waits until the screen shows the text (dismissing other alerts).</summary>
        private static string Until(AppHarness app, string text, string commands = "")
        {
            string shown = Run(app, commands);
            Eventually(() => Shows(app, text, out shown));
            return shown;
        }

        /// <summary>
        /// Restarts the app (the new dashboard after a login; it opens the controller list when the
        /// current site has none) and opens the side menu's site list.
        /// </summary>
        private static string OpenSitesList(AppHarness app)
        {
            app.Launch();
            Settled(app, "wait 1");
            for (int i = 0; i < 3 && app.Screen.Render().Contains("== Controller List =="); i++)
            {
                Settled(app, "back");
            }

            return Until(app, "Site List", "tap hamburger_icon\ntap Sites");
        }

        [Fact]
        public void LogInTurnsCloudAccessOnAndLoggingOutTurnsItOff()
        {
            using var app = LogIn();
            Assert.True(app.Resolve<IAppSettings>().IsCloudAccessEnabled());
            Assert.Equal(Account.IdentityId, app.Resolve<IAwsCognitoService>().GetAwsCognitoIdAsync().Result);

            app.Launch();
            Until(app, "[tap: Groups]", "tap hamburger_icon\ntap Original App\ntap Settings\ntoggle Veldafen Cloud Mode");
            Assert.False(app.Resolve<IAppSettings>().IsCloudAccessEnabled());
        }

        [Fact]
        public void SiteIsCreatedAndAnotherMadeCurrent()
        {
            using var app = LogIn();
            Until(app, "Add a Controller", "tap Add New Site\ntype Site name Lake House\ntap Continue");
            CloudSite lake = Sites.Single();
            Assert.Equal("Lake House", lake.Name);
            Assert.Equal(lake.Guid, Account.CurrentSiteGuid);

            // A second site, left on its add-controller page, must not take the current site back.
            Until(app, "Add a Controller", "back\nback\ntap Go to My Site\ntap + Add Site\ntype Site name Cabin\ntap Continue");
            Until(app, "Add a Controller", "back\nback\ntap 2nd selectSiteButton");
            Assert.Equal(lake.Guid, Account.CurrentSiteGuid);
            Assert.Equal(lake.Guid, app.Resolve<ICurrentSiteRepo>().GetCurrentSite().Guid);
        }

        [Fact]
        public void SiteIsRenamedWithAnAddressAndDeleted()
        {
            using var app = LogIn("Lake House");
            CloudSite lake = Sites.Single();
            OpenSitesList(app);

            // A rename the cloud refuses (the site was taken off this user elsewhere) keeps the current site's name.
            lake.Members.Clear();
            Until(app, "Try Again", "tap 2nd icon\ntype Site name Lake Villa\ntap Save");
            Assert.Equal("Lake House", app.Resolve<ICurrentSiteRepo>().GetCurrentSite().Name);
            lake.Members.Add(Email);

            Until(app, "Lake Cottage 1 Shore Road", "tap OK\nback\ntap 2nd icon\ntype Site name Lake Cottage\ntype Add an address 1 Shore Road\ntap Save");
            Assert.Equal("Lake Cottage", Sites.Single().Name);

            Until(app, "Delete Site?", "tap 2nd icon\ntap Delete");
            Run(app, "tap Delete");
            Eventually(() => Sites.Count == 0 && !app.Screen.Render().Contains("Lake Cottage"));
        }

        [Fact]
        public void InvitationSharedToThisUserIsAccepted()
        {
            _cloud.State.Sites.Add(new CloudSite { Guid = "site-2", Name = "Barn", Members = { "carol@example.com" } });
            _cloud.State.Invitations.Add(new Invitation { SiteGuid = "site-2", InviterEmail = "carol@example.com", InviteeEmail = Email });
            using var app = LogIn();

            Until(app, "carol@example.com has invited you to share the site 'Barn'", "tap Go to My Site");
            Until(app, "Barn", "tap Accept");
            Eventually(() => Sites.Single().Name == "Barn");
        }

        [Fact]
        public void SiteIsSharedByEmailAndAWrongEmailRefusedByTheForm()
        {
            using var app = LogIn("Cabin");
            CloudSite cabin = Sites.Single();
            OpenSitesList(app);

            Assert.Contains("[button: Share] (disabled)", Run(app, "tap 2nd icon\ntap icon\ntype name@example.com bob@example"));

            // A share the cloud refuses (the site was taken off this user elsewhere) is not reported as sent.
            cabin.Members.Clear();
            Assert.DoesNotContain("Successfully Added!", Run(app, "type name@example.com bob@example.com\ntap Share"));
            Assert.Empty(_cloud.State.Invitations);
            cabin.Members.Add(Email);

            Until(app, "Successfully Added!", "type name@example.com bob@example.com\ntap Share");
            Assert.Contains(_cloud.State.Invitations, i => i.SiteGuid == cabin.Guid && i.InviteeEmail == "bob@example.com" && i.InviterEmail == Email);
        }

        [Fact]
        public void SitePhotoIsSetAndChanged()
        {
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["NewDashboard"] = true },
                AppHarness.Controller(103, "lxtwo-photo", "1000000103"));
            var settings = app.Resolve<ISettings>();
            string key = "SiteImage_" + app.Resolve<ICurrentSiteRepo>().GetCurrentSite().Guid;
            foreach (byte[] photo in new[] { new byte[] { 1, 2, 3 }, new byte[] { 4, 5 } })
            {
                PhoneHost.PhotoFile = Path.Combine(app.DataDirectory, "photo" + photo.Length);
                File.WriteAllBytes(PhoneHost.PhotoFile, photo);
                // The photo tile answers once the dashboard has found a responding controller.
                string tap = settings.Contains(key) ? "tap 2nd icon" : "tap Add Image";
                Eventually(() => app.Screen.Render().Contains("Choose Photo") || Run(app, tap + "\nwait 1").Contains("Choose Photo"));
                Run(app, "tap Choose Photo");
                Assert.Equal(photo, Newtonsoft.Json.JsonConvert.DeserializeObject<byte[]>(settings.GetValueOrDefault(key, (string)null)));
            }
        }

        [Fact]
        public void ControllerIsAddedWithTheCodeItShowsThenRenamedAndRemoved()
        {
            var controller = AppHarness.Controller(100, "lxtwo-cloud", "1000000100");
            controller.Mdns = false;
            using var app = LogIn(null, controller);
            Until(app, "Add a Controller", "tap Add New Site\ntype Site name Lake House\ntap Continue");
            Until(app, "Verify Controller", "type Serial number 1000000100\ntap Continue\ntap Yes");

            string wrong = app.Controllers[0].LastAuthCode == "0000" ? "1111" : "0000";
            Until(app, "The verification code could not be verified", $"type Verification code {wrong}\ntap Verify Controller");
            Assert.Empty(Sites.Single().Controllers);
            Until(app, "Verify Controller", "tap OK\ntype Serial number 1000000100\ntap Continue\ntap Yes");
            Until(app, "Congratulations!", $"type Verification code {app.Controllers[0].LastAuthCode}\ntap Verify Controller");
            Assert.Equal("1000000100", Sites.Single().Controllers.Single().Serial);

            Until(app, "lxtwo-aws-1000000100", "tap Go to Dashboard\ntap hamburger_icon\ntap Controller List");

            // A rename the cloud refuses (another user took the controller off the site) keeps the old name.
            Settled(app, "tap lxtwo-aws-1000000100");
            CloudController added = Sites.Single().Controllers.Single();
            Sites.Single().Controllers.Clear();
            Run(app, "type Enter controller name Porch\ntap Save");
            Assert.DoesNotContain("Porch", Until(app, "lxtwo-aws-1000000100", "tap OK"));
            Sites.Single().Controllers.Add(added);

            Settled(app, "tap lxtwo-aws-1000000100");
            Until(app, "Boathouse", "type Enter controller name Boathouse\ntap Save");
            Assert.Equal("Boathouse", Sites.Single().Controllers.Single().Name);
            Run(app, "tap Boathouse\ntap Delete Controller\ntap Delete");
            Eventually(() => Sites.Single().Controllers.Count == 0 && !app.Screen.Render().Contains("Boathouse"));
        }

        [Fact]
        public void CredentialsAboutToExpireAreRenewedThroughCognito()
        {
            _cloud.Cognito.CredentialsLifetime = TimeSpan.FromMinutes(4);
            using var app = LogIn();
            string first = Account.AccessKeyId;

            Until(app, "Add a Controller", "tap Add New Site\ntype Site name Lake House\ntap Continue");
            Assert.NotEqual(first, Account.AccessKeyId);
            Assert.NotNull(Account.OpenIdToken);
            Assert.Single(Sites);
        }

        [Fact]
        public void UserInTheBetaSeesTheLwlVersionsOnTheClassicControllerDetails()
        {
            _cloud.Settings.BetaUsers.Add(Email);
            using var app = LogIn("Lake House");

            Until(app, "LWL App:", "tap hamburger_icon\ntap Original App\ntap Controllers\ntap lxtwo-aws-1000000104");
        }

        [Theory]
        [InlineData("", "secret")]
        [InlineData(Email, "")]
        public async Task AnEmptyLoginFieldIsRefused(string email, string password)
        {
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 });
            Assert.Contains("[button: Log In] (disabled)", Run(app, $"tap Settings\ntoggle Veldafen Cloud Mode\ntype Email {email}\ntype Password {password}"));
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => app.Resolve<IHunterSsoService>().LoginToSsoAsync(email, password));
        }
    }
}
