/*
 * A Label that truncates at the tail by default, sets its font family per platform from FontName,
 * and shows itself as a link when IsHyperLinked becomes true.
 */
using Xamarin.Forms;

namespace IxreVo {
    public class CustomLabel : Label {
        public CustomLabel() {
            LineBreakMode = LineBreakMode.TailTruncation;
        }

        public bool ShouldElipsize { get; set; } = true;

        private string fontName;

        public string FontName {
            set {
                fontName = value;
                // Names containing "Gotham" are stored without changing FontFamily. On Android,
                // other names are doubled around "#", so "Foo" becomes "Foo#Foo".
                if (!value.Contains("Gotham"))
                {
                    FontFamily = Device.RuntimePlatform != "Android" ? value : value + "#" + value;
                }
            }
            get { return fontName; }
        }

        public string LineSpacing { get; set; }

        public bool ShouldConformToHeight { get; set; }

        public bool IsHyperLinked { get => (bool)GetValue(IsHyperLinkedProperty); set => SetValue(IsHyperLinkedProperty, value); }

        public static BindableProperty IsHyperLinkedProperty = BindableProperty.Create(
            propertyName: "IsHyperLinked",
            returnType: typeof(bool),
            declaringType: typeof(View),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue == null)
                {
                    return;
                }
                var label = (CustomLabel)bindable;
                // Only true changes the look, to underlined blue text. Setting false afterwards
                // leaves the underline and color as they are.
                if ((bool)newValue)
                {
                    label.TextDecorations = TextDecorations.Underline;
                    label.TextColor = Color.Blue;
                }
            });
    }
}
