using System;
using Xamarin.Forms;

namespace Veldafen.Views.Effects
{
    /// <summary>
    /// One touch reported by TouchEffect: its stage and where it is, in the element's units.
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }

        public bool IsInContact { get; }
    }
}
