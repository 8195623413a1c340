using System.Collections.Generic;
using System.Linq;
using DeviceStub;
using IxreVo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaVik.Tests
{
    /// <summary>Adjusting a bin and the part's image (stock changed only on BRK-100's T1002 and T1003).</summary>
    [Collection("phone")]
    public class AdjustTests
    {
        /// <summary>
        /// One message covers both a value that is not a number and a negative one.
        /// </summary>
        const string BadQuantity = "The quantity must be a number that is not negative.";
        readonly ServerFixture server;

        public AdjustTests(ServerFixture server) => this.server = server;

        [Fact]
        public void AdjustedBinIsSavedThroughTheZeroPromptAndTheResultsShowIt()
        {
            Phone phone = Results("BRK-100");
            // The other terminal sets T1002 after the search has already drawn its card, so the 12
            // checked next shows that opening the bin reads the server's current row, not the
            // search result.
            OtherTerminalSetsT1002("12");
            phone.Tap("T1002");
            Assert.Contains("Quantity.ValueEntry: entry \"12\"", phone.Screen());
            phone.Type("AdjQuantity", "0");
            // Back must close only the bin list: the second tap on Bin.entryDrop needs the
            // adjustor page still on screen.
            phone.Tap("Bin.entryDrop");
            phone.Back();
            phone.Tap("Bin.entryDrop");
            phone.Type("SearchText", "B-0");
            phone.Enter("SearchText");
            // The list's search text B-0 hides bin A-01, so only matching bins stay tappable.
            Assert.DoesNotContain("\"A-01\"", phone.Screen());
            phone.Tap("B-01");
            phone.Tap("Select");
            phone.Type("Reason", "cycle");
            string page = phone.Screen();
            Assert.Contains("Bin.ValueEntry: entry \"B-01\"", page);
            // The reason was typed as "cycle" and is shown upper-cased.
            Assert.Contains("Reason.ValueEntry: entry \"CYCLE\"", page);
            phone.Tap("Save");
            // A save that leaves the bin at zero asks first; Yes carries the save out and returns
            // to the results.
            Assert.Contains("The new quantity of tag T1002 is zero", phone.Screen());
            phone.Tap("Yes");
            string card = Card(phone, "T1002");
            Assert.Contains("\"B-01\"", card);
            Assert.Contains("\"0\"", card);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void BadValuesAreRefusedAndTheRowIsValidatedBeforeSaving()
        {
            // Warehouse EAST is picked so the bin refusal below names EAST.
            Phone phone = Results("BRK-100", "EAST");
            phone.Tap("T1003");
            Refused(phone, "AdjQuantity", "abc", BadQuantity);
            Refused(phone, "AdjQuantity", "-3", BadQuantity);
            Refused(phone, "Reason", "bogus", "Unknown reason code: bogus");
            // The bin is typed straight into the entry rather than picked from the list, and the
            // server refuses a bin of another warehouse.
            Refused(phone, "Bin.ValueEntry", "Z-99", "Bin Z-99 is not a bin of warehouse EAST.");
            phone.Type("AdjQuantity", "0");
            phone.Tap("Save");
            // A quantity change without a reason raises two messages in turn; each Refused reads
            // one and taps OK.
            Refused(phone, null, null, "A reason code is needed to change the quantity.");
            Refused(phone, null, null, "The row could not be validated.");
            phone.Type("Reason", "cycle");
            phone.Tap("Cancel");
            // Cancel after the save was refused leaves T1003 at its old 8.
            Assert.Contains("\"8\"", Card(phone, "T1003"));
        }

        [Fact]
        public void SaveAnsweredNoIsNotCarriedOutByTheNextField()
        {
            Phone phone = Results("BRK-100");
            // T1002 is set to 5 first, so typing 0 is a real change that brings up the zero
            // prompt.
            OtherTerminalSetsT1002("5");
            phone.Tap("T1002");
            phone.Type("AdjQuantity", "0");
            phone.Tap("Save");
            phone.Tap("No");
            // No gives the same pair of messages as a refused save.
            Refused(phone, null, null, "The adjustment was not saved.");
            Refused(phone, null, null, "The row could not be validated.");
            phone.Type("Reason", "scrap");
            // Typing the reason fires another validation, which must not replay the save that was
            // answered No.
            Assert.DoesNotContain("is zero", phone.Screen());
            phone.Tap("Cancel");
            // Enter runs the search again, so the card shows the server's value; 5 means nothing
            // was saved.
            phone.Tap("Enter");
            Assert.Contains("\"5\"", Card(phone, "T1002"));
        }

        [Fact]
        public void CancelBackAndHomeDropTheChange()
        {
            Phone phone = Results("BRK-100", "EAST");
            // "back" stands for the device's back key; the other three are buttons tapped by name.
            foreach (string exit in new[] { "Cancel", "BackArrow", "back", "Home" })
            {
                phone.Tap("T1003");
                phone.Type("AdjQuantity", "7");
                if (exit == "back")
                    phone.Back();
                else
                    phone.Tap(exit);
                if (exit == "Home")
                {
                    // Home leaves for the search page, so the part is searched again before the
                    // card is read.
                    Assert.Contains("== InventorySearch", phone.Screen());
                    Search(phone, "BRK-100");
                }
                Assert.Contains("\"8\"", Card(phone, "T1003"));
                // Saving the bin unchanged: a change left pending on the server would be refused
                // (no reason) or saved.
                phone.Tap("T1003");
                // An unchanged save must leave 8 whatever exit was used just before.
                phone.Tap("Save");
                Assert.Contains("\"8\"", Card(phone, "T1003"));
            }
        }

        [Fact]
        public void PartImageIsShownFullScreen()
        {
            Phone phone = Results("BRK-100");
            phone.Tap("T1001");
            // The expand button and the picture itself both open the same full-screen popup.
            foreach (string open in new[] { "ExpandButton", "PartImage" })
            {
                phone.Tap(open);
                string popup = phone.Screen();
                Assert.Contains("image (StreamImageSource)", popup);
                Assert.DoesNotContain("Error", popup);
                phone.Tap("closeButton");
                Assert.Contains("== PartAdjustorPage", phone.Screen());
            }
            phone.Tap("Cancel");
            Search(phone, "BOL-M8");
            phone.Tap("T3001");
            // BOL-M8's bin T3001 has no picture, so the page shows NoImage and offers no expand
            // button.
            Assert.DoesNotContain("ExpandButton", phone.Screen());
            Assert.Contains("NoImage", phone.Screen());
        }

        /// <summary>
        /// The warehouse, when given, is picked from the list after the search, so the results are
        /// redrawn for it.
        /// </summary>
        Phone Results(string part, string warehouse = null)
        {
            Phone phone = Phones.LogIn(server);
            Search(phone, part);
            if (warehouse != null)
            {
                phone.Tap("WarehouseCode.entryDrop");
                phone.Tap(warehouse);
                phone.Tap("Select");
            }
            return phone;
        }

        static void Search(Phone phone, string part)
        {
            phone.Type("SearchText", part);
            phone.Enter("SearchText");
        }

        /// <summary>Types a value (when given), sees the error message and closes it.</summary>
        static void Refused(Phone phone, string field, string value, string message)
        {
            // With no field, the message is already on screen from the step before.
            if (field != null)
                phone.Type(field, value);
            Assert.Contains("Message: \"" + message + "\"", phone.Screen());
            phone.Tap("OK");
        }

        static string Card(Phone phone, string tag)
        {
            // The dump is split at each "- item". The piece before the first item is skipped, and
            // the first card quoting the tag wins, so for cards T1001 then T1002 the tag T1002
            // gives the second piece. An empty string makes a failing Assert.Contains report the
            // text instead of a null.
            return phone.Screen().Split("- item").Skip(1).FirstOrDefault(c => c.Contains("\"" + tag + "\"")) ?? "";
        }

        /// <summary>Another user (ben, with the app's own client) sets T1002's quantity meanwhile.</summary>
        void OtherTerminalSetsT1002(string quantity)
        {
            var service = new MfgAdjustmentServiceManager();
            // ben logs in on the same server and data source as the phone, but through a separate
            // client.
            service.SetServiceManagerData(new MFGSMData { Server = server.Address, Database = "E2_LIVE", UserName = "ben", Password = "ben123" });
            service.ForceLogin().Wait();
            service.LoginToCompany("ACME").Wait();
            service.InitializeMfgInventoryAdjustmentArea().Wait();
            // The reason FOUND is validated with the quantity, because the server needs a reason
            // before it saves a quantity change.
            foreach (var (field, value) in new[] { ("Stocking_Quantity", quantity), ("Reason_Code", "FOUND") })
                service.Validate<JObject>(new Dictionary<string, object> { ["Field"] = field, ["RowIndex"] = 1, ["ProposedValue"] = value }).Wait();
            // Process on row 1 commits the validated row; GridData in the reply shows it went
            // through.
            JObject done = service.Process<JObject>(new Dictionary<string, object> { ["RowIndex"] = 1 }).Result;
            Assert.NotNull(done["GridData"]);
            service.Logout().Wait();
        }
    }
}
