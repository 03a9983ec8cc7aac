/*
 * Declares the controller detail page's async action that applies a new custom name to a
 * controller.
 */
using System.Threading.Tasks;

using Veldafen.Models.Controller;

namespace Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetController
{
    public interface ISetControllerPageAction
    {
        Task Execute(VeldafenController veldafenController, string newCustomControllerName);
    }
}
