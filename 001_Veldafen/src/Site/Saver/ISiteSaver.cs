/*
 * Declares an async save of a site given only its name.
 */
using System.Threading.Tasks;

using Veldafen.Site.Saver;

namespace Veldafen.Site.Saver
{
    public interface ISiteSaver
    {
        Task Execute(string siteName);
    }
}
