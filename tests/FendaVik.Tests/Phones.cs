using System;
using System.IO;
using System.Linq;
using DeviceStub;
using Microsoft.AspNetCore.Builder;
using SkiaSharp;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FendaVik.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, shared by the tests that drive the app on the
    /// phone stand-in (test.sh makes the certificate and trusts it through SSL_CERT_FILE).
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public WebApplication Server { get; }
        public string Address { get; }

        public ServerFixture()
        {
            Server = global::Server.Program.Start(0, Environment.GetEnvironmentVariable("FENDAVIK_SERVER_CERT"),
                Environment.GetEnvironmentVariable("FENDAVIK_SERVER_KEY"));
            Address = Server.Urls.First().Replace("localhost", "127.0.0.1");
        }

        public void Dispose() => Server.StopAsync().Wait();
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>Starts the app as the phone starts it and logs in as a user would.</summary>
    public static class Phones
    {
        public static Phone Start(string propertiesFile = null, bool camera = true)
        {
            var phone = new Phone(new PhoneSettings
            {
                PropertiesFile = propertiesFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"),
                CameraGranted = camera
            });
            phone.Start();
            return phone;
        }

        public static void FillLogin(Phone phone, string server, string user, string password, string dataSource = "E2_LIVE")
        {
            if (!phone.Screen().Contains("Server.ValueEntry"))
                phone.Tap("ShowHideFields");
            phone.Type("Server", server);
            phone.Tap("EntryNoKeyboard");
            phone.Tap(dataSource);
            phone.Type("UserName", user);
            phone.Type("Password", password);
        }

        /// <summary>From the connection page of a new phone to the inventory search page.</summary>
        public static Phone LogIn(ServerFixture server, string user = "ana", string password = null)
        {
            var phone = Start();
            FillLogin(phone, server.Address, user, password ?? user + "123");
            phone.Tap("Login");
            phone.Tap("Eula.accept");
            ConfirmForceLogin(phone);
            return phone;
        }

        /// <summary>Ends the user's other session when the server asks (the dialog's Confirm, in any language).</summary>
        public static void ConfirmForceLogin(Phone phone)
        {
            if (phone.Screen().Contains("already logged in"))
                phone.Tap("CloseButton");
        }

        /// <summary>A picture of a barcode (QR by default) to hold in front of the phone's camera.</summary>
        public static string BarcodeFile(string text, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            var writer = new BarcodeWriterPixelData { Format = format, Options = new EncodingOptions { Width = 300, Height = 300, Margin = 4 } };
            PixelData pixels = writer.Write(text);
            var info = new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888);
            using (var bitmap = new SKBitmap(info))
            {
                System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                using (var stream = File.Create(file))
                    bitmap.Encode(stream, SKEncodedImageFormat.Png, 100);
                return file;
            }
        }
    }
}
