// Stand-in for SkiaSharp.Views.Forms' SKCanvasView: a view that paints into a SkiaSharp raster surface
// of its laid-out size when it gets a size and when InvalidateSurface() is called.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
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

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        bool painting;

        /// <summary>Paints now; a repaint asked for during the paint is not nested in it (a real view paints later).</summary>
        public void InvalidateSurface()
        {
            int width = (int)Math.Ceiling(Width);
            int height = (int)Math.Ceiling(Height);
            if (width <= 0 || height <= 0 || PaintSurface == null || painting)
                return;
            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (SKSurface surface = SKSurface.Create(info))
            {
                painting = true;
                try { PaintSurface(this, new SKPaintSurfaceEventArgs(surface, info)); }
                finally { painting = false; }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
