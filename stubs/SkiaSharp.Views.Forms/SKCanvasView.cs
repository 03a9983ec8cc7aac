// Stand-in for SkiaSharp.Views.Forms' SKCanvasView: a view whose InvalidateSurface draws on a real
// SkiaSharp surface of the view's size by raising PaintSurface.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>A view drawn by its PaintSurface handlers.</summary>
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Draws now: a new surface of the view's size (its laid-out size, else its requested size,
        /// at least 1x1 pixel) is handed to PaintSurface.
        /// </summary>
        public void InvalidateSurface()
        {
            var info = new SKImageInfo(PixelSize(Width, WidthRequest), PixelSize(Height, HeightRequest));
            using (var surface = SKSurface.Create(info))
            {
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        /// <summary>A view is drawn again when it gets a new size.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
            {
                InvalidateSurface();
            }
        }

        private static int PixelSize(double size, double request)
        {
            var pixels = size > 0 ? size : request;
            return Math.Max(1, (int)Math.Round(pixels));
        }
    }

    /// <summary>The surface to draw on and its size.</summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}
