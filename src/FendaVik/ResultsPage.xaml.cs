using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.KeyboardHelper;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Rg.Plugins.Popup.Services;
using System.Diagnostics;
using System.Net.Http;
using Newtonsoft.Json;
using System.Timers;
using IxreVo;

namespace FendaVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsPage : ContentPage
    {
        #region BUILD
        private int scrollToRow; //row value of listview you need to scroll to
        private double toolTipHeight; //height of scrollbar tooltip, required to determine position
        private bool scrollbarToListView; //determines whether scroll bar is in control or ListView is
        private bool dragging; //determines whether dragging occured in seek bar without scrollbar reset first
        private System.Timers.Timer toolTipTimer = new System.Timers.Timer(); //timer for tooltip dissappearing
        private bool firstAppearance = true; //sees if first appearance of page
        private PartAdjustorPage partDetailsPage; //page for check
        private IxreVo.PopupDialog<string> popup; //popup page to sit on top of page
        private bool showingPopup; //determines if popup is shown
        private double screenSizeInches; //size of device screen in inches
        public bool isAndroid = false; //if device is Android
        public bool isPhone = false; //if phone
        public string initialSearchTerm; //initial search term to search by parse code blank on first load
        public bool isInitialSearch = true; // is initial search or not
        public bool scanned = false; //if scan was used
        public bool switchTheme = false; //theme
        private IxreVo.MFGCustomDict selectedCard; //currently selected card
        private Stopwatch scanTimer = new Stopwatch(); //timer for scans

        public IxreVo.CardControlsObject cardControlsObject; //card layout settings
        public AppData appdata => (AppData)rootPage.BindingContext; //create app data
        private MfgAdjustmentServiceManager Service => rootPage.Service; //service
        public bool verticalCards => cardControlsObject.verticalCards; //vertical cards or not

        //results of the inventory search
        private List<IxreVo.MFGCustomDict> invSearchResults
        {
            get { return appdata.InvSearchResults; }
            set { appdata.InvSearchResults = value; }
        }

        //root navigation page
        private NavigationScreen rootPage = (NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];

        //filters used in search
        private Dictionary<string, string> filtersList = new Dictionary<string, string>();

        /* 
            ==================================
            ==========CONSTRUCTORS============
            ==================================
        */

        //constructor
        public ResultsPage(Dictionary<string,string> searchParams, Dictionary<string,string> prevPageFiltersList, List<IxreVo.SearchCriteria> prevPageCriteria, List<IxreVo.Criterion> initialCriteria, bool scanned = false) //search params and filters
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent(); //interface
            templatePortrait = new DataTemplate(new PortraitTemplateLoader { root = this }.LoadDataTemplate);

            filtersList = prevPageFiltersList; //push in filters from prev page
            currentCriteria = prevPageCriteria; //push in criteria from prev page

            initialSearchTerm = searchParams["SearchValue"]; //intial search term
            this.scanned = scanned; //whether or not a scan was used to go to page

            //criteria on page
            foreach (var criterion in initialCriteria)
            {
                this.AddCriterion(criterion);
            }

            //platforms
            if (Device.RuntimePlatform == "Android") isAndroid = true;

            //screen size
            screenSizeInches = DependencyService.Get<IScreenSizeInches>().GetScreenSizeInches();
            // Screens under 7.9 inches are treated as phones.
            isPhone = screenSizeInches < AppConstants.phoneTabletCutoff;

            CultureInfo ci = new CultureInfo(Application.Current.Properties["currentLanguage"] as string); //culture
            Languages.Culture = ci; //configure language to change any string depending on device language
            DependencyService.Get<ILocalize>().SetLocale(ci); //export for android
            if (Application.Current.Properties.ContainsKey("imageBuffer"))
            { //remove any images that may be stuck in body
                Application.Current.Properties.Remove("imageBuffer");
            }
            //card settings
            cardControlsObject = new IxreVo.CardControlsObject(templatePortrait, templateLandscape);
            if (Application.Current.Properties.ContainsKey("cardSettings"))
            {
                var jsonString = Application.Current.Properties["cardSettings"] as string;
                // Saved card settings replace the defaults entirely. The 2-column default applies
                // only when none are stored.
                cardControlsObject.cardSettings = JsonConvert.DeserializeObject<Dictionary<IxreVo.CardLayoutSettings, IxreVo.CardLayoutData>>(jsonString);
            }
            else
            {
                cardControlsObject.cardSettings[cardControlsObject.currentLayout] = new IxreVo.CardLayoutData
                {
                    numColumns = 2,
                    contentSpacing = AppConstants.DefaultCardSpacing,
                    fontSize = 13
                };
            }
            if (Application.Current.Properties.ContainsKey("cardOrientation")) cardControlsObject.verticalCards = Convert.ToBoolean(Application.Current.Properties["cardOrientation"] as string); //vertical or horizontal cards
            //theme
            if (Application.Current.Properties.ContainsKey("theme")) switchTheme = Convert.ToBoolean(Application.Current.Properties["theme"] as string); //theme
            listView.ItemAppearing += ListView_ItemAppearing; //loading

            SetupScrollBar(); //custom scroll bar

            //run search
            if (isInitialSearch) //if initial page load search includes search from options page and finds only parts
            {
                // The first search starts here without being awaited, so the constructor returns
                // before results arrive.
                SearchHandler(new object(), new EventArgs()); //initial search handler

                //set entry with initial search term
                if (!string.IsNullOrWhiteSpace(initialSearchTerm))
                {
                    SearchText.Text = initialSearchTerm;
                    ClearContainer.IsVisible = true;
                }
                else
                {
                    if (Device.RuntimePlatform == "iOS" || appdata.IsUsingExternalScanner)
                    {//focus cursor in text box to listen for external scanner input ios only
                        FocusInput(); //focus
                        // With an external scanner, focus stays in the box to catch its input, but
                        // the on-screen keyboard is kept hidden.
                        KeyboardEffect.SetEnableKeyboard(SearchText, !appdata.IsUsingExternalScanner); //hide keyboard
                    }
                }
            }

            //texts
            SearchText.Placeholder = Languages.Search; //search bar text
            SearchText.PlaceholderColor = Color.Black; //search bar placeholder color
            SearchText.TextChanged += SearchText_TextChanged; //realtime dynamic removal and dropping of results

            Enter.Clicked += SearchHandler; //Search button event
            SearchText.Completed += SearchHandler; //search with keyboard event
            Clear.Clicked += (s, a) => { //clear search box event
                SearchText.Text = "";
                if (Device.RuntimePlatform == "iOS" || appdata.IsUsingExternalScanner)
                {//focus cursor in text box to listen for external scanner input ios only
                    FocusInput(); //focus
                }
                KeyboardEffect.SetEnableKeyboard(SearchText, !appdata.IsUsingExternalScanner); //hide keyboard
            };

            if (Device.RuntimePlatform == "iOS" || appdata.IsUsingExternalScanner)
            {//focus cursor in text box to listen for external scanner input ios only
                FocusInput(); //focus
            }

            KeyboardEffect.SetEnableKeyboard(SearchText, !appdata.IsUsingExternalScanner); //hide keyboard
        }
        #endregion


        /* 
            ==================================
            ========CUSTOM SCROLLBAR==========
            ==================================
        */

        #region CUSTOM SCROLLBAR
        //custom scroll bar set up
        private void SetupScrollBar()
        {
            scrollbar.ValueChanging += Scrollbar_ValueChanging; //listen for value changing
            listView.ScrollStateChanged += ListView_ScrollStateChanged; //shut off custom scroll bar when using listview

            toolTip.SizeChanged += (s, a) => { //ToolTipHeight
                toolTipHeight = ((Frame)s).Height;
            };

            scrollbar.TrackColor = Color.FromHex("#021f59"); //color of background track
            scrollbar.TrackSelectionColor = Color.FromHex("#021f59"); //color between min value and thumb
            scrollbar.KnobColor = Color.FromHex("021f59"); //color of circle thumb that moves

            scrollbar.DragCompleted += Scrollbar_DragCompleted; //ends dragging event

            scrollbar.DragStarted += (s, a) => //function to shut off scrolling with scroll instead of scroll bar
            {
                // Marks the custom bar as in control, so list scroll events stop overwriting its
                // value.
                scrollbarToListView = true;
                dragging = true;
                toolTipTimer.Stop();
            };

            var listViewScroll = listView.GetScrollView();

            listViewScroll.Scrolled += (s, a) => //move scroll bar with listview scroll
            {
                // The scroll offset is turned into a fraction of the scrollable range and mapped
                // onto the negative track. This is skipped while the scroll bar is driving, so the
                // two don't move each other in a loop.
                if (!scrollbarToListView) scrollbar.Value = listViewScroll.ScrollY / (listViewScroll.ContentSize.Height - listViewScroll.Height) * scrollbar.Minimum; //sets scroll bar value to reflect scrolling when using listview scroll
            };
        }


        //end drag event
        async void Scrollbar_DragCompleted(object sender, DragThumbEventArgs e)
        {
            // The row is scrolled only after the fade finishes. dragging is cleared last, so a
            // late timer tick cannot act mid-drag.
            await toolTip.FadeTo(0, 250); //tt effects
            listView.LayoutManager.ScrollToRowIndex(scrollToRow); //scroll to position
            dragging = false; //toggle noting drag occurrance
        }


        //attempt to fix native scrollbar
        void ListView_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            var listViewScroll = listView.GetScrollView();

            //toggle between listview scrollbar and custom one
            if (e.ScrollState == ScrollState.Dragging)
            {
                // Any finger drag on the list switches to the custom bar and hides the native one.
                scrollbarToListView = true;
                listViewScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                scrollbar.FadeTo(1, 250);
                scrollbar.IsEnabled = true;
            }
            else if (e.ScrollState != ScrollState.Programmatic)
            {
                scrollbarToListView = false;
                listViewScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Default;
                scrollbar.IsEnabled = false;
            }
        }

        //timer that hides the tooltip
        async void ToolTipTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a worker thread. The timer is stopped so it
            // fires once, and the UI work is sent to the main thread.
            toolTipTimer.Stop(); //shutoff repeat

            // If a new drag has started since the timer was set, the tooltip stays up.
            if (!dragging)
            {
                Device.BeginInvokeOnMainThread(async () =>
                    {
                        await toolTip.FadeTo(0, 250); //tt effects
                        listView.LayoutManager.ScrollToRowIndex(scrollToRow); //scroll to row
                    }
                );
            }
        }
        #endregion


        /* 
            ==================================
            ==========BUSY SETTINGS===========
            ==================================
        */

        #region BUSY SETTINGS
        //onload
        void ListView_ItemAppearing(object sender, Syncfusion.ListView.XForms.ItemAppearingEventArgs e)
        {
            // The first card to appear means results have rendered, so the busy overlay and input
            // block are lifted.
            this.ScreenDimmer.IsVisible = ActivityIndicator.IsRunning = ActivityIndicator.IsVisible = this.InputTransparent = false;
        }

        //turn busy stuff on and off
        public void ShowHideBusy(bool busy)
        {
            // Turns input off on the whole page while busy, so no second search starts over a
            // running one.
            ScreenDimmer.IsVisible = ActivityIndicator.IsRunning = ActivityIndicator.IsVisible = this.InputTransparent = busy;
        }
        #endregion


        /* 
            ==================================
            ===========SEARCH LOGIC===========
            ==================================
        */

        #region SEARCH LOGIC

        //thumb value changing
        void Scrollbar_ValueChanging(object sender, Syncfusion.SfRangeSlider.XForms.ValueEventArgs e)
        {
            if (scrollbarToListView)
            {
                var cards = (List<IxreVo.MFGCustomDict>)listView.ItemsSource; //cast to cards
                // The track runs from 0 at the top to a negative Minimum, so the value is negated
                // and read as a percentage of the list. This assumes the full range is 0 to -100.
                // For example, -50 over 40 cards gives 20, and -100 gives 40, which the next line
                // clamps.
                int cardIndex = (int)(e.Value * -1f / 100f * cards.Count); //get true scroll bar value

                // At the very bottom of the track the index equals Count, one past the last card,
                // so it is pulled back to Count - 1.
                if (cardIndex > cards.Count - 1) cardIndex = cards.Count - 1; //make sure no index out of bounds error happens

                //stop effects from animation and schedule new ones
                toolTipTimer.Stop();
                // The handler is detached before the timer is replaced, so the old timer no longer
                // holds a subscription and the new timer gets exactly one.
                toolTipTimer.Elapsed -= ToolTipTimer_Elapsed;
                toolTipTimer = new System.Timers.Timer(500);
                toolTip.FadeTo(1, 100);

                // Cards are laid out SpanCount per row and ScrollToRowIndex takes a row, so the
                // card index is divided by the span. For example, card 7 with 2 columns is row 3.
                scrollToRow = cardIndex / layout.SpanCount; //set position to scroll to if needed when touch is ended

                //change tooltip UI
                toolTipLine1.Text = (string)cards[cardIndex]["Part_Number"];
                toolTipLine2.Text = Languages.Bin + " " + cards[cardIndex]["Material_Location_Code"];
                toolTipLine3.Text = Languages.Quantity + " " + cards[cardIndex]["Quantity_Posted"];
                toolTipLine4.Text = Languages.Tag + " " + cards[cardIndex]["Tag_Number"];
                toolTipLine5.Text = cardIndex + 1 + " " + Languages.Of + " " + cards.Count +" " + Languages.Results;

                //custom height tool tip reposition
                double trackLength = scrollbar.Height-25;
                // Fraction of the way down the track, from 0 at the top to 1 at Minimum.
                double fractionDown = Math.Abs(e.Value / scrollbar.Minimum); //get percent of scroll away from top
                // The top and bottom margins centre the tooltip on the thumb within the track
                // height less 25. For example, with a height of 425, halfway down and a tooltip
                // height of 40, each margin is 400 * 0.5 - 20 = 180.
                double topMargin = trackLength * fractionDown - (toolTipHeight / 2); //get new y placmement
                double bottomMargin = trackLength - trackLength * fractionDown - (toolTipHeight / 2); //get new y placmement

                // Near the ends, a margin would go negative. It is pinned to 0, and the opposite
                // margin takes the rest of the height, so the tooltip stays inside the track.
                if (topMargin < 0) //too low corrections
                {
                    topMargin = 0;
                    bottomMargin = scrollbar.Height - toolTipHeight;
                }

                if (bottomMargin < 0) //too high corrections
                {
                    bottomMargin = 0;
                    topMargin = scrollbar.Height - toolTipHeight;
                }

                toolTip.Margin = new Thickness(0, topMargin, 0, bottomMargin); //set new osition

                //set up timer
                toolTipTimer.Elapsed += ToolTipTimer_Elapsed; //set up timout for tooltip display
                // While the thumb is held down, no hide timer runs. DragCompleted fades the
                // tooltip and scrolls instead.
                if (!dragging) toolTipTimer.Start();
            }
        }


        //async task
        async void SearchHandler(object sender, EventArgs e) //async search event handler
        {
            await Search();
        }

        public async Task Search() //async task used to re-search caller
        {
            await rootPage.TryCatch(SearchDelegate);
        }
        private async Task SearchDelegate(params Object[] args)
        {
            await LoadingMessage(ReloadingMessage.Search, true);
            ShowHideBusy(true);

            filtersList = new Dictionary<string, string>(); //refresh results filters
            searchParams.Clear(); //clear search params
            filtersList.Clear();

            foreach (Criterion criterion in CriteriaLayout.Children)
            {
                filtersList.Add(criterion.type.ToString(), criterion.value.Text);
            }

            // The first search takes the term passed in from the previous page rather than the
            // text box, then clears the flag so later searches read the box.
            if (isInitialSearch)
            { //if it's the first search
                searchParams.Add("SearchValue", initialSearchTerm); //store searchValue in the searchParams json
                SearchText.Text = initialSearchTerm; //display search term in searchbar
                if (filtersList.Count != 0) Filters.IsVisible = true; //show filter panel
                isInitialSearch = false; //not first search anymore
            }
            else
            {
                if (String.IsNullOrEmpty(SearchText.Text)) SearchText.Text = ""; //if searchText is null or empty, clear the searchbar text box
                searchParams.Add("SearchValue", SearchText.Text); //put new search in the searchParams
            }

            //update filter list
            filtersList = new Dictionary<string, string>();
            // The filter list is rebuilt from the criteria currently on screen before the search
            // field is added.
            foreach (Criterion criterion in CriteriaLayout.Children)
            {
                filtersList.Add(criterion.type.ToString(), criterion.value.Text);
            }

            scanned = false;

            // The scan type decides which field the search value filters on. An empty value always
            // falls back to Part_Number.
            if (appdata.ScanType == "Tag Number" && searchParams["SearchValue"] != "")
            {
                filtersList.Add("Tag_Number", searchParams["SearchValue"]);
            }
            else if (appdata.ScanType == "Part Number ID" && searchParams["SearchValue"] != "")
            {
                filtersList.Add("Part_Number_ID", searchParams["SearchValue"]);
            }
            else
            {
                filtersList.Add("Part_Number", searchParams["SearchValue"]);
            }

            //request
            invSearchResults = await rootPage.TryCatch<List<IxreVo.MFGCustomDict>>(Service.SearchInventory, searchParams, filtersList, appdata); //get results from search
            DynamicallyLayout(false); //update JSON list

            //reset position
            scrollbar.Value = 0d;
            scrollbarToListView = true;

            ShowHideBusy(false);
            await LoadingMessage(ReloadingMessage.Search, false);
        }
        #endregion


        /* 
            ==================================
            ============PRIVILEGES============
            ==================================
        */

        #region PRIVILEGES
        //check privileges
        private async void CheckPrivileges()
        {
            // The privilege call is only made on API version 1 or higher. Older services skip the
            // check.
            if (Service.APIVersion >= MobileMfgAPIVersions.V1)
            {
                if (!await rootPage.TryCatch<bool>(Service.GetMfgInventoryAdjPrivileges<bool>))
                {
                    await Utilities.ShowPromptDialog(Languages.Error, Languages.InsufficientPrivilegesToAccess + Languages.AppNameInventory);
                    await rootPage.GoToConnectionInfo();
                }
            }
        }
        #endregion


        /* 
            ==================================
            ==========SEARCH CRITERIA=========
            ==================================
        */

        #region SEARCH CRITERIA
        //if using criteria, then update the search on the fly
        public List<IxreVo.SearchCriteria> currentCriteria = new List<IxreVo.SearchCriteria>();

        //button that brings up the filter options
        private async void FiltersButton_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            // Only a change in the number of criteria triggers a new search. Editing a value while
            // keeping the count does not.
            int criteriaCountBefore = CriteriaLayout.Children.Count;

            CriteriaDialogView criteriaDialog = new CriteriaDialogView(null, this) { BindingContext = this.BindingContext };
            popup = new IxreVo.PopupDialog<string>(criteriaDialog, false);
            criteriaDialog.ActionEventHandler += (str, obj) =>
            {
                this.InputTransparent = true;
                // Completing this source ends the await on PageClosedTask below, which closes the
                // popup.
                popup.PageClosedTaskCompletionSource.SetResult((string)str);
                this.InputTransparent = false;
            };
            await PopupNavigation.Instance.PushAsync(popup);
            await popup.PageClosedTask;
            await rootPage.PopPopup();

            if (CriteriaLayout.Children.Count != criteriaCountBefore)
            { //check if different
                await Search();
            }
            this.InputTransparent = false;
        }

        //initial criteria object
        public List<IxreVo.Criterion> initialCriteria = new List<IxreVo.Criterion>();

        //this will add a copy of the criterion and remove theoriginal
        public void AddCriterion(IxreVo.Criterion criterionToCopy)
        {
            CriteriaLayout.WidthRequest = Filters.Width - 30;

            // The colon is stripped from the label so the chip shows just the name.
            var criterion = new IxreVo.Criterion(criterionToCopy.name.Text.Replace(':',' ').Trim(), criterionToCopy.type);
            criterion.value.Text = criterionToCopy.value.Text;
            criterion.labelsFrame.BackgroundColor = (Color)Application.Current.Resources["MainColor"];
            criterion.name.TextColor = Color.White;
            criterion.value.TextColor = Color.White;

            // A click can arrive twice, so this flag lets only the first one remove the chip and
            // search again.
            bool notFired = true;
            criterion.clear.Clicked += async (s, a) =>
            {
                if (notFired)
                { //weird thing here with double firing clicks
                    notFired = false; //only once man!
                    CriteriaLayout.Children.Remove(criterion);
                    this.currentCriteria.Remove(criterion.type);
                    // "Clear all" only makes sense with two or more chips. The panel hides when
                    // none are left.
                    ClearAllFrame.IsVisible = (CriteriaLayout.Children.Count > 1);
                    Filters.IsVisible = (CriteriaLayout.Children.Count == 0 ? false : true);
                    await Search();
                }
            };

            CriteriaLayout.Children.Add(criterion);

            Filters.IsVisible = true;
            ClearAllFrame.IsVisible = CriteriaLayout.Children.Count > 1;
        }

        //runs search and re-initializes search params
        private Dictionary<string, string> searchParams = new Dictionary<string, string>();

        //clear all criteria
        private async void ClearAllCriteria_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            int size = CriteriaLayout.Children.Count;
            // Removing index 0 size times empties the layout without shifting past items, as a
            // forward index would.
            for (int i = 0; i < size; i++)
            {
                CriteriaLayout.Children.RemoveAt(0);
            }

            currentCriteria = new List<IxreVo.SearchCriteria>();
            Filters.IsVisible = false;
            ClearAllFrame.IsVisible = false;
            await Search();

            this.InputTransparent = false;
        }

        //to be used with the criteria page... in case criteria was removed there it's removed here
        public void MirrorRemoveCriteria(IxreVo.SearchCriteria criterionToRemove)
        {
            var list = CriteriaLayout.Children;
            foreach (var child in list)
            {
                if (child is Criterion && (child as Criterion).type == criterionToRemove)
                {
                    CriteriaLayout.Children.Remove(child);
                    // The loop stops right after removing the item, so the collection is not
                    // touched again during enumeration.
                    break;
                }
            }
            this.ClearAllFrame.IsVisible = (CriteriaLayout.Children.Count > 1);
            Filters.IsVisible = (CriteriaLayout.Children.Count == 0 ? false : true);
        }
        #endregion
    }
}
