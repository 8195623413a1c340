/*
 * Builds a cell template for the pop-up list that shows one part as a rounded blue card with four
 * caption–value rows. CreatePartItemTemplate stacks rows made by CreateFieldRow. Every binding
 * resolves against each list item, which must supply the keyed part fields plus Spacing, FontSize
 * and TitleFontSize values.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace IxreVo
{
  public partial class PopListView : ContentView, INotifyPropertyChanged
  {
    private static DataTemplate CreatePartItemTemplate()
    {
      // The factory runs for each created cell, so every cell gets its own layout and labels
      // rather than sharing views.
      return new DataTemplate(() =>
      {
        var fieldsLayout = new StackLayout
        {
          VerticalOptions = LayoutOptions.Center
        };
        // Row spacing comes from the bound item, not a fixed value.
        fieldsLayout.SetBinding(StackLayout.SpacingProperty, "Spacing");
        // Bracketed paths bind through the item's indexer, here with the key Part_Number.
        fieldsLayout.Children.Add(CreateFieldRow("Part Number:", "[Part_Number]"));
        fieldsLayout.Children.Add(CreateFieldRow("Revision Level:", "[Revision_Level]"));
        fieldsLayout.Children.Add(CreateFieldRow("Description:", "[Part_Description]"));
        fieldsLayout.Children.Add(CreateFieldRow("Quantity Required:", "[Stocking_Quantity]"));

        // IsClippedToBounds keeps the rows inside the 10-unit rounded corners.
        var card = new Frame
        {
          BackgroundColor = Color.CornflowerBlue,
          Padding = new Thickness(10),
          CornerRadius = 10f,
          IsClippedToBounds = true,
          HasShadow = false,
          Content = fieldsLayout
        };

        return new ViewCell { View = card };
      });
    }

    private static StackLayout CreateFieldRow(string caption, string valuePath)
    {
      var captionLabel = new CustomLabel
      {
        Text = caption,
        TextColor = Color.DarkSlateGray,
        MaxLines = 1,
        HorizontalOptions = LayoutOptions.Start,
        FontName = "Gotham-Bold"
      };
      // Caption and value take separate bound sizes, FontSize here and TitleFontSize for the
      // value.
      captionLabel.SetBinding(Label.FontSizeProperty, "FontSize");

      // The -3 top margin lifts the value label 3 units relative to its caption.
      var valueLabel = new CustomLabel
      {
        TextColor = Color.DarkSlateGray,
        MaxLines = 1,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
        VerticalTextAlignment = TextAlignment.Center,
        Margin = new Thickness(0, -3, 0, 0),
        FontName = "Gotham-Bold"
      };
      valueLabel.SetBinding(Label.TextProperty, valuePath);
      valueLabel.SetBinding(Label.FontSizeProperty, "TitleFontSize");

      // The caption comes first, then the value, and the pair is centred horizontally in the card.
      return new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.Center,
        Children = { captionLabel, valueLabel }
      };
    }
  }
}
