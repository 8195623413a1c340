/*
 * Shows the PopupData records of an AppData binding context in a Syncfusion list, lets the user
 * filter them by text and pick one, and reports Select, Close or Cancel through
 * ActionEventHandler. The constructor picks the row templates by name. For "dynamic" it builds
 * them at runtime from the PopupMetaData field names. It also points both DataSource and the
 * list's ItemsSource at the same PopupData. A selection change turns the chosen row into an index
 * into that list by comparing MatchProperty values, so MatchProperty must be set before the user
 * selects anything. The search entry, the clear button and FilterList share the list's filter, and
 * DynamicallyLayout shows or hides the no-results view once the view has loaded.
 */
using Syncfusion.SfRangeSlider.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.ListView.XForms;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopListView : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// This holds a single handler set by the owner rather than an event. Each button calls it
        /// with a PopListEventArgs as the sender argument and the button's own EventArgs as the
        /// second argument.
        /// </summary>
        public EventHandler ActionEventHandler { get; set; }
        /// <summary>
        /// This field initializer runs before the constructor body. The cast throws
        /// InvalidCastException if the first page on the main page's navigation stack is not a
        /// NavigationScreen.
        /// </summary>
        private NavigationScreen rootPage = (NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];
        public bool pageResized;
        public bool awayFromPopup;
        public bool cancelled;

        private List<MFGCustomDict> DataSource { get; set; }
        public string MatchProperty { get; set; }
        /// <summary>
        /// A value of -1 means no row is selected, and it is passed on unchanged, so Close or
        /// Cancel before any selection report -1.
        /// </summary>
        int SelectedIndex = -1;
        public PopListView(object bindingContext, string template, string titleLine1 = "", string titleLine2 = "")
        {
            InitializeComponent();

            this.BindingContext = bindingContext;

            BackgroundColor = Color.Transparent;
            ConformToTheme();

            Close.Clicked += Close_Clicked;
            Cancel.Clicked += Cancel_Clicked;
            Select.Clicked += Select_Clicked;

            // This throws InvalidCastException if the binding context passed in is not AppData;
            // the template lambdas below capture this reference.
            AppData appData = (AppData)BindingContext;
            // Both templates start empty so they are definitely assigned for the switch below;
            // only the "dynamic" branch replaces them.
            DataTemplate dynamicTemplate = new DataTemplate();
            DataTemplate dynamicTemplate_Selected = new DataTemplate();

            if (template == "dynamic")
            {
                // This runs once per realized row and reads PopupMetaData at that moment, turning
                // each field name into one centered line of caption plus value. With fields "Tag"
                // and "Area", a row shows "Tag: " and its Tag value, then "Area: " and its Area
                // value.
                dynamicTemplate = new DataTemplate(() =>
                {
                    // Outer frame
                    var frame = new Frame
                    {
                        BackgroundColor = Color.FromHex("#82C1FF"),
                        Padding = new Thickness(10, 10, 10, 10),
                        CornerRadius = 10,
                        IsClippedToBounds = true,
                        HasShadow = false,
                    };

                    // Main StackLayout
                    var mainStackLayout = new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Center,
                    };

                    // Create binding for Spacing property
                    mainStackLayout.SetBinding(StackLayout.SpacingProperty, "Spacing");

                    foreach (var fieldName in appData.PopupMetaData)
                    {
                        var itemStack = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal
                        };

                        itemStack.HorizontalOptions = LayoutOptions.Center;

                        CustomLabel captionLabel = new CustomLabel();
                        captionLabel.Text = fieldName + ": ";
                        captionLabel.TextColor = Color.DarkSlateGray;
                        captionLabel.MaxLines = 1;
                        captionLabel.HorizontalOptions = LayoutOptions.Start;
                        // FontSize, TitleFontSize and Spacing are resolved against each row's
                        // binding context, not against this view.
                        captionLabel.SetBinding(Label.FontSizeProperty, "FontSize");
                        captionLabel.FontName = "Gotham-Bold";

                        CustomLabel valueLabel = new CustomLabel();
                        valueLabel.TextColor = Color.DarkSlateGray;
                        valueLabel.MaxLines = 1;
                        valueLabel.HorizontalOptions = LayoutOptions.Start;
                        valueLabel.VerticalOptions = LayoutOptions.Center;
                        valueLabel.VerticalTextAlignment = TextAlignment.Center;
                        // The negative top margin lifts the value slightly so it lines up with the
                        // caption text.
                        valueLabel.Margin = new Thickness(0, -3, 0, 0);
                        valueLabel.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                        // This is an indexer binding path, so the value is read from the row
                        // object by field name, for example "[Tag]".
                        valueLabel.SetBinding(Label.TextProperty, $"[{fieldName}]");
                        valueLabel.FontName = "Gotham-Bold";

                        // Adding labels to the horizontal StackLayout
                        itemStack.Children.Add(captionLabel);
                        itemStack.Children.Add(valueLabel);

                        // Adding the horizontal StackLayout to the main vertical StackLayout
                        mainStackLayout.Children.Add(itemStack);
                    }

                    frame.Content = mainStackLayout;

                    return new ViewCell
                    {
                        View = frame
                    };
                });
                // This has the same layout as the unselected template; only the frame background
                // differs, which marks the selected row.
                dynamicTemplate_Selected = new DataTemplate(() =>
                {
                    // Outer frame
                    var frame = new Frame
                    {
                        BackgroundColor = Color.CornflowerBlue,
                        Padding = new Thickness(10, 10, 10, 10),
                        CornerRadius = 10,
                        IsClippedToBounds = true,
                        HasShadow = false,
                    };

                    // Main StackLayout
                    var mainStackLayout = new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Center,
                    };

                    // Create binding for Spacing property
                    mainStackLayout.SetBinding(StackLayout.SpacingProperty, "Spacing");

                    foreach (var fieldName in appData.PopupMetaData)
                    {
                        var itemStack = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal
                        };

                        itemStack.HorizontalOptions = LayoutOptions.Center;

                        CustomLabel captionLabel = new CustomLabel();
                        captionLabel.Text = fieldName + ": ";
                        captionLabel.TextColor = Color.DarkSlateGray;
                        captionLabel.MaxLines = 1;
                        captionLabel.HorizontalOptions = LayoutOptions.Start;
                        captionLabel.SetBinding(Label.FontSizeProperty, "FontSize");
                        captionLabel.FontName = "Gotham-Bold";

                        CustomLabel valueLabel = new CustomLabel();
                        valueLabel.TextColor = Color.DarkSlateGray;
                        valueLabel.MaxLines = 1;
                        valueLabel.HorizontalOptions = LayoutOptions.Start;
                        valueLabel.VerticalOptions = LayoutOptions.Center;
                        valueLabel.VerticalTextAlignment = TextAlignment.Center;
                        valueLabel.Margin = new Thickness(0, -3, 0, 0);
                        valueLabel.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                        valueLabel.SetBinding(Label.TextProperty, $"[{fieldName}]");
                        valueLabel.FontName = "Gotham-Bold";

                        // Adding labels to the horizontal StackLayout
                        itemStack.Children.Add(captionLabel);
                        itemStack.Children.Add(valueLabel);

                        // Adding the horizontal StackLayout to the main vertical StackLayout
                        mainStackLayout.Children.Add(itemStack);
                    }

                    frame.Content = mainStackLayout;

                    return new ViewCell
                    {
                        View = frame
                    };
                });
            }

            // Any template name other than these three exact, case-sensitive strings throws.
            switch (template)
            {
                case "templateTagNumberSearch":
                    PopupList.ItemTemplate = templateTagNumberSearch;
                    PopupList.SelectedItemTemplate = templateTagNumberSearch_Selected;
                    break;
                case "templateRequirementList":
                    PopupList.ItemTemplate = templateRequirementList;
                    PopupList.SelectedItemTemplate = templateRequirementList_Selected;
                    break;
                case "dynamic":
                    PopupList.ItemTemplate = dynamicTemplate;
                    PopupList.SelectedItemTemplate = dynamicTemplate_Selected;
                    break;
                default:
                    throw new Exception("Unknown template specified for PopupList.");
            }

            // DataSource and ItemsSource point at the same PopupData, so SelectedIndex refers to
            // positions in the unfiltered list.
            DataSource = ((AppData)BindingContext).PopupData;
            PopupList.ItemsSource = ((AppData)BindingContext).PopupData;


            ListTitleLine1.Text = titleLine1;

            Sizing(null, null);

            PopupList.SelectionChanged += ListView_SelectionChanged;

            // Setting Text to an empty string and reapplying FilterList shows every row that has
            // at least one non-null, non-Boolean value.
            Clear.Clicked += (s, a) =>
            {
                SearchText.Text = "";
                PopupList.DataSource.Filter = FilterList;
                PopupList.DataSource.RefreshFilter();
            };
        }

        private void Scrollbar_ValueChanging(object sender, ValueEventArgs e)
        {

        }

        public void Scrollbar_DragStarted(object sender, DragThumbEventArgs e)
        {

        }

        public async void Scrollbar_DragCompleted(object sender, DragThumbEventArgs e)
        {

        }

        /// <summary>
        /// This returns the value for a key, or "N/A" when the key is missing or its value is null
        /// or empty; for example, {"Area": ""} with "Area" gives "N/A".
        /// </summary>
        string NullCheck(Dictionary<string, string> result, string str)
        {
            if (result.ContainsKey(str) && (!String.IsNullOrEmpty(result[str])))
                return result[str];

            return "N/A";
        }

        void ConformToTheme()
        {
            OrientationStack.BackgroundColor = Color.FromHex("#DBEDFF");
        }



        void Sizing(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called once the view has loaded. When DataSource is null or empty it shows the
        /// no-results view and hides the scrollbar. With 12 records the list margin is set to zero,
        /// while with 45 it keeps whatever margin it already had.
        /// </summary>
        public void DynamicallyLayout(bool defaultLayout = false)
        {
            if (DataSource != null && DataSource.Count() > 0)
            {
                NoResults.IsVisible = false;

                scrollbar.IsVisible = true;
                if (DataSource.Count() <= 30)
                {
                    PopupList.Margin = new Thickness(0);
                }
            }
            else
            {
                NoResults.IsVisible = true;
                scrollbar.IsVisible = false;
            }
        }

        private void ViewLifecycleEffect_OnLoaded(object sender, EventArgs e)
        {
            DynamicallyLayout(false);

        }

        /// <summary>
        /// Converts the selected row into its position in DataSource by comparing MatchProperty
        /// values with ==.
        /// </summary>
        private void ListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // The index is reset first, so a deselection or a missing MatchProperty leaves no
            // stale index from an earlier pick.
            SelectedIndex = -1;
            if (string.IsNullOrEmpty(MatchProperty)) throw new Exception("PopListVew MatchProperty not set.");

            if (e.AddedItems.Count > 0)
            {
                // FindIndex searches the unfiltered PopupData and returns the first match when
                // values repeat. With MatchProperty "Tag" and a picked row whose Tag equals that
                // of the third record, SelectedIndex is 2 even if filtering shows that row first.
                SelectedIndex = DataSource.FindIndex(x => x[MatchProperty] == ((MFGCustomDict)e.AddedItems[0])[MatchProperty]);
                Select.IsEnabled = true;
                // Select is enabled and fully opaque only while a row is selected; otherwise it is
                // disabled and dimmed to half opacity.
                Select.Opacity = 1;
            }
            else
            {
                Select.IsEnabled = false;
                Select.Opacity = .5;

            }
        }
        private async void Select_Clicked(object sender, EventArgs e)
        {
            // Touches on the view are blocked while the owner's handler runs and then restored.
            // There is no await, so the handler runs synchronously before the click returns.
            this.InputTransparent = true;
            // Reports Save together with the current SelectedIndex, which is -1 if nothing is
            // selected.
            var args = new PopListEventArgs(PopListAction.Save, SelectedIndex, e);
            ActionEventHandler?.Invoke(args, e);
            this.InputTransparent = false;
        }
        private async void Close_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            // Follows the same sequence as Select_Clicked but reports Close.
            var args = new PopListEventArgs(PopListAction.Close, SelectedIndex, e);
            ActionEventHandler?.Invoke(args, e);
            this.InputTransparent = false;

        }
        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            // Follows the same sequence as Select_Clicked but reports Cancel.
            var args = new PopListEventArgs(PopListAction.Cancel, SelectedIndex, e);
            ActionEventHandler?.Invoke(args, e);
            this.InputTransparent = false;
        }

        private void SearchText_Completed(object sender, EventArgs e)
        {

            // The filter is applied only when the entry completes, not on each keystroke.
            PopupList.DataSource.Filter = FilterList;
            PopupList.DataSource.RefreshFilter();
        }

        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only an exactly empty string hides the clear container.
            if (SearchText.Text == "")
            {
                ClearContainer.IsVisible = false;

            }
            else
            {
                ClearContainer.IsVisible = true;
            }
        }

        /// <summary>
        /// Keeps a row when any of its values, turned to text and upper-cased, contains the
        /// upper-cased search text; for example, "ab" matches the value "CAB-1". A null entry or
        /// null text keeps every row. An empty string keeps only rows with at least one non-null,
        /// non-Boolean value.
        /// </summary>
        private bool FilterList(object obj)
        {
            if (SearchText == null || SearchText.Text == null)
            {
                return true;
            }
            else
            {
                var searchText = SearchText.Text;

                // Null and Boolean values are skipped, so searching "True" does not match Boolean
                // fields; other values such as numbers are compared through ToString.
                if ((((MFGCustomDict)(obj)).Where(x => x.Value != null && !(x.Value is Boolean))).Any(x => x.Value.ToString().ToUpper().Contains(searchText.ToUpper())))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

    }
}
