/*
 * Popup view for switching external-scanner use on or off, storing the choice in application
 * properties and in the shared AppData from the root page's binding context. The constructor
 * restores the saved toggle state and sizes the popup from the root page. Saving writes the
 * property, awaits persistence, then notifies any subscriber.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerSettings : ContentView
    {
        public EventHandler SaveEventHandler { get; set; }
        public AppData appdata
        {
            get
            {
                return ((AppData)rootPage.BindingContext);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so appdata can be used in the constructor.
        /// This requires the first page on the navigation stack to be a NavigationScreen.
        /// </summary>
        NavigationScreen rootPage = (NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];

        public ScannerSettings()
        {
            InitializeComponent();
            this.BindingContext = appdata;

            Save.Clicked += Save_Clicked;
            if (Application.Current.Properties.ContainsKey("UsingScanner"))
            {
                // The value was stored as a bool's ToString text, so bool.Parse reads it back; any
                // other text would throw.
                scannerCheckbox.IsToggled = bool.Parse(Application.Current.Properties["UsingScanner"].ToString());
            }
            Sizing();
        }
        async void Save_Clicked(object sender, EventArgs e)
        {
            // Ignores taps while the save is awaited, so a second click cannot start an
            // overlapping save.
            this.InputTransparent = true;
            Application.Current.Properties["UsingScanner"] = scannerCheckbox.IsToggled.ToString();
            appdata.IsUsingExternalScanner = scannerCheckbox.IsToggled;
            await Application.Current.SavePropertiesAsync();
            SaveEventHandler?.Invoke("", e);
            this.InputTransparent = false;
        }
        void Sizing() {
            var width = rootPage.Width;
            var height = rootPage.Height;
            // A 390 by 800 root page gives a 300 by 200 popup.
            PopupGrid.WidthRequest = width / 1.3;
            PopupGrid.HeightRequest = height / 4;

        }
        void ToggleChecked(System.Object sender, System.EventArgs e)
        {
            appdata.IsUsingExternalScanner = !appdata.IsUsingExternalScanner;
        }
    }
}
