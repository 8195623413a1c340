using DeviceStub;
using Xunit;

namespace FendaVik.Tests
{
    /// <summary>Job 7: searching the inventory from the search page.</summary>
    [Collection("phone")]
    public class SearchTests
    {
        readonly ServerFixture server;

        public SearchTests(ServerFixture server) => this.server = server;

        /// <summary>Quits and starts the app again on the same saved settings.</summary>
        internal static Phone Restart(Phone phone)
        {
            // Quit must come first so that the new phone reads the settings the old one wrote.
            phone.Quit();
            Phone again = Phones.Start(phone.Settings.PropertiesFile);
            // The new start may hit the old session; ConfirmForceLogin taps only when the
            // already-logged-in dialog is shown.
            Phones.ConfirmForceLogin(again);
            return again;
        }

        internal static void AddFilter(Phone phone, string filter, string value)
        {
            // ShowList opens the list of filters, and Save takes the one tapped. Add then needs
            // the typed value, and a pill is added per call.
            phone.Tap("ShowList");
            phone.Tap(filter);
            phone.Tap("Save");
            phone.Type("CriterionEntry", value);
            phone.Tap("Add");
        }

        [Fact]
        public void SearchesByTheScanTypePickedAndKeepsIt()
        {
            Phone phone = Phones.LogIn(server);
            phone.Tap("ScanTypeButton");
            phone.Tap("Part Number ID");
            phone.Type("SearchText", "1003");
            // Under Part Number ID the text 1003 finds the bolt's bin T3001 and not BRK-100.
            phone.Enter("SearchText");
            string screen = phone.Screen();
            Assert.Contains("\"T3001\"", screen);
            Assert.DoesNotContain("\"BRK-100\"", screen);

            phone.Back();
            phone.Tap("ScanTypeButton");
            phone.Tap("Tag Number");
            phone = Restart(phone);
            // The button still shows Tag Number after the restart, so the scan type is kept in the
            // saved settings.
            Assert.Contains("[ScanTypeButton: svg Dynamic.svg \"Tag Number\"]", phone.Screen());
            phone.Type("SearchText", "T2001");
            phone.Tap("Enter");
            screen = phone.Screen();
            Assert.Contains("\"SHF-220\"", screen);
            Assert.DoesNotContain("\"T3001\"", screen);

            // View All: every bin of the warehouse, whatever the scan type and the typed text.
            phone.Back();
            phone.Type("SearchText", "T2001");
            phone.Tap("View All");
            screen = phone.Screen();
            foreach (string tag in new[] { "T1001", "T1002", "T2001", "T3001" })
                Assert.Contains("\"" + tag + "\"", screen);
            // T4001 belongs to EAST, so View All stays within the current warehouse.
            Assert.DoesNotContain("\"T4001\"", screen);
            phone.Back();
            phone.Type("SearchText", "T3001");
            phone.Enter("SearchText");
            // Back on the search page, the Tag Number search narrows again to T3001.
            Assert.DoesNotContain("\"T1001\"", phone.Screen());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void FilterPillsNarrowTheSearchAndRemovedOnesAreOfferedAgain()
        {
            Phone phone = Phones.LogIn(server);
            phone.Tap("Filter");
            AddFilter(phone, "Vendor Code", "STEELCO");
            AddFilter(phone, "Lot #", "L24-002");
            // With filters there, Add still waits for a value.
            phone.Tap("ShowList");
            phone.Tap("Tag #");
            phone.Tap("Save");
            Assert.Throws<PhoneException>(() => phone.Tap("Add"));
            phone.Tap("Close");
            Assert.Contains("\"Clear All\"", phone.Screen());
            // Tag # was picked but never added, so no pill for it appears.
            Assert.DoesNotContain("Tag #:", phone.Screen());

            // One pill removed: it is offered again, the other is not.
            phone.Tap("clear");
            string screen = phone.Screen();
            Assert.DoesNotContain("Vendor Code:", screen);
            Assert.DoesNotContain("\"Clear All\"", screen);
            phone.Tap("Filter");
            phone.Tap("ShowList");
            screen = phone.Screen();
            Assert.Contains("\"Vendor Code\"", screen);
            // Only filters without a pill are offered: Vendor Code comes back and Lot # does not.
            Assert.DoesNotContain("\"Lot #\"", screen);
            phone.Tap("Vendor Code");
            phone.Tap("Save");
            phone.Type("CriterionEntry", "STEELCO");
            phone.Tap("Add");
            phone.Tap("Close");
            phone.Tap("Enter");
            screen = phone.Screen();
            Assert.Contains("\"T1002\"", screen);
            // Both pills apply: the lot filter keeps T1002 and drops T1001.
            Assert.DoesNotContain("\"T1001\"", screen);

            // The search took the pills. A pill removed in the dialog leaves the page too; Clear All
            // removes the rest and every filter is offered again.
            phone.Back();
            Assert.DoesNotContain("Lot #:", phone.Screen());
            phone.Tap("Filter");
            AddFilter(phone, "Tag #", "T1001");
            AddFilter(phone, "Product Code", "HW");
            AddFilter(phone, "Part Description", "Steel bracket");
            // This clear, inside the dialog, removes the Tag # pill added first.
            phone.Tap("clear");
            phone.Tap("Close");
            screen = phone.Screen();
            Assert.DoesNotContain("Tag #:", screen);
            Assert.Contains("Product Code:", screen);
            phone.Tap("Clear All");
            Assert.DoesNotContain("Product Code:", phone.Screen());
            phone.Tap("Filter");
            phone.Tap("ShowList");
            screen = phone.Screen();
            Assert.Contains("\"Tag #\"", screen);
            Assert.Contains("\"Product Code\"", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ScanningABarcodeWithTheCameraSearchesForItWhenTheCameraIsAllowed()
        {
            Phone denied = Phones.Start(camera: false);
            // OK dismisses the notice shown at start when the camera is not allowed.
            denied.Tap("OK");
            Phones.FillLogin(denied, server.Address, "ana", "ana123");
            denied.Tap("Login");
            denied.Tap("Eula.accept");
            Phones.ConfirmForceLogin(denied);
            // Without the camera the Scan button cannot be tapped, and the page stays on the
            // search.
            Assert.Throws<PhoneException>(() => denied.Tap("Scan"));
            Assert.StartsWith("== InventorySearch", denied.Screen());
            denied.Quit();

            Phone phone = Phones.LogIn(server);
            phone.Tap("Scan");
            // Cancel on the scan screen returns without searching.
            phone.Tap("Cancel");
            Assert.StartsWith("== InventorySearch", phone.Screen());

            phone.Tap("Scan");
            phone.Tap("Start_Scan");
            // A Code 128 picture of SHF-220 is put before the camera; the scan fills the search
            // text and runs the search.
            phone.Camera(Phones.BarcodeFile("SHF-220", ZXing.BarcodeFormat.CODE_128));
            string screen = phone.Screen();
            Assert.StartsWith("== ResultsPage", screen);
            Assert.Contains("SearchText: entry \"SHF-220\"", screen);
            Assert.Contains("\"T2001\"", screen);
            Assert.Empty(phone.Errors);
        }
    }
}
