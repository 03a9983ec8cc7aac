/*
 * Fetches all checksums from one controller as a single string.
 */
using System.Threading.Tasks;
using Veldafen.Models.Controller;

namespace Veldafen.Services.CommandHandlers.Interfaces
{
    public interface IChecksumCommandHandler
    {
        Task<string> GetAllChecksums(VeldafenController controller);
    }
}
