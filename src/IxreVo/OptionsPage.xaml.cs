using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionsPage : ContentPage
    {
        public AppData appdata => (AppData)rootPage.BindingContext;
        /// <summary>
        /// Assumes the first page on the navigation stack is a NavigationScreen; the cast throws
        /// otherwise.
        /// </summary>
        private NavigationScreen rootPage = (NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];
        //Images
        private string appLogoPath, e2LogoPath, closeButtonPath;
        private string assemblyName, path;

        TaskCompletionSource<string> _taskCompletionSource;
        /// <summary>
        /// Create the options page with a list of options.
        /// </summary>
        /// <param name="options">List of string that will be used to populate the list.</param>
        /// <param name="logoPath">Optional logo path for the app logo.</param>
        public OptionsPage(List<string> options, String logoPath = ".Assets.Common.E2Logo.svg")
        {
            //hide navbar
            NavigationPage.SetHasNavigationBar(this, false);
            // The named controls used below are assigned here, so this call must come before them.
            InitializeComponent();
            //add options to the listview
            OptionsList.ItemsSource = options;

            //resize view to contain all the options
            OptionsList.HeightRequest = options.Count * 80;

            //get asssembly name for the images
            assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            path = ".Assets.Common.";

            //create path to images
            appLogoPath = assemblyName + path + assemblyName + "Logo.svg";
            e2LogoPath = assemblyName + path + "E2Logo.svg";
            closeButtonPath = assemblyName + path + "WhiteX.svg";

            //assign path to images
            AppLogo.SVGImageName = appLogoPath;
            E2Logo.SVGImageName = e2LogoPath;
            CloseButton.SVGImageName = closeButtonPath;

            // Throws if no IBuildVersion implementation is registered with the DependencyService
            // for the running platform.
            AppVersion.Text = $"[{DependencyService.Get<IBuildVersion>().GetVersion()}]";
        }

        /// <summary>
        /// Action for when an item is tapped.
        /// </summary>
        private void OptionsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (_taskCompletionSource != null)
            {
                // SetResult throws if the task is already completed, so the source is cleared
                // right after to ignore further taps.
                _taskCompletionSource.SetResult(e.Item.ToString());
                _taskCompletionSource = null;
            }
        }
        /// <summary>
        /// Returns a task that completes when an option is tapped.
        /// </summary>
        private Task<string> GetOption()
        {
            // Replaces any earlier source, so only the most recent caller receives the tapped
            // option.
            _taskCompletionSource = new TaskCompletionSource<string>();
            return _taskCompletionSource.Task;
        }
        /// <summary>
        /// Closes the option page view.
        /// </summary>
        public void Close_Clicked(object sender, EventArgs e)
        {
            //enable touch on main page
            ((ContentPage)((NavigationPage)Application.Current.MainPage).CurrentPage).InputTransparent = false;
            //answer no option; Option pops the modal that shows this page
            _taskCompletionSource?.SetResult(null);
            _taskCompletionSource = null;
        }
        /// <summary>
        /// Pushes the options page as a model. It will wait until item selection to pop the modal.
        /// </summary>
        /// <param name="navigation">Navigation for page.</param>
        /// <param name="options">List of options to show in listview.</param>
        /// <returns>Option that was selected</returns>
        public async Task<string> Option(INavigation navigation, List<string> options)
        {
            // A new page is built per call; this instance only hosts the method, and the tap
            // resolves the new page's task.
            OptionsPage modal = new OptionsPage(options);
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                await navigation.PushModalAsync(modal, false);
            });
            // Completes when a list row is tapped, or with null when the X closes the page.
            String option = await modal.GetOption();
            await navigation.PopModalAsync(false);
            return option;
        }
    }
}
