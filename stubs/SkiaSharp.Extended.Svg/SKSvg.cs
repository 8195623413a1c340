// Stand-in for SkiaSharp.Extended.Svg's SKSvg: loads an SVG document into an SKPicture with Svg.Skia.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        readonly global::Svg.Skia.SKSvg svg = new global::Svg.Skia.SKSvg();

        public SKPicture Picture => svg.Picture;

        public SKPicture Load(Stream stream)
        {
            return svg.Load(stream);
        }
    }
}
