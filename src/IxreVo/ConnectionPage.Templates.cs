namespace IxreVo
{
    public partial class ConnectionPage 
    {
        global::Xamarin.Forms.DataTemplate CreateOptionTemplate() 
        {
            return new global::Xamarin.Forms.DataTemplate(() => 
            {
                var subview_CustomLabel_0 = new global::IxreVo.CustomLabel();
                var subview_Frame_1 = new global::Xamarin.Forms.Frame() {
                    BackgroundColor = new global::Xamarin.Forms.Color(0.929411768913269, 0.929411768913269, 0.929411768913269, 1.0), 
                    Padding = new global::Xamarin.Forms.Thickness(10, 10, 10, 10), 
                    Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0), 
                    CornerRadius = 10.0f, 
                    Opacity = 0.95, 
                    IsClippedToBounds = true, 
                    HasShadow = false, 
                    Content = subview_CustomLabel_0, 
                };
                var subview_ctx_ViewCell_0 = new global::Xamarin.Forms.ViewCell() {
                    View = subview_Frame_1, 
                };
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(subview_ctx_ViewCell_0, new global::Xamarin.Forms.Internals.NameScope());
                subview_CustomLabel_0.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("CompanyInfo"));
                subview_CustomLabel_0.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Binding(".", 
                    converter: (global::Xamarin.Forms.IValueConverter)FindResource("TextAlt")));
                subview_CustomLabel_0.SetValue(global::Xamarin.Forms.Label.MaxLinesProperty, 1);
                subview_CustomLabel_0.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                subview_CustomLabel_0.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                subview_CustomLabel_0.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
                subview_CustomLabel_0.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("16"));
                subview_CustomLabel_0.FontName = "OpenSans-Regular";
                return subview_ctx_ViewCell_0;
            });
        }

        global::Xamarin.Forms.DataTemplate CreateSelectionTemplate() 
        {
            return new global::Xamarin.Forms.DataTemplate(() => 
            {
                var subview_CustomLabel_1 = new global::IxreVo.CustomLabel();
                var subview_Frame_0 = new global::Xamarin.Forms.Frame() {
                    BackgroundColor = (global::Xamarin.Forms.Color)FindResource("MainColor"), 
                    Padding = new global::Xamarin.Forms.Thickness(10, 10, 10, 10), 
                    Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0), 
                    CornerRadius = 10.0f, 
                    IsClippedToBounds = true, 
                    HasShadow = false, 
                    Content = subview_CustomLabel_1, 
                };
                var subview_ctx_ViewCell_1 = new global::Xamarin.Forms.ViewCell() {
                    View = subview_Frame_0, 
                };
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(subview_ctx_ViewCell_1, new global::Xamarin.Forms.Internals.NameScope());
                subview_CustomLabel_1.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("CompanyInfo"));
                subview_CustomLabel_1.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.White);
                subview_CustomLabel_1.SetValue(global::Xamarin.Forms.Label.MaxLinesProperty, 1);
                subview_CustomLabel_1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                subview_CustomLabel_1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                subview_CustomLabel_1.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
                subview_CustomLabel_1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("16"));
                subview_CustomLabel_1.FontName = "OpenSans-Regular";
                return subview_ctx_ViewCell_1;
            });
        }

        object FindResource(string key) 
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return global::Xamarin.Forms.Application.Current.Resources[key];
        }
    }
}
