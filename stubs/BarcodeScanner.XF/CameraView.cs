// Stand-in for BarcodeScanner.XF (GoogleVisionBarCodeScanner): the camera view, its detection results and
// the scanning and torch switches. Camera.Capture is the phone stand-in's camera handing over a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace GoogleVisionBarCodeScanner
{
    public class BarcodeResult
    {
        public string DisplayValue { get; set; }
        public int TopLeftX { get; set; }
        public int TopLeftY { get; set; }
        public int TopRightX { get; set; }
        public int TopRightY { get; set; }
        public int BottomLeftX { get; set; }
        public int BottomLeftY { get; set; }
        public int BottomRightX { get; set; }
        public int BottomRightY { get; set; }
        /// <summary>Size of the camera frame the corners are measured in.</summary>
        public int ActualPreviewWidth { get; set; }
        public int ActualPreviewHeight { get; set; }
        public bool ClosestToCenter { get; set; }
    }

    public class OnDetectedEventArg : EventArgs
    {
        public List<BarcodeResult> BarcodeResults { get; set; }
    }

    public static class Methods
    {
        static bool torchOn;

        internal static bool IsScanning { get; private set; }

        public static bool IsTorchOn()
        {
            return torchOn;
        }

        /// <summary>
        /// This stub only flips a flag that IsTorchOn reports, whereas the library switches the
        /// device's torch.
        /// </summary>
        public static void ToggleFlashlight()
        {
            torchOn = !torchOn;
        }

        /// <summary>A detection pauses scanning until this turns it on again.</summary>
        public static void SetIsScanning(bool isScanning)
        {
            IsScanning = isScanning;
        }
    }

    public class CameraView : View
    {
        static readonly List<WeakReference<CameraView>> views = new List<WeakReference<CameraView>>();
        bool autoStartScanning = true;

        public CameraView()
        {
            views.Add(new WeakReference<CameraView>(this));
            Methods.SetIsScanning(true);
        }

        public event EventHandler<OnDetectedEventArg> OnDetected;

        /// <summary>
        /// This stub never reads this flag, so no detection vibrates; the library vibrates on a
        /// detection while it is true.
        /// </summary>
        public bool VibrationOnDetected { get; set; } = true;

        public bool AutoStartScanning
        {
            get { return autoStartScanning; }
            set { autoStartScanning = value; Methods.SetIsScanning(value); }
        }

        public int VideoOutputDisplayWidth { get; set; }

        public int VideoOutputDisplayHeight { get; set; }

        /// <summary>The views that are on screen: their parents lead up to the application.</summary>
        internal static List<CameraView> Shown()
        {
            views.RemoveAll(x => !x.TryGetTarget(out _));
            var shown = new List<CameraView>();
            foreach (var reference in views.ToList())
            {
                if (!reference.TryGetTarget(out CameraView view))
                    continue;
                Element element = view;
                while (element.Parent != null)
                    element = element.Parent;
                if (element is Application)
                    shown.Add(view);
            }
            return shown;
        }

        internal void Detected(List<BarcodeResult> results)
        {
            OnDetected?.Invoke(this, new OnDetectedEventArg { BarcodeResults = results });
        }
    }

    /// <summary>The phone's camera: the phone stand-in hands each frame (an image file's bytes) to Capture.</summary>
    public static class Camera
    {
        public static void Capture(byte[] imageFile)
        {
            if (!Methods.IsScanning)
                return;
            List<BarcodeResult> results = Decode(imageFile);
            if (results.Count == 0)
                return;
            // As the scanner does, a detection pauses scanning; the app turns it on again.
            Methods.SetIsScanning(false);
            foreach (CameraView view in CameraView.Shown())
                view.Detected(results);
        }

        static List<BarcodeResult> Decode(byte[] imageFile)
        {
            using (SKBitmap decoded = SKBitmap.Decode(imageFile))
            {
                if (decoded == null)
                    return new List<BarcodeResult>();
                using (SKBitmap bitmap = decoded.Copy(SKColorType.Bgra8888))
                {
                    int width = bitmap.Width, height = bitmap.Height;
                    var source = new RGBLuminanceSource(bitmap.Bytes, width, height, RGBLuminanceSource.BitmapFormat.BGRA32);
                    var reader = new BarcodeReaderGeneric { AutoRotate = true, Options = new DecodingOptions { TryHarder = true } };
                    var results = (reader.DecodeMultiple(source) ?? new Result[0]).Select(x => ToBarcodeResult(x, width, height)).ToList();
                    BarcodeResult closest = results.OrderBy(x => Distance(x, width, height)).FirstOrDefault();
                    if (closest != null)
                        closest.ClosestToCenter = true;
                    return results;
                }
            }
        }

        static BarcodeResult ToBarcodeResult(Result result, int width, int height)
        {
            ResultPoint[] points = result.ResultPoints ?? new ResultPoint[0];
            int left = points.Length > 0 ? (int)points.Min(p => p.X) : 0;
            int right = points.Length > 0 ? (int)Math.Ceiling(points.Max(p => p.X)) : width;
            int top = points.Length > 0 ? (int)points.Min(p => p.Y) : 0;
            int bottom = points.Length > 0 ? (int)Math.Ceiling(points.Max(p => p.Y)) : height;
            return new BarcodeResult
            {
                DisplayValue = result.Text,
                TopLeftX = left, TopLeftY = top,
                TopRightX = right, TopRightY = top,
                BottomLeftX = left, BottomLeftY = bottom,
                BottomRightX = right, BottomRightY = bottom,
                ActualPreviewWidth = width,
                ActualPreviewHeight = height
            };
        }

        static double Distance(BarcodeResult result, int width, int height)
        {
            double x = (result.TopLeftX + result.BottomRightX) / 2.0 - width / 2.0;
            double y = (result.TopLeftY + result.BottomRightY) / 2.0 - height / 2.0;
            return x * x + y * y;
        }
    }
}
