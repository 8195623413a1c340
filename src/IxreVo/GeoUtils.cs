/*
 * Checks whether location can be used. The first check is whether the geolocator plugin is
 * supported and reports geolocation as available. Only then does it check the location permission
 * through the permissions plugin. When the permission is missing, it may request it, and it may
 * show a popup that offers to open the app settings. Each popup is pushed, awaited until a button
 * handler completes its task, and then popped. Only after that is the settings decision acted on.
 */
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxreVo
{
    public static class GeoUtils
    {
        /// <summary>
        /// Returns true only when the plugin checks pass and CheckPermissions reports the
        /// permission as usable.
        /// </summary>
        public static async Task<bool> IsGeolocationAvailable()
        {
            bool hasGeoLocation = false;
            if (CrossGeolocator.IsSupported && CrossGeolocator.Current.IsGeolocationAvailable)
            {
                // The permission check runs only when both plugin checks pass, so an unsupported
                // device gets false without any prompt.
                hasGeoLocation = await CheckPermissions(Plugin.Permissions.Abstractions.Permission.Location);
            }

            return hasGeoLocation;
        }

        /// <summary>
        /// Returns false whenever a settings popup was shown. This holds whichever button the user
        /// picked, so the caller should ask again after the user returns from settings.
        /// </summary>
        private static async Task<bool> CheckPermissions(Plugin.Permissions.Abstractions.Permission permission)
        {
            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            bool permissionDetermined = false;

            // Denied is handled per platform. iOS shows the settings popup and stops. Other
            // platforms fall through and make a fresh request below.
            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
            {
                // Permission was denied
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // In iOS we can't let the Permission ask twice,
                    // so we need to prompt user to Navigate to Settings and let them enable Location
                    string messageText = string.Format("To use this plugin the {0} permission is required. Please go into Settings and turn on {1} for the app.", permission, permission);
                    string settingsButtonText = Languages.Settings;
                    string negativeButtonText = Languages.MaybeLater;

                    //IOS dialog
                    bool optionSelected = false;
                    // The format string inserts the permission enum's name twice, for example
                    // "Location".
                    MessageDialog dialog = new MessageDialog(messageText, negativeButtonText, settingsButtonText, MessageDialog.DialogType.OkayCancel);
                    var dialogPopup = new PopupDialog<string>(dialog, false, false);

                    // Only the close button marks the settings option as chosen; both handlers
                    // complete the popup's task so the awaiting code below can continue.
                    dialog.CloseButtonEventHandler += (_sender, obj) =>
                    {
                        optionSelected = true;
                        dialogPopup.PageClosedTaskCompletionSource.SetResult("Confirm");
                    };

                    dialog.CancelButtonEventHandler += (_sender, obj) =>
                    {
                        optionSelected = false;
                        dialogPopup.PageClosedTaskCompletionSource.SetResult("Cancel");
                    };

                    await PopupNavigation.Instance.PushAsync(dialogPopup);

                    // The popup's close task must finish before it is popped and before
                    // optionSelected is read, because the handlers set that flag.
                    await dialogPopup.PageClosedTask;
                    await PopupNavigation.Instance.PopAsync();

                    //Select option
                    if (optionSelected)
                    {
                        // Opening settings does not change the result; the method still returns
                        // false.
                        Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                    }

                    // We don't have the required permissions, let's inform this
                    return false;
                }
                else
                {
                    // Determine permission can be asked
                    permissionDetermined = true;
                }
            }

            // Every status other than Granted reaches the request here, including Denied on
            // non-iOS platforms; Granted goes straight to true.
            if (permissionDetermined || status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                // Either permission can be asked again or it is not granted yet,
                // so we will ask again
                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(permission);

                // The popup appears only if the reply contains this permission with a status other
                // than Granted; a reply without the key falls through to true.
                if (results.ContainsKey(permission) && results[permission] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // Permission not Granted, we can't gelocate, let's inform this
                    string messageText = string.Format("To use this plugin the {0} permission is required. Please go into Settings and turn on {1} for the app.", permission, permission);
                    string settingsButtonText = Languages.Settings;
                    string negativeButtonText = Languages.MaybeLater;

                    bool optionSelected = false;
                    // Same popup flow as the iOS Denied branch, shown after a request that was not
                    // granted.
                    MessageDialog dialog = new MessageDialog(messageText, negativeButtonText, settingsButtonText, MessageDialog.DialogType.OkayCancel);
                    var dialogPopup = new PopupDialog<string>(dialog, false, false);

                    dialog.CloseButtonEventHandler += (_sender, obj) =>
                    {
                        optionSelected = true;
                        dialogPopup.PageClosedTaskCompletionSource.SetResult("Confirm");
                    };

                    dialog.CancelButtonEventHandler += (_sender, obj) =>
                    {
                        optionSelected = false;
                        dialogPopup.PageClosedTaskCompletionSource.SetResult("Cancel");
                    };

                    await PopupNavigation.Instance.PushAsync(dialogPopup);

                    await dialogPopup.PageClosedTask;
                    await PopupNavigation.Instance.PopAsync();

                    //Select option
                    if (optionSelected)
                    {
                        Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                    }

                    // We don't have the required permissions, let's inform this
                    return false;
                }
            }

            // Reached when the permission was already granted or the request did not report a
            // refusal.
            return true;
        }
    }
}
