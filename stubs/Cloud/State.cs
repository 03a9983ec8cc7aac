// Stand-in for the vendor cloud: what it keeps in memory while it runs (accounts, sites, sharing
// invitations, the controllers of each site, the auth codes sent to controllers). Every service
// changes it under CloudState.Lock.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stubs.Cloud
{
    /// <summary>A user: made by the SSO login, given a Cognito identity and credentials by ProvisionId.</summary>
    public class Account
    {
        public string Email { get; set; }
        public Guid Uuid { get; set; }

        /// <summary>The token of the latest SSO login, which ProvisionId must be given.</summary>
        public string SsoToken { get; set; }
        public string IdentityId { get; set; }

        /// <summary>The latest developer-identity OpenID token.</summary>
        public string OpenIdToken { get; set; }
        public string AccessKeyId { get; set; }
        public string SecretKey { get; set; }
        public string SessionToken { get; set; }
        public DateTime Expiration { get; set; }
        public string CurrentSiteGuid { get; set; }
    }

    /// <summary>A site, the e-mails of the users who have it, and its controllers.</summary>
    public class CloudSite
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public List<string> Members { get; } = new List<string>();
        public List<CloudController> Controllers { get; } = new List<CloudController>();

        public override string ToString() => $"site \"{Name}\" ({Guid})";
    }

    public class CloudController
    {
        public string Serial { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A site shared by one user with an e-mail, until the invitee accepts or denies it.</summary>
    public class Invitation
    {
        public string SiteGuid { get; set; }
        public string InviterEmail { get; set; }
        public string InviteeEmail { get; set; }
    }

    /// <summary>The cloud's whole state; lock Lock around every read and change.</summary>
    public class CloudState
    {
        public object Lock { get; } = new object();

        /// <summary>By e-mail, lower case.</summary>
        public Dictionary<string, Account> Accounts { get; } = new Dictionary<string, Account>();
        public List<CloudSite> Sites { get; } = new List<CloudSite>();
        public List<Invitation> Invitations { get; } = new List<Invitation>();

        /// <summary>Serial number → the code the controller shows and the e-mail of the user who asked for it.</summary>
        public Dictionary<string, (string Code, string Email)> AuthCodes { get; } = new Dictionary<string, (string, string)>();

        public CloudSite Site(string guid) => Sites.FirstOrDefault(s => s.Guid == guid);
    }
}
