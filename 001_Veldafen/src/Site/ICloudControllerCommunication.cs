/*
 * Posts an API command and its string content to one controller and returns a JSON result;
 * attempts defaults to five.
 */
using System.Threading.Tasks;

using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Site
{
    public interface ICloudControllerCommunication
    {
        Task<VeldafenJsonResultBase> PostCommandAsync(VeldafenController controller, string apiCommand, string content, int attempts = 5);
    }
}
