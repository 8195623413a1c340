/*
 * Tests for start-up navigation, the login flow and its errors, the session heartbeat, and
 * settings carried into the next run. Helpers shorten common steps: FreePort finds an unused port,
 * Pages lists the navigation stack, LogIn taps through login and any follow-up choices, and Ok
 * checks a message and dismisses it. State between runs travels only through
 * phone.Settings.PropertiesFile passed back into Phones.Start, and one test edits that JSON
 * directly to remove a saved value. The heartbeat test starts its own server whose sessions expire
 * quickly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DeviceStub;
using IxreVo;
using Xunit;

namespace FendaVik.Tests
{
    /// <summary>Start, log in, the session heartbeat and the settings kept between runs (jobs 1, 2, 11).</summary>
    [Collection("phone")]
    public class StartAndLoginTests
    {
        readonly ServerFixture server;

        public StartAndLoginTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Binding to port 0 lets the OS pick a free loopback port; the listener is stopped before
        /// returning, so nothing answers on it, which the login error test relies on.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Joins the stack's page type names with commas, for example
        /// "NavigationScreen,ConnectionPage", so a whole stack can be compared in one assertion.
        /// </summary>
        static string Pages(Phone phone) => string.Join(",", phone.App.MainPage.Navigation.NavigationStack.Select(p => p.GetType().Name));

        /// <summary>
        /// The licence is accepted only if it is on screen, because it does not appear on every
        /// login; after the force-login confirmation, any answers are tapped in order.
        /// </summary>
        static void LogIn(Phone phone, params string[] answers)
        {
            phone.Tap("Login");
            if (phone.Screen().Contains("Eula.accept"))
                phone.Tap("Eula.accept");
            Phones.ConfirmForceLogin(phone);
            foreach (string answer in answers)
                phone.Tap(answer);
        }

        /// <summary>
        /// Most messages close with "OK"; the server-contact error needs "Okay".
        /// </summary>
        static void Ok(Phone phone, string message, string button = "OK")
        {
            Assert.Contains(message, phone.Screen());
            phone.Tap(button);
        }

        [Fact]
        public void StartShowsTheConnectionPageAndASavedLoginGoesStraightToTheSearch()
        {
            Phone phone = Phones.Start();
            Assert.Equal("NavigationScreen,ConnectionPage", Pages(phone));
            // Login stays disabled until the connection fields are filled.
            Assert.Contains("[Login: Login] (disabled)", phone.Screen());
            Phones.FillLogin(phone, server.Address, "ana", "ana123");
            LogIn(phone);
            Assert.StartsWith("== InventorySearch", phone.Screen());
            phone.Back(); // to the connection page, which ends the session
            phone.Quit();

            // A saved login skips the connection page and opens the search page for the saved
            // company.
            Phone next = Phones.Start(phone.Settings.PropertiesFile);
            Assert.Equal("NavigationScreen,InventorySearch", Pages(next));
            Assert.Contains("\"Acme Machining\"", next.Screen());
            next.Back();
            next.Quit();

            // A saved server without a saved data source: the server's list is offered at once.
            var saved = JsonNode.Parse(File.ReadAllText(phone.Settings.PropertiesFile)).AsObject();
            // Leaving only the server saved makes the next start offer that server's data sources
            // straight away.
            saved.Remove("Database");
            File.WriteAllText(phone.Settings.PropertiesFile, saved.ToJsonString());
            next = Phones.Start(phone.Settings.PropertiesFile);
            next.Tap("E2_LIVE");
            LogIn(next);
            Assert.StartsWith("== InventorySearch", next.Screen());
        }

        [Fact]
        public void LoginPicksTheDataSourceShowsTheLicenceOnceAndPicksACompany()
        {
            Phone phone = Phones.Start();
            phone.Tap("ShowHideFields");
            phone.Type("Server", server.Address);
            // Leaving the server field lists the server's data sources before a user is entered.
            phone.Tap("EntryNoKeyboard");
            Assert.Contains("[E2_LIVE]", phone.Screen());
            phone.Tap("E2_TRAINING");
            phone.Type("UserName", "ben");
            phone.Type("Password", "ben123");
            phone.Tap("Login");
            Assert.Contains("[Eula.accept: I Agree]", phone.Screen());
            // Picking an unavailable company produces two messages and a return to the connection
            // page.
            LogIn(phone, "Old Works (Unavailable)");
            Ok(phone, "Company OLDCO is not available.");
            Ok(phone, "There was a problem logging in to the server.");
            Assert.Equal("NavigationScreen,ConnectionPage", Pages(phone));

            // The second attempt goes straight to the company list, showing that the licence is
            // asked for once.
            phone.Tap("Login");
            phone.Tap("Bolt Fabrication");
            Assert.Contains("\"Bolt Fabrication\"", phone.Screen());
            // Logging in stores the server's build in the ShopBuild property.
            Assert.Equal("2024.2.0.17", phone.App.Properties["ShopBuild"]);
        }

        [Fact]
        public async Task ASecondLoginAsksBeforeEndingTheFirstSession()
        {
            // A service client logs ben in first, so the phone's login finds an existing session
            // on terminal SVC.
            await ServiceTests.Client(server.Address, "ben", dataSource: "E2_TRAINING").ForceLogin();
            Phone phone = Phones.Start();
            Phones.FillLogin(phone, server.Address, "ben", "ben123", "E2_TRAINING");
            phone.Tap("Login");
            phone.Tap("Eula.accept");
            Assert.Contains("User ben is already logged in on terminal SVC", phone.Screen());
            // Declining to end the other session means no token is returned, and two messages
            // follow.
            phone.Tap("Cancel");
            Ok(phone, "The server did not return a session token.");
            Ok(phone, "Failed to find a session token after Login.");
            Assert.Equal("NavigationScreen,ConnectionPage", Pages(phone));
        }

        [Fact]
        public void LoginErrorsLeaveTheUserOnTheConnectionPage()
        {
            Phone phone = Phones.Start();
            Phones.FillLogin(phone, server.Address, "cleo", "wrong");
            LogIn(phone);
            Ok(phone, "Unable to Login: Invalid user name or password.");
            phone.Type("Password", "cleo123");
            LogIn(phone);
            Ok(phone, "You do not have sufficient privileges to access Inventory");
            Assert.Equal("NavigationScreen,ConnectionPage", Pages(phone));
            // Replacing https with http checks that plain connections are refused before anything
            // is sent.
            phone.Type("Server", server.Address.Replace("https", "http"));
            phone.Tap("Login");
            Ok(phone, "The server address must use a secure connection (https://).");
            // FreePort gives a port with no listener, so the request fails to connect.
            phone.Type("Server", "https://127.0.0.1:" + FreePort());
            phone.Tap("Login");
            Ok(phone, "There was an error contacting the server.", "Okay");
            Assert.Equal("NavigationScreen,ConnectionPage", Pages(phone));
        }

        [Fact]
        public async Task TheHeartbeatKeepsTheSessionAliveUntilTheConnectionPageStopsIt()
        {
            // A server whose sessions end after 2 s without a call.
            await using var quick = global::Server.Program.Start(0, Environment.GetEnvironmentVariable("FENDAVIK_SERVER_CERT"),
                Environment.GetEnvironmentVariable("FENDAVIK_SERVER_KEY"), null, 2);
            Phone phone = Phones.Start();
            // The quick server's own URL is used, rewritten to the loopback address.
            Phones.FillLogin(phone, quick.Urls.First().Replace("localhost", "127.0.0.1"), "ana", "ana123");
            LogIn(phone);
            // The app data is the binding context of the page at the bottom of the stack.
            var data = (AppData)phone.App.MainPage.Navigation.NavigationStack[0].BindingContext;
            var heartbeat = data.HeartbeatTimer;
            Assert.True(heartbeat.Enabled && heartbeat.AutoReset && heartbeat.Interval == 60000);
            heartbeat.Interval = 300; // beats every 0.3 s here instead of every minute
            // Three seconds exceeds the two-second session limit, so the results page opening
            // shows that the faster heartbeat kept the session alive.
            phone.Wait(3);
            phone.Tap("View All");
            Assert.StartsWith("== ResultsPage", phone.Screen());
            phone.Tap("Home");
            // With the heartbeat stopped, the same wait lets the session expire, so the next call
            // reports it ended and the timer is cleared.
            heartbeat.Stop();
            phone.Wait(3);
            phone.Tap("View All");
            Ok(phone, "Your session has ended.");
            Assert.Null(data.HeartbeatTimer);
        }

        [Fact]
        public void SettingsAreKeptForTheNextStart()
        {
            Phone phone = Phones.Start();
            phone.Tap("Scanner");
            phone.Tap("Start_Scan");
            phone.Camera(Phones.BarcodeFile(server.Address + "|ben|e2_live|T7"));
            phone.Type("Password", "ben123");
            // After login, in order: pick the company, set the scan type to Tag Number, turn on
            // the external scanner, open View All, choose warehouse EAST, then open Card Controls.
            LogIn(phone, "Acme Machining", "ScanTypeButton", "Tag Number", "Options", "Scanner Settings", "scannerCheckbox", "Save",
                "View All", "WarehouseCode.entryDrop", "EAST", "Select", "Options", "Card Controls");
            phone.Type("ColumnSlider", "3");
            phone.Tap("Save");
            // Quitting without going back leaves the session open, so the next start reports ben
            // already logged in on the saved terminal T7.
            phone.Quit();

            Phone next = Phones.Start(phone.Settings.PropertiesFile);
            Assert.Contains("User ben is already logged in on terminal T7", next.Screen());
            next.Tap("Confirm");
            next.Tap("Acme Machining");
            // Each saved choice is checked after restart: scan type, keyboardless search,
            // terminal, warehouse and the three-column setting.
            Assert.Contains("[ScanTypeButton: svg Dynamic.svg \"Tag Number\"]", next.Screen());
            Assert.Contains("SearchText: entry (Search) (no keyboard)", next.Screen());
            Assert.Equal("T7", next.App.Properties["Terminal"]);
            next.Tap("View All");
            Assert.Contains("WarehouseCode.ValueEntry: entry \"EAST\"", next.Screen());
            next.Tap("Options");
            next.Tap("Card Controls");
            Assert.Contains("\"[3] Columns\"", next.Screen());
        }
    }
}
