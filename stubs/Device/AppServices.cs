// Phone stand-in: the app's own platform services (what its Android project would register with
// DependencyService), the camera permission and the camera itself.
using System.Globalization;
using System.Reflection;
using IxreVo;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SkiaSharp;
using Xamarin.Forms;

namespace DeviceStub
{
    sealed class AppServices : ILocalize, IBuildVersion, IConnectionInfo, IScreenSizeInches, ICheckFlashlight, IImageDimensions
    {
        readonly PhoneSettings settings;

        AppServices(PhoneSettings settings)
        {
            this.settings = settings;
        }

        public static void Register(PhoneSettings settings)
        {
            var services = new AppServices(settings);
            DependencyService.RegisterSingleton<ILocalize>(services);
            DependencyService.RegisterSingleton<IBuildVersion>(services);
            DependencyService.RegisterSingleton<IConnectionInfo>(services);
            DependencyService.RegisterSingleton<IScreenSizeInches>(services);
            DependencyService.RegisterSingleton<ICheckFlashlight>(services);
            DependencyService.RegisterSingleton<IImageDimensions>(services);
            CrossPermissions.Current.Statuses[Permission.Camera] = settings.CameraGranted ? PermissionStatus.Granted : PermissionStatus.Denied;
        }

        /// <summary>The camera sees an image: the scanning view and the one-shot scanner both get it.</summary>
        public static void ShowCamera(byte[] frame)
        {
            ZXing.Mobile.MobileBarcodeScanner.CurrentFrame = frame;
            GoogleVisionBarCodeScanner.Camera.Capture(frame);
        }

        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = ci;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
        }

        static System.Version Version => typeof(FendaVik.App).Assembly.GetName().Version;

        public string GetVersion() => Version.ToString(3);

        public string GetBuildVersion() => Version.Revision.ToString();

        /// <summary>
        /// The name comes from the phone settings, not from any network connection.
        /// </summary>
        public string GetCurrentWiFiSSID() => settings.WiFiName;

        public double GetScreenSizeInches() => settings.ScreenInches;

        /// <summary>
        /// Always true, whatever the settings say, whereas a real phone's answer depends on its
        /// hardware.
        /// </summary>
        public bool hasFlashlight() => true;

        public double GetWidth(byte[] imageData) => SKBitmap.DecodeBounds(imageData).Width;

        public double GetHeight(byte[] imageData) => SKBitmap.DecodeBounds(imageData).Height;

        public double GetWidthHeightRatio(byte[] imageData) => GetWidth(imageData) / GetHeight(imageData);
    }
}
