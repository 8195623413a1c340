using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// The cell loaders of PopListView's four templates, each handing on to the card builder of
    /// its layout.
    /// </summary>
    public partial class PopListView
    {
        abstract class TemplateLoader
        {
            public PopListView root;
        }

        sealed class TagNumberSearchTemplateLoader : TemplateLoader
        {
            public object LoadDataTemplate() => root.LoadItemTemplate();
        }

        sealed class TagNumberSearchSelectedTemplateLoader : TemplateLoader
        {
            public object LoadDataTemplate() => new SelectedTagNumberCardBuilder().LoadDataTemplate();
        }

        sealed class RequirementListSelectedTemplateLoader : TemplateLoader
        {
            public object LoadDataTemplate() => CreatePartItemTemplate().CreateContent();
        }

        /// <summary>
        /// The part card of the selected form, on the alternating row colours of the unselected
        /// tag-number card.
        /// </summary>
        sealed class RequirementListTemplateLoader : TemplateLoader
        {
            public object LoadDataTemplate()
            {
                var cell = (ViewCell)CreatePartItemTemplate().CreateContent();
                cell.View.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding(".", converter: root.FindConverter("BackgroundAlt"), converterParameter: root.PopupList));
                return cell;
            }
        }
    }
}
