using System;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// A button made of layers stacked in one grid cell: the touch-taking ButtonBase at the bottom,
    /// the frame holding the visible view, and the overlay that dims while pressed. Subclasses add
    /// the layers in that order and then set Content to content.
    /// </summary>
    public class ViewButtonBase : ContentView
    {
        public Grid content = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        public ButtonBase _button = new ButtonBase { Padding = 0 };
        public Frame viewFrame = new Frame { Padding = 0, HasShadow = false, BackgroundColor = Color.Transparent, IsClippedToBounds = true, InputTransparent = true };
        public BoxView _overlay = new BoxView { Color = Color.Black, Opacity = 0, InputTransparent = true };

        public event EventHandler Clicked;

        /// <summary>
        /// While set, a press neither dims the button nor raises Clicked.
        /// </summary>
        public bool ClickDisabled { get; set; }

        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create(
            nameof(ButtonBackgroundColor), typeof(Color), typeof(ViewButtonBase), Color.Transparent,
            propertyChanged: (bindable, oldValue, newValue) => ((ViewButtonBase)bindable)._button.BackgroundColor = (Color)newValue);

        public Color ButtonBackgroundColor
        {
            get => (Color)GetValue(ButtonBackgroundColorProperty);
            set => SetValue(ButtonBackgroundColorProperty, value);
        }

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(float), typeof(ViewButtonBase), 0f,
            propertyChanged: (bindable, oldValue, newValue) => ((ViewButtonBase)bindable).SetCornerRadius((float)newValue));

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public ViewButtonBase()
        {
            _button.ViewButtonControl = this;
            _button.BackgroundColor = ButtonBackgroundColor;
            // ButtonBase's own Pressed/Released fields hide the Button events; the platform raises
            // the Button events, which are handed on here.
            ((Button)_button).Pressed += (sender, e) => _button.OnPressed();
            ((Button)_button).Released += (sender, e) => _button.OnReleased();
        }

        public void AddLayer(View layer)
        {
            content.Children.Add(layer);
        }

        /// <summary>
        /// Raised by ButtonBase after the release; a disabled control sends nothing.
        /// </summary>
        public void SendClicked()
        {
            if (IsEnabled && !ClickDisabled)
            {
                Clicked?.Invoke(this, EventArgs.Empty);
            }
        }

        void SetCornerRadius(float radius)
        {
            viewFrame.CornerRadius = radius;
            _button.CornerRadius = (int)radius;
            _overlay.CornerRadius = radius;
        }
    }
}
