/*
 * Uses the given Prism navigation service to open the share handler page when invitations exist.
 */
using System.Threading.Tasks;

using Prism.Navigation;

namespace Veldafen.Site.Sharing.Detector
{
    public interface ISiteShareInvitationDetector
    {
        Task NavToSiteShareHandlerPageIfAnyInvitations(INavigationService navigationService);
    }
}
