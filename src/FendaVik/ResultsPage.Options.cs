/*
 * Responds to the options button by showing a menu and running the chosen action, while the page
 * ignores touches. Card Controls calls AttachEventHandler on the first visible rows and opens a
 * controls popup. When that popup closes, it detaches those handlers and refreshes the list.
 * Scanner Settings opens a popup that closes on save, then updates input focus and keyboard
 * behaviour. The other choices open the language options, the about page or the connection info.
 */
using SkiaSharp;
using IxreVo;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace FendaVik
{
    public partial class ResultsPage : ContentPage
    {
        async void OptionsButton_Tapped(object sender, EventArgs e)
        {
            InputTransparent = true;
            List<string> menuItems = new List<string>() { Languages.CardControls, Languages.ChangeLanguage, Languages.About + " " + Languages.AppNameMfgInventory, Languages.ScannerSettings, Languages.ConnectionInfo };
            // The result is matched by string equality against the same localized labels, so the
            // menu text also identifies each choice; a result matching none of them runs no
            // branch.
            string option = await new OptionsPage(menuItems, ".Assets.Common.E2Logo.svg").Option(Application.Current.MainPage.Navigation, menuItems);
            if (option == Languages.ConnectionInfo)
                rootPage.GoToConnectionInfo();
            else if (option == Languages.CardControls)
            {
                scrollbar.Value = 0;
                int i = 0;
                foreach(MFGCustomDict dict in listView.DataSource.DisplayItems)
                {
                    // The counter is checked before it increments, so handlers attach only to the
                    // first 101 items: the item seen when i is 101 triggers the break.
                    if(i++ > 100)
                    {
                        break;
                    }
                    dict.AttachEventHandler();
                }

                CardControlsView controlsView = new CardControlsView(ref cardControlsObject, listView, layout, DynamicallyLayout);
                PopupDialog<string> controls = new PopupDialog<string>(controlsView, false, false);
                controls.BackgroundColor = Xamarin.Forms.Color.Transparent;

                // The popup's close task completes with the string the controls view passes as its
                // sender.
                controlsView.ActionEventHandler += delegate (object str, EventArgs obj)
                {
                    controls.PageClosedTaskCompletionSource.SetResult((string)str);
                };
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(controls);
                await controls.PageClosedTask;
                
                // Uses the same limit and order as the attach loop, so exactly the items that got
                // handlers have them removed.
                i = 0;
                foreach (MFGCustomDict dict in listView.DataSource.DisplayItems)
                {
                    if(i++ > 100)
                    {
                        break;
                    }
                    dict.DetachEventHandler();
                }
                // Redraws the list so it shows the changes made through the card controls.
                listView.RefreshView();

                await rootPage.PopPopup();
            }
            else if (option == Languages.ChangeLanguage)
            {
                await ShowLanguageOptions();
            }
            else if (option == Languages.About + " " + Languages.AppNameMfgInventory)
            {
                AboutPage aboutPage = new AboutPage();
                aboutPage.Initialize(Languages.AppNameMfgInventory, ".Assets.Common.E2Logo.svg");
                await Application.Current.MainPage.Navigation.PushAsync(aboutPage);
            }
            else if (option == Languages.ScannerSettings)
            {
                ScannerSettings scannerSettings = new ScannerSettings();
                PopupDialog<string> popup = new PopupDialog<string>(scannerSettings, false, false);
                scannerSettings.SaveEventHandler += delegate (object send, EventArgs obj)
                {
                    popup.PageClosedTaskCompletionSource.SetResult("");
                };
                // The flag stays true only while the scanner settings popup is open.
                showingPopup = true;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);

                string str = await popup.PageClosedTask;

                // Returns focus to the input on iOS or when an external scanner is used.
                if (Device.RuntimePlatform == Device.iOS || appdata.IsUsingExternalScanner)
                {
                    FocusInput();
                }
                if (SearchText != null)
                {
                    // Leaves the on-screen keyboard enabled only when no external scanner is used.
                    Xamarin.KeyboardHelper.KeyboardEffect.SetEnableKeyboard(SearchText, !appdata.IsUsingExternalScanner);
                }

                showingPopup = false;
                await rootPage.PopPopup();
            }
            InputTransparent = false;
        }
    }
}
