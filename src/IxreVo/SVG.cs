using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;

namespace IxreVo
{
    /// <summary>
    /// Traditional Xamarin templated view using SkiaSharp.Extended.Svg to associate and draw vector images 
    ///     without worrying too much about inboard density and resolution of target displays
    /// </summary>
    public class SVG : ContentView
    {
        // Utilize Bindables to facilitate more graceful redraw
        public static BindableProperty SVGScaleTypeProperty = BindableProperty.Create("SVGScaleType", typeof(ScaleType), typeof(Xamarin.Forms.View), ScaleType.Aspect, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                // Each property callback copies into a plain property of the same name; the plain
                // property alone does not trigger a redraw, so set the bindable one.
                if (newValue != null)
                {
                    SVG ctrl = (SVG)bindable;
                    ctrl.SVGScaleType = (ScaleType)newValue;
                    ctrl.Load();
                }
            });
        public static BindableProperty SVGImageNameProperty = BindableProperty.Create("SVGImageName", typeof(string), typeof(Xamarin.Forms.View), "", BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                if (newValue != null)
                {
                    SVG ctrl = (SVG)bindable;
                    ctrl.SVGImageName = (string)newValue;
                    ctrl.Load();
                }
            });

        public static BindableProperty RecolorProperty = BindableProperty.Create("Recolor", typeof(string),
            typeof(Xamarin.Forms.View), "", BindingMode.TwoWay, null, 
            (bindable, oldValue, newValue) =>
                {
                    if (newValue != null)
                    {
                        SVG ctrl = (SVG)bindable;
                        // A recolour needs no Load, only a repaint.
                        ctrl.Recolor = (string)newValue;
                        RedrawCanvas(bindable, oldValue, newValue);
                    }
                });
        /// <summary>
        /// Scaling dictates how the image of interest will be drawn when the target canvas sizing do not match 
        /// default is Aspect which draws correctly onboard ratio magnitude
        /// </summary>
        public ScaleType SVGScaleType { get; set; }

        /// <summary>
        /// Convenience access to the backing canvas without having to break the content binding
        /// Used to know where to draw the Dynamic text when leveraging that asset
        /// </summary>
        public SKCanvasView Canvas
        {
            get
            {
                return _canvasView;
            }
        }
        private SKCanvasView _canvasView = new SKCanvasView();
        
        /// <summary>
        /// Fixed size of the onboard image we are drawing into
        /// </summary>
        private float containerHeight, containerWidth;

        /// <summary>
        /// Sizes of the picture our SVG library drew into the canvas
        /// </summary>
        private float pictureHeight, pictureWidth;

        /// <summary>
        /// Difference between the picture and the provided fixed container
        /// </summary>
        private float heightScale, widthScale, aspectScale;

        /// <summary>
        /// Backing presentation bitmap to draw onto the canvas
        /// </summary>
        private SKSvg svg;

        /// <summary>
        /// Default color for the text drawing over the dynamic svg assets
        /// @Production-Agnostic
        /// </summary>
        public SKColor dynamicTextColor = SKColors.White;

        /// <summary>
        /// Provides the text to be drawn over the image if the svg asset shows as Dynamic in the file names
        /// </summary>
        public string DynamicImageText { get; set; } = "";

        public SVG()
        {           
            SVGScaleType = ScaleType.Aspect;

            Padding = new Thickness(0);
            Content = _canvasView;
            _canvasView.PaintSurface += CanvasViewOnPaintSurface;           
        }

        /// <summary>
        /// Local embedded Image Resource name to be displayed
        /// *Note: requires an SVG in the image dictionary of the running container (PCL, Android, iOS)
        /// </summary>
        public string SVGImageName { get; set; }
        
        /// <summary>
        /// Takes a formatted hex string (RGB or RGBA) or Xamarin Color and recolors the svg with it by level
        /// Allows compressed visible stylistic changes without creating and maintaining multiple assets per possible changing value
        /// Set on a parent container, the svg will assume the same color as the container background
        /// </summary>
        public string Recolor { get; set; }
        /// <summary>
        /// Redraws the SKCanvas area to the new drawn state of the object.
        /// Generally called when a new asset is load and has changed sizing
        /// </summary>
        /// <param name="bindable">The actual object which triggered the redraw.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void RedrawCanvas(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as SVG)?._canvasView.InvalidateSurface();
        }

        /// <summary>
        /// PaintSurface for the interactive canvas which draws the SVG, Text, and Recolor as defined form the container
        /// </summary>
        /// <param name="sender">Must be a Canvas (Sender is the SKCanvasView)</param>
        /// <param name="args">Args associated with the canvas including what is on it and when</param>
        private void CanvasViewOnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var canvas = args.Surface.Canvas;
            // Clear and reset before the early return so a removed image leaves a blank canvas and
            // no earlier translation carries over.
            canvas.Clear();
            canvas.ResetMatrix();
            
            //Wait until the asset is defined
            if (string.IsNullOrEmpty(SVGImageName))
                return;
            if (svg == null)
                Load();

            if (svg != null)
            {
                SKMatrix drawSizing = new SKMatrix();

                //Data for calculating the scale
                containerHeight = args.Info.Height;
                containerWidth = args.Info.Width;

                pictureHeight = svg.Picture.CullRect.Height;
                pictureWidth = svg.Picture.CullRect.Width;

                // Ratio of device pixels to picture units; for a 200x100 canvas and a 50x50
                // picture, widthScale is 4 and heightScale is 2.
                heightScale = containerHeight / pictureHeight;
                widthScale = containerWidth / pictureWidth;

                //We must determine how big of a scale to draw the image to map the image
                // to our given container
                if (SVGScaleType == ScaleType.Stretch)
                {
                    //Inexact Translation, tolerates small differences
                    drawSizing = SKMatrix.MakeScale(widthScale, heightScale);
                    // The dynamic text is sized by the smaller scale and centred like the aspect
                    // types; the picture's own offset cancels that centring.
                    aspectScale = Math.Min(widthScale, heightScale);
                    drawSizing.TransX = -(containerWidth - pictureWidth * aspectScale) / 2f;
                    drawSizing.TransY = -(containerHeight - pictureHeight * aspectScale) / 2f;
                    canvas.Translate(-drawSizing.TransX, -drawSizing.TransY);
                }
                else if (SVGScaleType == ScaleType.Aspect)
                {

                    //Container height and width are equal 
                    if (Height == Width)
                    {
                        //The smaller of the two is generally the limiting factor when comparing
                        // ratios to the original aspect of the image
                        // and it will generally create the initially smaller canvas in relation to the image
                        aspectScale = widthScale;
                        // Height and Width are view units while the scales use pixel sizes;
                        // calculateTranslation switches to heightScale if the width fit would
                        // overflow.
                        calculateTranslation(true, ref canvas, ref aspectScale);
                    }
                    else if (containerHeight > containerWidth)
                    {
                        aspectScale = widthScale;
                        calculateTranslation(true, ref canvas, ref aspectScale);
                    }
                    else
                    {
                        aspectScale = heightScale;
                        calculateTranslation(false, ref canvas, ref aspectScale);
                    }
                    // One factor on both axes keeps the picture ratio; the centring translate was
                    // already applied to the canvas by calculateTranslation.
                    drawSizing = SKMatrix.MakeScale(aspectScale, aspectScale);
                }

                //Handle a Xamarin Sent Color in an invalid hex manner
                if (Recolor != null && Recolor.GetType().ToString() == "Xamarin.Forms.Color")
                {
                    Color colorHold = (Color)(object)Recolor;
                    Recolor = colorHold.ToHex();
                }
                // Recolor as defined by the current users theme and selected data
                if (!string.IsNullOrWhiteSpace(Recolor))
                {
                    try
                    {
                        using (var paint = new SKPaint())
                        {
                            // SrcIn keeps the picture's alpha and replaces every visible pixel
                            // with the one colour, making the image a solid silhouette.
                            paint.ColorFilter = SKColorFilter.CreateBlendMode(SKColor.Parse(Recolor), SKBlendMode.SrcIn);
                            canvas.DrawPicture(svg.Picture, ref drawSizing, paint);
                        }
                    }
                    // No valid Color was provided, replicates original drawn color
                    catch (ArgumentException)
                    {
                        canvas.DrawPicture(svg.Picture, ref drawSizing);
                    }
                }
                else
                {
                    canvas.DrawPicture(svg.Picture, ref drawSizing);
                }

                // Draws the given data on the dynamic asset located at the center of the asset drawn
                // How this is implemented is the least functional most vomit inducing hack I have ever traveled through.
                // *Production Agnostic
                if(SVGImageName.EndsWith("Dynamic.svg"))
                {
                    using (var dynamicPaint = new SKPaint())
                    {
                        // Surprising Text Location Bug
                        // Note: The origin point of the Canvas cannot be changed
                        // it is always the top left corner of the asset being drawn.
                        // Translating the Canvas Location does not change the origin

                        //Configures the Skia Canvas settings for the text
                        dynamicPaint.IsStroke = false;
                        Assembly assembly = typeof(SVG).GetTypeInfo().Assembly;
                        string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                        using (Stream stream = assembly.GetManifestResourceStream(assemblyName + ".Assets.OpenSans-Bold.ttf")) //Load font into temporary memory space for the GC
                        {
                            dynamicPaint.Typeface = SKTypeface.FromStream(stream);
                            // Text scales with the picture: at aspectScale 0.5 the size is 42
                            // pixels.
                            dynamicPaint.TextSize = 84f * aspectScale; // Goal is to set a size based on an appropariate initial pixel sizing
                            dynamicPaint.Color = dynamicTextColor;
                            dynamicPaint.IsAntialias = true;
                            dynamicPaint.SubpixelText = true;
                            dynamicPaint.TextAlign = SKTextAlign.Center;
                            SKFontMetrics metrics = new SKFontMetrics();
                            dynamicPaint.GetFontMetrics(out metrics);

                            //Half a sentence uppercase and lowercase reduces overlapping the arrow header
                            float TextLocationY = ((pictureHeight * aspectScale) / 2) + (metrics.CapHeight * 0.5f);
                            float TextLocationX = (pictureWidth * aspectScale / 2);

                            //before true *Image* center can be imposed, the phone needs to move the "box" that
                            //the image resides in to the center before it is drawn.
                            canvas.Translate(TextLocationX, TextLocationY);
                            if(DynamicImageText == null)
                            {
                                DynamicImageText = "";
                            }
                            // With center alignment, x 0 is the middle of the text.
                            canvas.DrawText(DynamicImageText, 0, 0, dynamicPaint);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Loads the SVG Image_of_Interest from the embedded assets in each projects assembly
        /// </summary>
        public void Load()
        {
            if (string.IsNullOrEmpty(SVGImageName))
                return;
            
            //Reset the object
            svg = null;

            try
            {
                var assembly = typeof(SVG).GetTypeInfo().Assembly;
                //Stream Reader that loads the data from the assembly relative to the Container controlling the PCL
                using (Stream stream = assembly.GetManifestResourceStream(SVGImageName))
                {
                    //Use SkiaSharp.Extended.Svg's SKSvg to load the corresponding SVG file into memory and convert to
                    // a presentation format and add the picture into the SKCanvasView
                    if (stream != null)
                    {
                        svg = new SKSvg();
                        svg.Load(stream);
                    }
                }

                // Loading only triggers a repaint; the actual draw happens in
                // CanvasViewOnPaintSurface.
                _canvasView.InvalidateSurface();
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine("Error while loading svg named: "+SVGImageName);
                svg = null;
            }
        }

        /// <summary>
        ///     Used to actually do the scaling before drawing, which can differ on the wideness of the drawn object
        ///     in relation to the ratio we are fitting into its container
        /// </summary>
        /// <param name="containerHeightCalculations"></param>
        /// <param name="canvas"></param>
        /// <param name="aspectScale"></param>
        public void calculateTranslation(bool containerHeightCalculations, ref SKCanvas canvas, ref float aspectScale)
        {
            //Translate Down to the next center of the y line
            if (containerHeightCalculations)
            {
                // Height the picture would have if fitted to the width; when it overflows, fit to
                // height instead and centre horizontally.
                var fittedHeight = pictureHeight * widthScale;

                if (fittedHeight > containerHeight)
                {
                    aspectScale = heightScale;
                    var fittedWidth = pictureWidth * heightScale;
                    var offsetX = (containerWidth / 2f) - (fittedWidth / 2f);

                    // Abs keeps the offset non-negative, so the picture is shifted inward even if
                    // the difference comes out negative.
                    offsetX = Math.Abs(offsetX);
                    canvas.Translate(offsetX, 0);
                }
                else
                {
                    var offsetY = (containerHeight / 2f) - (fittedHeight / 2f);

                    offsetY = Math.Abs(offsetY);
                    canvas.Translate(0, offsetY);
                }
            }
            //Translate over to the next center of the x-line
            else
            {
                // The same check with the axes swapped: fit to height first, fall back to width
                // when the scaled width overflows.
                var fittedWidth = pictureWidth * heightScale;

                if (fittedWidth > containerWidth)
                {
                    aspectScale = widthScale;
                    var fittedHeight = pictureHeight * widthScale;
                    var offsetY = (containerHeight / 2f) - (fittedHeight / 2f);

                    offsetY = Math.Abs(offsetY);
                    canvas.Translate(0, offsetY);
                }
                else
                {
                    var offsetX = (containerWidth / 2f) - (fittedWidth / 2f);

                    offsetX = Math.Abs(offsetX);
                    canvas.Translate(offsetX, 0);
                }
            }
        }

        /// <summary>
        /// Given the ratio of Height/Width and determined Height and Width, 
        /// sizing the picture will be resized to fit in a ratio onboard.
        /// Image will now display at perfect ration against itself.
        /// </summary>
        public void SizeDownToRatio()
        {
            if (svg == null)
                Load();

            if (svg == null)
                return;
            pictureHeight = svg.Picture.CullRect.Height;
            pictureWidth = svg.Picture.CullRect.Width;

            // Changes only the shorter side's request so the view matches the picture ratio; a
            // 100-high view with a 50x100 picture requests width 50.
            if (pictureHeight > pictureWidth)
            {
                WidthRequest = (Height * pictureWidth) / pictureHeight;
            }
            else if (pictureWidth > pictureHeight)
            {
                HeightRequest = (Width * pictureHeight) / pictureWidth;
            }
            else
            {
                // A square picture makes the view square at its smaller current dimension.
                HeightRequest = WidthRequest = (Math.Min(Height, Width));
            }
        }
    }
}
