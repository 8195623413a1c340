/*
 * Declares, as plain fields, the views, templates, list and slider that PopListView's other
 * partial parts use, among them the handlers and loaders, which read PopupList and NoResults.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// The named elements that PopListView's InitializeComponent builds.
    /// </summary>
    public partial class PopListView
    {
        DataTemplate templateRequirementList, templateRequirementList_Selected, templateTagNumberSearch, templateTagNumberSearch_Selected;
        /// <summary>
        /// NoResults may still be null when PopupList first reports a new ItemsSource; the handler
        /// then skips DynamicallyLayout.
        /// </summary>
        Frame OuterFrame, ClearContainer, toolTip, NoResults;
        StackLayout OrientationStack, SearchStack, ControlsStack;
        CustomLabel ListTitleLine1;
        CustomEntry SearchText;
        SVGImageButton Clear, Close, Cancel, Select;
        SfListView PopupList;
        GridLayout layout;
        SfRangeSlider scrollbar;
    }
}
