/*
 * Supplies the navigation screen's shared helpers: start-up setup of culture and version labels,
 * language switching, wrappers that run service requests and send failures to an error popup, a
 * login-and-retry wrapper, and permission checks. Application.Current.Properties is the shared
 * state. The constructor seeds the language and shop API keys, ChangeLocalization rewrites the
 * language keys, and HandleError keeps the last two error reports there. A failed request flows
 * from TryCatch to HandleError and, when logout is set, to GoToConnectionInfo, which pops the
 * navigation stack toward its root before pushing a ConnectionPage. AttemptServiceCall relies on
 * HandleLogin to refresh the session before its single retry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FendaVik;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace IxreVo
{
    public partial class NavigationScreen : ContentPage
    {

        /// <summary>
        /// Maps a project name to the resource path of an embedded SVG logo; several projects share
        /// the same logo path.
        /// </summary>
        public Dictionary<string, string> ProjectToLogoNameMap = new Dictionary<string, string>() {

            {"ShopFloorClock", "QuickView.Assets.Common.QuickViewLogo.svg" },
            {"ShopEmployeeDC", "QuickView.Assets.Common.QuickViewLogo.svg" },
            {"PartImage", "PartImage.Assets.Common.ImagesLogo.svg" },
            {"InventoryAdj", "InventoryAdj.Assets.Common.InventoryLogo.svg" },
            {"QuickView", "QuickView.Assets.Common.QuickViewLogo.svg" },
            {"Dashboards", "QuickView.Assets.Common.QuickViewLogo.svg" },
            {"E2MfgPickList", "E2MfgPickList.Assets.Common.E2Logo.svg"},
            {"FendaVik", "FendaVik.Assets.Common.InventoryLogo.svg" },
            {"E2MFGMaterialAllocation", "E2MFGMaterialAllocation.Assets.Common.E2Logo.svg" },
            {"E2MfgPartImage", "E2MfgPartImage.Assets.Common.ImagesLogo.svg"}
        };

        /// <summary>
        /// SetAdjustableImages compares these names with appdata.GetAppName() using List.Contains,
        /// so only an exact, case-sensitive match turns the flag on.
        /// </summary>
        public List<string> appsWithAdjustableImages = new List<string>
        {
            "E2 SHOP Images & Docs",
            "E2 MFG Images & Docs"
        };

        /// <summary>
        /// One service manager per page; HandleLogin, NavigateToInventorySearch and LoginToCompany
        /// give it fresh session data through SetServiceManagerData before it is used.
        /// </summary>
        public MfgAdjustmentServiceManager Service = new MfgAdjustmentServiceManager();


        public NavigationScreen()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // BindingContext must be set before AppName and SetAdjustableImages run below, because
            // the appdata property is just BindingContext cast to AppData.
            BindingContext = new AppData();

            // The device culture is only recorded; the working language is reset to en-US with the
            // English resource folder on every construction.
            Application.Current.Properties["deviceCulture"] = CultureInfo.CurrentCulture.ToString();
            Application.Current.Properties["currentLanguage"] = "en-US";
            Application.Current.Properties["languagePath"] = "English";

            // Reads back the value written just above, so the culture applied here is always
            // en-US.
            string currentCulture = (string)Application.Current.Properties["currentLanguage"];

            CultureInfo culture = new CultureInfo(currentCulture);
            Languages.Culture = culture;
            DependencyService.Get<ILocalize>().SetLocale(culture);

            // The cast gives the numeric value of APIVersion, so a value of 3 would be stored as
            // "API: 3".
            Application.Current.Properties["CurrentAPI"] = "API: " + ((int)Service.APIVersion).ToString();
            // Shop API fields start as the Unreachable text; OnAppearing removes these keys each
            // time the page appears.
            Application.Current.Properties["ShopAPIMin"] = Languages.Unreachable;
            Application.Current.Properties["ShopAPIMax"] = Languages.Unreachable;
            Application.Current.Properties["ShopBuild"] = Languages.Unreachable;

            Copyright.Text = string.Format("© {0} - Sample Vendor Ltd", DateTime.Now.Year.ToString());
            string buildVersion = DependencyService.Get<IBuildVersion>().GetVersion();
            BuildVersion.Text = "Version: " + buildVersion;
            AppName.Text = appdata.GetAppName();
            SetAdjustableImages();

            // The spinner keeps running until an error path or a later step turns it off.
            ActivityIndicator.IsVisible = true;
            ActivityIndicator.IsRunning = true;
        }

        public async Task NavigateToConnectionInfo()
        {
            InputTransparent = true;
            // The ConnectionPage shares this page's AppData, so settings edited there are seen
            // here on return.
            AppData data = (AppData)BindingContext;
            ConnectionPage connection = new ConnectionPage
            {
                BindingContext = data
            };
            await Application.Current.MainPage.Navigation.PushAsync(connection);
            InputTransparent = false;
        }

        /// <summary>
        /// A null language or the Cancel choice does nothing. The stored culture code is matched
        /// with Contains, so "en-US" counts as English, and choosing the current language skips the
        /// callback. A choice that is none of the three languages leaves the properties unchanged
        /// but still runs the callback.
        /// </summary>
        public async Task ChangeLocalization(string language, Func<Task> OnLanguageChanged)
        {
            if (language != null && language != Languages.Cancel)
            {
                // Relies on the constructor having stored currentLanguage; a missing or non-string
                // value would make Contains throw.
                var currentLanguage = Application.Current.Properties["currentLanguage"] as string;

                if ((currentLanguage.Contains("en") && language == Languages.English)
                    || (currentLanguage.Contains("es") && language == Languages.Spanish)
                    || (currentLanguage.Contains("fr") && language == Languages.French))
                {//Do nothing

                }
                else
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

                    await OnLanguageChanged();
                }
            }
        }

        /// <summary>
        /// Request arguments travel as one object array; TryCatch and AttemptServiceCall pass their
        /// params array through unchanged.
        /// </summary>
        public delegate Task<T> TypedRequestFunction<T>(params object[] args);

        /// <summary>
        /// On any exception the spinner is hidden, input is re-enabled, the error is shown and the
        /// user is sent to the connection page. The method then returns default(T), which is null
        /// for reference types and 0 for int, so callers must treat that value as failure.
        /// </summary>
        public async Task<T> TryCatch<T>(TypedRequestFunction<T> requestFunction, params object[] functionArgs)
        {
            T result = default(T);
            try
            {
                result = await requestFunction(functionArgs);
            }
            catch (Exception e)
            {
                // The chained assignment sets both InputTransparent and IsVisible to false.
                ActivityIndicator.IsVisible = InputTransparent = false;
                ActivityIndicator.IsRunning = false;
                await HandleError(e.Message, ex: e, logout: true);
            }
            return result;
        }

        public delegate Task RequestFunction(params object[] args);

        /// <summary>
        /// Same flow as the typed overload, for requests that return no value.
        /// </summary>
        public async Task TryCatch(RequestFunction requestFunction, params object[] functionArgs)
        {
            try
            {
                await requestFunction(functionArgs);
            }
            catch (Exception e)
            {
                ActivityIndicator.IsVisible = InputTransparent = false;
                ActivityIndicator.IsRunning = false;
                await HandleError(e.Message, ex: e, logout: true);
            }
        }

        /// <summary>
        /// If the first call fails, it logs in again and repeats the request once with the same
        /// arguments. An exception from the login or from the retry reaches the caller, and the
        /// first exception is discarded.
        /// </summary>
        public async Task<T> AttemptServiceCall<T>(TypedRequestFunction<T> requestFunction, params object[] functionArgs)
        {
            T result = default(T);
            try
            {
                result = await requestFunction(functionArgs);
            }
            catch (Exception er)
            {
                try
                {
                    // Task.Run starts HandleLogin on a thread-pool thread, and the retry waits for
                    // it to finish.
                    await Task.Run(async () =>
                    {
                        await HandleLogin();
                    });
                    result = await requestFunction(functionArgs);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets straightToConnectionInfo to the logout value and builds the text as preamble + " "
        /// + message, for example the ErrorOccured text followed by a space and "Timeout". If a
        /// popup named ErrorDialog is already on the stack, no second dialog appears, but the error
        /// is still logged and logout still runs.
        /// </summary>
        public async Task HandleError(string message, string title = "", string messagePreamble = "", string buttonText = "", Exception ex = null, bool logout = true)
        {
            straightToConnectionInfo = logout;
            string preamble = Languages.ErrorOccured;
            if (!string.IsNullOrEmpty(messagePreamble))
            {
                preamble = messagePreamble;
            }
            string button = Languages.OK;
            if (!string.IsNullOrEmpty(buttonText))
            {
                button = buttonText;
            }
            MessageDialog dialog = new MessageDialog(messageText: preamble + " " + message, closeButtonText: button, dialogType: MessageDialog.DialogType.Okay);
            PopupDialog<string> popup = new PopupDialog<string>(dialog, false, false, "ErrorDialog");
            // The close button completes the page task awaited below, which lets the method
            // continue.
            dialog.CloseButtonEventHandler += (_sender, obj) =>
            {
                popup.PageClosedTaskCompletionSource.SetResult("Confirm");
                return;
            };
            if (!PopupNavigation.Instance.PopupStack.Any(x => (typeof(PopupDialog<string>)== x.GetType() && ((PopupDialog<string>)x).DialogName == "ErrorDialog")))
            {
                await PopupNavigation.Instance.PushAsync(popup);
                await popup.PageClosedTask;
                await PopupNavigation.Instance.PopAsync();
                // After the error dialog is popped, any popups left underneath are cleared as
                // well.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAllAsync();
                }
            }
            // Keeps the two most recent error reports: the previous one moves to errorLog2 and the
            // new one goes to errorLog, then both are saved to persistent storage.
            if (ex != null)
            {
                string errorInfo = Utilities.GetErrorInfo(ex, preamble);
                if (Application.Current.Properties.ContainsKey("errorLog"))
                {
                    Application.Current.Properties["errorLog2"] = Application.Current.Properties["errorLog"] as string;
                    Application.Current.Properties["errorLog"] = errorInfo;
                }
                else
                {
                    Application.Current.Properties["errorLog"] = errorInfo;
                }
                await Application.Current.SavePropertiesAsync();
            }
            if (logout)
            {
                await GoToConnectionInfo();
            }
        }

        /// <summary>
        /// Recomputed from the app name; called from the constructor once BindingContext is set.
        /// </summary>
        public void SetAdjustableImages()
        {
            appdata.HasAdjustableImages = appsWithAdjustableImages.Contains(appdata.GetAppName());
        }

        /// <summary>
        /// Pops pages until only the root is left or a ConnectionPage is on top; in that second
        /// case it returns without pushing anything. Pop failures are ignored so the loop keeps
        /// going, and the loop relies on stack showing each pop. Once only the root is left, a new
        /// ConnectionPage push is queued on the main thread and not awaited, so the flag reset at
        /// the end runs before that push finishes.
        /// </summary>
        public async Task GoToConnectionInfo()
        {
            straightToConnectionInfo = true;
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
                if (stack[stack.Count - 1].GetType() == typeof(ConnectionPage))
                {
                    return;
                }
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(
                                            new ConnectionPage
                                            {
                                                BindingContext = BindingContext as AppData
                                            });
            });
            straightToConnectionInfo = false;
        }

        /// <summary>
        /// The camera is always checked. A camera denial sets NoCameraPermissions and
        /// stopOnAppearing, sends the user to the connection page and returns before the other
        /// checks. Location and storage are checked only when asked for. Their denial sets
        /// LockOutOfApp and stopOnAppearing, and a location denial returns before storage is
        /// checked. stopOnAppearing makes the next OnAppearing stop right after its first-visit
        /// block.
        /// </summary>
        public async Task CheckPermissions(bool checkLocation = false, bool checkStorage = false)
        {
            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (cameraStatus != PermissionStatus.Granted)
            {
                var cameraRequest = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                if (cameraRequest[Permission.Camera] != PermissionStatus.Granted)
                {
                    stopOnAppearing = true;
                    appdata.NoCameraPermissions = true;
                    await Utilities.ShowPromptDialog(Languages.Error, Languages.InsufficientCameraPermissions);
                    await GoToConnectionInfo();
                    return;
                }
            }

            if (checkLocation)
            {
                var locationStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
                if (locationStatus != PermissionStatus.Granted)
                {
                    var locationRequest = await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
                    if (locationRequest[Permission.LocationWhenInUse] != PermissionStatus.Granted)
                    {
                        stopOnAppearing = true;
                        appdata.LockOutOfApp = true;
                        await Utilities.ShowPromptDialog(Languages.Error, Languages.InsufficientLocationPermissions);
                        return;
                    }
                }
            }
            if (checkStorage)
            {
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (storageStatus != PermissionStatus.Granted)
                {
                    var storageRequest = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    if (storageRequest[Permission.Storage] != PermissionStatus.Granted)
                    {
                        stopOnAppearing = true;
                        appdata.LockOutOfApp = true;
                        await Utilities.ShowPromptDialog(Languages.Error, Languages.InsufficientStoragePermissions);
                    }
                }
            }
        }
    }
}
