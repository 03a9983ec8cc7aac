/*
 * Builds the list of actions to run for the theme details view model, given its navigation
 * parameters.
 */
using System.Collections.Generic;

using Veldafen.ViewModels.ThemeDetailsPage.Actions;

using Prism.Navigation;

namespace Veldafen.ViewModels.ThemeDetailsPage.ActionFactory
{
    public interface IThemeDetailsActionFactory
    {
        List<IThemeDetailsPageAction> GetActions(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters);
    }
}
