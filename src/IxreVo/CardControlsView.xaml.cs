/*
 * Lets the user adjust a card gallery's column count, font size, image size, spacing and
 * orientation in a popup, and previews each change live. The constructor snapshots the settings
 * dictionary as JSON and records the starting orientation. It then seeds the sliders from the grid
 * layout and the shared AppData before attaching their handlers. Each slider handler writes a full
 * CardLayoutData for the current layout into the shared dictionary. Save writes that dictionary
 * and the orientation to application properties. Cancel restores the snapshot, and both close the
 * popup through ActionEventHandler and PopupNavigation.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRangeSlider.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardControlsView : ContentView
    {
        /// <summary>
        /// JSON copy of the settings dictionary taken at construction; Cancel deserializes it to
        /// undo every slider edit made while the popup was open.
        /// </summary>
        string originalSettings;
        bool originalOrientation;

        SfListView listView;
        GridLayout gridLayout;
        CardControlsObject cardControlsObject;
        DynamicallyLayout dynamicallyLayout;

        private Color redesignBlue;
        private Color accentColor;

        //Closes popup
        public EventHandler ActionEventHandler { get; set; }

        //Lets us access appdata from within the view
        public AppData appdata => (AppData)rootPage.BindingContext;
        /// <summary>
        /// Set in a field initializer, so it runs before the constructor body and appdata can
        /// already be read there; it takes the first page on the navigation stack.
        /// </summary>
        NavigationScreen rootPage = (NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];

        //Dictionary for font names (internal data checks for these)
        private static Dictionary<int, string> fontSizeNames = new Dictionary<int, string>
        {
            { 10, "Small" },
            { 13, "Small-Medium" },
            { 16, "Medium" },
            { 19, "Medium-Large" },
            { 22, "Large" }
        };

        /// <summary>
        /// The sliders get their starting values before their ValueChanging handlers are attached,
        /// so seeding them does not rewrite cardSettings.
        /// </summary>
        public CardControlsView(ref CardControlsObject cardControls,  SfListView sourceListView, GridLayout sourceGridLayout, DynamicallyLayout layoutCallback)
        {
            InitializeComponent();

            cardControlsObject = cardControls;
            dynamicallyLayout = layoutCallback;
            // The snapshot must come before any handler is attached, because each handler replaces
            // entries in cardSettings.
            originalSettings = JsonConvert.SerializeObject(cardControlsObject.cardSettings);
            listView = sourceListView;
            gridLayout = sourceGridLayout;

            SaveOriginalOrientation();

            // The image-size label and slider are shown only when the app supports adjustable
            // images; Sizing makes the popup taller in that case.
            ImageSizeValue.IsVisible = appdata.HasAdjustableImages;
            ImageSizeSlider.IsVisible = appdata.HasAdjustableImages;
            ColumnSlider.Value = sourceGridLayout.SpanCount;
            FontSizeSlider.Value = appdata.CardFontSize;
            ImageSizeSlider.Value = appdata.ImageSize;
            SpacingSlider.Value = appdata.CardSpacing;

            ColumnSlider.ValueChanging += ColumnSlider_ValueChanging;
            FontSizeSlider.ValueChanging += FontSizeSlider_ValueChanging;
            ImageSizeSlider.ValueChanging += ImageSizeSlider_ValueChanging;
            SpacingSlider.ValueChanging += SpacingSlider_ValueChanging;
            ColumnValue.Text = $"{sourceGridLayout.SpanCount} {Languages.Columns}";
            // CardFontSize must be one of the five dictionary keys (10, 13, 16, 19, 22); any other
            // value makes this lookup throw KeyNotFoundException.
            FontSizeValue.Text = "Font Size: [" + fontSizeNames[appdata.CardFontSize] + "]";
            ImageSizeValue.Text = $"{Languages.ImageSize}: {appdata.ImageSize}";
            SpacingValue.Text = $"{appdata.CardSpacing.ToString()}";

            // Embedded SVG resource names are the assembly name followed by the folder path, for
            // example "<assembly>.Assets.Common.X.svg".
            CloseButton.SVGImageName = $"{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name}.Assets.Common.X.svg";
            RestoreDefaultsButton.SVGImageName = $"{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name}.Assets.Common.RefreshNew.svg";

            // Falls back to DarkBlue when the resource value is null, and the accent below falls
            // back to Orange.
            if(Application.Current.Resources["RedesignBlue"] != null)
            {
                this.redesignBlue = (Color)Application.Current.Resources["RedesignBlue"];
            }
            else
            {
                this.redesignBlue = Color.DarkBlue;
            }

            if(Application.Current.Resources["AccentColor"] != null)
            {
                this.accentColor = (Color)Application.Current.Resources["AccentColor"];
            }
            else
            {
                this.accentColor = Color.Orange;
            }

            RestoreDefaultsButton.BackgroundColor = this.redesignBlue;
            Close.TextColor = this.accentColor;
            Save.ButtonBackgroundColor = this.accentColor;
            Save.TextColor = Color.White;
            Close.Clicked += Cancel_Clicked;
            CloseButton.Clicked += Cancel_Clicked;
            Save.Clicked += Save_Clicked;
            RestoreDefaultsButton.Clicked += Default_Clicked;
            // Re-syncs the column and spacing sliders whenever the view is resized, since the
            // layout callback may change the span count.
            SizeChanged += (object s, EventArgs a) => { UpdateSliderValues(); };

            Sizing();
        }

        /// <summary>
        /// Sizes the popup from the root page: a 1300-wide page gives a 1000-wide popup. An
        /// 800-high page gives 680 with the image slider shown, or 600 without it.
        /// </summary>
        void Sizing()
        {
            double width = rootPage.Width;
            double height = rootPage.Height;

            PopupGrid.WidthRequest = width / 1.3;
            if (appdata.HasAdjustableImages)
                PopupGrid.HeightRequest = height * .85;
            else
                PopupGrid.HeightRequest = height * .75;
            
        }

        //Updates button's states
        private void ViewLifecycleEffect_OnLoaded(object sender, EventArgs e) => SetButtonStates();



        //Saves the original orientation of the gallery for volatile use if the user cancels
        private void SaveOriginalOrientation() => originalOrientation = cardControlsObject.verticalCards;

        //Changes button states based off of the card orientation
        void SetButtonStates()
        {
            // The active orientation button is filled blue with white text, and the other is drawn
            // in reverse.
            if (cardControlsObject.verticalCards)
            {
                VerticalButton.ButtonBackgroundColor = this.redesignBlue;
                VerticalButton.TextColor = Color.White;
                HorizontalButton.ButtonBackgroundColor = Color.White;
                HorizontalButton.TextColor = this.redesignBlue;
            }
            else
            {
                VerticalButton.ButtonBackgroundColor = Color.White;
                VerticalButton.TextColor = this.redesignBlue;
                HorizontalButton.ButtonBackgroundColor = this.redesignBlue;
                HorizontalButton.TextColor = Color.White;
            }
        }

        //Toggles the gallery orientation
        private void ChangeOrientation(object sender, EventArgs args)
        {
            // Flips the orientation, then swaps in the item template stored for that orientation
            // in templateData.
            cardControlsObject.verticalCards = !cardControlsObject.verticalCards;
            listView.ItemTemplate = cardControlsObject.templateData[cardControlsObject.verticalCards];
            // Relayout must run before the sliders are re-read, because it can change SpanCount
            // and CardSpacing.
            dynamicallyLayout();
            UpdateSliderValues();
            SetButtonStates();
        }

        //Updates slider's values after dynamic orientation changes
        void UpdateSliderValues()
        {
            // Reads the values back from the grid and AppData instead of the sliders, so the UI
            // follows whatever the layout callback decided.
            ColumnSlider.Value = gridLayout.SpanCount;
            SpacingSlider.Value = appdata.CardSpacing;
            ColumnValue.Text = $"[{gridLayout.SpanCount}] {Languages.Columns}";
            SpacingValue.Text = $"{Languages.CardHeight}";
        }
        //Updates view when slider is being changed (column counts)
        void ColumnSlider_ValueChanging(object sender, ValueEventArgs e)
        {
            //Changes text and spacing between cells

            int val = (int)e.Value;
            ColumnValue.Text = $"[{val}] {Languages.Columns}";
            // Setting SpanCount on the grid applies the column change at once as a live preview.
            gridLayout.SpanCount = val;

            // Builds a full record from the new value plus the current AppData values, because
            // each entry replaces the whole CardLayoutData for the layout.
            CardLayoutData data = new CardLayoutData
            {
                numColumns = val,
                imageSize = appdata.ImageSize,
                contentSpacing = appdata.CardSpacing,
                fontSize = appdata.CardFontSize
            };

            // The indexer adds the entry if the layout has none yet, or overwrites the existing
            // one.
            cardControlsObject.cardSettings[cardControlsObject.currentLayout] = data;
        }
        /// <summary>
        /// Casting the slider value to int truncates it, so a value of 120.7 becomes 120.
        /// </summary>
        void ImageSizeSlider_ValueChanging(object sender, ValueEventArgs e)
        {
            //Changes text and spacing between cells

            int val = (int)e.Value;
            ImageSizeValue.Text = $"{Languages.ImageSize}: {val}";
            appdata.ImageSize = val;
            // RefreshView redraws the items so the new size in AppData shows at once.
            listView.RefreshView();

            CardLayoutData data = new CardLayoutData
            {
                numColumns = gridLayout.SpanCount,
                imageSize = val,
                contentSpacing = appdata.CardSpacing,
                fontSize = appdata.CardFontSize
            };

            cardControlsObject.cardSettings[cardControlsObject.currentLayout] = data;
        }

        /// <summary>
        /// Same pattern as the other sliders: update AppData, refresh the list, then store a full
        /// record for the current layout.
        /// </summary>
        void SpacingSlider_ValueChanging(object sender, ValueEventArgs e)
        {
            int val = (int)e.Value;
            appdata.CardSpacing = val;
            listView.RefreshView();

            CardLayoutData data = new CardLayoutData
            {
                numColumns = gridLayout.SpanCount,
                imageSize = appdata.ImageSize,
                contentSpacing = val,
                fontSize = appdata.CardFontSize
            };

            cardControlsObject.cardSettings[cardControlsObject.currentLayout] = data;
        }

        /// <summary>
        /// The slider value becomes a key into fontSizeNames, so it must land on 10, 13, 16, 19 or
        /// 22 after truncation, or the label lookup throws.
        /// </summary>
        void FontSizeSlider_ValueChanging(object sender, ValueEventArgs e)
        {
            //Changes text and spacing between cells

            int val = (int)e.Value;
            appdata.CardFontSize = val;
            FontSizeValue.Text = Languages.FontSize + ": [" + fontSizeNames[appdata.CardFontSize] + "]";
            listView.RefreshView();

            CardLayoutData data = new CardLayoutData
            {
                numColumns = gridLayout.SpanCount,
                imageSize = appdata.ImageSize,
                contentSpacing = appdata.CardSpacing,
                fontSize = val
            };

            cardControlsObject.cardSettings[cardControlsObject.currentLayout] = data;
        }

        /// <summary>
        /// Clearing input stops further taps while the popup closes.
        /// </summary>
        async void Save_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;

            //Saves the current database with the new settings
            string  newSettings = JsonConvert.SerializeObject(cardControlsObject.cardSettings);
            // The whole settings dictionary is stored as one JSON string, and the orientation is
            // stored as "True" or "False".
            Application.Current.Properties["cardSettings"] =newSettings;
            Application.Current.Properties["cardOrientation"] = cardControlsObject.verticalCards.ToString();
            // The save task is discarded, not awaited, so the popup closes without waiting for the
            // properties to be written.
            _ = Application.Current.SavePropertiesAsync();

            ActionEventHandler?.Invoke("", e);//Closes popup
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Input is disabled first so a second Cancel or Save cannot run during the close.
        /// </summary>
        async void Cancel_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;

            //Loads the old database, unless something went seriously wrong
            Dictionary<CardLayoutSettings, CardLayoutData> oldSettings = JsonConvert.DeserializeObject<Dictionary<CardLayoutSettings, CardLayoutData>>(originalSettings);
            // Replaces the dictionary with a fresh copy from the snapshot, which drops every edit
            // made by the slider handlers.
            cardControlsObject.cardSettings = oldSettings;


            //Returns the orientation gallery back to what it was before it was changed
            if (cardControlsObject.verticalCards != originalOrientation)
            {
                cardControlsObject.verticalCards = originalOrientation;
            }

            // Relayout runs after both the settings and the orientation are restored, so the
            // gallery is rebuilt from the original values.
            dynamicallyLayout();
            ActionEventHandler?.Invoke("", e);//Closes popup
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Resets only the current layout: its saved entry is removed and the orientation returns
        /// to vertical, while other layouts' entries stay.
        /// </summary>
        void Default_Clicked(object sender, EventArgs e)
        {


            //Check to see if there is saved settings.  If there aren't, there's no need to remove them 
            if (cardControlsObject.cardSettings.ContainsKey(cardControlsObject.currentLayout))
            {
                //Removes any userinputted sizing 
                cardControlsObject.cardSettings.Remove(cardControlsObject.currentLayout);
            }

            //Sets the gallery back to its default position
            if (!cardControlsObject.verticalCards)
            {
                // The template is swapped only when the orientation actually changes.
                cardControlsObject.verticalCards = true;
                listView.ItemTemplate = cardControlsObject.templateData[cardControlsObject.verticalCards];
            }

            //Refreshes view
            dynamicallyLayout();
            // Re-reads the sliders after the relayout so they show the values the callback
            // restored.
            UpdateSliderValues();
        }


        //This is how we are going to dynamically set stuff while orientation changes
        public delegate void DynamicallyLayout(bool defaultLayout = false);
    }
}
