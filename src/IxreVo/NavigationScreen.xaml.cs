/*
 * Drives the page's start-up and login flow. Each time the page appears it clears shop API info
 * and logs out of any set server. On the first visit it also checks permissions and loads saved
 * connection settings from application properties and SecureStorage. It then opens InventorySearch
 * when the EULA is accepted and the settings are complete, and opens ConnectionPage otherwise.
 * HandleLogin logs in through the shared Service, optionally forcing the login after a prompt, and
 * stores the token and result. EnsureLoginAndCompany then picks a company from that result, either
 * the only one or through a popup, and LoginToCompany swaps in the company session token. Every
 * step shares the one AppData held in BindingContext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FendaVik;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationScreen : ContentPage
    {
        /// <summary>
        /// Set by CheckPermissions on a denial; OnAppearing reads and clears it, so only one
        /// appearance is cut short.
        /// </summary>
        bool stopOnAppearing = false;
        /// <summary>
        /// Written by HandleError and the navigation helpers, and reset by OnAppearing before it
        /// opens ConnectionPage.
        /// </summary>
        public bool straightToConnectionInfo = false;
        /// <summary>
        /// Stays true only until the first OnAppearing, so saved settings are loaded once per page
        /// instance.
        /// </summary>
        public bool FirstVisit { get; set; } = true;
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Cleared on every appearance so shop info from an earlier session does not stay in
            // the properties.
            Application.Current.Properties.Remove("ShopAPIMin");
            Application.Current.Properties.Remove("ShopAPIMax");
            Application.Current.Properties.Remove("ShopBuild");

            AppData data = (AppData)BindingContext;



            // A set server means the user is returning to the page, so the current session is
            // ended before the flow below may log in again.
            if (data.Server != null)
                Service.Logout();

            if (FirstVisit)
            {
                FirstVisit = false;
                try
                {
                    // Permissions are checked before the settings load; a denial sets
                    // stopOnAppearing, and the method then returns at the check after this block.
                    await CheckPermissions(checkLocation: false);
                    if (Application.Current.Properties.ContainsKey("Server"))
                    {
                        // A stored value that is not a string makes the as-cast null and Trim
                        // throw, and the outer catch reports that error.
                        data.Server = Application.Current.Properties["Server"] as string;
                        data.Server = data.Server.Trim();
                    }

                    if (Application.Current.Properties.ContainsKey("Database"))
                        data.Database = Application.Current.Properties["Database"] as string;

                    if (Application.Current.Properties.ContainsKey("UserName"))
                    {
                        data.UserName = Application.Current.Properties["UserName"] as string;
                        data.UserName = data.UserName.Trim();
                    }

                    if (Application.Current.Properties.ContainsKey("Terminal"))
                        data.Terminal = Application.Current.Properties["Terminal"] as string;

                    // The property copy exists only where SaveConnectionInfo could not use
                    // SecureStorage. Otherwise SecureStorage is read, and an error there is only
                    // traced, which leaves Password unchanged.
                    if (Application.Current.Properties.ContainsKey("PlainTextPassword"))
                        data.Password = Application.Current.Properties["PlainTextPassword"] as string;
                    else
                    {
                        try
                        {
                            data.Password = await SecureStorage.GetAsync("PlainTextPassword");
                        }
                        catch (Exception error)
                        {
                            Trace.WriteLine(error.Message);
                        }
                    }

                    if (Application.Current.Properties.ContainsKey("UsingScanner"))
                        appdata.IsUsingExternalScanner = bool.Parse(Application.Current.Properties["UsingScanner"].ToString());

                    if (Application.Current.Properties.ContainsKey("scanType"))
                        appdata.ScanType = Application.Current.Properties["scanType"] as string;

                    if (Application.Current.Properties.ContainsKey("warehouseCode"))
                        appdata.WarehouseCode = Application.Current.Properties["warehouseCode"] as string;
                }
                catch (Exception e)
                {
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                    await HandleError(e.Message, ex: e, logout: true);
                }
            }

            if (stopOnAppearing)
            {
                stopOnAppearing = false;
                return;
            }

            if (Application.Current.Properties.ContainsKey("EulaAccepted") && (bool)Application.Current.Properties["EulaAccepted"] == true)
            {
                if (!string.IsNullOrEmpty(data.Server) && !string.IsNullOrEmpty(data.Database) && !string.IsNullOrEmpty(data.UserName) && !string.IsNullOrEmpty(data.Password))
                {
                    if (Utilities.HasMatch(data.Server, "https://") || data.allowInsecureConnection)
                    {
                        if (Navigation.NavigationStack.Last().GetType() != typeof(InventorySearch))
                        {
                            // Records the current Wi-Fi SSID in AppData before leaving the page.
                            string wifi = DependencyService.Get<IConnectionInfo>().GetCurrentWiFiSSID();
                            data.SSID = wifi;
                            NavigateToInventorySearch();
                            InputTransparent = false;
                            return;
                        }
                    }
                }
            }

            straightToConnectionInfo = false;
            // The Task is not awaited, so input is re-enabled here while the push may still be
            // pending; NavigateToConnectionInfo re-enables it again when the push completes.
            NavigateToConnectionInfo();
            InputTransparent = false;
        }

        /// <summary>
        /// Gives the service the current session data, then queues the InventorySearch push on the
        /// main thread. The push runs later, so only errors from building or applying the service
        /// data reach this catch.
        /// </summary>
        public async void NavigateToInventorySearch()
        {
            InputTransparent = true;

            try
            {
                AppData data = (AppData)BindingContext;
                MfgAdjustmentServiceManagerData serviceData = data.GetMFGServiceManagerData();
                Service.SetServiceManagerData(serviceData);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    InventorySearch search = new InventorySearch
                    {
                        BindingContext = data
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(search);
                });
            }
            catch (Exception e)
            {
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                await HandleError(e.Message, ex: e, logout: true);
            }

            InputTransparent = false;
        }

        /// <summary>
        /// Logs in with the current AppData settings. A PromptMessage in the result asks the user
        /// to confirm, and confirming replaces the result with a forced login. An ErrorMessage
        /// throws "Unable to Login: " plus the message, which AttemptServiceCall passes on to its
        /// caller. Otherwise the settings are saved and the session token is stored.
        /// </summary>
        public async Task HandleLogin()
        {
            MfgAdjustmentServiceManagerData serviceData = appdata.GetMFGServiceManagerData();
            Service.SetServiceManagerData(serviceData);
            bool forceLogin = false;
            var result = await Service.Login();

            if (Utilities.HasValueFor<string>(result, "PromptMessage"))
            {
                var messageDialog = new MessageDialog(result["PromptMessage"] as string, Languages.Cancel, Languages.Confirm, MessageDialog.DialogType.OkayCancel);


                // In landscape the dialog takes half the page width, so a 1000 by 600 page gives a
                // width of 500.
                if (Width > Height)
                {
                    messageDialog.Content.WidthRequest = Width / 2;
                }

                var popup = new PopupDialog<string>(messageDialog);
                // The close handler sets forceLogin and the cancel handler clears it; either one
                // completes the task awaited after the push.
                messageDialog.CloseButtonEventHandler += (_sender, obj) =>
                {
                    InputTransparent = true;
                    forceLogin = true;
                    popup.PageClosedTaskCompletionSource.SetResult("Confirm");
                    InputTransparent = false;
                };
                messageDialog.CancelButtonEventHandler += (_sender, obj) =>
                {
                    InputTransparent = true;
                    forceLogin = false;
                    popup.PageClosedTaskCompletionSource.SetResult("Cancel");
                    InputTransparent = false;
                };

                await PopupNavigation.Instance.PushAsync(popup);
                await popup.PageClosedTask;

                await PopupNavigation.Instance.PopAsync();
                if (forceLogin)
                {
                    result = await Service.ForceLogin();
                }
            }


            if (Utilities.HasValueFor<string>(result, "ErrorMessage"))
            {

                string msg = (string)result["ErrorMessage"];
                msg = "Unable to Login: " + msg;
                throw new Exception(msg);
            }
            else
            {
                // Not awaited, so the settings are written in the background; SaveConnectionInfo
                // writes only when the result holds a token.
                SaveConnectionInfo(result);
                if (Utilities.HasValueFor<string>(result, "result"))
                {
                    // CurrentResult is kept for EnsureLoginAndCompany, and the service data is
                    // rebuilt so later requests carry the new token.
                    appdata.SessionToken = (string)result["result"];
                    appdata.CurrentResult = result;

                    serviceData = appdata.GetMFGServiceManagerData();
                    Service.SetServiceManagerData(serviceData);
                }
                else
                {
                    // A login with no token shows an error but stays on the current page.
                    await HandleError(Languages.SessionTokenError, logout: false);
                }
            }
        }

        /// <summary>
        /// Writes the connection settings only for a result that holds a token, then saves the
        /// properties to persistent storage.
        /// </summary>
        async void SaveConnectionInfo(Dictionary<string, object> info)
        {
            AppData data = (AppData)BindingContext;
            if (Utilities.HasValueFor<string>(info, "result"))
            {
                Application.Current.Properties["Server"] = data.Server.Trim();
                Application.Current.Properties["Database"] = data.Database;
                Application.Current.Properties["UserName"] = data.UserName.Trim();
                Application.Current.Properties["Terminal"] = data.Terminal;
                // The password goes to SecureStorage, as ConnectionPage keeps it; only a platform
                // without secure storage keeps it in the application properties.
                try
                {
                    await SecureStorage.SetAsync("PlainTextPassword", data.Password);
                    Application.Current.Properties.Remove("PlainTextPassword");
                }
                catch (Exception error)
                {
                    Trace.WriteLine(error.Message);
                    Application.Current.Properties["PlainTextPassword"] = data.Password;
                }
                await Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Needs appdata.CurrentResult to be set by HandleLogin first. With no company list it
        /// returns false. With exactly one company it logs into it directly; with any other count
        /// the user picks one from a popup. The spinner shows for the whole call.
        /// </summary>
        public async Task<bool> EnsureLoginAndCompany()
        {
            // Set if there is a login result (for companies)
            bool loggedInToCompany = false;

            ActivityIndicator.IsVisible = ActivityIndicator.IsRunning = true;
            Dictionary<string, object> loginResult = appdata.CurrentResult;
            MfgAdjustmentServiceManagerData serviceData = appdata.GetMFGServiceManagerData();

            if (loginResult.ContainsKey("companyList") && loginResult["companyList"] != null)
            {
                SaveConnectionInfo(loginResult);

                // The company list comes from JSON deserialization, so the cast expects a JArray.
                JArray converted = (JArray)loginResult["companyList"];

                List<E2ConnectionCompany> companyList = converted.ToObject<List<E2ConnectionCompany>>();

                foreach (E2ConnectionCompany company in companyList)
                {
                    if (!company.IsAvailable)
                    {
                        // The suffix becomes part of the name shown in the popup and matched in
                        // PickCompany; unavailable companies can still be chosen.
                        company.Name += " (Unavailable)";
                    }
                }

                // An empty list also takes the else branch, which shows a popup with no options.
                if (companyList.Count == 1)
                {
                    serviceData = await LoginToCompany(serviceData, companyList[0]);
                    if (serviceData != null)
                    {
                        loggedInToCompany = true;
                        appdata.SelectedCompany = companyList[0];
                    }
                    else
                    {
                        loggedInToCompany = false;
                    }
                }
                else
                {
                    loggedInToCompany = await PickCompany(companyList);
                    //popup select the company, then do the stuff
                }

            }

            ActivityIndicator.IsVisible = ActivityIndicator.IsRunning = false;
            return loggedInToCompany;
        }

        /// <summary>
        /// Clears CurrentCompany and shows the company names. The chosen text is matched back with
        /// FirstOrDefault, so duplicate names resolve to the first one. A text with no matching
        /// company returns false without logging in.
        /// </summary>
        public async Task<bool> PickCompany(List<E2ConnectionCompany> companyList)
        {
            bool result = false;
            MfgAdjustmentServiceManagerData serviceData = appdata.GetMFGServiceManagerData();
            var optionsView = new OptionsView(options: companyList.Select(x => x.Name).ToList(), title: Languages.SelectACompany);
            PopupDialog<string> popup = new PopupDialog<string>(optionsView);
            popup.BackgroundColor = Color.White;
            appdata.CurrentCompany = string.Empty;
            optionsView.OptionEventHandler += (str, obj) =>
            {
                InputTransparent = true;
                popup.PageClosedTaskCompletionSource.SetResult((string)str);
                InputTransparent = false;
            };
            await PopupNavigation.Instance.PushAsync(popup);
            string option = await popup.PageClosedTask;
            await PopupNavigation.Instance.PopAsync();

            E2ConnectionCompany selectedCompany = companyList.FirstOrDefault(x => x.Name == option);
            if (selectedCompany != null)
            {
                serviceData = await LoginToCompany(serviceData, selectedCompany);
                result = serviceData != null;
                if (result)
                    appdata.SelectedCompany = selectedCompany;
            }
            return result;
        }

        /// <summary>
        /// An ErrorMessage shows an error without logging out and returns null. A token replaces
        /// the session token, refreshes the service data and returns that new data. A result with
        /// neither also returns null, with no message. The returned data is always rebuilt from
        /// appdata rather than taken from the parameter.
        /// </summary>
        private async Task<MfgAdjustmentServiceManagerData> LoginToCompany(MfgAdjustmentServiceManagerData serviceData, E2ConnectionCompany selectedCompany)
        {
            Dictionary<string, string> loginToCompanyResult = await Service.LoginToCompany(selectedCompany.Code);

            if (loginToCompanyResult.ContainsKey("ErrorMessage") && !string.IsNullOrEmpty(loginToCompanyResult["ErrorMessage"]))
            {
                string msg = loginToCompanyResult["ErrorMessage"];
                await HandleError("Unable to Login: " + msg, logout: false);
                return null;
            }
            else
            {
                if (loginToCompanyResult.ContainsKey("result") && !string.IsNullOrEmpty(loginToCompanyResult["result"]))
                {
                    appdata.SessionToken = loginToCompanyResult["result"];

                    serviceData = appdata.GetMFGServiceManagerData();
                    Service.SetServiceManagerData(serviceData);
                    return serviceData;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same pop-until pattern as GoToConnectionInfo, but stops at InventorySearch. It
        /// pushes a new InventorySearch only when the loop reaches the root page.
        /// </summary>
        public async Task GoToInventorySearch()
        {
            var stack = Application.Current.MainPage.Navigation.NavigationStack;
            while (stack.Count != 1)
            {
                try
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                catch (Exception er)
                {
                }
                if (stack[stack.Count - 1].GetType() == typeof(InventorySearch))
                {
                    return;
                }
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(
                                            new InventorySearch
                                            {
                                                BindingContext = BindingContext as AppData
                                            });
            });
            straightToConnectionInfo = false;
        }

        /// <summary>
        /// Casts BindingContext on each access, so it is null when BindingContext is null and
        /// throws when BindingContext holds another type.
        /// </summary>
        public AppData appdata
        {
            get
            {
                return (AppData)BindingContext;
            }

        }
        /// <summary>
        /// Pops only the top popup, with animation, and does nothing when the popup stack is empty.
        /// </summary>
        public async Task PopPopup()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
