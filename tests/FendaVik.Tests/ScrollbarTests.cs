using DeviceStub;
using Xunit;

namespace FendaVik.Tests
{
    /// <summary>Job 8: the results page's fast-scroll slider and its tooltip (warehouse NORTH holds 35 bins of WSH-010).</summary>
    [Collection("phone")]
    public class ScrollbarTests
    {
        readonly ServerFixture server;

        public ScrollbarTests(ServerFixture server) => this.server = server;

        static string PickWarehouse(Phone phone, string code)
        {
            phone.Tap("WarehouseCode.entryDrop");
            phone.Tap(code);
            phone.Tap("Select");
            return phone.Screen();
        }

        static void CardControls(Phone phone)
        {
            phone.Tap("Options");
            phone.Tap("Card Controls");
        }

        [Fact]
        public void SliderDragShowsTheCardItPointsAtAndScrollsThere()
        {
            Phone phone = Phones.LogIn(server);
            phone.Tap("View All");
            Assert.Contains("scrollbar: slider 0", PickWarehouse(phone, "NORTH"));
            CardControls(phone);
            phone.Type("ColumnSlider", "2");
            phone.Tap("Save");

            // While the finger holds the thumb halfway down, the tooltip tells the 18th card.
            phone.Type("scrollbar", "-50");
            string screen = phone.Screen();
            foreach (string line in new[] { "1: \"WSH-010\"", "2: \"Bin N-01\"", "3: \"Quantity 118\"", "4: \"Tag T5018\"", "5: \"18 of 35 Results\"" })
                Assert.Contains("toolTipLine" + line, screen);
            // Let go: the tooltip fades and the list starts at that card's row (cards 17 and 18).
            phone.Wait(0.5);
            screen = phone.Screen();
            Assert.DoesNotContain("toolTipLine", screen);
            Assert.DoesNotContain("\"T5016\"", screen);
            Assert.Contains("\"T5017\"", screen);

            // The end of the track points at the last card, not past it.
            phone.Type("scrollbar", "-100");
            Assert.Contains("toolTipLine5: \"35 of 35 Results\"", phone.Screen());
            phone.Wait(0.5);
            Assert.Contains("\"T5035\"", phone.Screen());
            Assert.DoesNotContain("\"T5001\"", phone.Screen());

            // The card controls put the thumb back on top; the tooltip's timer then scrolls the list there.
            CardControls(phone);
            phone.Tap("Close");
            phone.Wait(1);
            Assert.Contains("\"T5001\"", phone.Screen());

            // Back to MAIN: few results, no slider.
            screen = PickWarehouse(phone, "MAIN");
            Assert.Contains("\"T1001\"", screen);
            Assert.DoesNotContain("scrollbar", screen);
            Assert.Empty(phone.Errors);
        }
    }
}
