/*
 * Prepares the page for copying an existing theme. It leaves edit mode off, sets a copy header,
 * clones the passed theme and then fills the letter picker.
 */
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Views.Resources.Languages;
using Prism.Navigation;

namespace Veldafen.ViewModels.ThemeDetailsPage.Actions
{
    public class InitViewModelForCopyTheme : IThemeDetailsPageAction
    {
        private readonly PopulateThemeLetterPicker _populateThemeLetterPicker;

        public InitViewModelForCopyTheme(PopulateThemeLetterPicker populateThemeLetterPicker)
        {
            _populateThemeLetterPicker = populateThemeLetterPicker;
        }

        public async Task Execute(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters)
        {
            // If "theme" is missing or not a VeldafenTheme, Theme becomes null instead of throwing.
            var defaultTheme = navParameters["theme"] as VeldafenTheme;

            themeDetailsPageViewModel.IsEditMode     = false;
            themeDetailsPageViewModel.HeaderLabel    = AppResources.Generic_CopyTheme_Text;
            themeDetailsPageViewModel.Theme          = defaultTheme?.CloneFromTheme();

            // Runs after Theme is set. When CurrentThemeLetter is null, as the factory leaves it,
            // no extra letter is put at the top of the picker.
            await _populateThemeLetterPicker.Execute(themeDetailsPageViewModel, navParameters);
        }
    }
}
