using SkiaSharp;

namespace Veldafen.Models
{
    /// <summary>
    /// Veldafen spectrum building block used to create the SpectrumView within the ColorPage.
    /// </summary>
    public struct VeldafenSpectrumBuildingBlock
    {
        /// <summary>
        /// A struct: editing a copy read from a list leaves the stored block unchanged.
        /// </summary>
        public VeldafenColor Color { get; set; }

        public SKColor SkiaColor { get; set; }

        public SKRect ColorRect { get; set; }
    }
}
