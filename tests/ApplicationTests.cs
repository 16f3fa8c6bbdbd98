/*
 * Exercises the form's account screens from end to end: earmarking and cancelling by sequence
 * number, credit lookup by category, share transfer with its inventory listing, STP application
 * queries, and notices pushed by the server. Each test opens a logged-in Harness and drives
 * controls by their field names. Replies arrive asynchronously, so each test waits on a grid row
 * count or a log line before it reads cells.
 */
using Xunit;

namespace Tests
{
    public class ApplicationTests
    {
        /// <summary>
        /// Uses a fixed broker, account and stock, and picks the kind by the prefix of its combo
        /// item; the tests pass lots of 0 for cancels, and an empty seqno is written as empty text.
        /// </summary>
        static void Earmark(Harness h, string kind, string lots, string seqno)
        {
            h.Set("tbBrkid", "9A95"); h.Set("tbAcct", "0012345"); h.Set("tbStk", "2330"); h.Set("tbQty", lots); h.Set("tbSeqno", seqno);
            h.Select("cbKind", kind);
            h.Click("btnEarmark");
        }

        [Fact]
        public void EarmarkCoversHeldLotsAndCancelsBySequenceNumber()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                // Two lots are bought first so the earmark of 3 lots can be checked against
                // holdings: the reply row shows 2 in column 7, not the 3 asked for.
                h.Buy("2330", "2", "600");
                Earmark(h, "1", "3", "");
                Harness.WaitFor(() => h.Rows("dgv4031") == 1, "earmark reply");
                Assert.Equal("A123456789", h.Cell("dgv4031", 0, 1));
                Assert.Equal("2", h.Cell("dgv4031", 0, 7));
                // The sequence number in the first reply is the key that the later cancel must
                // match.
                string seqno = h.Cell("dgv4031", 0, 11);
                // A cancel with an unknown sequence number still adds a reply row, with the
                // not-found text in column 13, rather than adding nothing.
                Earmark(h, "C", "0", "nosuch");
                Harness.WaitFor(() => h.Rows("dgv4031") == 2, "cancel refused");
                Assert.Equal("查無資料", h.Cell("dgv4031", 1, 13));
                Earmark(h, "C", "0", seqno);
                Harness.WaitFor(() => h.Rows("dgv4031") == 3, "cancel");
                // The matching cancel adds a third row, with D in column 2 and the 2 covered lots
                // still in column 7.
                Assert.Equal("D", h.Cell("dgv4031", 2, 2));
                Assert.Equal("2", h.Cell("dgv4031", 2, 7));
            }
        }

        [Fact]
        public void CreditQueryByCategoryGivesEachStockOfIt()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Set("tbcreNo", "17");
                h.Click("btnCredit");
                // Category 17 is expected to give exactly four rows, and row 3 shows the requested
                // category in column 9.
                Harness.WaitFor(() => h.Rows("dgv4033") == 4, "credit rows");
                Assert.Equal("2881", h.Cell("dgv4033", 1, 2));
                Assert.Equal("17", h.Cell("dgv4033", 3, 9));
            }
        }

        [Fact]
        public void TransferReducesAvailableSharesAndIsListed()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Buy("2330", "1", "600");
                h.Set("tbbrkTrans", "9A95"); h.Set("tbacctTrans", "0012345"); h.Set("tbStock", "2330"); h.Set("tbTransQty", "400");
                h.Click("btnTrans");
                h.WaitInfo("申請成功");
                // The second request of 700 exceeds the 600 shares left after 400 of the 1000 held
                // were transferred, so it is refused for short stock.
                h.Set("tbTransQty", "700");
                h.Click("btnTrans");
                h.WaitInfo("集保存券申請結果 : 5庫存不足");
                h.Set("tbbrkTranQ", "9A95"); h.Set("tbacctTranQ", "0012345");
                h.Click("btnTransQ");
                h.WaitInfo("集保存券匯撥申請查詢筆數 : 1");
                Assert.Equal("400", h.Cell("dgv7010", 0, 4));
                h.Set("tbbrkinv", "9A95"); h.Set("tbacctinv", "0012345");
                h.Click("btnQry");
                h.WaitInfo("集保存券庫存查詢筆數 : 1");
                // Of the 1000 shares bought, column 2 shows the 600 left and column 5 the 400 in
                // transit.
                Assert.Equal("600", h.Cell("dgv7012", 0, 2));
                Assert.Equal("400", h.Cell("dgv7012", 0, 5));
                Assert.Equal("帳號:9A95-0012345- 當日應付款Y", h.Text("lb7012"));
            }
        }

        [Fact]
        public void StpApplicationsAreQueriedByKindAndSubType()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                h.Set("tbSTPbrkid", "9A95"); h.Set("tbSTPacct", "0012345"); h.Set("tbSTPSTK", "2330"); h.Set("tbSTPQty", "1000");
                // Three valid applications are sent, then a fourth with an unknown stock code is
                // refused, so the query reports 3 details spread over 2 packets.
                for (int i = 0; i < 3; i++) h.Click("btn127");
                h.Set("tbSTPSTK", "9999");
                h.Click("btn127");
                h.WaitInfo("CodeMsg:商品代碼錯誤");
                h.Click("btnSTPQ");
                h.WaitInfo("RCV 7019 [0][總封包筆數:2明細總筆數[3]");
                Assert.Equal(3, h.Rows("dgvSTP"));
                Assert.Equal("Recv 7019 總封包數:2 資料總筆數:3", h.Text("lbSTPRes"));
                // Kind 235 with sub type 1 yields zero details, yet the test expects the grid to
                // keep 3 rows and shows the kind header in column 3.
                h.Select("cbSTPAkind", "235");
                h.Select("cbQdtype", "1");
                h.Click("btnSTPQ");
                h.WaitInfo("明細總筆數[0]");
                Assert.Equal(3, h.Rows("dgvSTP"));
                Assert.Equal("申請類別", h.Header("dgvSTP", 3));
            }
        }

        [Fact]
        public void PushedNoticesShowTheirCodeAndText()
        {
            using (Harness h = new Harness().LoggedIn())
            {
                // A 7014 notice with a non-numeric body is rejected, while a numeric 7014 and a
                // 7018 with text are accepted, and both accepted notices must reach the log with
                // their payload.
                Assert.False(h.Server.Notice("7014 x"));
                Assert.True(h.Server.Notice("7014 12"));
                Assert.True(h.Server.Notice("7018 沖銷完成"));
                h.WaitInfo("券差表超過150s未生成 [12]");
                h.WaitInfo("券差異常沖銷結果：沖銷完成");
            }
        }
    }
}
