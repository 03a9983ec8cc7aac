// Stand-in for SkiaSharp.Views.Forms' Extensions: conversions between Xamarin.Forms and SkiaSharp types.
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public static class Extensions
    {
        public static SKPoint ToSKPoint(this Point point)
        {
            return new SKPoint((float)point.X, (float)point.Y);
        }

        public static Color ToFormsColor(this SKColor color)
        {
            return new Color(color.Red / 255.0, color.Green / 255.0, color.Blue / 255.0, color.Alpha / 255.0);
        }
    }
}
