/*
 * Hosts a Google Vision camera view, paints SkiaSharp highlights over the codes it detects, and
 * raises ScanCompleted with the text of the code nearest the middle once a capture has been
 * requested. Each detection stops the clear timer and replaces ResultsList. On Android, Draw then
 * repaints BarcodeOverlay and starts a 500 ms one-shot timer that clears the lists and repaints.
 * That paint turns each result into a preview-space rectangle, maps it to canvas pixels and picks
 * the one nearest the middle as SelectedIndex. On other platforms SelectedIndex comes from the
 * results' ClosestToCenter flag instead. StartScan arms a single capture, which the next detection
 * with a valid SelectedIndex consumes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GoogleVisionBarCodeScanner;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Xamarin.Essentials;
using System.Text;
using FendaVik;
using Xamarin.Forms.PlatformConfiguration;
using Point = Xamarin.Forms.Point;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodeScanner : ContentView
    {
        /// <summary>
        /// Set true by StartScan and false by StopScan; it does not affect detection or painting
        /// here.
        /// </summary>
        public bool IsScanning;
        bool _qr;
        bool _barcode;
        bool _crosshair;
        bool _aimed;
# region application constants
         /// <summary>
         /// Showing the QR square also sizes it to 35% of the root page's width, so a 400-unit-wide
         /// page gives a 140 by 140 square; the size is taken when the flag changes, not on later
         /// resizes.
         /// </summary>
         public bool QR
         {
            get => _qr;
            set
            {
                if (_qr != value)
                {
                    _qr = value;
                    ScannerSquare.IsVisible = _qr;
                    ScannerSquare.HeightRequest = ScannerSquare.WidthRequest = rootPage.Width * 0.35;
                }
            }
        }
         /// <summary>
         /// Only the width of the barcode rectangle is sized here, to 40% of the root page width,
         /// so a 400-unit page gives 160; its height comes from the layout.
         /// </summary>
         public bool Barcode
        {
            get => _barcode;
            set
            {
                if (_barcode != value)
                {
                    _barcode = value;
                    ScannerRect.IsVisible = _barcode;
                    ScannerRect.WidthRequest = rootPage.Width * 0.4;
                }
            }
        }
         /// <summary>
         /// The crosshair is kept square at 20% of the root page width, for example 80 on a
         /// 400-unit page.
         /// </summary>
         public bool Crosshair
        {
            get => _crosshair;
            set
            {
                if (_crosshair != value)
                {
                    _crosshair = value;
                    CrosshairOverlay.IsVisible = _crosshair;
                    CrosshairOverlay.HeightRequest = CrosshairOverlay.WidthRequest = rootPage.Width * 0.2;
                }
            }
        }
         /// <summary>
         /// Only toggles the scan line's visibility; nothing is resized.
         /// </summary>
         public bool AimedScan
        {
            get => _aimed;
            set
            {
                if (_aimed != value)
                {
                    _aimed = value;
                    ScannerLine.IsVisible = _aimed;
                }
            }
        }
        int _videoDisplayWidth;

        public int VideoDisplayWidth
        {
            get => _videoDisplayWidth;
            set
            {
                // Compared with the camera view's own size, since the paint handler overwrites
                // the backing field (not this property) with the real preview size.
                if (ScannerView.VideoOutputDisplayWidth != value)
                {
                    _videoDisplayWidth = value;
                    // Pushed straight to the camera view.
                    ScannerView.VideoOutputDisplayWidth = _videoDisplayWidth;
                }
            }
        }
        int _videoDisplayHeight;
        public int VideoDisplayHeight
        {
            get => _videoDisplayHeight;
            set
            {
                if (ScannerView.VideoOutputDisplayHeight != value)
                {
                    _videoDisplayHeight = value;
                    ScannerView.VideoOutputDisplayHeight = _videoDisplayHeight;
                }
            }
        }
        bool _highlightAllCodes = false;
        /// <summary>
        /// Read only by the overlay paint handler, so a change shows on the next repaint and
        /// nothing is invalidated here.
        /// </summary>
        public bool HighlightAllCodes
        {
            get => _highlightAllCodes;
            set
            {
                if (_highlightAllCodes != value)
                {
                    _highlightAllCodes = value;
                }
            }
        }

# endregion

        /// <summary>
        /// Each bindable property's change callback forwards the new value to the matching CLR
        /// property, whose setter updates the view; the null check only guards the unboxing cast.
        /// </summary>
        public static BindableProperty QRProperty = BindableProperty.Create("QR", typeof(bool), typeof(View), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (newValue == null)
                return;
            ((CodeScanner)bindable).QR = (bool)newValue;
        });
        public static BindableProperty BarcodeProperty = BindableProperty.Create("Barcode", typeof(bool), typeof(View), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (newValue == null)
                return;
            ((CodeScanner)bindable).Barcode = (bool)newValue;
        });
        public static BindableProperty CrosshairProperty = BindableProperty.Create("Crosshair", typeof(bool), typeof(View), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (newValue == null)
                return;
            ((CodeScanner)bindable).Crosshair = (bool)newValue;
        });
        public static BindableProperty AimedScanProperty = BindableProperty.Create("AimedScan", typeof(bool), typeof(View), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (newValue == null)
                return;
            ((CodeScanner)bindable).AimedScan = (bool)newValue;
        });
        public static BindableProperty VideoDisplayWidthProperty = BindableProperty.Create("VideoDisplayWidth", typeof(int), typeof(View), 800, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (newValue == null)
                return;
            ((CodeScanner)bindable).VideoDisplayWidth = (int)newValue;
        });
        public static BindableProperty VideoDisplayHeightProperty = BindableProperty.Create("VideoDisplayHeight", typeof(int), typeof(View), 768, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (newValue == null)
                return;
            ((CodeScanner)bindable).VideoDisplayHeight = (int)newValue;
        });
        public static BindableProperty HighlightAllCodesProperty = BindableProperty.Create("HighlightAllCodes", typeof(bool), typeof(View), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (newValue == null)
                return;
            ((CodeScanner)bindable).HighlightAllCodes = (bool)newValue;
        });

        /// <summary>
        /// Raised at most once per StartScan, carrying the DisplayValue of the result at
        /// SelectedIndex.
        /// </summary>
        public event EventHandler<ScanCompletedEventArgs> ScanCompleted;

        /// <summary>
        /// One-shot 500 ms timer that empties the results so highlights vanish once detections stop
        /// arriving.
        /// </summary>
        System.Timers.Timer clearTimer;

        /// <summary>
        /// Source ranges hold the camera preview size in pixels and target ranges the overlay
        /// canvas size; both are refreshed on every Android paint before ScaleValue maps one to the
        /// other.
        /// </summary>
        float targetXRangeMin;
        float targetXRangeMax;
        float targetYRangeMin;
        float targetYRangeMax;
        float sourceXRangeMin;
        float sourceXRangeMax;
        float sourceYRangeMin;
        float sourceYRangeMax;

        /// <summary>
        /// Square screens, with width equal to height, count as landscape.
        /// </summary>
        private bool IsPortrait()
        {
            var displayWidth = Device.Info.ScaledScreenSize.Width;
            var displayHeight = Device.Info.ScaledScreenSize.Height;
            if (displayWidth < displayHeight)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Field initializers run before the constructor, so the main page must already exist, and
        /// its first navigation page must be a NavigationScreen, or creating this view throws.
        /// </summary>
        NavigationScreen rootPage = (NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];
        /// <summary>
        /// After an Android paint, Rectangles and ScaledRectangles share indexes with this list,
        /// one entry per result.
        /// </summary>
        public List<BarcodeResult> ResultsList = new List<BarcodeResult>(); //a list of the barcode results
        public List<SKRect> Rectangles = new List<SKRect>(); //a list of the rectangles built from the code location data
        public List<SKRect> ScaledRectangles = new List<SKRect>(); //a list of the rectangles built from the code location data that is scaled to display correctly
        public List<string> Strings = new List<string>(); //a list of strings (the display values for the codes)
        /// <summary>
        /// A value of -1 means no code is selected; the Android paint resets it to -1 and sets it
        /// again only when there are results.
        /// </summary>
        public int SelectedIndex = -1; //the code closest to the middle of the screen and this is the index
        /// <summary>
        /// Both highlight paints use alpha 110 of 255, so the code beneath stays visible through
        /// the fill.
        /// </summary>
        SKPaint greenPaint = new SKPaint //the paint used for the rectangle around the selected code
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsl(115, 100, 50, 110) //a transparent green
        };
        SKPaint redPaint = new SKPaint //the paint used for other codes
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsl(0, 100, 50, 110) //a transparent red
        };
        SKPaint linePaint = new SKPaint //paint for debug lines
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsl(0, 100, 50, 110),
            StrokeWidth = 3
    };
        SKPaint textPaint = new SKPaint //paint for debug text rendering
        {
            Style = SKPaintStyle.Fill,
            TextSize = 48,
        };
        SKPaint scaledPaint = new SKPaint //paint for debug markers of the scaled rectangle
        {
            Style = SKPaintStyle.Fill,
            Color = SKColor.FromHsl(0, 100, 50, 255)
        };

        public CodeScanner()
        {
            InitializeComponent();
            // The timer is enabled on creation, so it fires once about 500 ms after construction
            // and clears lists that are still empty.
            CreateTimer();
        }

        private void CreateTimer()
        {
            clearTimer = new System.Timers.Timer(500);
            clearTimer.Elapsed += ClearTimer_Elapsed;
            clearTimer.AutoReset = false;
            clearTimer.Enabled = true;
        }
        /// <summary>
        /// Runs on a timer thread, so the clear and the repaint are handed to the UI thread, where
        /// the paint and detection handlers use the lists. The timer is not restarted here; the
        /// next detection starts it again.
        /// </summary>
        private void ClearTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Clear();
                BarcodeOverlay.InvalidateSurface();
            });
        }

        /// <summary>
        /// Strings is cleared with the others but nothing shown here fills it.
        /// </summary>
        public void Clear()
        {
            Strings.Clear();
            Rectangles.Clear();
            ScaledRectangles.Clear();
            ResultsList.Clear();
        }

        /// <summary>
        /// Cleared in OnDetected before the event is raised, so one StartScan yields at most one
        /// ScanCompleted.
        /// </summary>
        bool CaptureNow; // set to true when you press the scan button, then to false after capture occurs
        public bool IsTorchOn => Methods.IsTorchOn();
        
        public void StartScan()
        {
            CaptureNow = true;
            IsScanning = true;
        }
        public void StopScan()
        {
            CaptureNow = false;
            IsScanning = false;
        }
        public void ToggleTorch()
        {
            Methods.ToggleFlashlight();
        }

        /// <summary>
        /// Draws only on Android; elsewhere the canvas is left untouched and selection comes from
        /// the detection handler.
        /// </summary>
        private void BarcodeOverlay_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            if (Device.RuntimePlatform == "Android")
            {
                SKCanvas canvas = e.Surface.Canvas;

                // The canvas and rectangle lists are reset before the empty-result return, so
                // after the clear timer fires the overlay is blank and nothing is selected.
                SelectedIndex = -1;
                canvas.Clear();
                // The rectangles are rebuilt from ResultsList on every paint.
                Rectangles.Clear();
                ScaledRectangles.Clear();
                var firstResult = ResultsList.FirstOrDefault();
                if (firstResult == null)
                    return;

                // In portrait the preview's width runs along the display's vertical axis, so a
                // 1280 by 720 preview becomes a 720-wide, 1280-tall source range.
                if (IsPortrait())
                {
                    _videoDisplayHeight = firstResult.ActualPreviewWidth;
                    _videoDisplayWidth = firstResult.ActualPreviewHeight;
                }
                else
                {
                    _videoDisplayHeight = firstResult.ActualPreviewHeight;
                    _videoDisplayWidth = firstResult.ActualPreviewWidth;
                }


                sourceXRangeMin = 0;
                sourceXRangeMax = _videoDisplayWidth;
                sourceYRangeMin = 0;
                sourceYRangeMax = _videoDisplayHeight;

                targetXRangeMin = 0;
                targetXRangeMax = e.Info.Width;
                targetYRangeMin = 0;
                targetYRangeMax = e.Info.Height;

                

                // Integer division, so a 1081-pixel-wide canvas gives a middle X of 540.
                Point middle = new Point(e.Info.Width / 2, e.Info.Height / 2); //middle of the screen
                int closestIndex = -1; //the current result index
                double closestDistance = Double.MaxValue; //distance of the current result to the middle
                for (int i = 0; i < ResultsList.Count; i++) //loop through all the codes under the canvas
                {
                    BarcodeResult result = ResultsList[i];

                    //get the width and length of the rectangle
                    int width = result.TopRightX - result.TopLeftX;
                    // The rectangle is axis-aligned and built from the top-left corner, the
                    // top-right X and the bottom-left Y; for TL (100,200), TR X 300 and BL Y 260
                    // it is 100,200 with size 200 by 60. The bottom-right corner is not used.
                    int length = result.BottomLeftY - result.TopLeftY;
                    //get the left/top of the rectangle
                    float left = Convert.ToSingle(result.TopLeftX);
                    float top = Convert.ToSingle(result.TopLeftY);
                    // using the datapoints
                    SKRect sKRect = SKRect.Create(left, top, width, length);
                    //add the rect to our list
                    Rectangles.Add(sKRect);

                    // SKRect is a struct, so ScaleRect works on a copy and the unscaled rectangle
                    // stored in Rectangles stays unchanged.
                    SKRect scaledRect = ScaleRect(sKRect);

                    //add the new scaled rect to the list
                    ScaledRectangles.Add(scaledRect);

                    //find closest to center
                    Point pointTemp = new Point(scaledRect.MidX, scaledRect.MidY);
                    //find the distance
                    double distance = pointTemp.Distance(middle);
                    //if the current result has a smaller distance, make it the current result
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestIndex = i;
                    }
                    //if this is the last result, draw on the canvas
                    if (i == (ResultsList.Count - 1))
                    {
                        //highlight only the closest to center
                        if (!_highlightAllCodes)
                        {
                            //get the rect version of the result closest to the center
                            SKRect selectedRect = ScaledRectangles[closestIndex];
                            //draw the rect using the transparent green paint
                            canvas.DrawRect(selectedRect, greenPaint);
                            //let's us know what the selected index is
                            SelectedIndex = closestIndex;
                        }
                        else //highlight all results - closest to the middle is highlighted in Green - otherwise it's red
                        {
                            // Goes through all scaled rectangles: green for the one nearest the
                            // middle, which also becomes SelectedIndex, and red for every other.
                            for (int u = 0; u < ScaledRectangles.Count; u++)
                            {
                                var originalRect = Rectangles[u];
                                var scaledRect2 = ScaledRectangles[u];

                                if (u == closestIndex)
                                {
                                    canvas.DrawRect(scaledRect2, greenPaint);
                                    SelectedIndex = u;
                                }
                                else
                                {
                                    if (_highlightAllCodes)
                                        canvas.DrawRect(scaledRect2, redPaint);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Marks the four raw corners of one result in preview coordinates with circles of radius
        /// 5, 10, 15 and 20, which tells the corners apart. It then marks the corners of the last
        /// scaled rectangle the same way and writes text rows 48 pixels apart to match the text
        /// size. It throws if resultIndex is out of range or ScaledRectangles is empty.
        /// </summary>
        public void DrawDebugInfo(SKCanvas canvas, int resultIndex)
        {
            BarcodeResult result = ResultsList[resultIndex];
            StringBuilder sb = new StringBuilder();
            sb.Append("TOP=");
            sb.Append("TLX: " + result.TopLeftX.ToString());
            sb.Append(" ");
            sb.Append("TLY: " + result.TopLeftY.ToString());
            sb.Append(" ");
            canvas.DrawCircle(result.TopLeftX, result.TopLeftY, 5, textPaint);
            sb.Append("TRX: " + result.TopRightX.ToString());
            sb.Append(" ");
            sb.Append("TRY: " + result.TopRightY.ToString());
            sb.Append(" ");
            canvas.DrawCircle(result.TopRightX, result.TopRightY, 10, textPaint);

            StringBuilder sb2 = new StringBuilder();
            sb2.Append("BOTTOM=");
            sb2.Append("BLX: " + result.BottomLeftX.ToString());
            sb2.Append(" ");
            sb2.Append("BLY: " + result.BottomLeftY.ToString());
            sb2.Append(" ");
            canvas.DrawCircle(result.BottomLeftX, result.BottomLeftY, 15, textPaint);
            sb2.Append("BRX: " + result.BottomRightX.ToString());
            sb2.Append(" ");
            sb2.Append("BRY: " + result.BottomRightY.ToString());
            sb2.Append(" ");
            canvas.DrawCircle(result.BottomRightX, result.BottomRightY, 20, textPaint);

            int width = result.TopRightX - result.TopLeftX;
            int length = result.BottomLeftY - result.TopLeftY;

            float left = Convert.ToSingle(result.TopLeftX);
            float top = Convert.ToSingle(result.TopLeftY);
            SKRect.Create(left, top, width, length);
            // This takes the last scaled rectangle, not the one at resultIndex.
            SKRect scaled = ScaledRectangles.Last();
            StringBuilder sb3 = new StringBuilder();
            sb3.Append("TOP=");
            sb3.Append("T: " + scaled.Top.ToString());
            sb3.Append(" ");
            sb3.Append("L: " + scaled.Left.ToString());
            sb3.Append(" ");
            sb3.Append("B: " + scaled.Bottom.ToString());
            sb3.Append(" ");
            sb3.Append("R: " + scaled.Right.ToString());
            sb3.Append(" ");
            canvas.DrawCircle(scaled.Left, scaled.Top, 5, scaledPaint);
            canvas.DrawCircle(scaled.Right, scaled.Top, 10, scaledPaint);
            canvas.DrawCircle(scaled.Left, scaled.Bottom, 15, scaledPaint);
            canvas.DrawCircle(scaled.Right, scaled.Bottom, 20, scaledPaint);

            canvas.DrawText(sb.ToString(), 10, 48, textPaint);
            canvas.DrawText(sb2.ToString(), 10, 96, textPaint);
            canvas.DrawText(sb3.ToString(), 10, 144, textPaint);
            canvas.DrawText("DeviceHeight: " + DeviceDisplay.MainDisplayInfo.Height.ToString(), 10, 192, textPaint);
            canvas.DrawText("DeviceWidth: " + DeviceDisplay.MainDisplayInfo.Width.ToString(), 10, 240, textPaint);
            // Draws labelled ticks every 100 pixels down the canvas at X 1000, from 0 to 2900, as
            // a vertical ruler.
            for (int i = 0; i < 3000; i += 100)
            {
                canvas.DrawText("----" + i.ToString(), 1000, i, textPaint);
            }
        }

        /// <summary>
        /// Left and right are mapped on the X range, top and bottom on the Y range; the source and
        /// target ranges must be set first, as the Android paint does.
        /// </summary>
        public SKRect ScaleRect(SKRect rect)
        {
            rect.Left = ScaleValue(rect.Left, false);
            rect.Top = ScaleValue(rect.Top, true);
            rect.Right = ScaleValue(rect.Right, false);
            rect.Bottom = ScaleValue(rect.Bottom, true);
            return rect;
        }

        /// <summary>
        /// A linear map from the source range to the target range: with a 720-wide source and a
        /// 1080-wide canvas, X 100 becomes 0 + 100 * 1080 / 720 = 150. In float arithmetic a
        /// zero-width source range gives infinite or NaN values instead of an exception.
        /// </summary>
        public float ScaleValue(float valueToScale, bool isY)
        {
            float newValue = valueToScale;

            if (isY)
            {
                newValue = (
                    ((valueToScale - sourceYRangeMin) * (targetYRangeMax - targetYRangeMin))
                    / (
                        sourceYRangeMax - sourceYRangeMin
                    )
                    + targetYRangeMin
                    );
            }
            else
            {
                newValue = targetXRangeMin
                    + (valueToScale - sourceXRangeMin) * (targetXRangeMax - targetXRangeMin)
                    / (sourceXRangeMax - sourceXRangeMin);
            }
            return newValue;
        }

        /// <summary>
        /// Starting the timer after the repaint means the highlights clear 500 ms after the latest
        /// detection unless another detection stops the timer first.
        /// </summary>
        public void Draw()
        {
            BarcodeOverlay.InvalidateSurface();
            clearTimer.Start();
        }

        /// <summary>
        /// Stopping the timer first keeps a pending clear from wiping the results that are about to
        /// be stored.
        /// </summary>
        void ScannerView_OnDetected(object sender, GoogleVisionBarCodeScanner.OnDetectedEventArg e)
        {
            clearTimer.Stop();
            Clear();
            // The list is replaced rather than filled, so earlier results never mix with this
            // detection's results.
            ResultsList = e.BarcodeResults.ToList();

            if (Device.RuntimePlatform == "Android")
            {
                Draw();
            }
            else
            {
                // If several results carry the flag the last one wins. If none does, SelectedIndex
                // keeps whatever value it already had.
                int ndx = 0;
                foreach (var sourceResult in ResultsList)
                {
                    if (sourceResult.ClosestToCenter)
                    {
                        SelectedIndex = ndx;
                    }
                    ndx += 1;
                }
            }

            // The upper bound check keeps an index left from an earlier, longer result list from
            // reading past the end of this one.
            if (CaptureNow && (SelectedIndex > -1) && (SelectedIndex < ResultsList.Count))
            {
                CaptureNow = false;

                ScanCompletedEventArgs Message = new ScanCompletedEventArgs(ResultsList.ElementAt(SelectedIndex).DisplayValue);
                Methods.SetIsScanning(true);

                ScanCompleted?.Invoke(this, Message);
            }
            else
                Methods.SetIsScanning(true);
        }

        private void ScannerRectangle_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            if (_barcode)
            {
                var scanpaint = new SKPaint();
                scanpaint.Style = SKPaintStyle.Fill;
                scanpaint.Color = SKColor.FromHsl(0, 95, 45, 179);
                scanpaint.StrokeWidth = 6;
                var scanrect = new SKRect();
                scanrect.Size = new SKSize(e.Info.Width / 2, e.Info.Height / 5);

                // Puts a half-width, one-fifth-height rectangle in the middle: on an 800 by 400
                // canvas its size is 400 by 80 and its location 200,160.
                SKPoint center = new SKPoint(e.Info.Width / 2, e.Info.Height / 2);

                center.X -= scanrect.Size.Width / 2;
                center.Y -= scanrect.Size.Height / 2;

                scanrect.Location = center;
            }
        }
        /// <summary>
        /// Adds the layout X and Y of the view and of each ancestor, stopping below the ancestor
        /// whose parent is the App; translations and scroll offsets are not included. The view must
        /// have a parent, and every ancestor up to that point must be a VisualElement, or the null
        /// access or the cast throws.
        /// </summary>
        public Point GetScreenCoordinates(VisualElement view)
        {
            double x = view.X;
            double y = view.Y;

            if (view.Parent.GetType() != typeof(App))
            {
                VisualElement parent = (VisualElement)view.Parent;

                while (parent != null)
                {
                    x += parent.X;
                    y += parent.Y;

                    if (parent.Parent.GetType() != typeof(App))
                    {
                        parent = (VisualElement)parent.Parent;
                    }
                    else
                    {
                        parent = null;
                    }
                }
            }

            return new Point(x, y);
        }
    }
}
