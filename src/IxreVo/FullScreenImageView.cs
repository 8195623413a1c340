/*
 * Shows an image from a byte array on a black background and reports taps to the caller. A
 * platform IImageDimensions service gives the image's width and height, and their ratio goes to an
 * AspectRatioContainer. The container uses that ratio and the main page height to choose the size
 * it reports when measured. The first tap makes the view input-transparent and invokes
 * PageTappedHandler.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;

namespace IxreVo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class FullScreenImageView : ContentView
	{
		public EventHandler PageTappedHandler { get; set; }

		Grid ImageStack;
		byte[] imageArray;

		/// <summary>
		/// The main page must be a NavigationPage, because the bar colour is set through a cast
		/// that yields null for any other page type.
		/// </summary>
		public FullScreenImageView(byte[] ImageArray)
		{
			ImageStack = new Grid()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent
			};

			(Application.Current.MainPage as NavigationPage).BarBackgroundColor = Color.Black;

			BackgroundColor = Color.Black;

			Content = ImageStack;

			imageArray = ImageArray;
			var ratio = GetAspectRatio(imageArray);

			var padding = 0;
			// The stream factory builds a new MemoryStream over the stored array on each call.
			var image = new Image()
			{
				Aspect = Xamarin.Forms.Aspect.AspectFit,
				Source = ImageSource.FromStream(() => new MemoryStream(imageArray))
			};

			// A padding of 0 and the main page height are the bounds the container fits the image
			// into.
			ImageStack.Children.Add(new AspectRatioContainer(ratio, padding, Application.Current.MainPage.Height, image));

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += Action_Clicked;
			GestureRecognizers.Add(tapGestureRecognizer);
		}

		/// <summary>
		/// The result is width over height, so a landscape image gives a value above 1 and a
		/// portrait image gives a value below 1.
		/// </summary>
		double GetAspectRatio(byte[] array)
		{
			using (var stream = new System.IO.MemoryStream())
			{
				var imageWidth = DependencyService.Get<IImageDimensions>().GetWidth(array);
				var imageHeight = DependencyService.Get<IImageDimensions>().GetHeight(array);
				return imageWidth / imageHeight;
			}
		}

        void Action_Clicked(object sender, EventArgs e)
        {
			InputTransparent = true;
			// The handler receives an empty string as its sender.
			PageTappedHandler?.Invoke("", e);
        }
	}

	public class AspectRatioContainer : ContentView
    {
		public double AspectRatio { get; set; }
		public double ContainerPadding { get; set; }
		public double ContainerHeight { get; set; }

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// With no usable width, either NaN or unbounded, the main page width is used instead.
			if(double.IsNaN(widthConstraint) || widthConstraint == Double.PositiveInfinity)
			{
				widthConstraint = Application.Current.MainPage.Width;
			}

			double width = widthConstraint - ContainerPadding;
			double height = width / AspectRatio;

			if (AspectRatio == 1)
			{
				height = width;
			}
			else if (AspectRatio > 1)
			{
				// Landscape case: with ratio 2, width 400 and ContainerHeight 800, fittedHeight is
				// 200 and is used. With ContainerHeight 150, the else branch gives height 75 and
				// width 150.
				var fittedHeight = width * (1 / AspectRatio);
				if (fittedHeight < ContainerHeight)
				{
					height = fittedHeight;
				}
				else
				{
					height = ContainerHeight/2;
					width = ContainerHeight/2 * AspectRatio;
				}
			}
			else
			{
				// Portrait case: with ratio 0.5, width 400 and ContainerHeight 600, fittedWidth is
				// 300, giving 300x600. With ContainerHeight 1000, fittedWidth is 500, so half of
				// widthConstraint gives 200x400.
				var fittedWidth = ContainerHeight * AspectRatio;
				if (fittedWidth < width)
				{
					width = fittedWidth;
					height = ContainerHeight;
				}
				else
				{
					width = widthConstraint/2;
					height = widthConstraint/2 * (1/AspectRatio);
				}
			}

			return new SizeRequest(new Size(width, height));
		}

		/// <summary>
		/// The ratio, padding and height are stored before the OnMeasure call below, which reads
		/// them.
		/// </summary>
		public AspectRatioContainer(double aspectRatio, double containerPadding, double containerHeight, Image content)
        {
			AspectRatio = aspectRatio;
			ContainerPadding = containerPadding;
			ContainerHeight = containerHeight;
			Content = content;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;

			OnMeasure(Application.Current.MainPage.Width, Double.PositiveInfinity);
        }
    }
}
