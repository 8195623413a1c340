/*
 * Drives an inventory search page: on first appearance it checks the backend version, logs in,
 * stores the session token, picks the warehouse and scan type, and starts a one-minute heartbeat.
 * A search reads the entry text, the filter pills in CriteriaLayout and the chosen scan type,
 * builds a filter dictionary and pushes a ResultsPage, then resets the page. Typing timing is
 * tracked so that text arriving all at once and completed quickly is flagged as scanned, and the
 * camera scan dialog sets the same flag. Popups for filters, scanner settings, scan type and
 * language block input with InputTransparent while they are awaited. Shared state lives in the
 * AppData bound to the root navigation page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.KeyboardHelper;

namespace FendaVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventorySearch : ContentPage
    {
        public delegate System.Threading.Tasks.Task SearchFunction();

        public System.EventHandler LanguagesEventHandler { get; set; }
        /// <summary>
        /// Reads the AppData that is the BindingContext of the root navigation page, so every page
        /// built on that root shares one data object.
        /// </summary>
        public IxreVo.AppData appdata
        {
            get
            {
                return (IxreVo.AppData)rootPage.BindingContext;

            }
        }

        IxreVo.MfgAdjustmentServiceManager Service
        {
            get
            {
                return rootPage.Service;
            }
        }

        /// <summary>
        /// Rebuilt on each search from the pills plus one search-text entry, then cleared once the
        /// results page has been pushed.
        /// </summary>
        private Dictionary<string,string> filtersList = new Dictionary<string, string>();

        IxreVo.MFGCustomDict selectedCard;
        IxreVo.PopupDialog<string> popup;
        /// <summary>
        /// Proxies AppData.InvSearchResults so the results outlive this page instance.
        /// </summary>
        private List<IxreVo.MFGCustomDict> invSearchResults
        {
            get
            {
                return this.appdata.InvSearchResults;
            }
            set
            {
                this.appdata.InvSearchResults = value;
            }
        }
        
        /// <summary>
        /// Gates the one-time setup in OnAppearingDelegate; ShowLanguageOptions sets it false on
        /// its replacement page so that setup is skipped there.
        /// </summary>
        public bool FirstAppearance { get; set; } = true;
        /// <summary>
        /// While true, OnBackButtonPressed skips its navigation to the connection screen.
        /// </summary>
        bool showingPopup;
        Stopwatch scanTimer = new Stopwatch();
        Stopwatch watch = new Stopwatch();
        System.Timers.Timer timer = new System.Timers.Timer(2500) { AutoReset = false };
        double screenSizeInches;
        public IxreVo.WrapLayout wrapLayout = new IxreVo.WrapLayout();
        public bool isAndroid, isPhone;

        /// <summary>
        /// fromEmptyString and scanned carry the scan-versus-typing decision from the text events
        /// to the next search; viewAll asks the next search to blank the text.
        /// </summary>
        bool fromEmptyString, scanned, viewAll;
        public List<IxreVo.SearchCriteria> currentCriteria = new List<IxreVo.SearchCriteria>();
        // Reference to the current navigation screen
        IxreVo.NavigationScreen rootPage = (IxreVo.NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];
        public InventorySearch DataContext { get; private set; }

        public IxreVo.CardControlsObject cardControlsObject;
        public bool verticalCards
        {
            get
            {
                return cardControlsObject.verticalCards;
            }
        }

        public InventorySearch()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            DataContext = this;
            // Requires a "currentLanguage" string in the application properties; the culture is
            // applied both to the resource strings and to the platform through ILocalize.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(Application.Current.Properties["currentLanguage"] as string);
            IxreVo.Languages.Culture = ci;
            DependencyService.Get<IxreVo.ILocalize>().SetLocale(ci);


            // The banner's column widths follow its height, so they are recomputed whenever it
            // resizes.
            MenuBanner.SizeChanged += MenuBannerSizing;

            // SearchText_Completed is attached here, before SearchHandler is attached in
            // OnAppearing, so the scan flag is settled before the search reads it.
            this.SearchText.TextChanged += SearchText_TextChanged;
            this.SearchText.Completed += SearchText_Completed;
            this.SearchText.Focused += SearchText_Focused;

            this.Clear.Clicked += (s, a) =>
            {
                this.SearchText.Text = "";

                // With an external scanner the entry must hold focus so scanned text lands in it,
                // since the scanner does not type through a keyboard.
                if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS || appdata.IsUsingExternalScanner) // Scanner is not keyboard
                {
                    FocusInput();
                }
            };

            if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS || appdata.IsUsingExternalScanner) // Scanner is not keyboard
            {
                FocusInput();
            }

            // The on-screen keyboard is suppressed while an external scanner is in use.
            KeyboardEffect.SetEnableKeyboard(this.SearchText, !appdata.IsUsingExternalScanner);
        }

        /// <summary>
        /// Shows the criteria dialog modally and waits until the dialog reports an action, then
        /// removes the popup and re-enables touches.
        /// </summary>
        private async void FiltersButton_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;

            IxreVo.CriteriaDialogView content = new IxreVo.CriteriaDialogView(this, null)
            {
                BindingContext = BindingContext
            };

            popup = new IxreVo.PopupDialog<string>(content, allowExitOnClick: false, showCloseButton: false, customCloseText: "");
            content.ActionEventHandler += (str, obj) =>
            {
                // SetResult can complete the task only once, so the dialog's action event must
                // fire once per popup.
                popup.PageClosedTaskCompletionSource.SetResult((string)str);
            };

            await PopupNavigation.Instance.PushAsync(popup, true);
            await popup.PageClosedTask;
            await rootPage.PopPopup();

            this.InputTransparent = false;
        }

        /// <summary>
        /// Routes appearance work through the root page's TryCatch so that failures during setup go
        /// through its handling.
        /// </summary>
        protected async override void OnAppearing()
        {
            await rootPage.TryCatch(OnAppearingDelegate);
            return;
        }

        private async Task OnAppearingDelegate(params object[] args)
        {
            // The base call lives inside the delegate so it also runs under TryCatch.
            base.OnAppearing();

            if (FirstAppearance)
            {
                this.ShowHideBusy(true);

                this.FirstAppearance = false;

                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    this.isAndroid = true;
                }

                screenSizeInches = DependencyService.Get<IxreVo.IScreenSizeInches>().GetScreenSizeInches();

                // Example: a screen smaller than phoneTabletCutoff inches is treated as a phone
                // and gets a smaller, start-aligned scan label.
                isPhone = (screenSizeInches < IxreVo.AppConstants.phoneTabletCutoff);

                if (isPhone)
                {
                    ScanSearch.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                    ScanSearch.HorizontalOptions = LayoutOptions.Start;
                }

                // First lets see if we can even communicate with the backend and that it is up and running
                IxreVo.MobileMfgVersionResult versionCheckResult = await Service.VersionCheck();

                // Any result other than Ok shows the mapped error and sends the user back to the
                // connection screen without logging in.
                if (versionCheckResult != IxreVo.MobileMfgVersionResult.Ok)
                {
                    string message = IxreVo.MFGServiceManager.GetVersionCheckError(versionCheckResult);
                    await DisplayAlert(IxreVo.Languages.Error, message, "Okay");
                    await rootPage.GoToConnectionInfo();
                    return;
                }

                await rootPage.HandleLogin();

                // set the sessionToken
                if (this.appdata.CurrentResult != null && IxreVo.Utilities.HasValueFor<string>(this.appdata.CurrentResult, "result"))
                {
                    this.appdata.SessionToken = (string)this.appdata.CurrentResult["result"];
                }
                else
                {
                    throw new Exception("Failed to find a session token after Login.");
                }


                if (!await rootPage.EnsureLoginAndCompany())
                {
                    ShowHideBusy(false);
                    await IxreVo.Utilities.ShowPromptDialog(IxreVo.Languages.Error, IxreVo.Languages.ProblemLoggingInToServer);
                    await rootPage.GoToConnectionInfo();

                    return;
                }

                this.appdata.CurrentCompany = this.appdata.SelectedCompany.Name; //Makes it easy to display and pass in JSON calls
                // Runs under TryCatch and stores its result as the user's warehouse code, which is
                // also the fallback for WarehouseCode below.
                string defaultWarehouseCode = await rootPage.TryCatch<string>(Service.InitializeMfgInventoryAdjustmentArea);
                this.appdata.UserWarehouseCode = defaultWarehouseCode;

                // Defaults the scan type to "Part Number" when nothing has been chosen yet, so
                // SearchDelegate always has a type to branch on.
                if (String.IsNullOrWhiteSpace(this.appdata.ScanType))
                {
                    this.appdata.ScanType = "Part Number";
                }

                if (String.IsNullOrWhiteSpace(this.appdata.WarehouseCode))
                {
                    this.appdata.WarehouseCode = this.appdata.UserWarehouseCode; // Forces the use of the default warehouse code if there isn't one
                }

                // Not awaited: the privilege check runs alongside the rest of the setup and may
                // redirect to the connection screen on its own.
                CheckPrivileges();

                if (this.appdata.NoCameraPermissions)
                {
                    this.Scan.IsEnabled = false;
                    this.Scan.Opacity = .5;
                }

                // Stops and drops any earlier heartbeat before creating a new one, so this path
                // leaves only the new timer running.
                if (this.appdata.HeartbeatTimer != null)
                {
                    this.appdata.HeartbeatTimer.Stop();
                    this.appdata.HeartbeatTimer = null;
                }

                // Fires every 60000 ms and repeats because of AutoReset; each tick refreshes the
                // service session on the main thread.
                this.appdata.HeartbeatTimer = new System.Timers.Timer(60000) { AutoReset = true, Enabled = true };
                this.appdata.HeartbeatTimer.Elapsed += (sender, eventargs) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Service.TimeoutRefresh();
                    });
                };
            }

            // Detaching before attaching keeps exactly one SearchHandler on each event no matter
            // how often the page appears.
            Enter.Clicked -= SearchHandler;
            Enter.Clicked += SearchHandler;
            SearchText.Completed -= SearchHandler;
            SearchText.Completed += SearchHandler;

            ShowHideBusy(false);
        }

        /// <summary>
        /// One chained assignment sets the spinner's visibility and running state, the dimmer and
        /// the input block to the same value.
        /// </summary>
        public void ShowHideBusy(bool busy)
        {
            this.ActivityIndicator.IsVisible = this.InputTransparent = ScreenDimmer.IsVisible = this.ActivityIndicator.IsRunning = busy;
        }


        /// <summary>
        /// Only APIs at V1 or later are asked for privileges; a false answer shows an error naming
        /// the inventory app and returns to the connection screen.
        /// </summary>
        async void CheckPrivileges()
        {
            if (Service.APIVersion >= IxreVo.MobileMfgAPIVersions.V1) // Only necessary after v0
            {
                if (!await rootPage.TryCatch<bool>(Service.GetMfgInventoryAdjPrivileges<bool>))
                {
                    await IxreVo.Utilities.ShowPromptDialog(IxreVo.Languages.Error, IxreVo.Languages.InsufficientPrivilegesToAccess + IxreVo.Languages.AppNameInventory);
                    await rootPage.GoToConnectionInfo();
                }
            }
        }

        /// <summary>
        /// Resolves flags from the sender before searching: the Enter button always counts as
        /// manual entry, and a sender equal to ViewAll's parent marks a view-all search.
        /// </summary>
        async void SearchHandler(object sender, EventArgs e)
        {
            if (sender == Enter)
            {
                scanned = false;
            }
            else if (sender == ViewAll.Parent)
            {
                viewAll = true;
            }
            await this.Search();
            return;
        }

        private async Task Search()
        {
            await rootPage.TryCatch(this.SearchDelegate);
        }

        /// <summary>
        /// Builds the search from the current text, the pills and the scan type, opens the results
        /// page, and then clears the text, pills and criteria for the next search.
        /// </summary>
        private async Task SearchDelegate(params object[] args)
        {
            this.ShowHideBusy(true);

            // Null text becomes empty, and a view-all search discards any typed text; viewAll is
            // reset so it applies to one search only.
            if (String.IsNullOrEmpty(SearchText.Text) || viewAll)
            {
                SearchText.Text = "";
            }
            viewAll = false;

            List<IxreVo.Criterion> pillsList = new List<IxreVo.Criterion>();
            filtersList = new Dictionary<string, string>();
            // Each pill's type must be distinct, because Dictionary.Add throws on a repeated key;
            // a pill whose type string equals the text key added below would throw the same way.
            foreach (var pill in CriteriaLayout.Children)
            {
                pillsList.Add((IxreVo.Criterion)pill);
                filtersList.Add((pill as IxreVo.Criterion).type.ToString(), (pill as IxreVo.Criterion).value.Text);
            }
            // Empty text always falls to the last branch: with ScanType "Tag Number" and text "",
            // the filter added is Part_Number = "".
            if (appdata.ScanType == "Tag Number" && SearchText.Text != "")
            {
                filtersList.Add("Tag_Number", SearchText.Text);
            }
            else if (this.appdata.ScanType == "Part Number ID" && SearchText.Text != "")
            {
                filtersList.Add("Part_Number_ID", SearchText.Text);
            }
            else
            {
                filtersList.Add("Part_Number", SearchText.Text);
            }

            // The base parameters carry the area GUID, the raw search text and the warehouse; the
            // pills, criteria types and scan flag go along separately.
            ResultsPage resultsPage = new ResultsPage(
                new Dictionary<string, string> { { "MainAreaGUID", this.appdata.mainAreaGUID }, { "SearchValue", SearchText.Text }, { "WarehouseCode", this.appdata.WarehouseCode } }, filtersList, currentCriteria, pillsList, scanned)
            {
                BindingContext = BindingContext
            };

            await Application.Current.MainPage.Navigation.PushAsync(resultsPage);
            // Runs after the push completes: currentCriteria is replaced with a new list rather
            // than emptied, so the list handed to ResultsPage is not altered by this reset.
            filtersList.Clear();
            ClearAllCriteria_Clicked(null, null);
            SearchText.Text = "";
            ShowHideBusy(false);
        }

        /// <summary>
        /// Opens the camera scan dialog; either a cancel (empty result) or a scan result completes
        /// the awaited popup task.
        /// </summary>
        async void ShowScanDialog(object sender, EventArgs args)
        {
            this.InputTransparent = true;

            ShowHideBusy(true);

            IxreVo.ScanDialogView scanDialogView = new IxreVo.ScanDialogView(QR: false)
            {
                WidthRequest = this.Width
            };

            IxreVo.PopupDialog<string> popup = new IxreVo.PopupDialog<string>(scanDialogView, allowExitOnClick: false, showCloseButton: false, customCloseText: "");
            scanDialogView.CancelButtonEventHandler += (send, obj) =>
            {
                popup.PageClosedTaskCompletionSource.SetResult("");
            };

            scanDialogView.ScanResultEventHandler += (result, obj) =>
            {
                popup.PageClosedTaskCompletionSource.SetResult((string)result);
            };
            try
            {
                ShowHideBusy(false);
                await PopupNavigation.Instance.PushAsync(popup, true);
                string result = await popup.PageClosedTask;
                await rootPage.PopPopup();
                // A cancel returns "", which leaves the page untouched; a scan result is trimmed,
                // flagged as scanned and searched at once.
                if (!String.IsNullOrEmpty(result))
                {
                    this.SearchText.Text = result.Trim();
                    scanned = true;
                    await Search();
                }

            this.InputTransparent = false;
            }
            catch (Exception ex)
            {
                await rootPage.HandleError(ex.Message, null, null, null, ex, true);
            }
        }

        private void ViewLifecycleEffect_OnLoaded(object sender, EventArgs e)
        {
            return;
        }

        /// <summary>
        /// Focusing an empty entry arms the scan detection in SearchText_TextChanged.
        /// </summary>
        private void SearchText_Focused(object sender, FocusEventArgs e)
        {
            if (String.IsNullOrEmpty(this.SearchText.Text))
            {
                fromEmptyString = true;
            }
        }

        /// <summary>
        /// Times how fast text arrives. The stopwatch starts only when the text goes from empty to
        /// non-empty; any later change clears fromEmptyString, so the flag survives only when the
        /// whole value arrives in one change.
        /// </summary>
        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.SearchText.Text == "")
            {
                fromEmptyString = true;
                this.ClearContainer.IsVisible = false;
            }
            else
            {
                if (fromEmptyString && String.IsNullOrEmpty(e.OldTextValue))
                {
                    scanTimer.Reset();
                    scanTimer.Start();
                }
                else
                {
                    fromEmptyString = false;
                }

                this.ClearContainer.IsVisible = true;
            }

            // The scan button is offered only while the entry is empty, and the clear button only
            // while it has text.
            this.Scan.IsVisible = String.IsNullOrEmpty(this.SearchText.Text);
        }

        /// <summary>
        /// Example: a scanner fills the entry in one change and completes 80 ms later, so scanned
        /// becomes true; a person typing "AB" clears fromEmptyString on the second letter, so
        /// scanned becomes false. A zero reading means the stopwatch was reset and never restarted,
        /// so it is not treated as a scan.
        /// </summary>
        private void SearchText_Completed(object sender, EventArgs e)
        {
            scanTimer.Stop();
            // less than 200 ms is considered a scan versus manual entry, there are several things happening, so this has to be set fairly high
            if (scanTimer.ElapsedMilliseconds != 0 && scanTimer.ElapsedMilliseconds < 200 && fromEmptyString)
            {
                scanned = true;
                scanTimer.Reset();
            }
            else
            {
                scanned = false;
            }
        }


        /// <summary>
        /// Both icon columns are square to the banner's inner height. Example: height 65 with
        /// padding of 5 top and 5 bottom gives 55 for each icon column and 55 × 2.8090909 = 154.5
        /// for the logo column.
        /// </summary>
        void MenuBannerSizing(object sender, EventArgs args)
        {
            this.OptionsColumn.Width = this.IndicatorColumn.Width =
                ((this.MenuBanner.Height - this.MenuBanner.Padding.VerticalThickness));

            this.LogoColumn.Width = (this.MenuBanner.Height - this.MenuBanner.Padding.VerticalThickness) * 2.809090909090909;
        }

        /// <summary>
        /// Portrait gives the banner row a 0.07 star share and landscape 0.12; the controls in the
        /// search row take that row's height. Example: a width of 400 makes ScanSearch 400 − 30 −
        /// 146 = 224 wide.
        /// </summary>
        void Sizing(object sender, EventArgs args)
        {
            this.BannerRow.Height = this.Height > this.Width ? new GridLength(.07, GridUnitType.Star) : new GridLength(.12, GridUnitType.Star);
            this.Enter.HeightRequest = this.Scan.HeightRequest = this.SearchText.HeightRequest = this.SearchStack.Height;
            this.ScanSearch.WidthRequest = this.Width - 30 - 146;
        }

        /// <summary>
        /// Removes the first pill of the given type, then updates visibility: Clear All needs at
        /// least two pills and the filters area at least one.
        /// </summary>
        public void MirrorRemoveCriteria(IxreVo.SearchCriteria criterionToRemove)
        {
            foreach (var child in CriteriaLayout.Children)
            {
                if (child is IxreVo.Criterion && ((IxreVo.Criterion)child).type == criterionToRemove)
                {
                    CriteriaLayout.Children.Remove(child);
                    // Breaking right after Remove stops the foreach before it moves on through the
                    // collection it has just changed.
                    break;
                }
            }

            ClearAllFrame.IsVisible = CriteriaLayout.Children.Count > 1;
            Filters.IsVisible = CriteriaLayout.Children.Count != 0;
        }

        /// <summary>
        /// Returning true always consumes the back press, so the page is never popped by it;
        /// without a popup open it goes to the connection screen instead, and the navigation task
        /// is not awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!showingPopup)
            {
                rootPage.GoToConnectionInfo().ContinueWith((task) => { return; });
            }

            return true;
        }

        // Create a Criterion out of a given class of Criterion.
        // This is so that you cannot just Clone a Criterion and it copy over EVERYTHING, it just creates a new one with the same text
        public void AddCriterion(IxreVo.Criterion criterionToCopy)
        {
            CriteriaLayout.WidthRequest = Filters.Width - 30;
            // Colons become spaces and the label is trimmed, so a name of "Bin:" shows as "Bin";
            // the type and value text carry over.
            IxreVo.Criterion criterion = new IxreVo.Criterion(criterionToCopy.name.Text.Replace(':', ' ').Trim(), criterionToCopy.type);
            criterion.value.Text = criterionToCopy.value.Text;
            criterion.labelsFrame.BackgroundColor = (Color)Application.Current.Resources["AccentColor"];
            bool notFired = true; // Used to prevent memory leak
            // The notFired guard makes the removal run once, even if the clear button raises
            // Clicked again.
            criterion.clear.Clicked += async (s,a) =>
            {
                if (notFired)
                {
                    notFired = false;
                    CriteriaLayout.Children.Remove(criterion);
                    this.currentCriteria.Remove(criterion.type);
                    this.ClearAllFrame.IsVisible = CriteriaLayout.Children.Count > 1;
                    this.Filters.IsVisible = CriteriaLayout.Children.Count == 0 ? false : true;
                }

            };

            CriteriaLayout.Children.Add(criterion);
            Filters.IsVisible = true;
            this.ClearAllFrame.IsVisible = CriteriaLayout.Children.Count > 1;
        }

        /// <summary>
        /// The count is read before the loop because it shrinks as children go; with 3 pills,
        /// max_loop is 3 and RemoveAt(0) runs three times.
        /// </summary>
        private void ClearAllCriteria_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            int max_loop = CriteriaLayout.Children.Count;
            for (int i = 0; i < max_loop; ++i)
            {
                CriteriaLayout.Children.RemoveAt(0);
            }
            // Criteria types are reset together with the pills so the two stay in step.
            currentCriteria = new List<IxreVo.SearchCriteria>();
            Filters.IsVisible = false;
            this.ClearAllFrame.IsVisible = false;
            this.InputTransparent = false;
        }
        /// <summary>
        /// The chosen option is matched against the same localized strings used to build the list,
        /// including the About text assembled the same way.
        /// </summary>
        private async void HandleOptions(object sender, EventArgs args)
        {

            this.InputTransparent = true;

            List<String> options = new List<string>() { IxreVo.Languages.ChangeLanguage, IxreVo.Languages.About + " " + IxreVo.Languages.AppNameMfgInventory, IxreVo.Languages.ScannerSettings, IxreVo.Languages.ConnectionInfo };

            IxreVo.OptionsPage optionsPage = new IxreVo.OptionsPage(options, ".Assets.Common.E2Logo.svg");

            string response = await optionsPage.Option(Application.Current.MainPage.Navigation, options);

            if (response == IxreVo.Languages.ConnectionInfo)
            {
                // Sets the root page's straightToConnectionInfo flag before navigating to the
                // connection screen; the navigation is not awaited.
                rootPage.straightToConnectionInfo = true;
                rootPage.GoToConnectionInfo();
            }
            else if (response == IxreVo.Languages.ChangeLanguage)
            {
                await this.ShowLanguageOptions();
            }
            else if (response == IxreVo.Languages.About + " " + IxreVo.Languages.AppNameMfgInventory)
            {
                IxreVo.AboutPage page = new IxreVo.AboutPage();
                page.Initialize(IxreVo.Languages.AppNameMfgInventory, ".Assets.Common.E2Logo.svg"); //Dynamic about pages!
                await Application.Current.MainPage.Navigation.PushAsync(page);
            }
            else if (response == IxreVo.Languages.ScannerSettings)
            {
                var settingsContent = new IxreVo.ScannerSettings();

                var popup = new IxreVo.PopupDialog<string>(settingsContent, allowExitOnClick: false, showCloseButton: false, customCloseText: "");
                settingsContent.SaveEventHandler += (send, obj) =>
                {
                    popup.PageClosedTaskCompletionSource.SetResult("");
                };

                // Marks a popup as open so that the back button does not navigate while the
                // settings are shown.
                this.showingPopup = true;

                await PopupNavigation.Instance.PushAsync(popup, true);
                string result = await popup.PageClosedTask;

                // The scanner setting may have changed, so focus and keyboard state are reapplied
                // from the current value.
                if (Device.RuntimePlatform == Device.iOS || appdata.IsUsingExternalScanner)
                {
                    FocusInput();
                }

                // Either re-enable or disable the keyboard depending on if we feel like supporting it or not
                KeyboardEffect.SetEnableKeyboard(this.SearchText, !appdata.IsUsingExternalScanner);

                this.showingPopup = false;
                await rootPage.PopPopup();
            }

            this.InputTransparent = false;
        }

        /// <summary>
        /// When a language other than Cancel is picked, the page is replaced by a new
        /// InventorySearch, whose constructor applies the culture again.
        /// </summary>
        private async Task ShowLanguageOptions()
        {
            IxreVo.ChangeLanguagePage page = new IxreVo.ChangeLanguagePage();
            string optionChosen = await page.Language(Application.Current.MainPage.Navigation);
            if (optionChosen != IxreVo.Languages.Cancel)
            {
                await rootPage.ChangeLocalization(optionChosen, async () =>
                {

                    var data = this.appdata;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Reuses the same AppData and skips first-appearance setup, so there is no
                        // repeated login or version check after a language change.
                        InventorySearch newSearchPage = new InventorySearch()
                        {
                            BindingContext = data,
                            FirstAppearance = false
                        };
                        // Inserting the new page below this one and then popping swaps the pages
                        // in place on the stack.
                        Application.Current.MainPage.Navigation.InsertPageBefore(newSearchPage, this);
                        Application.Current.MainPage.Navigation.PopAsync();
                    });
                });
            }
        }


        private async void SelectScanType(Object sender, EventArgs e)
        {
            InputTransparent = true;

            IxreVo.OptionsView content = new IxreVo.OptionsView(new List<string>() { "Part Number ID", "Part Number", "Tag Number" },
                textColors: null,title: IxreVo.Languages.SelectScanType);

            IxreVo.PopupDialog<string> popup = new IxreVo.PopupDialog<string>(content, allowExitOnClick: false, showCloseButton: false, customCloseText: "");

            content.OptionEventHandler += (str, obj) =>
            {
                popup.PageClosedTaskCompletionSource.SetResult((string)str);
            };

            await PopupNavigation.Instance.PushAsync(popup, true);
            string response = await popup.PageClosedTask;

            // Any response other than the two explicit types, including an unexpected one,
            // resolves to "Part Number".
            if (response == "Tag Number")
            {
                appdata.ScanType = "Tag Number";
            }
            else if(response == "Part Number ID")
            {
                appdata.ScanType = "Part Number ID";
            }
            else
            {
                appdata.ScanType = "Part Number";
            }

            // Pops only when a popup remains on the stack, so an already-dismissed dialog does not
            // cause an empty-stack pop.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }

            // The chosen type is written to application properties and saved, so the choice is
            // persisted.
            Application.Current.Properties["scanType"] = appdata.ScanType;
            await Application.Current.SavePropertiesAsync();
            InputTransparent = false;
        }

        /// <summary>
        /// Focus is queued on the main thread so it also works when called from the constructor,
        /// before the page is displayed.
        /// </summary>
        private void FocusInput()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.SearchText.Focus();
            });
        }
    }
}
