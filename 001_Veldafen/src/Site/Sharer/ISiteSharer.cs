/*
 * Shares a site by invitee email, either with no site argument or with an explicit site.
 */
using System.Threading.Tasks;

using Veldafen.Models.Sites;

namespace Veldafen.Site.Sharer
{
    public interface ISiteSharer
    {
        Task Execute(string inviteeEmail);

        Task Execute(string inviteeEmail, Models.Sites.Site site);
    }
}
