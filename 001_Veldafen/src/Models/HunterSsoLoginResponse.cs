using Newtonsoft.Json;

namespace Veldafen.Models
{
    /// <summary>
    /// The single sign-on login reply: session id, token and the user object.
    /// </summary>
    public class HunterSsoLoginResponse
    {
        [JsonProperty("sessid")]
        public string SessionId { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("user")]
        public User User { get; set; }
    }
}
