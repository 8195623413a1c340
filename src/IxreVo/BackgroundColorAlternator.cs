/*
 * Picks a checkerboard background color for an item in a grid SfListView. The light or dark
 * palette comes from the stored "theme" string.
 */
using System;
using System.Globalization;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace IxreVo
{
	public class BackgroundColorAlternator : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The parameter must be the SfListView itself, and its LayoutManager must be a
			// GridLayout, or the casts below fail.
			SfListView SourceListView = parameter as SfListView;
			int index = SourceListView.DataSource.DisplayItems.IndexOf(value);
			int span = ((GridLayout)SourceListView.LayoutManager).SpanCount;
            bool isDark = false;
            if (Application.Current.Properties.ContainsKey("theme"))
            {
                isDark = System.Convert.ToBoolean(Application.Current.Properties["theme"] as string);
            }
            Color rowColor = isDark ? Color.BlanchedAlmond : Color.FromHex("#82C1FF");
            Color rowColor1 = isDark ? Color.BurlyWood : Color.FromHex("#C1E0FF");

			// With an odd span, index parity already shifts by one from row to row. With an even
			// span, odd rows swap the pair: for span 2, index 0 gets rowColor and index 2 gets
			// rowColor1.
			if (span % 2 == 1)
			{
				return (index % 2 == 0) ? rowColor : rowColor1;
			}
			else
			{
				if ((index / span) % 2 == 0)
				{
					return (index % 2 == 0) ? rowColor : rowColor1;
				}
				else
				{
					return (index % 2 == 0) ? rowColor1 : rowColor;
				}
			}
			
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
