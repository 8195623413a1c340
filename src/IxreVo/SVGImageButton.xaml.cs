/*
 * Builds a pressable SVG image by stacking three layers through AddLayer: a ButtonBase, a frame
 * holding the SVG, and the overlay. The SVG is disabled and input transparent, so it takes no
 * touches itself. The button reports presses back through ViewButtonControl. The image name,
 * recolor and dynamic text reach the SVG through the bindable properties' change callbacks, each
 * followed by a reload and redraw, and are copied again in OnParentSet. The button is resized to
 * the SVG whenever this control's size changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class SVGImageButton : ViewButtonBase
    {
        public ButtonID ID { get; set; }
        public SVG _svgImage;
        public SVG SVG { get { return _svgImage; } }

        public SVGImageButton()
        {
            // The large request here is not the final size; Sizing later copies the SVG's measured
            // size onto the button.
            HeightRequest = 2000;
            WidthRequest = 2000;
            SizeChanged += Sizing;
            _svgImage = new SVG() { IsEnabled = false, InputTransparent = true };
            // This back link must be set before any press, because ButtonBase reads ClickDisabled
            // and the overlay through it.
            _button.ViewButtonControl = this;
            AddLayer(_button);
            viewFrame.Content = _svgImage;
            AddLayer(viewFrame);
            AddLayer(_overlay);
            Content = content;
        }

        public bool ShowAnimation
        {
            get { return _button.ShowAnimation; }
            set { _button.ShowAnimation = value; }
        }

        /// <summary>
        /// Reloads the SVG and then invalidates its canvas, so the surface repaints with the new
        /// name, color or text; every property callback below ends here.
        /// </summary>
        public void RedrawSVG()
        {
            SVG.Load(); 
            SVG.Canvas.InvalidateSurface();
        }

        private void Sizing(object sender, EventArgs e)
        {
              // The button follows the SVG's measured Height and Width, not this control's own
              // 2000 request.
              _button.HeightRequest = _svgImage.Height;
              _button.WidthRequest = _svgImage.Width;
        }


        public string SVGImageName { get => (string)GetValue(SVGImageNameProperty); set => SetValue(SVGImageNameProperty, value); }
        public static BindableProperty SVGImageNameProperty = BindableProperty.Create(
           propertyName: "SVGImageName",
                returnType: typeof(string),
                declaringType: typeof(View),
                defaultValue: "",
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // A null new value leaves the SVG unchanged and skips the redraw; setting an
                    // empty string still goes through the reload.
                    if (newValue == null)
                        return;
                    var control = (SVGImageButton) bindable;
                    control.SVG.SVGImageName = (string) newValue;
                    control.RedrawSVG();

                });

        public string SVGRecolor { get => (string)GetValue(SVGImageRecolorProperty); set => SetValue(SVGImageRecolorProperty, value); }
        public static BindableProperty SVGImageRecolorProperty = BindableProperty.Create(
           propertyName: "SVGRecolor",
                returnType: typeof(string),
                declaringType: typeof(View),
                defaultValue: "",
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if (newValue == null)
                        return;
                    var control = (SVGImageButton) bindable;
                    control.SVG.Recolor = (string) newValue;
                    control.RedrawSVG();

                });

        public string DynamicImageText { get; set; }
        public static BindableProperty DynamicImageTextProperty = BindableProperty.Create(
           propertyName: "DynamicImageText",
                returnType: typeof(string),
                declaringType: typeof(View),
                defaultValue: "",
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if (newValue == null)
                        return;
                    var control = (SVGImageButton) bindable;
                    // The text is also kept on the control, so OnParentSet can hand it to the SVG
                    // again.
                    control.DynamicImageText = (string) newValue;
                    // The text is handed to the SVG before the reload, so the redraw shows it.
                    control.SVG.DynamicImageText = (string) newValue;
                    control.RedrawSVG();
                });
        protected override void OnParentSet()
        {
            base.OnParentSet();
          // Copies the current values to the SVG once this control is parented, without calling
          // RedrawSVG; only the change callbacks above reload and redraw.
          _svgImage.SVGImageName = SVGImageName;
          _svgImage.Recolor = SVGRecolor;
          _svgImage.DynamicImageText = DynamicImageText;

        }
    }
}
