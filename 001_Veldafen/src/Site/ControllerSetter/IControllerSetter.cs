/*
 * Declares an async operation that applies a new name to the given controller.
 */
using System.Threading.Tasks;

using Veldafen.Models.Controller;

namespace Veldafen.Site.ControllerSetter
{
    public interface IControllerSetter
    {
        Task Execute(VeldafenController controller, string newControllerName);
    }
}
