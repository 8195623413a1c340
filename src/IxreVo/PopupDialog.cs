using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// A popup page whose Content is the given view. It never closes itself: the close button, a
    /// tap on the background (when allowed) or the back button complete PageClosedTask with
    /// default(T), and whoever awaits the task pops the page.
    /// </summary>
    public class PopupDialog<T> : PopupPage
    {
        readonly bool allowExitOnClick;
        readonly BoxView background = new BoxView { Color = Color.Transparent };
        readonly LabelButton closeButton = new LabelButton
        {
            ButtonBackgroundColor = Color.Transparent,
            FontSize = 20,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(0, 20, 20, 0)
        };

        public TaskCompletionSource<T> PageClosedTaskCompletionSource { get; } = new TaskCompletionSource<T>();

        public Task<T> PageClosedTask => PageClosedTaskCompletionSource.Task;

        public string DialogName { get; set; }

        public PopupDialog(View content, bool allowExitOnClick = true, bool showCloseButton = true, string dialogName = "", string customCloseText = "")
        {
            this.allowExitOnClick = allowExitOnClick;
            DialogName = dialogName;
            CloseWhenBackgroundIsClicked = false;
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);

            if (allowExitOnClick)
            {
                var backgroundTap = new TapGestureRecognizer();
                backgroundTap.Tapped += (sender, e) => Close();
                background.GestureRecognizers.Add(backgroundTap);
            }
            closeButton.Text = string.IsNullOrEmpty(customCloseText) ? "✕" : customCloseText;
            closeButton.IsVisible = showCloseButton;
            closeButton.Clicked += (sender, e) => Close();

            // The template puts the background and the close button around the content, so
            // Content stays the caller's view.
            ControlTemplate = new ControlTemplate(() => new Grid { Children = { background, new ContentPresenter(), closeButton } });
            Content = content;
        }

        protected override bool OnBackButtonPressed()
        {
            if (allowExitOnClick)
            {
                Close();
            }
            return true;
        }

        void Close()
        {
            PageClosedTaskCompletionSource.TrySetResult(default(T));
        }
    }
}
