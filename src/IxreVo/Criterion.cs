/*
 * Builds a one-line chip for a single search criterion: a rounded frame holding a dimmed black
 * circle with a white X button on top, then a bold name label and a value label. The constructor
 * creates each view, sets this layout's own size and spacing, and nests the views grid, then
 * stack, then frame, then this layout. The button, frame and labels are public, so callers can
 * attach handlers and set the value text, while the type field keeps the criterion the chip was
 * built for.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
	public class Criterion : StackLayout
	{
		public SearchCriteria type;
		Frame circleFrame;
		public SVGImageButton clear;
		Grid grid;
		public Frame labelsFrame;
		StackLayout labelsStack;
		public CustomLabel name;
		public CustomLabel value;
		/// <summary>
		/// Read once for the class; the embedded SVG resource name below starts with it, so the
		/// asset must be embedded in this same assembly.
		/// </summary>
		static string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

		public Criterion (string critName, SearchCriteria Type)
		{
			circleFrame = new Frame
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				CornerRadius = 15,
				Padding = 1,
				Margin = 0,
				HeightRequest = 24,
				WidthRequest = 24,
				HasShadow = false,
				IsClippedToBounds = false,
				BackgroundColor = Color.Black,
				Opacity = .5,
			};

			clear = new SVGImageButton
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				SVGImageName = assemblyName + ".Assets.Common.WhiteX.svg",
				ButtonBackgroundColor = Color.Transparent,
				WidthRequest = 20,
				HeightRequest = 20,
				Opacity = 1,
				Margin = new Thickness (1, 0, 0, 0),
			};

			grid = new Grid();

			// Clipping keeps the labels inside the 15-radius rounded corners.
			labelsFrame = new Frame
			{
				CornerRadius = 15,
				Padding = 0,
				Margin = 0,
				HasShadow = false,
				IsClippedToBounds = true,
			};

			labelsStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(5, 0, 10, 0),
			};

			name = new CustomLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.NoWrap,
				FontName = "OpenSansCondensed-Bold",
				FontAttributes = FontAttributes.Bold,
			};

			// Only the value label expands, so it takes whatever width the name leaves; NoWrap
			// keeps both on one line inside the 30-unit height.
			value = new CustomLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				LineBreakMode = LineBreakMode.NoWrap,
				FontName = "OpenSansCondensed-Bold",
				FontAttributes = FontAttributes.Bold,
			};

			Orientation = StackOrientation.Horizontal;
			HeightRequest = 30;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			Spacing = 0d;
			Margin = new Thickness(1);

			// The colon is appended here, so callers pass the bare name.
			name.Text = critName + ":";
			type = Type;

			// The grid has no rows or columns, so both views share one cell; adding the circle
			// first puts the button above it, where it can be tapped.
			grid.Children.Add(circleFrame);
			grid.Children.Add(clear);
			labelsStack.Children.Add(grid);
			labelsStack.Children.Add(name);
			labelsStack.Children.Add(value);
			labelsFrame.Content = labelsStack;
			Children.Add(labelsFrame);
		}
	}
}
