// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanner: scans the phone's current camera frame, which the
// phone stand-in sets in CurrentFrame (an image file's bytes), with the served ZXing.Net.
using System.Threading.Tasks;
using SkiaSharp;
using ZXing.Common;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        /// <summary>The frame the phone's camera sees now; null when there is none.</summary>
        public static byte[] CurrentFrame { get; set; }

        /// <summary>The code in the current frame, or null when there is none (as when the user cancels).</summary>
        public Task<Result> Scan()
        {
            byte[] frame = CurrentFrame;
            using (SKBitmap decoded = frame == null ? null : SKBitmap.Decode(frame))
            {
                if (decoded == null)
                    return Task.FromResult<Result>(null);
                using (SKBitmap bitmap = decoded.Copy(SKColorType.Bgra8888))
                {
                    var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                    var reader = new BarcodeReaderGeneric { AutoRotate = true, Options = new DecodingOptions { TryHarder = true } };
                    return Task.FromResult(reader.Decode(source));
                }
            }
        }
    }
}
