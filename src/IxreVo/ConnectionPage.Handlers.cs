/*
 * Handles the connection page's language, about and password events. Each language button raises
 * LanguagesEventHandler with a Languages value and sets InputTransparent around that call.
 * ChangeLocalization takes such a value and stores the matching culture and resource folder in
 * Application.Current.Properties. It then rebuilds the page as a new ConnectionPage that keeps the
 * same AppData binding context, and fades the language options away.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    public partial class ConnectionPage : ContentPage
    {
        private async Task ChangeLocalization(string language)
        {
            if (language != null && language != Languages.Cancel)
            {
                //Save off the current language
                string priorLanguage = Application.Current.Properties["currentLanguage"] as string;
                // Each clause is false only when the chosen language already matches the stored
                // culture, so reselecting it skips the reload. For example, stored "es-MX" with
                // Spanish chosen fails the second clause, and nothing changes.
                if ((!priorLanguage.Contains("en") || language != Languages.English) &&
                   (!priorLanguage.Contains("es") || language != Languages.Spanish) &&
                   (!priorLanguage.Contains("fr") || language != Languages.French))
                {
                    if (language == Languages.English)
                    {
                        Application.Current.Properties["currentLanguage"] = "en-US";
                        Application.Current.Properties["languagePath"] = "English";
                    }
                    else if (language == Languages.Spanish)
                    {
                        Application.Current.Properties["currentLanguage"] = "es-MX";
                        Application.Current.Properties["languagePath"] = "Spanish";
                    }
                    else if (language == Languages.French)
                    {
                        Application.Current.Properties["currentLanguage"] = "fr-FR";
                        Application.Current.Properties["languagePath"] = "French";
                    }

                    //Save off the current page values
                    AppData appdata = this.BindingContext as AppData;
                    // Captured before the push, so the page removed afterwards is this old one
                    // rather than the new page on top.
                    Page currentPage = this.Navigation.NavigationStack.Last();

                    //Change the language of the app
                    await Application.Current.MainPage.Navigation.PushAsync(new ConnectionPage { BindingContext = appdata });

                    //Remove this page from the navigation stack
                    this.Navigation.RemovePage(currentPage);
                }
            }

            // Runs for Cancel, null and an unchanged language too, so the options panel always
            // closes and the background is restored.
            await LangOptions.FadeTo(0, 800, Easing.CubicIn);
            LangOptions.IsVisible = false;
            DimBackground(false);
        }
        void English_Clicked(object sender, System.EventArgs e)
        {
            // Input is blocked only until Invoke returns; an async subscriber returns at its first
            // await.
            InputTransparent = true;
            LanguagesEventHandler?.Invoke(Languages.English, e);
            InputTransparent = false;
        }

        void Spanish_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;
            LanguagesEventHandler?.Invoke(Languages.Spanish, e);
            InputTransparent = false;
        }

        void French_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;
            LanguagesEventHandler?.Invoke(Languages.French, e);
            InputTransparent = false;
        }
        void CancelButton_Clicked(object sender, System.EventArgs e)
        {
           
            InputTransparent = true;
            LanguagesEventHandler?.Invoke(Languages.Cancel, e);
            InputTransparent = false;
        }

        private async void ShowAboutPage(object sender, EventArgs args)
        {
            InputTransparent = true;

            AboutPage aboutPage = new AboutPage();
            aboutPage.Initialize(appdata.GetAppName(), ".Assets.Common.E2Logo.svg");
            await Application.Current.MainPage.Navigation.PushAsync(aboutPage);

            InputTransparent = false;

        }

        /// <summary>
        /// Always returns true; it navigates only once InfoComplete reports the form is filled.
        /// </summary>
        public async Task<bool> Password_Completed(object sender, EventArgs e)
        {
            if (InfoComplete())
            {
                Navigate(null, null);
            }
            return true;
        }
    }
}
