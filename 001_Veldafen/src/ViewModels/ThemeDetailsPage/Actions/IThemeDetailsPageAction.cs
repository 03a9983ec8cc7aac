/*
 * Declares one async action that works on the theme details view model and its navigation
 * parameters.
 */
using System.Threading.Tasks;

using Prism.Navigation;

namespace Veldafen.ViewModels.ThemeDetailsPage.Actions
{
    public interface IThemeDetailsPageAction
    {
        Task Execute(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters);
    }
}
