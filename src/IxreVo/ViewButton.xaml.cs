/*
 * Wraps any view as a button. When InnerView is set, the view is made input transparent and placed
 * in the frame between the ButtonBase layer and the overlay, and its size changes are watched.
 * Sizing can grow this control to fit the inner view plus padding. It also keeps the button and
 * the overlay matched to this control's size.
 */
using System;
using Xamarin.Forms;

namespace IxreVo
{
    [ContentProperty("InnerView")]
    public class ViewButton : ViewButtonBase
    {
        public View _view;
        public View InnerView
        {
            get => GetValue(InnerViewProperty) as View;
            set => SetValue(InnerViewProperty, value);
        }

        public bool SizeWidthToInnerView { get; set; }
        public bool SizeHeightToInnerView { get; set; }


        public ViewButton()
        {
            HeightRequest = 2000; //large to ensure it contains the view
            WidthRequest = 2000;

            _button.ViewButtonControl = this;

        }

        public static readonly BindableProperty InnerViewProperty = BindableProperty.Create(
                propertyName: "InnerView",
                returnType: typeof(View),
                declaringType: typeof(ViewButton),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as ViewButton).SetInnerView(newValue as View));



        private void SetInnerView(View view)
        {
            // A cleared view leaves the current one in place.
            if (view == null)
                return;
            _view = view;
            _view.InputTransparent = true;
            _view.SizeChanged += Sizing;
            AddLayer(_button);
            viewFrame.Content = _view;
            AddLayer(viewFrame);
            AddLayer(_overlay);
            Content = content;
        }


        private void Sizing(object sender, EventArgs e)
        {
            if (SizeWidthToInnerView)
                WidthRequest = _view.Width + Padding.HorizontalThickness;
            if (SizeHeightToInnerView)
                HeightRequest = _view.Height + Padding.VerticalThickness;

            // The button and the overlay take this control's current Height and Width, so both
            // match the whole padded area.
            _button.HeightRequest = _overlay.HeightRequest = Height;
            _button.WidthRequest = _overlay.WidthRequest = Width;
        }
    }
}
