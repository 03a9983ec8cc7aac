/*
 * Copies an edited group, passed back under "groupEditedParameter", onto the group currently
 * selected on the theme details page.
 */
using System.Threading.Tasks;
using Veldafen.Models;
using Prism.Navigation;

namespace Veldafen.ViewModels.ThemeDetailsPage.Actions
{
    public class UpdateSelectedGroup : IThemeDetailsPageAction
    {
        public async Task Execute(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters)
        {
            var selectedGroupEditedParameter = (VeldafenGroup)navParameters["groupEditedParameter"];
            // The cast throws if the value is not a VeldafenGroup, and a null SelectedGroup throws
            // on this call.
            themeDetailsPageViewModel.SelectedGroup.UpdateFromGroup(selectedGroupEditedParameter);
        }
    }
}
