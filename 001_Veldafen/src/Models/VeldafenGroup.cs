/*
 * Bindable model of one group (name, number, intensity and color choice) that raises change
 * notifications through Prism's SetProperty. Grp, Inten and Color are aliases that share backing
 * state with GroupNumber, Intensity and ColorId. Changes to Name or the number also notify
 * DisplayName, and every set of the color id notifies IsColorGroup. A group counts as a color
 * group when its color id is non-blank and not "0", and the fixture methods switch it into and out
 * of that state. Cloning, copying and comparison cover the same six fields and leave IsHighlighted
 * out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Veldafen.Views.Resources.Languages;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace Veldafen.Models
{
    public class VeldafenGroup : BindableBase
    {
        string _name;
        public string Name
        {
            get { return _name; }
            // SetProperty returns true only when the value actually changed, so DisplayName is
            // notified only then.
            set { if (SetProperty(ref _name, value)) RaisePropertyChanged(nameof(DisplayName)); }
        }

        public string DisplayName
        {
            get
            {
                // With GroupNumber "3" and a blank Name this gives "3: " followed by the localized
                // unnamed text. A null GroupNumber leaves only ": " before the name.
                var name = string.IsNullOrWhiteSpace(Name) ? AppResources.Unnamed_Text : Name;
                return GroupNumber + ": " + name;
            }
        }

        string _groupNumber;

        public string GroupNumber
        {
            get { return _groupNumber; }
            set { if (SetProperty(ref _groupNumber, value)) RaisePropertyChanged(nameof(DisplayName)); }
        }

        public int GroupNumberInt
        {
            get
            {
                int result;
                // A null or non-numeric number parses to 0, which cannot be told apart from "0".
                int.TryParse(GroupNumber, out result);
                return result;
            }
        }

        /// <summary>
        /// Shares _groupNumber with GroupNumber, but SetProperty notifies under the calling
        /// member's name. A change made here is therefore announced as Grp and DisplayName, not as
        /// GroupNumber.
        /// </summary>
        public string Grp
        {
            get { return _groupNumber; }
            set { if (SetProperty(ref _groupNumber, value)) RaisePropertyChanged(nameof(DisplayName)); }
        }

        int _intensity;

        public int Intensity
        {
            get { return _intensity; }
            set { SetProperty(ref _intensity, value); }
        }

        public int Inten
        {
            get { return Intensity; }
            set { Intensity = value; }
        }

        string _colorId;

        public int ColorIdInt
        {
            get
            {
                int result;
                int.TryParse(ColorId, out result);
                return result;
            }
        }

        /// <summary>
        /// Newtonsoft reads and writes this property under the JSON name "Colr". IsColorGroup is
        /// notified on every set, whether or not the value changed.
        /// </summary>
        [JsonProperty("Colr")]
        public string ColorId
        {
            get { return _colorId; }
            set
            {
                SetProperty(ref _colorId, value);
                RaisePropertyChanged(nameof(IsColorGroup));
            }
        }

        public string Color
        {
            get { return _colorId; }
            // Goes through ColorId so that IsColorGroup is still notified.
            set { ColorId = value; }
        }

        VeldafenColor _groupColor;
        public VeldafenColor GroupColor
        {
            get { return _groupColor; }
            set { SetProperty(ref _groupColor, value); }
        }

        bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        bool _isHighlighted;

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set { SetProperty(ref _isHighlighted, value); }
        }

        public bool IsColorGroup => !string.IsNullOrWhiteSpace(ColorId) && !string.Equals("0", ColorId, StringComparison.OrdinalIgnoreCase);

        #region Class Methods
        public override string ToString()
        {
            return $"[{nameof(VeldafenGroup)}: Name={this.Name}, GroupNumber={this.GroupNumber}, Intensity={this.Intensity}, ColorId={this.ColorId}, IsColorGroup={this.IsColorGroup}, IsSelected={this.IsSelected}]";
        }
        /// <summary>
        /// The color must not be null. Its id is copied, and the same instance is kept rather than
        /// a clone.
        /// </summary>
        public void SetColorFixture(VeldafenColor color)
        {
            this.ColorId = color.ColorId;
            this.GroupColor = color;
        }

        public void SetToNoColorFixture()
        {
            this.ColorId = "0";
            this.GroupColor = null;
        }

        /// <summary>
        /// When the group is already a color group, the passed color is ignored and the group
        /// reverts to "0".
        /// </summary>
        public void ToggleAsColorFixture(VeldafenColor color)
        {
            if (IsColorGroup)
            {
                SetToNoColorFixture();
            }
            else
            {
                SetColorFixture(color);
            }
        }

        public VeldafenGroup CloneFromGroup()
        {
            return CloneGroup(this);
        }

        /// <summary>
        /// Copies six fields through their setters, so each one raises its own notifications.
        /// GroupColor is shared by reference here, whereas CloneGroup makes a copy. IsHighlighted
        /// is left unchanged.
        /// </summary>
        public void UpdateFromGroup(VeldafenGroup groupToUpdateFrom)
        {
            ColorId = groupToUpdateFrom.ColorId;
            Name = groupToUpdateFrom.Name;
            GroupNumber = groupToUpdateFrom.GroupNumber;
            GroupColor = groupToUpdateFrom.GroupColor;
            Intensity = groupToUpdateFrom.Intensity;
            IsSelected = groupToUpdateFrom.IsSelected;

        }

        /// <summary>
        /// Both arguments must not be null. Colors are compared with VeldafenColor.AreEqual, and
        /// IsHighlighted is not compared.
        /// </summary>
        public static bool AreEqual(VeldafenGroup groupOne, VeldafenGroup groupTwo)
        {
            return string.Equals(groupOne.Name, groupTwo.Name) &&
                string.Equals(groupOne.GroupNumber, groupTwo.GroupNumber) &&
                groupOne.Intensity == groupTwo.Intensity &&
                string.Equals(groupOne.ColorId, groupTwo.ColorId) &&
                VeldafenColor.AreEqual(groupOne.GroupColor, groupTwo.GroupColor) &&
                groupOne.IsSelected == groupTwo.IsSelected;
        }

        public static ObservableCollection<VeldafenGroup> CloneGroupList(IEnumerable<VeldafenGroup> groupsToBeCloned)
        {
            var clonedGroups = new ObservableCollection<VeldafenGroup>();
            foreach (var group in groupsToBeCloned)
            {
                var newGroup = CloneGroup(group);
                clonedGroups.Add(newGroup);
            }
            return clonedGroups;
        }

        /// <summary>
        /// A null GroupColor stays null; otherwise the clone gets its own copy from CloneFromColor.
        /// </summary>
        static VeldafenGroup CloneGroup(VeldafenGroup group)
        {
            var newGroup = new VeldafenGroup
            {
                ColorId = group.ColorId,
                GroupColor = group.GroupColor?.CloneFromColor(),
                GroupNumber = group.GroupNumber,
                Intensity = group.Intensity,
                Name = group.Name,
                IsSelected = group.IsSelected
            };
            return newGroup;
        }
        #endregion
    }
}
