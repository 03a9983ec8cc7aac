/*
 * Sets up the controller detail page's data asynchronously from Prism navigation parameters.
 */
using System.Threading.Tasks;

using Prism.Navigation;

namespace Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetupControllerDetailPage
{
    public interface ISetupControllerDetailPageData
    {
        Task Execute(INavigationParameters navParams);
    }
}
