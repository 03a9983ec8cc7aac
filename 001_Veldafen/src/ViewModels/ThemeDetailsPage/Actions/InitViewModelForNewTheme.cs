/*
 * Sets the page up to add a new theme: edit mode off, the add-theme header and no delete button.
 * It does no asynchronous work and returns a task that has already completed.
 */
using System.Threading.Tasks;
using Veldafen.Views.Resources.Languages;
using Prism.Navigation;

namespace Veldafen.ViewModels.ThemeDetailsPage.Actions
{
    public class InitViewModelForNewTheme : IThemeDetailsPageAction
    {
        public Task Execute(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters)
        {
            themeDetailsPageViewModel.IsEditMode                = false;
            themeDetailsPageViewModel.HeaderLabel               = AppResources.ThemeDetailPage_AddThemeHeaderLabel_Text;
            themeDetailsPageViewModel.IsDeleteThemesButtonVisible = false;

            return Task.CompletedTask;
        }
    }
}
