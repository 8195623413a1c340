using System;
using System.ComponentModel;
using Syncfusion.ListView.XForms;

namespace IxreVo
{
    /// <summary>
    /// The handlers that PopListView's InitializeComponent attaches. Like the scrollbar's own
    /// handlers in PopListView.xaml.cs, the scrollbar and tooltip ones have nothing to do: the
    /// scrollbar column stays at zero width.
    /// </summary>
    public partial class PopListView
    {
        void ScrollbarColumn_BindingContextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Leaves each item's height to the list's AutoFitMode.
        /// </summary>
        void PopupList_QueryItemSize(object sender, QueryItemSizeEventArgs e)
        {
            e.Handled = false;
        }

        /// <summary>
        /// A new set of items decides again between the list and the no-results panel.
        /// </summary>
        void PopupList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SfListView.ItemsSourceProperty.PropertyName && NoResults != null)
            {
                DynamicallyLayout();
            }
        }

        void PopupList_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
        }

        void Scrollbar_SizeChanged(object sender, EventArgs e)
        {
        }

        void ToolTip_SizeChanged(object sender, EventArgs e)
        {
        }
    }
}
