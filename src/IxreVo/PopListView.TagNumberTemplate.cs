/*
 * Builds the cell template for a list popup, where each item shows a rounded frame holding caption
 * and value rows for tag number, quantity with unit, location, warehouse, lot and serial number.
 * CreateItemTemplate hands LoadItemTemplate to a DataTemplate. LoadItemTemplate builds its rows
 * from CreateDetailRow and CreateValueLabel and gets the frame's background converter through
 * FindConverter. Text, font sizes and spacing all come from bindings on the cell's binding
 * context, so each item supplies them.
 */
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    public partial class PopListView : ContentView, INotifyPropertyChanged
    {
        public PopListView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateItemTemplate()
        {
            // Passing the method instead of a built cell makes the template call LoadItemTemplate
            // for every new cell, so items never share views.
            return new DataTemplate(LoadItemTemplate);
        }

        private ViewCell LoadItemTemplate()
        {
            var details = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center
            };
            details.SetBinding(StackLayout.SpacingProperty, "Spacing");

            // Bracketed paths are indexer bindings: "[Tag_Number]" reads item["Tag_Number"] from
            // the bound item.
            details.Children.Add(CreateDetailRow("Tag #:", CreateValueLabel("[Tag_Number]")));

            var unitLabel = CreateValueLabel("[Stocking_Unit_Of_Measure]");
            unitLabel.HorizontalTextAlignment = TextAlignment.Start;
            // The -3 top margin matches the value labels' offset, and the 3-unit left gap keeps
            // the unit just after the quantity.
            unitLabel.Margin = new Thickness(3, -3, 0, 0);
            details.Children.Add(CreateDetailRow("Quantity Available:", CreateValueLabel("[Quantity_Posted]"), unitLabel));

            details.Children.Add(CreateDetailRow("Location:", CreateValueLabel("[Material_Location_Code]")));
            details.Children.Add(CreateDetailRow("Warehouse:", CreateValueLabel("[Warehouse_Code]")));
            details.Children.Add(CreateDetailRow("Lot Number:", CreateValueLabel("[Lot_Number]")));
            details.Children.Add(CreateDetailRow("Serial Number:", CreateValueLabel("[Serial_Number]")));

            var frame = new Frame
            {
                Padding = new Thickness(10),
                CornerRadius = 10,
                IsClippedToBounds = true,
                HasShadow = false,
                Content = details
            };
            // Path "." passes the whole item to the "BackgroundAlt" converter, with PopupList as
            // its parameter.
            frame.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding(".", converter: FindConverter("BackgroundAlt"), converterParameter: PopupList));

            return new ViewCell { View = frame };
        }

        /// <summary>
        /// A row can hold several values, as the quantity row does with number and unit, and they
        /// follow the caption in the order given.
        /// </summary>
        private static StackLayout CreateDetailRow(string caption, params View[] values)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            var captionLabel = new CustomLabel
            {
                Text = caption,
                TextColor = Color.DarkSlateGray,
                MaxLines = 1,
                HorizontalOptions = LayoutOptions.Start,
                FontName = "Gotham-Bold"
            };
            // Captions take their size from "FontSize", while values use "TitleFontSize".
            captionLabel.SetBinding(Label.FontSizeProperty, "FontSize");
            row.Children.Add(captionLabel);

            foreach (var value in values)
            {
                row.Children.Add(value);
            }

            return row;
        }

        private static CustomLabel CreateValueLabel(string path)
        {
            var label = new CustomLabel
            {
                TextColor = Color.DarkSlateGray,
                MaxLines = 1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, -3, 0, 0),
                FontName = "Gotham-Bold"
            };
            label.SetBinding(Label.TextProperty, path);
            label.SetBinding(Label.FontSizeProperty, "TitleFontSize");
            return label;
        }

        private IValueConverter FindConverter(string key)
        {
            // A key found locally that does not hold an IValueConverter gives null here, and the
            // application resources are not searched.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value as IValueConverter;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }

            // If neither dictionary has the key, the background binding is created without a
            // converter.
            return null;
        }
    }
}
