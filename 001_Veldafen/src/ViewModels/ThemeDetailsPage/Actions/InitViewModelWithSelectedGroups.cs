/*
 * Adds groups chosen on another page to the theme being edited, and can first set the page up as a
 * new theme. The flag and the groups are fixed at construction, so the parameters given to Execute
 * are only passed on to the new-theme initialiser.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldafen.Models;
using Prism.Navigation;

namespace Veldafen.ViewModels.ThemeDetailsPage.Actions
{
    public class InitViewModelWithSelectedGroups : IThemeDetailsPageAction
    {
        private readonly bool                            _isNewThemeFromGroupsPage;
        private readonly ObservableCollection<VeldafenGroup> _groupsToAdd;
        private readonly InitViewModelForNewTheme       _initViewModelForNewTheme;

        public InitViewModelWithSelectedGroups(bool isNewThemeFromGroupsPage, ObservableCollection<VeldafenGroup> groupsToAdd, InitViewModelForNewTheme initViewModelForNewTheme)
        {
            _isNewThemeFromGroupsPage       = isNewThemeFromGroupsPage;
            _groupsToAdd                    = groupsToAdd;
            _initViewModelForNewTheme       = initViewModelForNewTheme;
        }

        public async Task Execute(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters)
        {
            // Runs before the delayed group update, so the header and mode are set without waiting
            // for the delay.
            if(_isNewThemeFromGroupsPage)
            {
                await _initViewModelForNewTheme.Execute(themeDetailsPageViewModel, navParameters);
            }

            // With a null collection, neither the delay nor the group update happens.
            if(_groupsToAdd != null)
            {
                //This delay prevents the ui from stuttering when redirecting to this page.
                await Task.Delay(750);

                themeDetailsPageViewModel.UpdateGroupsInTheme(_groupsToAdd, null);
            }
        }
    }
}
