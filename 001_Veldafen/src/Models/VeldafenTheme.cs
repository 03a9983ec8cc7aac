/*
 * Represents a numbered theme as a bindable object holding its groups, its on/off state and its
 * selection flags; the on/off flag is serialized under the JSON name OnOff. CloneFromTheme and
 * CloneThemeCollection build copies whose group lists hold the results of each group's
 * CloneFromGroup rather than the original group objects. UpdateFromTheme copies another theme's
 * values into this instance in the same way. TurnOn loads the theme's groups from all controllers
 * when none are present, then has the session illuminate the theme by its index.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Veldafen.Services;
using Veldafen.Services.Data;
using Prism.Mvvm;

namespace Veldafen.Models
{
    public class VeldafenTheme : BindableBase
    {
        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private int _themeIndex;
        public int ThemeIndex
        {
            get => _themeIndex;
            set => SetProperty(ref _themeIndex, value);
        }

        public string ThemeIndexLetter => Utilities.ConvertIndexToLetter(ThemeIndex);

        private bool _isThemeOn;
        [JsonProperty("OnOff")]
        public bool IsThemeOn
        {
            get => _isThemeOn;
            set => SetProperty(ref _isThemeOn, value);
        }

        private ObservableCollection<VeldafenGroup> _groupsInTheme;
        public ObservableCollection<VeldafenGroup> GroupsInTheme
        {
            get => _groupsInTheme;
            set => SetProperty(ref _groupsInTheme, value);
        }

        private bool _lastThemeTurnedOn;
        public bool LastThemeTurnedOn
        {
            get => _lastThemeTurnedOn;
            set => SetProperty(ref _lastThemeTurnedOn, value);
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public VeldafenTheme CloneFromTheme()
        {
            // Each assignment runs through SetProperty; the new theme's constructor has already
            // created an empty GroupsInTheme, which the loop below fills.
            VeldafenTheme newTheme = new VeldafenTheme
            {
                Name = Name,
                ThemeIndex = ThemeIndex,
                IsThemeOn = IsThemeOn,
                LastThemeTurnedOn = LastThemeTurnedOn,
                IsSelected = IsSelected
            };
            // A null source list leaves the copy with the empty collection from its constructor,
            // not with null.
            if (GroupsInTheme != null)
            {
                foreach (VeldafenGroup group in GroupsInTheme)
                {
                    newTheme.GroupsInTheme.Add(group.CloneFromGroup());
                }
            }
            return newTheme;
        }

        public VeldafenTheme()
        {
            GroupsInTheme = new ObservableCollection<VeldafenGroup>();
        }

        public override string ToString()
        {
            // GroupsInTheme has a public setter, so it can be null despite the constructor; in
            // that case the text shows "null" instead of a count.
            string groupCountString = GroupsInTheme == null ? "null" :
                                                              GroupsInTheme.Count.ToString();
            return
                string.Format("[VeldafenTheme: Name={0}, IsSelected={1}, ThemeIndex={2}, ThemeIndexLetter={3}, IsThemeOn={4},",
                              Name, IsSelected, ThemeIndex, ThemeIndexLetter, IsThemeOn) +
                string.Format(" GroupsInTheme.Count={0}, LastThemeTurnedOn={1}]",
                              groupCountString, LastThemeTurnedOn);
        }

        public static ObservableCollection<VeldafenTheme> CloneThemeCollection(ObservableCollection<VeldafenTheme> originalThemeList)
        {
            ObservableCollection<VeldafenTheme> newThemeList = new ObservableCollection<VeldafenTheme>();
            // A null originalThemeList throws when enumerated; an empty one gives an empty
            // collection.
            foreach (VeldafenTheme theme in originalThemeList)
            {
                VeldafenTheme newTheme = theme.CloneFromTheme();
                newThemeList.Add(newTheme);
            }
            return newThemeList;
        }

        /// <summary>
        /// Replaces the GroupsInTheme collection object instead of editing it, so views bound to
        /// the old collection see the new groups only through the PropertyChanged event; each
        /// setter raises a notification only when its value actually changes.
        /// </summary>
        public void UpdateFromTheme(VeldafenTheme themeToUpdateFrom)
        {
            IsThemeOn = themeToUpdateFrom.IsThemeOn;
            Name = themeToUpdateFrom.Name;
            LastThemeTurnedOn = themeToUpdateFrom.LastThemeTurnedOn;
            ThemeIndex = themeToUpdateFrom.ThemeIndex;
            IsSelected = themeToUpdateFrom.IsSelected;

            GroupsInTheme = VeldafenGroup.CloneGroupList(themeToUpdateFrom.GroupsInTheme);
        }

        public async Task TurnOn(ISessionData sessionData)
        {
            // Groups are fetched only when the list is null or empty, and the fetched collection
            // replaces the current one; an already filled list is kept as is.
            if (GroupsInTheme == null || GroupsInTheme.Count == 0)
            {
                GroupsInTheme = await sessionData.GetGroupsForThemeFromAllControllersAsync(ThemeIndex);
            }
            // Runs after any fetch has completed, and is passed only ThemeIndex, not the groups.
            await sessionData.IlluminateThemeOnAllControllers(ThemeIndex);
        }
    }
}
