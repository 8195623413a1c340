/*
 * A modal page where the user picks English, Spanish or French and gets back the choice through an
 * awaitable task. Language() builds a fresh page, pushes it as a modal and awaits the page's
 * TaskCompletionSource, then pops the modal and returns the result. The three language buttons
 * only record the pending culture and highlight it. Set resolves the task with the matching
 * Languages value, and the back arrow resolves it with Languages.Cancel. The task source exists
 * only after the push finishes, so taps made before then leave nothing to complete.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeLanguagePage : ContentPage
    {
        /// <summary>
        /// Pending answer for the caller of Language(); null when nobody is waiting or the answer
        /// has already been given.
        /// </summary>
        private TaskCompletionSource<string> _taskCompletionSource;

        /// <summary>
        /// Fill colour for the highlighted button; it comes from the app's "MainColor" resource,
        /// with DodgerBlue when that resource is absent.
        /// </summary>
        private Color mainColor;

        public EventHandler LanguagesEventHandler { get; set; }

        string assemblyName;
        string langIconPath;
        string backArrowPath;

        /// <summary>
        /// Stays null until a language button is tapped, which is how Set knows to fall back to
        /// currentLang.
        /// </summary>
        string selectedLang;
        string currentLang;

        public AppData appdata
        {
            // Depends on the first page of the main navigation stack being a NavigationScreen
            // whose BindingContext is an AppData; otherwise the casts throw.
            get { return (AppData)((NavigationScreen)(Application.Current.MainPage.Navigation.NavigationStack[0])).BindingContext; }
        }

        public ChangeLanguagePage()
        {
            InitializeComponent();

            assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            langIconPath = assemblyName + ".Assets.Common.LanguageIconBlack.svg";
            LangIconSVG.SVGImageName = langIconPath;

            backArrowPath = assemblyName + ".Assets.Common.Back.svg";
            BackArrow.SVGImageName = backArrowPath;

            if (Application.Current.Resources["MainColor"] != null)
            {
                mainColor = (Color)Application.Current.Resources["MainColor"];
            }
            else
            {
                mainColor = Color.DodgerBlue;

            }

            // The "currentLanguage" property must hold a culture name; if it is missing, `as
            // string` yields null and the CultureInfo constructor throws.
            CultureInfo culture = new CultureInfo(Application.Current.Properties["currentLanguage"] as string);
            currentLang = culture.Name;

            HandleButtonStates(culture.Name);

            if (Device.RuntimePlatform == "iOS")
            {
                // A star height is a proportional share of the grid's leftover space, so the back
                // row gets 0.15 of a star on iOS.
                BackRow.Height = new GridLength(.15, GridUnitType.Star);
            }
        }

        private void HandleButtonStates (string ci)
        {
            // Matches only the three exact culture names; any other name, such as "en-GB", leaves
            // the button colours as they already are.
            if (ci.Equals("en-US"))
            {
                EnglishButton.BackgroundColor = mainColor;
                EnglishButton.TextColor = Color.White;
                SpanishButton.BackgroundColor = Color.White;
                SpanishButton.TextColor = Color.Black;
                FrenchButton.BackgroundColor = Color.White;
                FrenchButton.TextColor = Color.Black;
            }

            else if (ci.Equals("es-MX"))
            {
                SpanishButton.BackgroundColor = mainColor;
                SpanishButton.TextColor = Color.White;
                EnglishButton.BackgroundColor = Color.White;
                EnglishButton.TextColor = Color.Black;
                FrenchButton.BackgroundColor = Color.White;
                FrenchButton.TextColor = Color.Black;
            }

            else if (ci.Equals("fr-FR"))
            {
                FrenchButton.BackgroundColor = mainColor;
                FrenchButton.TextColor = Color.White;
                SpanishButton.BackgroundColor = Color.White;
                SpanishButton.TextColor = Color.Black;
                EnglishButton.BackgroundColor = Color.White;
                EnglishButton.TextColor = Color.Black;
            }
        }

        private void EnglishButtonClicked (object sender, EventArgs e)
        {
            selectedLang = "en-US";

            HandleButtonStates(selectedLang);

        }

        private void SpanishButtonClicked (object sender, EventArgs e)
        {
            selectedLang = "es-MX";

            HandleButtonStates(selectedLang);
        }

        private void FrenchButtonClicked(object sender, EventArgs e)
        {
            selectedLang = "fr-FR";

            HandleButtonStates(selectedLang);
        }

        private void SetButtonClicked (object sender, EventArgs e)
        {
            // If no button was tapped, the page's starting culture is sent. When that culture is
            // not one of the three, SetLanguage matches nothing and the caller keeps waiting.
            if (selectedLang != null)
            {
                SetLanguage(selectedLang);
            }

            else
            {
                SetLanguage(currentLang);
            }
        }

        /// <summary>
        /// Does nothing when Language() is not awaiting, because the task source is then null.
        /// </summary>
        private void SetLanguage(string language)
        {
            if (language == "en-US")
            {
                if (_taskCompletionSource != null)
                {
                    _taskCompletionSource.SetResult(Languages.English);
                    _taskCompletionSource = null;
                }
            }

            else if (language == "es-MX")
            {
                if (_taskCompletionSource != null)
                {
                    _taskCompletionSource.SetResult(Languages.Spanish);
                    _taskCompletionSource = null;
                }
            }

            else if (language == "fr-FR")
            {
                if (_taskCompletionSource != null)
                {
                    _taskCompletionSource.SetResult(Languages.French);
                    _taskCompletionSource = null;
                }
            }
        }

        private Task<string> GetLanguage()
        {
            // Each call replaces any earlier source, so only the most recent awaiter can be
            // completed.
            _taskCompletionSource = new TaskCompletionSource<string>();
            return _taskCompletionSource.Task;
        }

        public async Task<string> Language(INavigation navigation)
        {
            // The result is taken from this new instance, not from the page the method is called
            // on.
            var setLanguagePage = new ChangeLanguagePage();
    
            await navigation.PushModalAsync(setLanguagePage, false);
            // Completes when Set is tapped with a recognised culture, or with Cancel on the back
            // arrow; the field is cleared so a second tap can't call SetResult twice.
            string language = await setLanguagePage.GetLanguage();
            await navigation.PopModalAsync(false);

            return language;
        }

        /// <summary>
        /// Going back answers Cancel; Language() then pops this modal.
        /// </summary>
        private void BackArrow_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;

            // The null-conditional call skips a tap that arrives before the task source exists or
            // after the answer was already given.
            _taskCompletionSource?.SetResult(Languages.Cancel);
            _taskCompletionSource = null;

            this.InputTransparent = false;
        }
    }
}
