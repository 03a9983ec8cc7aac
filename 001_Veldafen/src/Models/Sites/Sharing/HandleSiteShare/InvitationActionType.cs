/*
 * Responses to a site-share invitation, implicitly numbered 0 to 3, with InvalidAction as the last
 * value.
 */
namespace Veldafen.Models.Sites.Sharing.HandleSiteShare
{
    public enum InvitationActionType
    {
        Accept,
        Deny,
        Block,
        InvalidAction
    }
}
