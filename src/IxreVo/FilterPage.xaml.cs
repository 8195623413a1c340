using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
	///Page to allow users to select a filter/sorting on a list
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FilterPage : ContentView
	{
		private readonly string assemblyName;
		private readonly string backArrowPath;
		private string checkmarkPath;
		private Dictionary<SearchCriteria, string> filtersDict;
		private List<string> filterList;
		private TaskCompletionSource<string> _taskCompletionSource;
		public FilterPage(List<string> filtersList)
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();

			//Pull the assembly name from the executing assembly
			assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
			//initializing path for the 2 icons we will use on this page
			backArrowPath = assemblyName + ".Assets.Common.Back.svg";
			BackArrow.SVGImageName = backArrowPath;
			checkmarkPath = assemblyName + ".Assets.Common.CheckBlue.svg";

			// The list is kept so Filter can pass the same choices to the page it shows.
			filterList = filtersList;
			FilterListView.ItemsSource = filterList;

			DataTemplate listViewTemplate = new DataTemplate(() =>
			{
				// This 61 matches ItemSize and the ViewCell Height. It is the 60-high row plus the
				// bar under it, and changing one without the others clips or gaps rows.
				Grid grid = new Grid() { HeightRequest = 61 };
				//we have 2 stack layouts, one for each actual cell, and one to display a 
				//berkely gray catirede line under each cell
				StackLayout stackLayout = new StackLayout
				{
					HeightRequest = 61,
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(0, 15, 0, 0),
				};
				StackLayout firstStackLayout = new StackLayout
				{
					HeightRequest = 60,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(32, 0, 60, 0)
				};

				CustomLabel label = new CustomLabel()
				{
					TextColor = Color.Black,
					HeightRequest = 60,
					FontName = "OpenSans-Regular",
					FontSize = 20,
					Padding = new Thickness(32, 0, 0, 0),
					VerticalOptions = LayoutOptions.Center
				};

				SVG checkmark = new SVG()
				{
					IsVisible = false,
					SVGImageName = checkmarkPath,
					WidthRequest = 20,
					HeightRequest = 60,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(0, 0, 0, 10)
				};
				//Berkley Gray line under each entry
				Frame bar = new Frame()
				{
					BorderColor = Color.FromHex("#979797"),
					BackgroundColor = Color.FromHex("#979797"),
					HasShadow = false,
					HeightRequest = 0.5,
					Padding = new Thickness(0.5),
				};
				// The "." path binds the label to the item itself, because ItemsSource holds plain
				// strings.
				label.SetBinding(Label.TextProperty, ".");
				firstStackLayout.Children.Add(label);
				firstStackLayout.Children.Add(checkmark);
				stackLayout.Children.Add(firstStackLayout);
				stackLayout.Children.Add(bar);
				grid.Children.Add(stackLayout);
				ViewCell viewCell = new ViewCell { View = grid, Height = 61 };

				return viewCell;
			});

			// Used for the selected row. It is the same layout as the normal template, but with a
			// blue bold label and a visible checkmark, so each choice in this list shows the
			// checkmark.
			DataTemplate itemSelectedTemplate = new DataTemplate(() =>
			{
				Grid grid = new Grid() { HeightRequest = 61 };
				//we have 2 stack layouts, one for each actual cell, and one to display a 
				//berkely gray catirede line under each cell
				StackLayout stackLayout = new StackLayout
				{
					HeightRequest = 61,
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(0, 15, 0, 0),
				};

				StackLayout firstStackLayout = new StackLayout
				{
					HeightRequest = 60,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(32, 0, 60, 0)
				};

				CustomLabel label = new CustomLabel()
				{
					TextColor = Color.FromHex("#184BB2"),
					HeightRequest = 60,
					FontAttributes = FontAttributes.Bold,
					FontName = "OpenSans-Regular",
					FontSize = 20,
					Padding = new Thickness(32, 0, 0, 0),
					VerticalOptions = LayoutOptions.Center
				};

				SVG checkmark = new SVG()
				{
					IsVisible = true,
					SVGImageName = checkmarkPath,
					WidthRequest = 20,
					HeightRequest = 60,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(0, 0, 0, 10)
				};
				//Berkley Gray line under each entry
				Frame bar = new Frame()
				{
					BorderColor = Color.FromHex("#979797"),
					BackgroundColor = Color.FromHex("#979797"),
					HasShadow = false,
					HeightRequest = 0.5,
					Padding = new Thickness(0.5),
				};
				label.SetBinding(Label.TextProperty, ".");
				firstStackLayout.Children.Add(label);
				firstStackLayout.Children.Add(checkmark);
				stackLayout.Children.Add(firstStackLayout);
				stackLayout.Children.Add(bar);
				grid.Children.Add(stackLayout);
				ViewCell viewCell = new ViewCell { View = grid, Height = 61 };
				return viewCell;
			});

			FilterListView.ItemTemplate = listViewTemplate;
			FilterListView.SelectedItemTemplate = itemSelectedTemplate;
			FilterListView.ItemSize = 61;
		}

		///Close the filtering page, passing back the currently selected item, if any
		async void Close_Clicked(System.Object sender, System.EventArgs e)
		{
			// Blocks further taps while the result is handed back, which limits double-tap
			// completions.
			InputTransparent = true;
			// A null selection is passed through on purpose, and Filter turns it into the cancel
			// value.
			string filterSelected = (string)FilterListView.SelectedItem;
			SetFilter(filterSelected);
			InputTransparent = false;
		}

		///Close the filter page and change filtering if applicable
		void Select_Clicked(System.Object sender, System.EventArgs e)
		{
			InputTransparent = true;
			object selectedItem = FilterListView.SelectedItem;
			// With nothing selected, Select does nothing and the popup stays open and awaiting.
			if (selectedItem != null)
			{
				string filterSelected = (string)selectedItem;
				SetFilter(filterSelected);
			}
			InputTransparent = false;
		}

		///On a selection set the filter so we proceed forward with 
		///our async call we're calling this with
		private void SetFilter(string filter)
		{
			// SetResult throws if called twice on the same source. Clearing the field after the
			// first result makes any later taps do nothing.
			if (_taskCompletionSource != null)
			{
				_taskCompletionSource.SetResult(filter);
				_taskCompletionSource = null;
			}
		}
		///Get the filter and set our task completion source to a Task of the filter selected
		private Task<string> GetFilter()
		{
			// Replaces any earlier source without completing it, so a caller still awaiting the
			// old task would wait forever.
			_taskCompletionSource = new TaskCompletionSource<string>();
			return _taskCompletionSource.Task;
		}

		///Wait for a filter page to be chosen before proceeding, then return that filter
		public async Task<string> Filter(INavigation navigation)
		{
			// Builds a second FilterPage from this instance's list and shows that one. This
			// instance only acts as the launcher, so its own TaskCompletionSource is never used.
			var pageToShow = new FilterPage(filterList);
			var popup = new PopupDialog<string>(pageToShow, false, false, "");
			var taskResult = string.Empty;
			// Only one FilterPage popup may be on the stack at once. If one is already shown,
			// nothing is pushed and the empty-string default is returned unchanged instead of the
			// cancel value.
			if (!PopupNavigation.Instance.PopupStack.Any(x => typeof(FilterPage) == x.Content.GetType()))
			{
				await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
				// Waits until Close_Clicked or Select_Clicked on the shown page calls SetFilter.
				// If neither runs, this await never completes.
				taskResult = await pageToShow.GetFilter();
			}
			// A null result means Close_Clicked ran with no item selected. It is mapped to the
			// localized cancel text, so callers must compare against Languages.Cancel and not
			// against null.
			if(taskResult == null)
			{
				taskResult = Languages.Cancel;
			}
			return taskResult;
		}
	}
}
