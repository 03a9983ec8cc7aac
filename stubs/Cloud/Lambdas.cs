// Stand-in for the vendor's AWS Lambda functions. POST /2015-03-31/functions/{Name}/invocations with
// the function's JSON input as the body; the reply body is its JSON output, which carries
// LambdaResult {Succeeded, Message}. ProvisionId is called with the developer keys; every other
// function with a user's Cognito credentials, which tell the cloud who calls (else 403, as AWS
// answers an unknown security token). An unknown function answers 404.
//   ProvisionId {SsoUuid, SsoToken, UserEmail, FirstName, LastName} → {CognitoId, CognitoCredentials}
//   GetFeatureFlags {} → {FeatureFlags: [{FlagName, FlagValue}]}, Beta on for CloudSettings.BetaUsers
//   CreateSite {SiteName} → {SiteGuid}; GetSites {} → {Sites: {guid: name}}; RenameSite {SiteGuid, NewSiteName};
//   DeleteSite {SiteGuid}; SetCurrentSite {SiteGuid}
//   ShareSite {SiteInfo: {Guid, Name}, InviteeEmailList}; GetSiteShareInvitations {} → {SiteShareInvitationList:
//   [{Site, InviterEmail}]}; HandleSiteShareInvitation {SiteShareInvitationList: [{Site, InvitationAction}]}
//   GetControllers {SiteGuid} → {Controllers: [serial], ControllerNames: [name]};
//   SetController {CurrentSiteGuid, ControllerSerialNumber, KeyValuePairToUpdate: {CustomControllerName}};
//   DeleteControllerFromSite {CurrentSiteGuid, ControllerSerialNumber}
//   SendAuthCodeToController {SerialNumber}: the controller shows a new code;
//   VerifyAuthCodeAndAddController {AuthCode, ControllerSerialNumber, CurrentSiteGuid}
//   SecureMqttPublish {ControllerSerialNumber, Message: "{\"<Command>\": {...}}", CurrentSiteGuid}: the
//   command goes to the controller; its reply is handed to ControllerReplied.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Cloud
{
    /// <summary>The cloud's functions: sites, sharing, the controllers of a site, auth codes, publishing to controllers.</summary>
    public class Lambdas
    {
        /// <summary>
        /// Answers Lambda invocations by function name. HandleAsync takes the name from the
        /// invocation path, reads the JSON body and finds the calling account from its Cognito
        /// credentials; InvokeAsync then runs the function. The two functions that reach a
        /// controller, auth codes and publishing, await the controller's answer function outside
        /// the state lock. All the others read and change the shared CloudState under its lock.
        /// Sites belong to their members by e-mail, compared without case, and a site is removed
        /// only when its last member deletes it. Result builds every reply as a LambdaResult with
        /// Succeeded and Message, plus named fields; an unknown name gives null, which HandleAsync
        /// turns into 404.
        /// </summary>
        private static readonly string[] InvitationActions = { "Accept", "Deny", "Block", "InvalidAction" };

        private readonly CloudState _state;
        private readonly Cognito _cognito;
        private readonly List<string> _betaUsers;
        private readonly Func<string, Func<string, string, Task<string>>> _controller;
        private readonly Action<string> _print;

        /// <param name="betaUsers">The e-mails of the users in the beta.</param>
        /// <param name="controller">Serial number → the controller's answer to a command and its request JSON, or null when unreachable.</param>
        public Lambdas(CloudState state, Cognito cognito, List<string> betaUsers, Func<string, Func<string, string, Task<string>>> controller, Action<string> print)
        {
            _state = state;
            _cognito = cognito;
            _betaUsers = betaUsers;
            _controller = controller;
            _print = print;
        }

        /// <summary>A controller's reply to a command published to it: serial number, reply JSON.</summary>
        public event Action<string, string> ControllerReplied;

        public async Task HandleAsync(HttpContext context)
        {
            var path = Regex.Match(context.Request.Path.Value ?? string.Empty, "^/2015-03-31/functions/([^/]+)/invocations$");
            var name = path.Success ? Uri.UnescapeDataString(path.Groups[1].Value) : string.Empty;
            var request = await Http.ReadJsonAsync(context) as JObject ?? new JObject();
            // The caller is matched by access key id and session token alone, and ProvisionId runs
            // with no credential check at all. The request's Signature Version 4 signature is
            // never verified, unlike AWS Lambda, which refuses an invocation whose signature does
            // not match its signing key.
            var caller = name == "ProvisionId" ? null : _cognito.Caller(context.Request);
            if (name != "ProvisionId" && caller == null)
            {
                _print($"lambda: {name} refused (no valid credentials)");
                context.Response.Headers["x-amzn-ErrorType"] = "UnrecognizedClientException";
                await Http.ReplyAsync(context, 403, new JObject { ["message"] = "The security token included in the request is invalid." });
                return;
            }

            var reply = await InvokeAsync(name, caller, request);
            if (reply == null)
            {
                context.Response.Headers["x-amzn-ErrorType"] = "ResourceNotFoundException";
                await Http.ReplyAsync(context, 404, new JObject { ["Type"] = "User", ["message"] = "Function not found: " + name });
                return;
            }
            _print($"lambda: {name} by {caller?.Email ?? "developer"} {request.ToString(Formatting.None)} -> {reply["LambdaResult"].ToString(Formatting.None)}");
            await Http.ReplyAsync(context, 200, reply);
        }

        private async Task<JObject> InvokeAsync(string name, Account caller, JObject q)
        {
            switch (name)
            {
                case "SendAuthCodeToController":
                    return await SendAuthCodeAsync(caller, (string)q["SerialNumber"]);
                case "SecureMqttPublish":
                    return await PublishAsync(caller, (string)q["ControllerSerialNumber"], (string)q["Message"]);
            }

            lock (_state.Lock)
            {
                var site = Site(caller, (string)q["SiteGuid"] ?? (string)q["CurrentSiteGuid"] ?? (string)q["SiteInfo"]?["Guid"]);
                var serial = (string)q["ControllerSerialNumber"];
                var controller = site?.Controllers.FirstOrDefault(c => c.Serial == serial);
                switch (name)
                {
                    case "ProvisionId":
                        var account = _state.Accounts.Values.FirstOrDefault(a => a.Uuid.ToString() == (string)q["SsoUuid"] && a.SsoToken == (string)q["SsoToken"]);
                        if (account == null)
                        {
                            return Result(false, "Unknown SSO user or token.");
                        }
                        _cognito.Provision(account);
                        return Result(true, "Identity provisioned.", "CognitoId", account.IdentityId, "CognitoCredentials", new JObject
                        {
                            ["AccessKeyId"] = account.AccessKeyId,
                            ["SecretKey"] = account.SecretKey,
                            ["SessionToken"] = account.SessionToken,
                            ["Expiration"] = account.Expiration.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'")
                        });
                    case "GetFeatureFlags":
                        return Result(true, "Feature flags.", "FeatureFlags", new JArray(new JObject { ["FlagName"] = "Beta", ["FlagValue"] = _betaUsers.Any(e => Same(e, caller.Email)) }));

                    case "GetSites":
                        return Result(true, "Sites.", "Sites", new JObject(SitesOf(caller).Select(s => new JProperty(s.Guid, s.Name))));
                    case "CreateSite":
                        var siteName = ((string)q["SiteName"] ?? string.Empty).Trim();
                        if (siteName.Length == 0)
                        {
                            return Result(false, "A site needs a name.");
                        }
                        site = new CloudSite { Guid = Guid.NewGuid().ToString(), Name = siteName };
                        site.Members.Add(caller.Email);
                        _state.Sites.Add(site);
                        return Result(true, "Created " + site, "SiteGuid", site.Guid);
                    case "RenameSite" when site != null:
                        site.Name = (string)q["NewSiteName"];
                        return Result(true, "Renamed " + site);
                    case "SetCurrentSite" when site != null:
                        caller.CurrentSiteGuid = site.Guid;
                        return Result(true, "Current " + site);
                    case "DeleteSite" when site != null:
                        // The site leaves the caller's list; it is gone when no user has it any more.
                        site.Members.RemoveAll(m => Same(m, caller.Email));
                        if (site.Members.Count == 0)
                        {
                            _state.Sites.Remove(site);
                            _state.Invitations.RemoveAll(i => i.SiteGuid == site.Guid);
                        }
                        if (caller.CurrentSiteGuid == site.Guid)
                        {
                            caller.CurrentSiteGuid = null;
                        }
                        return Result(true, "Deleted " + site);

                    case "ShareSite" when site != null:
                        foreach (var email in (q["InviteeEmailList"] as JArray ?? new JArray()).Select(e => ((string)e ?? string.Empty).Trim()))
                        {
                            if (!email.Contains('@'))
                            {
                                return Result(false, "Not an e-mail address: " + email);
                            }
                            if (!site.Members.Any(m => Same(m, email)) && !_state.Invitations.Any(i => i.SiteGuid == site.Guid && Same(i.InviteeEmail, email)))
                            {
                                _state.Invitations.Add(new Invitation { SiteGuid = site.Guid, InviterEmail = caller.Email, InviteeEmail = email });
                            }
                        }
                        return Result(true, "Shared " + site);
                    case "GetSiteShareInvitations":
                        return Result(true, "Invitations.", "SiteShareInvitationList", new JArray(InvitationsOf(caller).Select(i => new JObject
                        {
                            ["Site"] = new JObject { ["Guid"] = i.SiteGuid, ["Name"] = _state.Site(i.SiteGuid).Name },
                            ["InviterEmail"] = i.InviterEmail
                        })));
                    case "HandleSiteShareInvitation":
                        var results = new JArray();
                        foreach (var entry in q["SiteShareInvitationList"] as JArray ?? new JArray())
                        {
                            results.Add(HandleInvitation(caller, (string)entry["Site"]?["Guid"], entry["InvitationAction"])["LambdaResult"]);
                        }
                        return Result(results.Count > 0 && results.All(r => (bool)r["Succeeded"]), "Invitations handled.", "LambdaResultList", results);

                    case "GetControllers" when site != null:
                        return Result(true, "Controllers.", "Controllers", new JArray(site.Controllers.Select(c => c.Serial)),
                            "ControllerNames", new JArray(site.Controllers.Select(c => c.Name)));
                    case "SetController" when controller != null:
                        var update = q["KeyValuePairToUpdate"] as JObject ?? new JObject();
                        if (update.Count == 0 || update.Properties().Any(p => p.Name != "CustomControllerName"))
                        {
                            return Result(false, "Only CustomControllerName can be set.");
                        }
                        controller.Name = (string)update["CustomControllerName"];
                        return Result(true, $"Controller {serial} is now \"{controller.Name}\"");
                    case "DeleteControllerFromSite" when controller != null:
                        site.Controllers.Remove(controller);
                        return Result(true, $"Removed controller {serial} from {site}");
                    case "VerifyAuthCodeAndAddController" when site != null:
                        if (!_state.AuthCodes.TryGetValue(serial ?? string.Empty, out var sent) || !Same(sent.Email, caller.Email) || sent.Code != (string)q["AuthCode"])
                        {
                            return Result(false, "The code does not match the code the controller shows.");
                        }
                        _state.AuthCodes.Remove(serial);
                        if (controller == null)
                        {
                            site.Controllers.Add(new CloudController { Serial = serial, Name = string.Empty });
                        }
                        return Result(true, $"Added controller {serial} to {site}");

                    case "RenameSite":
                    case "SetCurrentSite":
                    case "DeleteSite":
                    case "ShareSite":
                    case "GetControllers":
                    case "VerifyAuthCodeAndAddController":
                        return Result(false, "No such site.");
                    case "SetController":
                    case "DeleteControllerFromSite":
                        return Result(false, "No such controller on this site.");
                    default:
                        return null;
                }
            }
        }

        /// <summary>Asks the controller to show a new code and keeps it for VerifyAuthCodeAndAddController.</summary>
        private async Task<JObject> SendAuthCodeAsync(Account caller, string serial)
        {
            var answer = serial == null ? null : _controller(serial);
            if (answer == null)
            {
                return Result(false, $"Controller {serial} is not connected to the cloud.");
            }
            var code = (string)JObject.Parse(await answer("NewAuthCode", "{}"))["AuthCode"];
            lock (_state.Lock)
            {
                _state.AuthCodes[serial] = (code, caller.Email);
            }
            return Result(true, $"Auth code sent to controller {serial}.");
        }

        /// <summary>Hands the one command of the message to the controller, if it is on the caller's site.</summary>
        private async Task<JObject> PublishAsync(Account caller, string serial, string message)
        {
            lock (_state.Lock)
            {
                if (!SitesOf(caller).Any(s => s.Controllers.Any(c => c.Serial == serial)))
                {
                    return Result(false, $"Controller {serial} is not on a site of yours.");
                }
            }
            var answer = _controller(serial);
            var command = (JObject.Parse(message ?? "{}")).Properties().FirstOrDefault();
            if (answer == null || command == null)
            {
                return Result(false, answer == null ? $"Controller {serial} is not connected to the cloud." : "No command in the message.");
            }
            var reply = await answer(command.Name, command.Value.ToString(Formatting.None));
            ControllerReplied?.Invoke(serial, reply);
            return Result(true, $"Published {command.Name} to {serial}.");
        }

        private JObject HandleInvitation(Account caller, string siteGuid, JToken action)
        {
            var invitation = InvitationsOf(caller).FirstOrDefault(i => i.SiteGuid == siteGuid);
            var actionName = action?.Type == JTokenType.Integer ? InvitationActions.ElementAtOrDefault((int)action) : (string)action;
            if (invitation == null || actionName == null || actionName == "InvalidAction" || !InvitationActions.Contains(actionName))
            {
                return Result(false, "No such invitation or action.");
            }
            _state.Invitations.Remove(invitation);
            if (actionName == "Accept")
            {
                _state.Site(siteGuid).Members.Add(caller.Email);
            }
            return Result(true, actionName + " " + _state.Site(siteGuid));
        }

        private IEnumerable<CloudSite> SitesOf(Account caller) => _state.Sites.Where(s => s.Members.Any(m => Same(m, caller.Email)));

        private IEnumerable<Invitation> InvitationsOf(Account caller) => _state.Invitations.Where(i => Same(i.InviteeEmail, caller.Email)).ToList();

        /// <summary>The caller's site with this guid, or null.</summary>
        private CloudSite Site(Account caller, string guid) => caller == null ? null : SitesOf(caller).FirstOrDefault(s => s.Guid == guid);

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static JObject Result(bool succeeded, string message, params object[] fields)
        {
            var reply = new JObject { ["LambdaResult"] = new JObject { ["Succeeded"] = succeeded, ["Message"] = message } };
            for (var i = 0; i < fields.Length; i += 2)
            {
                reply[(string)fields[i]] = JToken.FromObject(fields[i + 1]);
            }
            return reply;
        }
    }
}
