/*
 * Checks order handling through the form: a limit buy at the reference price fills at once, a
 * lower bid rests until it is cancelled or changed, an IOC order is cancelled at once, and a sell
 * larger than the position is refused. Order reports land in dgv4010 and deals in dgv4011, so each
 * test waits on their row counts before it reads cells.
 */
using Xunit;

namespace Tests
{
    public class OrderTests
    {
        [Fact]
        public void LimitBuyAtReferenceIsAcknowledgedReportedAndFilled()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Order("2330", 'B', "2", "600");
                Assert.Contains("ErrorCode:0 訊息:成功", h.WaitInfo("PT04002"));
                Harness.WaitFor(() => h.Rows("dgv4011") == 1, "deal report");
                // The order report echoes the stock in column 10 and 2 in column 19, while the
                // deal shows price 600 and quantity 2 in columns 16 and 17.
                Assert.Equal("2330", h.Cell("dgv4010", 0, 10));
                Assert.Equal("2", h.Cell("dgv4010", 0, 19));
                Assert.Equal("600", h.Cell("dgv4011", 0, 16));
                Assert.Equal("2", h.Cell("dgv4011", 0, 17));
            }
        }

        [Fact]
        public void BuyBelowReferenceStaysOpenUntilCancelledAndIocIsCancelledAtOnce()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Order("2303", 'B', "3", "45");
                Harness.WaitFor(() => h.Rows("dgv4010") == 1, "order report");
                string orderNo = h.Cell("dgv4010", 0, 6);
                // The cancel sends 1 lot, but the report expects 3 in column 18 and 0 in column
                // 19, so the whole order is cancelled.
                h.Order("2303", 'B', "1", "45", "C", orderNo);
                Harness.WaitFor(() => h.Rows("dgv4010") == 2, "cancel report");
                Assert.Equal("C", h.Cell("dgv4010", 1, 0));
                Assert.Equal("3", h.Cell("dgv4010", 1, 18));
                Assert.Equal("0", h.Cell("dgv4010", 1, 19));
                // A second cancel of the same order number is refused with error 6.
                h.Order("2303", 'B', "1", "45", "C", orderNo);
                h.WaitInfo("ErrorCode:6 訊息:查無委託或委託已不可異動");
                // The IOC bid at 40 does not fill, so it adds two order rows, giving 4 in all,
                // with 0 left and no deal row.
                h.Order("2303", 'B', "1", "40", tif: "IOC");
                Harness.WaitFor(() => h.Rows("dgv4010") == 4, "IOC cancel");
                Assert.Equal("0", h.Cell("dgv4010", 3, 19));
                Assert.Equal(0, h.Rows("dgv4011"));
            }
        }

        [Fact]
        public void PriceChangeToReferenceFillsAndQuantityChangeReduces()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Order("2881", 'B', "5", "70");
                Harness.WaitFor(() => h.Rows("dgv4010") == 1, "order report");
                string orderNo = h.Cell("dgv4010", 0, 6);
                // A quantity change of 2 on the 5-lot order leaves 3 in column 19.
                h.Order("2881", 'B', "2", "70", "Q", orderNo);
                Harness.WaitFor(() => h.Rows("dgv4010") == 2, "quantity report");
                Assert.Equal("3", h.Cell("dgv4010", 1, 19));
                // Raising the price to 80 makes the remaining 3 lots fill at 80; the 1 sent with
                // the change is not the filled quantity.
                h.Order("2881", 'B', "1", "80", "P", orderNo);
                Harness.WaitFor(() => h.Rows("dgv4011") == 1, "deal after price change");
                Assert.Equal("3", h.Cell("dgv4011", 0, 17));
                Assert.Equal("80", h.Cell("dgv4011", 0, 16));
            }
        }

        [Fact]
        public void SellBeyondPositionIsRefused()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Buy("2330", "1", "600");
                // With 1 lot held, a sell of 2 is refused with error 5, while a sell of 1 fills as
                // the second deal row, with S in column 13.
                h.Order("2330", 'S', "2", "600");
                h.WaitInfo("ErrorCode:5 訊息:庫存不足");
                h.Order("2330", 'S', "1", "600");
                Harness.WaitFor(() => h.Rows("dgv4011") == 2, "sell deal");
                Assert.Equal("S", h.Cell("dgv4011", 1, 13));
            }
        }
    }
}
