/*
 * Lays out a centred column of logo, app name and version once, in the constructor, and leaves all
 * three empty until Initialize fills them. A caller builds the page and then calls Initialize with
 * the app's name and the logo's resource suffix. The version comes from whatever IBuildVersion
 * service the platform registers.
 */
using System.Reflection;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// Shows the app's logo, name and version.
    /// </summary>
    public class AboutPage : ContentPage
    {
        readonly SVG logo = new SVG { HeightRequest = 150, WidthRequest = 150, HorizontalOptions = LayoutOptions.Center };
        readonly Label appName = new Label { FontSize = 24, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
        readonly Label version = new Label { FontSize = 16, HorizontalTextAlignment = TextAlignment.Center };

        public AboutPage()
        {
            Title = Languages.About;
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Spacing = 20,
                Children = { logo, appName, version }
            };
        }

        /// <param name="logoSuffix">The logo's resource name after the assembly name, e.g. ".Assets.Common.E2Logo.svg".</param>
        public void Initialize(string appName, string logoSuffix)
        {
            this.appName.Text = appName;
            IBuildVersion build = DependencyService.Get<IBuildVersion>();
            // When no platform registers IBuildVersion, DependencyService.Get answers null and the
            // version line stays empty. Otherwise version 1.2 with build 34 reads "1.2 (34)".
            version.Text = build == null ? "" : $"{build.GetVersion()} ({build.GetBuildVersion()})";
            // The resource name is the executing assembly's name followed by the suffix. For an
            // assembly named A, ".Assets.Common.E2Logo.svg" gives "A.Assets.Common.E2Logo.svg", so
            // the suffix must begin with a dot.
            logo.SetValue(SVG.SVGImageNameProperty, Assembly.GetExecutingAssembly().GetName().Name + logoSuffix);
        }
    }
}
