/*
 * Covers the web-service queries chosen by their kind in cbWsKind. Each test builds a position
 * with Buy or Order, sends a query through the Query helper, and checks the detail grids and the
 * reply lines in the log.
 */
using Xunit;

namespace Tests
{
    public class QueryTests
    {
        /// <summary>
        /// acct defaults to the first login account; dtype is selected only when given, so
        /// otherwise the combo keeps its current item.
        /// </summary>
        static void Query(Harness h, string kind, string acct = "0012345", string dtype = null)
        {
            h.Select("cbWsKind", kind);
            if (dtype != null) h.Select("cbWsDType", dtype);
            h.Set("tbWsBrk", "9A95");
            h.Set("tbWsAcct", acct);
            h.Click("btnWebService");
        }

        [Fact]
        public void InventoryProfitSpansTwoPackagesWithNamedColumns()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Buy("2330", "1", "610");
                h.Buy("2303", "2", "50");
                h.Buy("2881", "1", "80");
                Query(h, "4308");
                // Three stocks bought give three detail rows, delivered in two packages.
                h.WaitInfo("[總封包數 2 ] [資料筆數:3");
                Assert.Equal(3, h.Rows("dgvWSDetail1"));
                Assert.Equal("未實現損益", h.Header("dgvWSDetail1", 7));
                Assert.Equal("2330", h.Cell("dgvWSDetail1", 0, 0));
                // -10000 is 1000 shares times the 10 gap between the 610 paid and the 600 that
                // fills at once in other tests.
                Assert.Equal("-10000", h.Cell("dgvWSDetail1", 0, 7));
                // The second row expects 2000 in column 3, which is the 2 lots of 2303 counted in
                // shares.
                Assert.Equal("2000", h.Cell("dgvWSDetail1", 1, 3));
            }
        }

        [Fact]
        public void SettlementTrialFillsBothGrids()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Buy("2330", "1", "600");
                h.Buy("2330", "1", "600");
                // Two buys and one sell give the counts 2 and 1 in the reply, and waiting for RCV
                // 4011 ensures the sell has dealt before the query.
                h.Order("2330", 'S', "1", "600");
                h.WaitInfo("RCV 4011");
                Query(h, "4302");
                h.WaitInfo("RCV 4302 [0][成功][ 筆數:2 , 1]");
                Assert.Equal("2000", h.Cell("dgvWSDetail1", 0, 2));
                // The net is -600000: two buys of 600000 paid and one sell of 600000 received.
                Assert.Equal("-600000", h.Cell("dgvWSDetail2", 0, 4));
                Assert.Equal("淨收付", h.Header("dgvWSDetail2", 4));
            }
        }

        [Fact]
        public void RealizedProfitAndEmptyAnswers()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Buy("2330", "2", "600");
                h.Order("2330", 'S', "1", "500");
                Harness.WaitFor(() => h.Rows("dgv4011") == 2, "sell deal");
                Query(h, "4314");
                h.WaitInfo("RCV 4314 [0][成功][ 筆數:1/1]");
                // Selling 1 lot at 500 against a buy at 600 realises 1000 times -100, which is
                // -100000.
                Assert.Equal("-100000", h.Cell("dgvWSDetail1", 0, 5));
                Query(h, "4312", dtype: "N");
                h.WaitInfo("RCV 4312");
                // Type N yields no rows, and the grid is expected to be emptied rather than keep
                // the earlier rows.
                Assert.Equal(0, h.Rows("dgvWSDetail1"));
            }
        }

        [Fact]
        public void QueryOfAnAccountNotReturnedAtLoginSendsNothing()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                int lines = h.Info().Length;
                // A query for account 9999999, which is not among the login accounts, adds no log
                // line, so the single reply to 4306 is the only growth.
                Query(h, "4310", "9999999");
                Query(h, "4306");
                h.WaitInfo("RCV 4306");
                Assert.Equal(lines + 1, h.Info().Length);
            }
        }
    }
}
