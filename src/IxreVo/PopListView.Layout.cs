/*
 * Builds the popup's whole view tree in code: a rounded frame holding a title, a search entry with
 * a hidden clear button, a single-column list, a slider scrollbar, a no-results panel and Cancel,
 * Close and Select buttons; the list's items and template come from bound CurrentPicks and
 * Template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.NetworkInformation;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using Syncfusion.ListView.XForms;
using SkiaSharp;
    
namespace IxreVo {
    public partial class PopListView : ContentView, INotifyPropertyChanged {

        /// <summary>
        /// The scrollbar column starts at zero width, the Close button starts hidden, and the
        /// Select button starts disabled at half opacity.
        /// </summary>
        private void InitializeComponent() {
            var lang = new LanguageManipulator();
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("Lang", lang);
            resources.Add("FontSizing", new LabelSizing());
            resources.Add("BackgroundAlt", new BackgroundColorAlternator());

            var requirementListLoader = new RequirementListTemplateLoader { root = this };
            templateRequirementList = new DataTemplate(requirementListLoader.LoadDataTemplate);
            resources.Add("templateRequirementList", templateRequirementList);

            var requirementListSelectedLoader = new RequirementListSelectedTemplateLoader { root = this };
            templateRequirementList_Selected = new DataTemplate(requirementListSelectedLoader.LoadDataTemplate);
            resources.Add("templateRequirementList_Selected", templateRequirementList_Selected);

            var tagNumberSearchLoader = new TagNumberSearchTemplateLoader { root = this };
            templateTagNumberSearch = new DataTemplate(tagNumberSearchLoader.LoadDataTemplate);
            resources.Add("templateTagNumberSearch", templateTagNumberSearch);

            var tagNumberSearchSelectedLoader = new TagNumberSearchSelectedTemplateLoader { root = this };
            templateTagNumberSearch_Selected = new DataTemplate(tagNumberSearchSelectedLoader.LoadDataTemplate);
            resources.Add("templateTagNumberSearch_Selected", templateTagNumberSearch_Selected);

            Resources = resources;

            var lifecycleEffect = new ViewLifecycleEffect();
            lifecycleEffect.Loaded += ViewLifecycleEffect_OnLoaded;
            Effects.Add(lifecycleEffect);

            OuterFrame = new Frame();
            OuterFrame.VerticalOptions = LayoutOptions.Center;
            OuterFrame.HorizontalOptions = LayoutOptions.Center;
            OuterFrame.CornerRadius = 20f;
            OuterFrame.Padding = new Thickness(0);
            OuterFrame.BackgroundColor = Color.Transparent;
            OuterFrame.HasShadow = false;
            OuterFrame.IsClippedToBounds = true;
            OuterFrame.Margin = new Thickness(25);

            OrientationStack = new StackLayout();
            OrientationStack.BackgroundColor = Color.Wheat;
            OrientationStack.VerticalOptions = LayoutOptions.Fill;
            OrientationStack.Spacing = 0;

            var mainGrid = new Grid();
            mainGrid.ColumnSpacing = 0;
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var scrollbarColumn = new ColumnDefinition { Width = new GridLength(0) };
            scrollbarColumn.BindingContextChanged += ScrollbarColumn_BindingContextChanged;
            mainGrid.ColumnDefinitions.Add(scrollbarColumn);
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });

            // Title
            ListTitleLine1 = new CustomLabel();
            Grid.SetRow(ListTitleLine1, 0);
            Grid.SetColumnSpan(ListTitleLine1, 2);
            ListTitleLine1.Margin = new Thickness(0, 10, 0, 0);
            ListTitleLine1.TextColor = Color.DarkSlateGray;
            ListTitleLine1.SetBinding(Label.FontSizeProperty, new Binding("FontSize"));
            ListTitleLine1.MaxLines = 1;
            ListTitleLine1.HorizontalOptions = LayoutOptions.Center;
            ListTitleLine1.FontName = "Gotham-Bold";
            mainGrid.Children.Add(ListTitleLine1);

            // Search
            SearchStack = new StackLayout();
            Grid.SetRow(SearchStack, 1);
            Grid.SetColumnSpan(SearchStack, 2);
            SearchStack.Orientation = StackOrientation.Horizontal;
            SearchStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            SearchStack.Padding = new Thickness(15, 0);
            SearchStack.HeightRequest = 50;

            var searchGrid = new Grid();
            searchGrid.HorizontalOptions = LayoutOptions.FillAndExpand;

            SearchText = new CustomEntry();
            SearchText.HorizontalOptions = LayoutOptions.FillAndExpand;
            SearchText.VerticalOptions = LayoutOptions.FillAndExpand;
            SearchText.TextChanged += SearchText_TextChanged;
            SearchText.Completed += SearchText_Completed;
            SearchText.Placeholder = (string)new TranslateExtension { Text = "SearchHereToFilter" }.ProvideValue(null);
            searchGrid.Children.Add(SearchText);

            ClearContainer = new Frame();
            ClearContainer.VerticalOptions = LayoutOptions.Center;
            ClearContainer.HeightRequest = 30;
            ClearContainer.WidthRequest = 30;
            ClearContainer.HorizontalOptions = LayoutOptions.End;
            ClearContainer.Margin = new Thickness(0, 0, 5, 0);
            ClearContainer.Padding = new Thickness(0);
            ClearContainer.CornerRadius = 15f;
            ClearContainer.HasShadow = false;
            ClearContainer.IsClippedToBounds = true;
            ClearContainer.BackgroundColor = Color.Transparent;
            ClearContainer.IsVisible = false;

            var clearGrid = new Grid();
            Clear = new SVGImageButton();
            Clear.HorizontalOptions = LayoutOptions.Center;
            Clear.VerticalOptions = LayoutOptions.Center;
            Clear.SetValue(SVGImageButton.SVGImageNameProperty, "E2MfgPickList.Assets.Common.X.svg");
            Clear.SetValue(ViewButtonBase.ButtonBackgroundColorProperty, Color.Transparent);
            Clear.HeightRequest = 1000;
            Clear.WidthRequest = 1000;
            Clear.Opacity = 0.8;
            clearGrid.Children.Add(Clear);
            ClearContainer.Content = clearGrid;
            searchGrid.Children.Add(ClearContainer);

            SearchStack.Children.Add(searchGrid);
            mainGrid.Children.Add(SearchStack);

            // List
            PopupList = new SfListView();
            PopupList.SetBinding(SfListView.ItemsSourceProperty, new Binding("CurrentPicks"));
            PopupList.SetBinding(SfListView.ItemTemplateProperty, new Binding("Template"));
            Grid.SetRow(PopupList, 2);
            PopupList.IsScrollBarVisible = false;
            PopupList.QueryItemSize += PopupList_QueryItemSize;
            PopupList.VerticalOptions = LayoutOptions.Center;
            PopupList.ItemSpacing = new Thickness(5);
            PopupList.AutoFitMode = AutoFitMode.Height;
            PopupList.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Single;
            PopupList.PropertyChanged += PopupList_PropertyChanged;
            PopupList.ScrollStateChanged += PopupList_ScrollStateChanged;
            layout = new Syncfusion.ListView.XForms.GridLayout();
            layout.SpanCount = 1;
            PopupList.LayoutManager = layout;
            mainGrid.Children.Add(PopupList);

            // Scrollbar
            scrollbar = new Syncfusion.SfRangeSlider.XForms.SfRangeSlider();
            Grid.SetRow(scrollbar, 2);
            Grid.SetColumn(scrollbar, 1);
            scrollbar.HorizontalOptions = LayoutOptions.Center;
            scrollbar.SizeChanged += Scrollbar_SizeChanged;
            scrollbar.ValueChanging += Scrollbar_ValueChanging;
            scrollbar.DragStarted += Scrollbar_DragStarted;
            scrollbar.DragCompleted += Scrollbar_DragCompleted;
            scrollbar.SnapsTo = Syncfusion.SfRangeSlider.XForms.SnapsTo.None;
            scrollbar.StepFrequency = 0.001;
            scrollbar.Maximum = 10;
            scrollbar.Minimum = -1;
            scrollbar.ShowRange = false;
            scrollbar.ToolTipPlacement = Syncfusion.SfRangeSlider.XForms.ToolTipPlacement.None;
            scrollbar.TickPlacement = Syncfusion.SfRangeSlider.XForms.TickPlacement.None;
            scrollbar.ShowValueLabel = false;
            mainGrid.Children.Add(scrollbar);

            // Scrollbar tooltip
            toolTip = new Frame();
            toolTip.HorizontalOptions = LayoutOptions.End;
            toolTip.VerticalOptions = LayoutOptions.Center;
            toolTip.BackgroundColor = Color.Gray;
            toolTip.Padding = new Thickness(5);
            toolTip.CornerRadius = 10f;
            toolTip.SizeChanged += ToolTip_SizeChanged;
            toolTip.IsClippedToBounds = true;
            toolTip.HasShadow = false;
            toolTip.Opacity = 0;
            toolTip.InputTransparent = true;
            mainGrid.Children.Add(toolTip);

            // No results
            NoResults = new Frame();
            Grid.SetRow(NoResults, 2);
            Grid.SetColumnSpan(NoResults, 2);
            NoResults.HorizontalOptions = LayoutOptions.FillAndExpand;
            NoResults.VerticalOptions = LayoutOptions.FillAndExpand;
            NoResults.BackgroundColor = Color.FromRgb(235, 233, 231);
            NoResults.BorderColor = Color.FromRgb(235, 233, 231);
            NoResults.CornerRadius = 5f;
            NoResults.Margin = new Thickness(15, 0, 15, 15);

            var noResultsLabel = new Label();
            noResultsLabel.Text = (string)new TranslateExtension { Text = "NoResults" }.ProvideValue(null);
            noResultsLabel.HorizontalOptions = LayoutOptions.Center;
            noResultsLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            noResultsLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            noResultsLabel.TextColor = Color.Gray;
            NoResults.Content = noResultsLabel;
            mainGrid.Children.Add(NoResults);

            // Buttons
            ControlsStack = new StackLayout();
            Grid.SetRow(ControlsStack, 3);
            Grid.SetColumnSpan(ControlsStack, 2);
            ControlsStack.Orientation = StackOrientation.Horizontal;
            ControlsStack.HeightRequest = 40;
            ControlsStack.HorizontalOptions = LayoutOptions.Center;
            ControlsStack.VerticalOptions = LayoutOptions.Center;
            ControlsStack.Margin = new Thickness(5, 20, 5, 30);

            var closeCancelGrid = new Grid();

            Close = new SVGImageButton();
            Close.HorizontalOptions = LayoutOptions.Center;
            Close.VerticalOptions = LayoutOptions.Center;
            Close.SetBinding(SVGImageButton.SVGImageNameProperty, new Binding(".", converter: lang, converterParameter: "Close_Landscape"));
            Close.SetValue(ViewButtonBase.ButtonBackgroundColorProperty, Color.DodgerBlue);
            Close.IsVisible = false;
            Close.HeightRequest = 1000;
            Close.WidthRequest = 110;
            closeCancelGrid.Children.Add(Close);

            Cancel = new SVGImageButton();
            Cancel.HorizontalOptions = LayoutOptions.Center;
            Cancel.VerticalOptions = LayoutOptions.Center;
            Cancel.SetBinding(SVGImageButton.SVGImageNameProperty, new Binding(".", converter: lang, converterParameter: "Cancel_Landscape"));
            Cancel.SetValue(ViewButtonBase.ButtonBackgroundColorProperty, Color.DodgerBlue);
            Cancel.HeightRequest = 1000;
            Cancel.WidthRequest = 110;
            closeCancelGrid.Children.Add(Cancel);

            ControlsStack.Children.Add(closeCancelGrid);

            Select = new SVGImageButton();
            Select.HorizontalOptions = LayoutOptions.Center;
            Select.VerticalOptions = LayoutOptions.Center;
            Select.SetBinding(SVGImageButton.SVGImageNameProperty, new Binding(".", converter: lang, converterParameter: "Select_Landscape"));
            Select.SetValue(ViewButtonBase.ButtonBackgroundColorProperty, Color.DodgerBlue);
            Select.Opacity = 0.5;
            Select.IsEnabled = false;
            Select.HeightRequest = 1000;
            Select.WidthRequest = 110;
            ControlsStack.Children.Add(Select);

            mainGrid.Children.Add(ControlsStack);

            OrientationStack.Children.Add(mainGrid);
            OuterFrame.Content = OrientationStack;
            Content = OuterFrame;
        }
    }
}
