/*
 * Drives a simulated phone through the app's shell features: filling the connection fields from a
 * scanned QR code, switching the display language, the options menu entries and their pages, and
 * the external-scanner setting. Each test starts a phone with Phones.Start or Phones.LogIn against
 * the shared server fixture. It taps controls by name or by their shown text and asserts on the
 * text dump that Screen returns. Scan and Choose bundle the tap sequences for the scanner and the
 * options menu. The "phone" collection attribute makes xUnit run these tests one after another
 * with the other tests in that collection.
 */
using System.Linq;
using DeviceStub;
using IxreVo;
using Xunit;

namespace FendaVik.Tests
{
    /// <summary>The shell's jobs: QR connection fields, language, options menus and about, scanner settings.</summary>
    [Collection("phone")]
    public class ShellTests
    {
        /// <summary>
        /// Shared server supplied through the constructor; its Address is what the tests type or
        /// encode into QR codes.
        /// </summary>
        readonly ServerFixture server;

        public ShellTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Opens the scanner and starts a scan before handing the camera an image that encodes
        /// text, so the image arrives the way a user's scan would.
        /// </summary>
        static void Scan(Phone phone, string text)
        {
            phone.Tap("Scanner");
            phone.Tap("Start_Scan");
            phone.Camera(Phones.BarcodeFile(text));
        }

        /// <summary>
        /// Options entries are tapped by their shown label, which follows the current language, so
        /// callers pass the translated text; any extra taps are then made in the order given.
        /// </summary>
        static void Choose(Phone phone, string option, params string[] taps)
        {
            phone.Tap("Options");
            phone.Tap(option);
            foreach (string tap in taps)
                phone.Tap(tap);
        }

        [Fact]
        public void QrCodeFillsTheConnectionFieldsAndLogsIn()
        {
            var phone = Phones.Start();
            // Four pipe-separated parts (server, user, data source, terminal); the data source is
            // given in lower case and is expected upper-cased in its field.
            Scan(phone, server.Address + "|ana|e2_live|T7");
            // The connection fields are checked only after ShowHideFields is tapped to reveal
            // them.
            phone.Tap("ShowHideFields");
            string screen = phone.Screen();
            Assert.Contains("Server.ValueEntry: entry \"" + server.Address + "\"", screen);
            Assert.Contains("EntryAndroid: entry \"E2_LIVE\"", screen);
            Assert.Contains("UserName.ValueEntry: entry \"ana\"", screen);

            // The password is not part of the code, so it is typed separately.
            phone.Type("Password", "ana123");
            phone.Tap("Login");
            phone.Tap("Eula.accept");
            Phones.ConfirmForceLogin(phone);
            Assert.Contains("== InventorySearch", phone.Screen());
            // The fourth QR part ends up as the app's stored Terminal property.
            Assert.Equal("T7", phone.App.Properties["Terminal"]);
        }

        [Fact]
        public void QrCodeWithoutFourPartsAndCancelLeaveTheFieldsEmpty()
        {
            var phone = Phones.Start();
            // Only three parts, so the scanned code should not fill anything; the scanner is then
            // reopened and cancelled.
            Scan(phone, server.Address + "|ana|E2_LIVE");
            phone.Tap("Scanner");
            phone.Tap("Cancel");
            phone.Tap("ShowHideFields");
            string screen = phone.Screen();
            Assert.StartsWith("== ConnectionPage", screen);
            Assert.Contains("Server.ValueEntry: entry \"\"", screen);
            Assert.Contains("UserName.ValueEntry: entry \"\"", screen);
        }

        [Fact]
        public void LanguageChangesTheTextsOfSearchResultsAndConnectionPages()
        {
            var phone = Phones.Start();
            // The language is set before login, so the licence prompt already shows its French
            // button text.
            phone.Tap("LangOptions");
            phone.Tap("FrenchButton");
            phone.Tap("SetLanguageButton");
            Phones.FillLogin(phone, server.Address, "ana", "ana123");
            phone.Tap("Login");
            Assert.Contains("[Eula.accept: J'accepte]", phone.Screen());
            phone.Tap("Eula.accept");
            Phones.ConfirmForceLogin(phone);
            // The menu is now French, so the option is found by its French label, and after
            // switching to Spanish the next lookup needs the Spanish label.
            Choose(phone, "Changer de langue", "SpanishButton", "SetLanguageButton");
            Assert.Contains("ViewAll: \"Ver todo\"", phone.Screen());

            phone.Tap("ViewAll");
            Assert.StartsWith("== ResultsPage", phone.Screen());
            Choose(phone, "Cambiar idioma", "FrenchButton", "SetLanguageButton");
            Assert.Contains("ViewAll: \"Tout afficher\"", phone.Screen());

            // The same language again keeps the page (its fields stay shown); another rebuilds it.
            Choose(phone, "Infos de connexion", "LangOptions", "SpanishButton", "SetLanguageButton");
            Assert.Contains("[Login: Iniciar sesión]", phone.Screen());
            // The fields are expanded, then Spanish is applied again without choosing a language;
            // the "hide" label still showing proves the page kept its state.
            phone.Tap("ShowHideFields");
            phone.Tap("LangOptions");
            phone.Tap("SetLanguageButton");
            Assert.Contains("Ocultar campos detallados", phone.Screen());
            // Choosing English rebuilds the page, so the toggle is back to "Show" and the language
            // button reads EN.
            phone.Tap("LangOptions");
            phone.Tap("EnglishButton");
            phone.Tap("SetLanguageButton");
            string screen = phone.Screen();
            Assert.Contains("[ShowHideFields: Show Detailed Fields ▲]", screen);
            Assert.Contains("[LangOptions: svg LanguageIcon.svg EN]", screen);
        }

        [Fact]
        public void OptionsMenusOpenAboutCardControlsAndConnectionInfo()
        {
            // Starts already logged in, on the search page.
            var phone = Phones.LogIn(server);
            phone.Tap("Options");
            string menu = phone.Screen();
            foreach (string option in new[] { "Change Language", "About MFG Inventory", "Scanner Settings", "Connection Info" })
                Assert.Contains("\"" + option + "\"", menu);
            // Card Controls is not offered from the search page; it appears only after View All
            // opens the results page.
            Assert.DoesNotContain("Card Controls", menu);
            phone.Tap("CloseButton");
            Choose(phone, "About MFG Inventory");
            Assert.Contains("== AboutPage \"About\"", phone.Screen());
            Assert.Contains("appName: \"MFG Inventory\"", phone.Screen());
            // Back leaves the about page before continuing on the search page.
            phone.Back();

            phone.Tap("ViewAll");
            Choose(phone, "Card Controls");
            Assert.Contains("ColumnSlider: slider", phone.Screen());
            phone.Tap("Close");
            Choose(phone, "Connection Info");
            string connection = phone.Screen();
            Assert.StartsWith("== ConnectionPage", connection);
            Assert.Contains("UserName.ValueEntry: entry \"ana\"", connection);

            // The About button on the connection page shows a different app name from the menu's
            // about page.
            phone.Tap("About");
            Assert.Contains("appName: \"FendaVik\"", phone.Screen());
        }

        [Fact]
        public void ExternalScannerSettingIsKeptAcrossRuns()
        {
            var phone = Phones.LogIn(server);
            Choose(phone, "Scanner Settings");
            // The external-scanner switch starts off.
            Assert.Contains("scannerCheckbox: switch off", phone.Screen());
            phone.Tap("scannerCheckbox");
            phone.Tap("Save");
            // With the external scanner on, the search entry stops using the on-screen keyboard.
            Assert.Contains("SearchText: entry (Search) (no keyboard)", phone.Screen());
            phone.Quit();

            // Restarting with the same properties file checks that the setting survived; the third
            // run checks that turning it off was saved too.
            var again = Phones.Start(phone.Settings.PropertiesFile);
            Phones.ConfirmForceLogin(again);
            Assert.Contains("SearchText: entry (Search) (no keyboard)", again.Screen());
            Choose(again, "Scanner Settings");
            Assert.Contains("scannerCheckbox: switch on", again.Screen());
            again.Tap("scannerCheckbox");
            again.Tap("Save");
            Assert.DoesNotContain("(no keyboard)", again.Screen());
            again.Quit();

            var third = Phones.Start(phone.Settings.PropertiesFile);
            Phones.ConfirmForceLogin(third);
            Assert.Contains("SearchText: entry (Search)", third.Screen());
            Assert.DoesNotContain("(no keyboard)", third.Screen());
        }

        [Fact]
        public void RefusedCameraPermissionShowsAnErrorAndOneConnectionPage()
        {
            // The camera permission is refused at start, which raises the error before the
            // connection page is usable.
            var phone = Phones.Start(camera: false);
            Assert.Contains("Message: \"Camera permission is required to scan codes.\"", phone.Screen());
            phone.Tap("OK");
            Assert.StartsWith("== ConnectionPage", phone.Screen());
            // After OK the stack holds exactly one NavigationScreen and one ConnectionPage, so the
            // error must not push a second connection page.
            Assert.Equal(new[] { typeof(NavigationScreen), typeof(ConnectionPage) },
                phone.App.MainPage.Navigation.NavigationStack.Select(x => x.GetType()));
        }
    }
}
