// Stand-in for the vendor's single sign-on site (https://sso.lightingvendor.example): POST /user/login
// with {"username", "password"}. Any e-mail and password sign in (the account is made on its first
// login and keeps its uuid while the cloud runs); an empty field is refused with 401.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Stubs.Cloud
{
    /// <summary>The SSO login; replies with the session, a new token and the user object.</summary>
    public class Sso
    {
        private readonly CloudState _state;
        private readonly Action<string> _print;

        public Sso(CloudState state, Action<string> print)
        {
            _state = state;
            _print = print;
        }

        public async Task HandleAsync(HttpContext context)
        {
            if (context.Request.Method != "POST" || context.Request.Path != "/user/login")
            {
                await Http.ReplyAsync(context, 404, new JObject { ["message"] = "not found" });
                return;
            }

            var login = await Http.ReadJsonAsync(context);
            var email = ((string)login?["username"] ?? string.Empty).Trim();
            var password = (string)login?["password"] ?? string.Empty;
            if (email.Length == 0 || password.Length == 0)
            {
                _print("sso: login refused (empty field)");
                await Http.ReplyAsync(context, 401, new JArray("Wrong username or password."));
                return;
            }

            Account account;
            lock (_state.Lock)
            {
                if (!_state.Accounts.TryGetValue(email.ToLowerInvariant(), out account))
                {
                    account = new Account { Email = email, Uuid = Guid.NewGuid() };
                    _state.Accounts[email.ToLowerInvariant()] = account;
                }
                account.SsoToken = Guid.NewGuid().ToString("N");
            }
            _print($"sso: {email} logged in (uuid {account.Uuid})");

            var local = email.Split('@')[0].Split('.', 2);
            await Http.ReplyAsync(context, 200, new JObject
            {
                ["sessid"] = Guid.NewGuid().ToString("N"),
                ["session_name"] = "SESS" + Guid.NewGuid().ToString("N"),
                ["token"] = account.SsoToken,
                ["user"] = new JObject
                {
                    ["uuid"] = account.Uuid.ToString(),
                    ["name"] = email,
                    ["mail"] = email,
                    ["timezone"] = "UTC",
                    ["language"] = "en",
                    ["roles"] = new JObject { ["2"] = "authenticated user" },
                    ["field_first_name"] = Name(local[0]),
                    ["field_last_name"] = Name(local[local.Length - 1])
                }
            });
        }

        private static JObject Name(string value) =>
            new JObject { ["und"] = new JArray(new JObject { ["value"] = value, ["format"] = null, ["safe_value"] = value }) };
    }
}
