/*
 * Declares the controller detail page's async delete action for the given controller.
 */
using System.Threading.Tasks;

using Veldafen.Models.Controller;

namespace Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.DeleteController
{
    public interface IDeleteControllerPageAction
    {
        Task Execute(VeldafenController veldafenController);
    }
}
