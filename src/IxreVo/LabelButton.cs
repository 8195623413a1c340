/*
 * Builds a button whose face is a centred horizontal row of an SVG icon followed by a single-line
 * label. The row sits inside the base's frame, which is added between the base's button and
 * overlay layers. Text, font, colour and spacing properties pass straight through to the label,
 * icon or row. The icon stays hidden until IconSVGImageName gets a non-empty name.
 */
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// A button showing a text, optionally led by an SVG icon.
    /// </summary>
    public class LabelButton : ViewButtonBase
    {
        readonly CustomLabel label = new CustomLabel
        {
            TextColor = Color.White,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center,
            MaxLines = 1
        };
        /// <summary>
        /// InputTransparent lets taps on the icon pass through it instead of stopping there.
        /// </summary>
        readonly SVG icon = new SVG { IsVisible = false, WidthRequest = 20, VerticalOptions = LayoutOptions.Fill, InputTransparent = true };
        readonly StackLayout row = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(10, 0)
        };

        public LabelButton()
        {
            // Without a colour of its own the button takes the app's main colour.
            if (Application.Current != null && Application.Current.Resources.TryGetValue("MainColor", out object color) && color is Color mainColor)
            {
                // No running application, a missing "MainColor" key or a value that is not a Color
                // each leave the base's background colour unchanged.
                ButtonBackgroundColor = mainColor;
            }
            row.Children.Add(icon);
            row.Children.Add(label);
            AddLayer(_button);
            // The row is placed into the frame before the frame is added as a layer.
            viewFrame.Content = row;
            AddLayer(viewFrame);
            AddLayer(_overlay);
            Content = content;
        }

        public string Text
        {
            get => label.Text;
            set => label.Text = value;
        }

        public string FontName
        {
            get => label.FontName;
            set => label.FontName = value;
        }

        public double FontSize
        {
            get => label.FontSize;
            set => label.FontSize = value;
        }

        public Color TextColor
        {
            get => label.TextColor;
            set => label.TextColor = value;
        }

        /// <summary>
        /// Space between the icon and the text.
        /// </summary>
        public double IconImageSpacing
        {
            get => row.Spacing;
            set => row.Spacing = value;
        }

        public double IconWidthRequest
        {
            get => icon.WidthRequest;
            set => icon.WidthRequest = value;
        }

        public static readonly BindableProperty IconSVGImageNameProperty = BindableProperty.Create(
            nameof(IconSVGImageName), typeof(string), typeof(LabelButton), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                SVG icon = ((LabelButton)bindable).icon;
                // Null or "" hides the icon, but the value is still handed to the SVG.
                icon.IsVisible = !string.IsNullOrEmpty((string)newValue);
                icon.SetValue(SVG.SVGImageNameProperty, newValue);
            });

        public string IconSVGImageName
        {
            get => (string)GetValue(IconSVGImageNameProperty);
            set => SetValue(IconSVGImageNameProperty, value);
        }
    }
}
