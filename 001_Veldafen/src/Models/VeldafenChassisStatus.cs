/*
 * Tracks chassis load. A status holds ChassisObject entries and reports overload when any entry is
 * overloaded; each entry derives a percentage and its display text from current and maximum
 * current.
 */
using Veldafen.Views.Resources.Languages;
using System;
using System.Linq;

namespace Veldafen.Models
{
    public class VeldafenChassisStatus
    {
        private int _listSize;
        private ChassisObject[] _chassisList;

        /// <summary>
        /// Stored as given and not tied to ChassisList.Length.
        /// </summary>
        public int ListSize
        {
            get { return _listSize; }
            set { _listSize = value; }
        }

        public ChassisObject[] ChassisList
        {
            // A null list is replaced on read by one default entry, so this getter never returns
            // null.
            get { return _chassisList ?? (_chassisList = new[] { new ChassisObject() }); }
            set { _chassisList = value; }
        }

        public bool IsOverloaded { get => GetIsOverloaded(); }

        private bool GetIsOverloaded()
        {
            return ChassisList.Any(x => x.Overloaded);
        }


        public static VeldafenChassisStatus GetDefaultValues()
        {
            var defaultChassis = new VeldafenChassisStatus();
            defaultChassis.ListSize = 1;
            defaultChassis.ChassisList = new[] { new ChassisObject() };
            return defaultChassis;
        }
    }

    public class ChassisObject
    {
        public bool Overloaded { get; set; }
        public double Current { get; set; }
        public double MaxCurrent { get; set; }
        /// <summary>
        /// Current 3 with MaxCurrent 4 gives 75. A MaxCurrent of 0 gives 0 instead of dividing by
        /// zero.
        /// </summary>
        public double Load
        {
            get
            {
                if (MaxCurrent != 0)
                    return ((Current / MaxCurrent) * 100);
                return 0;
            }
        }

        public string LoadText
        {
            get
            {
                if (Overloaded)
                    return AppResources.ChassisStatusPage_ChassisOverloadedStatus_text;
                // Rounds up, so a load of 74.2 shows "75".
                return ((int)System.Math.Ceiling(Load)).ToString();
            }
        }
    }


}
