/*
 * Shows a language chooser. Font size follows the screen's diagonal size, and the stack's width
 * follows the main page's orientation. Flag height is recalculated whenever the stack is resized.
 * Each button passes a Languages value to LanguagesEventHandler as the sender, so subscribers read
 * the choice from sender rather than from the event args.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ChangeLanguageView : ContentView
    {
        public EventHandler LanguagesEventHandler { get; set; }
        public AppData appdata
        {
            // Casts the first page on the navigation stack to NavigationScreen and its binding
            // context to AppData, so it throws if either is another type.
            get { return (AppData)(((IxreVo.NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack [0]).BindingContext); }
        }
        public ChangeLanguageView ()
        {
            InitializeComponent ();

            if (DependencyService.Get<IScreenSizeInches> ().GetScreenSizeInches () < 8)
            {
                ChangeLanguageQ.FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label));
            }
            else
            {
                ChangeLanguageQ.FontSize = Device.GetNamedSize (NamedSize.Large, typeof (Label));
            }
            CancelButton.ButtonBackgroundColor = appdata.AccentColor;

            // Called directly with nulls so the width is set before any resize event fires.
            MainPage_SizeChanged (null, null);
            Application.Current.MainPage.SizeChanged += MainPage_SizeChanged;
            LanguageStack.SizeChanged += Sizing;
        }
        void MainPage_SizeChanged(object sender, EventArgs e)
        {
            Page p = Application.Current.MainPage;
            if (p.Height > p.Width)
            {
                LanguageStack.WidthRequest = p.Width;
            }
            else
            {
                // Landscape uses three fifths of the width, so a width of 1000 gives 600.
                LanguageStack.WidthRequest = p.Width * 3 / 5;
            }
        }

        void Sizing(object sender, EventArgs e)
        {
            // Three flags share the row, so the stack width minus padding and two gaps is split
            // three ways. For example, width 320, padding 20 and spacing 10 give 93.3, and a
            // height of about 90.4.
            double flagWidth = (LanguageStack.Width -
                          (LanguageStack.Padding.HorizontalThickness + 2 * Flags.Spacing)) / 3;
            Flags.HeightRequest = flagWidth * 95/98;
            CancelButton.WidthRequest = Width / 4;
        }
        void English_Clicked(object sender, EventArgs e)
        {
            // Nothing happens if no handler has been assigned.
            LanguagesEventHandler?.Invoke(Languages.English , e);
        }

        void Spanish_Clicked(object sender, EventArgs e)
        {
            LanguagesEventHandler?.Invoke(Languages.Spanish , e);
        }
        void French_Clicked(object sender, EventArgs e)
        {
            LanguagesEventHandler?.Invoke(Languages.French , e);
        }
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            LanguagesEventHandler?.Invoke(Languages.Cancel , e);
        }
    }
}
