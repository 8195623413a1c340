/*
 * Builds the result list's cell in code: a tappable white frame holding a grid with a centred
 * details stack and a chevron at the right edge. The details stack shows a bold part number, then
 * either a cached image or a no-image SVG, then three caption-and-value rows. The nested loader
 * keeps a reference to the page, routes taps to the page's ShowBinDetails, and looks up converters
 * first in the page's resources, then in the application's. Item fields are bound through indexer
 * paths such as "[Part_Number]", while Spacing and font sizes come from named properties on the
 * same binding context.
 */
using System;
using IxreVo;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FendaVik
{
	public partial class ResultsPage : ContentPage
	{
		private DataTemplate templatePortrait;

		private sealed class PortraitTemplateLoader
		{
			/// <summary>
			/// Must be set before LoadDataTemplate or FindResource runs, since both dereference it
			/// and a null value throws.
			/// </summary>
			internal ResultsPage root;

			internal object LoadDataTemplate()
			{
				// A new recognizer is made on every call, so each returned cell carries its own
				// tap handler.
				TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.Tapped += root.ShowBinDetails;

				Frame frame = new Frame
				{
					BackgroundColor = Color.White,
					Padding = new Thickness(10.0),
					IsClippedToBounds = true,
					HasShadow = false,
					Margin = new Thickness(10.0, 10.0, 0.0, 0.0)
				};
				Grid.SetColumn(frame, 0);
				frame.GestureRecognizers.Add(tapGestureRecognizer);

				Grid grid = new Grid();

				StackLayout detailsLayout = new StackLayout
				{
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(20.0, 0.0, 20.0, 0.0)
				};
				detailsLayout.SetBinding(StackLayout.SpacingProperty, "Spacing");

				CustomLabel partNumberLabel = new CustomLabel
				{
					MaxLines = 1,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(0.0, -3.0, 0.0, 0.0)
				};
				// The bracketed path reads the binding context through its indexer with the key
				// Part_Number rather than through a named property.
				partNumberLabel.SetBinding(Label.TextProperty, "[Part_Number]");
				partNumberLabel.SetBinding(Label.FontSizeProperty, "TitleFontSize");
				partNumberLabel.FontName = "OpenSans-Bold";
				detailsLayout.Children.Add(partNumberLabel);

				CachedImage cachedImage = new CachedImage
				{
					DownsampleToViewSize = true,
					RetryCount = 5,
					HeightRequest = 100.0,
					WidthRequest = 100.0
				};
				cachedImage.SetBinding(VisualElement.IsVisibleProperty, "[HasImage]");
				cachedImage.SetBinding(CachedImage.SourceProperty, "[ImageUrl]");
				cachedImage.SetValue(CachedImage.LoadingPlaceholderProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("Loading.png"));
				cachedImage.SetValue(CachedImage.ErrorPlaceholderProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("BrokenImage.png"));
				detailsLayout.Children.Add(cachedImage);

				SVG noImageSvg = new SVG
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					HeightRequest = 100.0,
					WidthRequest = 100.0
				};
				// Takes the same [HasImage] value as the cached image, passed through the
				// converter stored under "Flip"; if neither resource dictionary has that key, the
				// cast gives null and the binding applies no conversion.
				noImageSvg.SetBinding(VisualElement.IsVisibleProperty, new Binding("[HasImage]", converter: (IValueConverter)FindResource("Flip")));
				// The path "." passes the whole item to the "Lang" converter, with "No_Image" as
				// its parameter, to produce the SVG name.
				noImageSvg.SetBinding(SVG.SVGImageNameProperty, new Binding(".", converter: (IValueConverter)FindResource("Lang"), converterParameter: "No_Image"));
				detailsLayout.Children.Add(noImageSvg);

				detailsLayout.Children.Add(CreateRow("Bin", "[Material_Location_Code]"));
				detailsLayout.Children.Add(CreateRow("Quantity", "[Quantity_Posted]"));
				detailsLayout.Children.Add(CreateRow("Tag", "[Tag_Number]"));
				grid.Children.Add(detailsLayout);

				SVG chevronSvg = new SVG
				{
					Margin = new Thickness(0.0, 0.0, -10.0, 0.0),
					HeightRequest = 100.0,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.End,
					BackgroundColor = Color.Transparent
				};
				chevronSvg.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10.0, 0.0, 0.0, 0.0));
				chevronSvg.SetValue(SVG.SVGImageNameProperty, "FendaVik.Assets.Common.chevron-right.svg");
				grid.Children.Add(chevronSvg);

				frame.Content = grid;
				ViewCell viewCell = new ViewCell();
				viewCell.View = frame;
				return viewCell;
			}

			/// <summary>
			/// Caption text is translated once when the row is built, with a null service provider,
			/// so it does not follow the binding context; only the value text and both font sizes
			/// are bound.
			/// </summary>
			private StackLayout CreateRow(string captionKey, string valuePath)
			{
				StackLayout rowLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Start
				};

				CustomLabel captionLabel = new CustomLabel
				{
					Text = (string)new TranslateExtension { Text = captionKey }.ProvideValue(null),
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold,
					MaxLines = 1,
					HorizontalOptions = LayoutOptions.Start
				};
				captionLabel.SetBinding(Label.FontSizeProperty, "FontSize");
				captionLabel.FontName = "OpenSans-Bold";
				rowLayout.Children.Add(captionLabel);

				CustomLabel valueLabel = new CustomLabel
				{
					TextColor = Color.Black,
					MaxLines = 1,
					HorizontalOptions = LayoutOptions.Start
				};
				valueLabel.SetBinding(Label.TextProperty, valuePath);
				valueLabel.SetBinding(Label.FontSizeProperty, "FontSize");
				valueLabel.FontName = "OpenSans-SemiBold";
				rowLayout.Children.Add(valueLabel);

				return rowLayout;
			}

			private object FindResource(string key)
			{
				object value;
				// The page's own resources win over application resources when both define the
				// key.
				if (root.Resources != null && root.Resources.TryGetValue(key, out value))
					return value;
				// The null-conditional calls cover a missing application or resource dictionary,
				// and comparing with true makes a null result count as not found.
				if (Application.Current?.Resources?.TryGetValue(key, out value) == true)
					return value;
				return null;
			}
		}
	}
}
