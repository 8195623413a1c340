using DeviceStub;
using Xunit;

namespace FendaVik.Tests
{
    /// <summary>Job 8: the results page.</summary>
    [Collection("phone")]
    public class ResultsTests
    {
        readonly ServerFixture server;

        public ResultsTests(ServerFixture server) => this.server = server;

        [Fact]
        public void CardsShowTheBinsAndTheSearchRunsAgainWithFilters()
        {
            Phone phone = Phones.LogIn(server);
            phone.Type("SearchText", "BRK-100");
            // Tapping the Enter button runs the same search as the keyboard's enter key.
            phone.Tap("Enter");
            string screen = phone.Screen();
            // Each label and value on a card appears quoted in the dump.
            foreach (string text in new[] { "BRK-100", "Bin", "A-01", "Quantity", "40", "Tag", "T1001", "T1002" })
                Assert.Contains("\"" + text + "\"", screen);
            // Few results: no fast-scroll slider.
            Assert.DoesNotContain("scrollbar", screen);

            // Filters opened from the results page run the search again when the dialog closes.
            phone.Tap("ResultsFilter");
            phone.Tap("ShowList");
            phone.Tap("Lot #");
            phone.Tap("Save");
            phone.Type("CriterionEntry", "L24-002");
            phone.Tap("Add");
            phone.Tap("Close");
            screen = phone.Screen();
            Assert.Contains("\"T1002\"", screen);
            Assert.DoesNotContain("\"T1001\"", screen);
            // Removing the only pill brings back the cards it had hidden.
            phone.Tap("clear");
            Assert.Contains("\"T1001\"", phone.Screen());
            // Clear All searches again without the filters.
            phone.Tap("ResultsFilter");
            SearchTests.AddFilter(phone, "Lot #", "L24-002");
            SearchTests.AddFilter(phone, "Vendor Code", "STEELCO");
            phone.Tap("Close");
            Assert.DoesNotContain("\"T1001\"", phone.Screen());
            // Clear All drops both pills at once and searches again.
            phone.Tap("Clear All");
            Assert.Contains("\"T1001\"", phone.Screen());

            phone.Tap("ScanTypeButton");
            // The scan type chosen here stays in force for the searches below.
            phone.Tap("Tag Number");
            phone.Type("SearchText", "T3001");
            phone.Enter("SearchText");
            screen = phone.Screen();
            Assert.Contains("\"BOL-M8\"", screen);
            Assert.DoesNotContain("\"T1002\"", screen);
            phone.Type("SearchText", "GSK-050");
            phone.Tap("Enter");
            // With the scan type still Tag Number, no tag matches this text, so the page shows the
            // empty result.
            Assert.Contains("\"No results\"", phone.Screen());

            // Home, the on-screen back arrow and the device's back key must all return to the
            // search page.
            phone.Tap("Home");
            Assert.StartsWith("== InventorySearch", phone.Screen());
            phone.Tap("View All");
            phone.Tap("BackArrow");
            Assert.StartsWith("== InventorySearch", phone.Screen());
            phone.Tap("View All");
            phone.Back();
            Assert.StartsWith("== InventorySearch", phone.Screen());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void WarehousePickedFromTheServersListIsKeptAcrossRuns()
        {
            Phone phone = Phones.LogIn(server);
            phone.Tap("View All");
            // T4001 is EAST's, so it is absent while the default warehouse is in use.
            Assert.DoesNotContain("\"T4001\"", phone.Screen());
            phone.Tap("WarehouseCode.entryDrop");
            string screen = phone.Screen();
            Assert.Contains("\"East store\"", screen);
            // The list shows the server's warehouses with their descriptions. BW1, which
            // ServiceTests uses under the BOLT company, is not offered here.
            Assert.DoesNotContain("\"BW1\"", screen);
            phone.Tap("EAST");
            phone.Tap("Select");
            screen = phone.Screen();
            Assert.Contains("WarehouseCode.ValueEntry: entry \"EAST\"", screen);
            Assert.Contains("\"T4001\"", screen);
            Assert.DoesNotContain("\"T2001\"", screen);

            // After the restart the app comes back with EAST still picked.
            phone = SearchTests.Restart(phone);
            phone.Tap("View All");
            screen = phone.Screen();
            Assert.Contains("WarehouseCode.ValueEntry: entry \"EAST\"", screen);
            Assert.Contains("\"T4001\"", screen);
            Assert.Empty(phone.Errors);
        }

        /// <summary>
        /// Opens the card controls dialog and returns the dump with it open.
        /// </summary>
        static string CardControls(Phone phone)
        {
            phone.Tap("Options");
            phone.Tap("Card Controls");
            return phone.Screen();
        }

        /// <summary>A vertical card shows the part number above the picture.</summary>
        static bool Vertical(string screen) => screen.IndexOf("\"BRK-100\"") < screen.IndexOf("image http");

        [Fact]
        public void CardLayoutIsSavedCancelledRestoredAndKeptAcrossRuns()
        {
            Phone phone = Phones.LogIn(server);
            phone.Tap("View All");
            // Cards start horizontal, with one column.
            Assert.False(Vertical(phone.Screen()));
            Assert.Contains("\"[1] Columns\"", CardControls(phone));
            phone.Type("ColumnSlider", "3");
            phone.Type("FontSizeSlider", "22");
            phone.Tap("Save");
            string screen = CardControls(phone);
            Assert.Contains("\"[3] Columns\"", screen);
            // A font size of 22 reads as Large.
            Assert.Contains("\"Font Size: [Large]\"", screen);
            phone.Type("ColumnSlider", "2");
            // Close drops the unsaved 2, so the saved 3 columns remain.
            phone.Tap("Close");
            Assert.Contains("\"[3] Columns\"", CardControls(phone));
            phone.Tap("VerticalButton");
            phone.Tap("Save");
            // The orientation only takes effect on Save.
            Assert.True(Vertical(phone.Screen()));

            phone = SearchTests.Restart(phone);
            phone.Tap("View All");
            Assert.True(Vertical(phone.Screen()));
            CardControls(phone);
            phone.Tap("HorizontalButton");
            // The horizontal layout saved earlier, with 3 columns, survives the restart.
            Assert.Contains("\"[3] Columns\"", phone.Screen());

            // Restore defaults drops the saved horizontal layout and goes back to vertical cards.
            phone.Tap("RestoreDefaultsButton");
            phone.Tap("Save");
            Assert.True(Vertical(phone.Screen()));
            CardControls(phone);
            phone.Tap("HorizontalButton");
            // After restoring defaults the horizontal layout is back to one column.
            Assert.Contains("\"[1] Columns\"", phone.Screen());
            Assert.Empty(phone.Errors);
        }
    }
}
