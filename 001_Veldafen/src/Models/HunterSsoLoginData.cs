namespace Veldafen.Models
{
    /// <summary>
    /// The session id ("sessid") and token of a single sign-on login.
    /// </summary>
    public class HunterSsoLoginData
    {
        public string SessionId { get; set; }
        public string Token { get; set; }
    }
}
