/*
 * Builds, in code, the cell template for a list entry that shows one selected tag record as a
 * rounded blue card with six caption and value rows: tag, quantity with unit, location, warehouse,
 * lot and serial number. Each value label reads a field through an indexer binding on the cell's
 * binding context. Captions and values take their font sizes from the context's FontSize and
 * TitleFontSize properties, and the stack spacing from its Spacing property. LoadDataTemplate
 * builds a fresh view tree on every call and returns it as object, which matches the factory
 * delegate a Xamarin.Forms DataTemplate accepts.
 */
namespace IxreVo {
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class PopListView : ContentView, System.ComponentModel.INotifyPropertyChanged {

        /// <summary>
        /// Holds no state, so calling LoadDataTemplate more than once never makes two cells share a
        /// view.
        /// </summary>
        private sealed class SelectedTagNumberCardBuilder {

            /// <summary>
            /// Builds the cell from the outside in: ViewCell, then Frame, then a vertical
            /// StackLayout, then one horizontal row per field. Rows are appended in the order they
            /// should appear from top to bottom.
            /// </summary>
            internal object LoadDataTemplate() {
                var viewCell = new ViewCell();
                // Gives each cell its own name scope, so any names registered under it resolve
                // within that cell and not against the page or other cells.
                NameScope.SetNameScope(viewCell, new NameScope());

                // A corner radius alone does not clip content, so IsClippedToBounds keeps the
                // children inside the rounded corners.
                var frame = new Frame {
                    BackgroundColor = Color.CornflowerBlue,
                    Padding = new Thickness(10d),
                    CornerRadius = 10f,
                    IsClippedToBounds = true,
                    HasShadow = false
                };

                var rootStack = new StackLayout {
                    VerticalOptions = LayoutOptions.Center
                };
                // The binding source is the cell's BindingContext, the list item itself, so the
                // item must expose a Spacing property; if it has none, the binding does not
                // resolve and the stack keeps its default spacing.
                rootStack.SetBinding(StackLayout.SpacingProperty, "Spacing");

                // Tag number
                var tagRow = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                var tagCaption = new CustomLabel {
                    Text = "Tag #:",
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Start
                };
                // Captions bind to FontSize while value labels bind to TitleFontSize, so the item
                // can size captions and values independently.
                tagCaption.SetBinding(Label.FontSizeProperty, "FontSize");
                tagCaption.FontName = "Gotham-Bold";
                tagRow.Children.Add(tagCaption);
                // The -3 top margin shifts the value up three units to line it up with its
                // caption. Because the row itself is centered, rows of different widths are each
                // centered and their captions do not form an aligned column.
                var tagValue = new CustomLabel {
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0d, -3d, 0d, 0d)
                };
                // The bracketed path calls the context's string indexer with the key Tag_Number
                // instead of reading a property. What a missing key yields depends on that
                // indexer.
                tagValue.SetBinding(Label.TextProperty, "[Tag_Number]");
                tagValue.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                tagValue.FontName = "Gotham-Bold";
                tagRow.Children.Add(tagValue);
                // Adding the row here places the tag line first on the card.
                rootStack.Children.Add(tagRow);

                // Quantity available with stocking unit
                var quantityRow = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The same caption pattern is used in every row: fixed text, FontSize binding, and
                // MaxLines of 1, so a narrow cell cuts the text off instead of wrapping it.
                var quantityCaption = new CustomLabel {
                    Text = "Quantity Available:",
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Start
                };
                quantityCaption.SetBinding(Label.FontSizeProperty, "FontSize");
                quantityCaption.FontName = "Gotham-Bold";
                quantityRow.Children.Add(quantityCaption);
                // The quantity row holds three labels, caption, amount and unit, added left to
                // right in that order.
                var quantityValue = new CustomLabel {
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0d, -3d, 0d, 0d)
                };
                // The indexer result is shown as text, so number formatting for the quantity is
                // not set here.
                quantityValue.SetBinding(Label.TextProperty, "[Quantity_Posted]");
                quantityValue.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                quantityValue.FontName = "Gotham-Bold";
                quantityRow.Children.Add(quantityValue);
                // A 3-unit left margin separates the unit from the amount, so for an amount of 12
                // the row reads "12", a small gap, then the unit value.
                var unitValue = new CustomLabel {
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(3d, -3d, 0d, 0d)
                };
                // Reads the Stocking_Unit_Of_Measure key from the same indexer as the amount, so
                // both labels must come from the same record.
                unitValue.SetBinding(Label.TextProperty, "[Stocking_Unit_Of_Measure]");
                unitValue.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                unitValue.FontName = "Gotham-Bold";
                quantityRow.Children.Add(unitValue);
                rootStack.Children.Add(quantityRow);

                // Location
                var locationRow = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The location row uses the same layout as the tag row, with only the caption text
                // and the key changed.
                var locationCaption = new CustomLabel {
                    Text = "Location:",
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Start
                };
                locationCaption.SetBinding(Label.FontSizeProperty, "FontSize");
                locationCaption.FontName = "Gotham-Bold";
                locationRow.Children.Add(locationCaption);
                var locationValue = new CustomLabel {
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0d, -3d, 0d, 0d)
                };
                // Binds to the Material_Location_Code key. Editing any key string only changes
                // which indexer entry this label reads.
                locationValue.SetBinding(Label.TextProperty, "[Material_Location_Code]");
                locationValue.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                locationValue.FontName = "Gotham-Bold";
                locationRow.Children.Add(locationValue);
                rootStack.Children.Add(locationRow);

                // Warehouse
                var warehouseRow = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The warehouse row also repeats that layout. Changing a shared value such as the
                // color or the margin means editing every row by hand.
                var warehouseCaption = new CustomLabel {
                    Text = "Warehouse:",
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Start
                };
                warehouseCaption.SetBinding(Label.FontSizeProperty, "FontSize");
                warehouseCaption.FontName = "Gotham-Bold";
                warehouseRow.Children.Add(warehouseCaption);
                var warehouseValue = new CustomLabel {
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0d, -3d, 0d, 0d)
                };
                // Binds to the Warehouse_Code key.
                warehouseValue.SetBinding(Label.TextProperty, "[Warehouse_Code]");
                warehouseValue.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                warehouseValue.FontName = "Gotham-Bold";
                warehouseRow.Children.Add(warehouseValue);
                rootStack.Children.Add(warehouseRow);

                // Lot number
                var lotRow = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The lot row repeats the caption and value layout with its own key.
                var lotCaption = new CustomLabel {
                    Text = "Lot Number:",
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Start
                };
                lotCaption.SetBinding(Label.FontSizeProperty, "FontSize");
                lotCaption.FontName = "Gotham-Bold";
                lotRow.Children.Add(lotCaption);
                var lotValue = new CustomLabel {
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0d, -3d, 0d, 0d)
                };
                // Binds to the Lot_Number key.
                lotValue.SetBinding(Label.TextProperty, "[Lot_Number]");
                lotValue.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                lotValue.FontName = "Gotham-Bold";
                lotRow.Children.Add(lotValue);
                rootStack.Children.Add(lotRow);

                // Serial number
                var serialRow = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The serial row is added last, so it sits at the bottom of the card.
                var serialCaption = new CustomLabel {
                    Text = "Serial Number:",
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Start
                };
                serialCaption.SetBinding(Label.FontSizeProperty, "FontSize");
                serialCaption.FontName = "Gotham-Bold";
                serialRow.Children.Add(serialCaption);
                var serialValue = new CustomLabel {
                    TextColor = Color.DarkSlateGray,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0d, -3d, 0d, 0d)
                };
                // Binds to the Serial_Number key.
                serialValue.SetBinding(Label.TextProperty, "[Serial_Number]");
                serialValue.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                serialValue.FontName = "Gotham-Bold";
                serialRow.Children.Add(serialValue);
                rootStack.Children.Add(serialRow);

                // The stack becomes the frame's only child, which gives the card its padding of 10
                // on all sides around the rows.
                frame.Content = rootStack;
                // The rounded frame is the cell's root view. Every binding set above resolves once
                // the list assigns the cell's BindingContext.
                viewCell.View = frame;
                // Returns the cell as object to match the factory delegate signature. Callers that
                // need a ViewCell must cast the result.
                return viewCell;
            }
        }
    }
}
