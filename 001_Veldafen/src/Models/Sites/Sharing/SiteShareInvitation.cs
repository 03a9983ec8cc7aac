/*
 * Pairs a shared Site with the inviter's email address.
 */
namespace Veldafen.Models.Sites.Sharing
{
    public class SiteShareInvitation
    {
        public Site Site { get; set; }

        public string InviterEmail { get; set; }
    }
}
