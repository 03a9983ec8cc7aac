using System;
using SkiaSharp;
using Veldafen.Views.Effects;

namespace Veldafen.Models
{
    /// <summary>
    /// A touch on a canvas: its kind and the canvas point (null when none was recorded).
    /// </summary>
    public class ElementTouchedEventArgs : EventArgs
    {
        public TouchActionType TouchType { get; set; }
        public SKPoint? PointTouched { get; set; }
    }
}
