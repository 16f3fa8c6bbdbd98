/*
 * A Windows Forms screen that turns packages received through a TaiFexCom connection into log
 * lines, grid rows, count labels and a connection-quality bar. The constructor subscribes the
 * form's handlers to tfcom's events. Each handler first checks whether it is on the form's thread
 * and, if not, calls itself again through Invoke, so all control updates happen on the UI thread.
 * OnRcvMessage then branches on package.DT. Single replies are shown directly. Replies split over
 * several packets are gathered into per-kind lists, which are reset by the packet with NowCount 1
 * and bound to a grid once NowCount reaches TotalCount.
 */
using Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Smart;
using Package;

namespace TradeComExample_ZENREREX
{
    public partial class Form1 : Form
    {        
        /// <summary>
        /// Label written only by the 7019 to 7022 handlers. It shows the packet total and the
        /// gathered row count of the last batch that completed with at least one row.
        /// </summary>
        private System.Windows.Forms.Label lbSTPRes;

        /// <summary>
        /// Connection object whose events drive every handler below. It is created and subscribed
        /// once in the constructor, and it is also used to turn reply codes into text through
        /// GetMessageMap.
        /// </summary>
        private TaiFexCom tfcom;
        private Encoding encoding = Encoding.UTF8;
        /// <summary>
        /// Accumulators for replies that arrive split over several packets. Each list is emptied by
        /// the packet with NowCount 1, grows with each successful packet, and is bound to a grid
        /// once NowCount equals TotalCount. The list objects live as long as the form, so a grid
        /// keeps a reference to one between batches.
        /// </summary>
        private List<PT04308_2> list4308 = new List<PT04308_2>();
        private List<PT04310_2> list4310 = new List<PT04310_2>();
        private List<PT04312_2> list4312 = new List<PT04312_2>();
        private List<PT04314_2> list4314 = new List<PT04314_2>();
        /// <summary>
        /// The 7019 to 7022 batches all add P007019_2 detail rows, so all four lists share that
        /// element type and are all shown in the same grid, dgvSTP.
        /// </summary>
        private List<P007019_2> list7019 = new List<P007019_2>();
        private List<P007019_2> list7020 = new List<P007019_2>();
        private List<P007019_2> list7021 = new List<P007019_2>();
        private List<P007019_2> list7022 = new List<P007019_2>();

        // One caption for each property of the row type, in order.
        private static readonly string[] header4302_1 = { "股票代號", "買賣", "股數", "金額" };
        private static readonly string[] header4302_2 = { "帳號", "幣別", "買進金額", "賣出金額", "淨收付" };
        private static readonly string[] header4304 = { "交易日期", "委託書號", "股票代號", "買賣", "股數", "成交價", "金額" };
        private static readonly string[] header4306 = { "交易日期", "買進金額", "賣出金額", "淨收付" };
        private static readonly string[] header4308 = { "股票代號", "股票名稱", "交易類別", "股數", "平均成本", "參考價", "市值", "未實現損益" };
        private static readonly string[] header4310 = { "股票代號", "股票名稱", "庫存" };
        private static readonly string[] header4312 = { "交易日期", "股票代號", "買賣", "股數", "金額" };
        private static readonly string[] header4314 = { "交易日期", "股票代號", "股數", "賣出金額", "成本", "損益" };
        private static readonly string[] header7019 = { "申請日期", "申請時間", "訊息序號", "申請類別", "子類別", "股票代號", "股數", "賣方", "對方帳號", "狀態" };
        /// <summary>
        /// The 7020, 7021 and 7022 captions are not copies: all three names refer to the same array
        /// object as header7019, so changing an element through any one of them changes it for all
        /// four.
        /// </summary>
        private static readonly string[] header7020 = header7019, header7021 = header7019, header7022 = header7019;

        /// <summary>
        /// InitializeComponent must run first, because the following lines and every handler read
        /// or write controls it creates. After that, tfcom's events are routed to this form's
        /// handlers. Each handler checks InvokeRequired and re-enters itself on the UI thread, so
        /// they work whichever thread raises them.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            tfcom = new TaiFexCom();
            tfcom.OnRcvMessage += OnRcvMessage;
            tfcom.OnGetStatus += OnGetStatusUpdateUI;
            tfcom.OnRcvServerTime += OnRcvServerTime;
            tfcom.OnRecoverStatus += OnRecoverStatus;
            InitDGVHeader();
            // Selecting index 0 makes the first item of each combo box the starting choice, so a
            // later read of SelectedIndex does not find -1, the value for no selection.
            cbWsKind.SelectedIndex = 0;
            cbSTPAkind.SelectedIndex = 0;
        }

        /// <summary>
        /// OnRcvMessage 掛載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="package"></param>
        private void OnRcvMessage(object sender, PackageBase package)
        {
            // Invoke runs this same method again on the thread that owns the form and blocks the
            // calling thread until that run returns. On the second pass InvokeRequired is false,
            // so the else branch does the work, and every control update below happens on the UI
            // thread.
            if (this.InvokeRequired)
            {
                #region Invoke
                OnRcvMessage_EventHandler d = new OnRcvMessage_EventHandler(OnRcvMessage);
                this.Invoke(d, new object[] { sender, package });
                #endregion
            }
            else
            {
                #region NoInvoke
                StringBuilder sb = new StringBuilder();

                // Each case casts package to the concrete type for its DT value before reading
                // fields. A value with no case here leaves the switch without any log line or
                // display.
                switch (package.DT)
                {                    
                    case DT.P001503: // 登入訊息                        
                        P001503 p001503 = (P001503)package;
                        // Any code other than Success is logged as the number together with the
                        // text GetMessageMap returns for it, which is how a failed login is
                        // explained to the user.
                        if (p001503.Code != (int)STMessageCode.Success )
                        {
                            AddInfo("登入失敗 CODE = " + p001503.Code + " " +
                                tfcom.GetMessageMap(p001503.Code));
                        }
                        else
                        {
                            AddInfo("登入成功 ");
                        }
                        break;
                    case DT.PT05002: // 查詢檔案統計通知
                        PT05002 pt05002 = (PT05002)package;
                        AddInfo(pt05002.ToLog());
                        break;
                    case DT.PT05003: // 檔案下載進度通知
                        PT05003 pt05003 = (PT05003)package;
                        AddInfo(pt05003.ToLog());
                        break;
                    case DT.PT04002: // 交易回應訊息                        
                        // While cbShowUI is unchecked the handler returns at once, so 4002, 6002,
                        // 4010 and 4011 packets are dropped without a log line or grid row. The
                        // query replies further down are shown whatever that box says.
                        if (!cbShowUI.Checked) return;
                        PT04002 pt04002 = (PT04002)package;
                        AddInfo(pt04002.ToLog() + "訊息:"
                            + tfcom.GetMessageMap(pt04002.ErrorCode));
                        break;
                    case DT.PT06002: // 交易回應訊息
                        if (!cbShowUI.Checked) return;
                        PT06002 pt06002 = (PT06002)package;
                        AddInfo(pt06002.ToLog() + "訊息:"
                            + tfcom.GetMessageMap(pt06002.ErrorCode));
                        break;
                    case DT.PT04010:  // 後收推送回報
                        if (!cbShowUI.Checked) return;
                        PT04010 pt4010 = (PT04010)package;
                        AddInfo("RCV 4010 [" + pt4010.CNT + "," + pt4010.OrderNo + "]");
                        // Values are listed in the column order of dgv4010. Rows.Add takes the
                        // string array as its params object array, so each element fills one cell
                        // from left to right, and a reordered or missing entry shifts every later
                        // column.
                        string[] row4010 = new string[]  {   // 宣告一個 string 陣列清單
                        pt4010.OrderFunc.ToString(),
                        pt4010.BrokerId,
                        pt4010.Account,
                        pt4010.SubAccount,
                        pt4010.OmniAccount,                        
                        pt4010.AgentId,
                        pt4010.OrderNo,
                        pt4010.TradeDate,
                        pt4010.ReportTime,
                        pt4010.ClientOrderTime,
                        pt4010.StockID,
                        pt4010.CNT,
                        pt4010.Channel.ToString(),
                        pt4010.Market.ToString(),
                        pt4010.Side.ToString(),
                        pt4010.OrdLot.ToString(),
                        pt4010.OrdClass.ToString(),
                        pt4010.Price,
                        pt4010.BeforeQty,
                        pt4010.AfterQty,
                        pt4010.ErrCode,
                        pt4010.ErrMsg,
                        pt4010.ReportTimeN,
                        pt4010.ClientOrderTimeN,
                        pt4010.CNTN,
                        pt4010.ChannelN,
                        pt4010.PriceFlagN.ToString(),
                        pt4010.TimeInForceN.ToString(),
                        pt4010.PriceN,
                        pt4010.Qty,
                        pt4010.BeforeQtyN,
                        pt4010.AfterQtyN
                        };
                        // Rows are only ever appended here, so dgv4010 keeps every 4010 report
                        // received while cbShowUI was checked.
                        dgv4010.Rows.Add(row4010);
                        break;
                    case DT.PT04011:  // 成交回報
                        if (!cbShowUI.Checked) return;
                        PT04011 pt4011 = (PT04011)package;
                        AddInfo("RCV 4011 [" + pt4011.CNT + "]");
                        // Same one-cell-per-element layout as 4010, but for dgv4011. Here StockID
                        // comes after Market rather than before CNT, so this array order is what
                        // dgv4011's columns must follow.
                        string[] row4011 = new string[]
                        {
                        pt4011.OrderFunc.ToString(),
                        pt4011.BrokerId,
                        pt4011.Account,
                        pt4011.SubAccount,
                        pt4011.OmniAccount,                        
                        pt4011.AgentId,
                        pt4011.OrderNo,
                        pt4011.TradeDate,
                        pt4011.ReportTime,
                        pt4011.CNT,
                        pt4011.Channel.ToString(),
                        pt4011.Market.ToString(),
                        pt4011.StockID,
                        pt4011.Side.ToString(),
                        pt4011.OrdLot.ToString(),
                        pt4011.OrdClass.ToString(),
                        pt4011.Price,
                        pt4011.DealQty,
                        pt4011.MarketNo,
                        pt4011.ReportTimeN,
                        pt4011.CNTN,
                        pt4011.ChannelN,
                        pt4011.PriceFlagN.ToString(),
                        pt4011.TimeInForceN.ToString(),
                        pt4011.PriceN,
                        pt4011.DealQtyN,
                        pt4011.AvgPriceN,
                        pt4011.SumQtyN,
                        pt4011.MarketNoN
                        };
                        dgv4011.Rows.Add(row4011);
                        break;
                    case DT.PT04302:  // 營業員融資融券庫存資訊回應
                        PT04302 pt04302 = (PT04302)package;
                        AddInfo("RCV 4302 [" + pt04302.Code + "][" + pt04302.CodeDesc + "][ 筆數:"
                            + pt04302.Rows1 + " , " + pt04302.Rows2 + "]");

                        // The count labels are updated even when the reply failed. The grids are
                        // rebound only on Success, so after a failure they still show the previous
                        // result next to the new counts.
                        lbResult.Text = "4302[ " + pt04302.Rows1 + "]筆";
                        lbResult1.Text = "4302_2[ " + pt04302.Rows2 + "]筆";

                        if (pt04302.Code == (int)STMessageCode.Success)
                        {
                            dgvWSDetail1.DataSource = pt04302.Detail1;
                            dgvWSDetail2.DataSource = pt04302.Detail2;
                            SetWSGridHeader(4302);
                        }
                        break;
                    case DT.PT04304:  // 帳號融資融券庫存資訊回應
                        PT04304 pt04304 = (PT04304)package;
                        AddInfo("RCV 4304 " + pt04304.BrokerID + " - " + pt04304.Account
                            + "[" + pt04304.Code + "][" + pt04304.CodeDesc + "][ 筆數:" + pt04304.Rows + "]");

                        // 4304 and 4306 each arrive as a single packet, so their Detail is bound
                        // directly with no accumulator list.
                        lbResult.Text = "4304[ " + pt04304.Rows + "]筆";
                        if (pt04304.Code == (int)STMessageCode.Success)
                        {
                            dgvWSDetail1.DataSource = pt04304.Detail;
                            SetWSGridHeader(4304);
                        }
                        break;
                    case DT.PT04306:  // 帳號融資融券庫存資訊回應(先現顯示)
                        PT04306 pt04306 = (PT04306)package;
                        AddInfo("RCV 4306 " + pt04306.BrokerID + " - " + pt04306.Account
                            + "[" + pt04306.Code + "][" + pt04306.CodeDesc + "][ 筆數:" + pt04306.Rows + "]");

                        lbResult.Text = "4306[ " + pt04306.Rows + "]筆";
                        if (pt04306.Code == (int)STMessageCode.Success)
                        {
                            dgvWSDetail1.DataSource = pt04306.Detail;
                            SetWSGridHeader(4306);
                        }
                        break;
                    case DT.PT04308:  // 帳號融資融券委託明細回應
                        PT04308 pt04308 = (PT04308)package;
                        // A failed packet returns before touching list4308. Rows gathered from
                        // earlier packets stay in the list, and the grid is not updated.
                        if (pt04308.Code != (int)STMessageCode.Success)
                        {
                            AddInfo("RCV 4308 " + pt04308.BrokerID + " - " + pt04308.Account
                            + "[" + pt04308.Code + "][" + pt04308.CodeDesc + "]");
                            return;
                        }

                        // Only the packet with NowCount 1 resets the list; later packets of the
                        // same batch append to it.
                        if (pt04308.NowCount == 1)
                            list4308.Clear();

                        for (int i = 0; i < pt04308.Detail.Count(); i++)
                            list4308.Add(pt04308.Detail[i]);

                        // With TotalCount 3 and packets of 50, 50 and 20 rows, the first packet
                        // clears the list and adds 50, and the second brings it to 100. The third
                        // brings it to 120 and, since NowCount now equals TotalCount, logs and
                        // binds all 120 rows, with the label reading 3 packets and 120 rows.
                        if (pt04308.NowCount == pt04308.TotalCount)
                        {
                            string message4308 = string.Format("RCV4308 {0}-{1} [{2} {3}] [總封包數 {4} ] [資料筆數:{5}",
                                    pt04308.BrokerID, pt04308.Account, pt04308.Code, pt04308.CodeDesc,
                                    pt04308.TotalCount, list4308.Count);

                            AddInfo(message4308);

                            lbResult.Text = String.Format("Recv 4308 總封包數:{0} 資料總筆數:{1}",
                                pt04308.TotalCount, list4308.Count);

                            // The grid is bound to the accumulator itself, so the next batch's
                            // Clear and Add calls work on the same list object the grid is
                            // showing.
                            dgvWSDetail1.DataSource = list4308;
                            SetWSGridHeader(4308);

                        }

                        break;
                    case DT.PT04310: // 帳號可出借股票庫存明細查詢回應
                        PT04310 pt04310 = (PT04310)package;
                        if (pt04310.Code != (int)STMessageCode.Success)
                        {
                            AddInfo("RCV 4310 " + pt04310.BrokerID + " - " + pt04310.Account
                            + "[" + pt04310.Code + "][" + pt04310.CodeDesc + "]");
                            return;
                        }

                        if (pt04310.NowCount == 1)
                            list4310.Clear();

                        for (int i = 0; i < pt04310.Detail.Count(); i++)
                            list4310.Add(pt04310.Detail[i]);

                        // The log line prints NowCount/TotalCount, which are equal at this point,
                        // while the label shows list4310.Count, the number of rows gathered across
                        // all packets.
                        if (pt04310.NowCount == pt04310.TotalCount)
                        {
                            AddInfo("RCV 4310 " + pt04310.BrokerID + " - " + pt04310.Account
                            + "[" + pt04310.Code + "][" + pt04310.CodeDesc + "][ 筆數:" + pt04310.NowCount
                            + "/" + pt04310.TotalCount + "]");

                            lbResult.Text = "4310[ " + list4310.Count + "]筆";

                            dgvWSDetail1.DataSource = list4310;
                            SetWSGridHeader(4310);
                        }

                        break;
                    case DT.PT04312: // 帳號歸還中但未歸還明細查詢回應
                        PT04312 pt04312 = (PT04312)package;
                        if (pt04312.Code != (int)STMessageCode.Success)
                        {
                            AddInfo("RCV 4312 " + pt04312.BrokerID + " - " + pt04312.Account
                            + "[" + pt04312.Code + "][" + pt04312.CodeDesc + "]");
                            return;
                        }

                        // Same packet accumulation as 4308 and 4310, kept in list4312. Its
                        // completion log line carries only the code and description, not the
                        // broker and account.
                        if (pt04312.NowCount == 1)
                            list4312.Clear();                        

                        for (int i = 0; i < pt04312.Detail.Count(); i++)
                            list4312.Add(pt04312.Detail[i]);

                        if (pt04312.NowCount == pt04312.TotalCount)
                        {
                            AddInfo("RCV 4312 [" + pt04312.Code + "][" + pt04312.CodeDesc + "][ 筆數:" + pt04312.NowCount
                            + "/" + pt04312.TotalCount + "]");
                            lbResult.Text = "4312[ " + list4312.Count + "]筆";

                            dgvWSDetail1.DataSource = list4312;
                            SetWSGridHeader(4312);
                        }
                        break;
                    case DT.PT04314: // 帳號未歸還沖銷來源明細查詢回應
                        PT04314 pt04314 = (PT04314)package;
                        if (pt04314.Code != (int)STMessageCode.Success)
                        {
                            AddInfo("RCV 4314 " + pt04314.BrokerID + " - " + pt04314.Account
                            + "[" + pt04314.Code + "][" + pt04314.CodeDesc + "]");
                            return;
                        }

                        // Same accumulation again for 4314, using list4314 and the shared
                        // dgvWSDetail1 grid. The 4302 to 4314 replies all bind that grid, so the
                        // last one to complete is the one shown.
                        if (pt04314.NowCount == 1)
                            list4314.Clear();

                        for (int i = 0; i < pt04314.Detail.Count(); i++)
                            list4314.Add(pt04314.Detail[i]);

                        if (pt04314.NowCount == pt04314.TotalCount)
                        {
                            AddInfo("RCV 4314 [" + pt04314.Code + "][" + pt04314.CodeDesc + "][ 筆數:" + pt04314.NowCount
                            + "/" + pt04314.TotalCount + "]");
                            lbResult.Text = "4314[ " + list4314.Count + "]筆";

                            dgvWSDetail1.DataSource = list4314;
                            SetWSGridHeader(4314);
                        }
                        break;

                    case DT.P004031:  // 有德融券申請指示回覆
                        P004031 p004031 = (P004031)package;

                        // Each 4031 reply adds one row to dgv4031. Nothing here clears that grid,
                        // so replies pile up in arrival order.
                        string[] row4031 = new string[]
                        {
                        p004031.RequestId.ToString(),
                        p004031.Webid,
                        p004031.TCode.ToString(),
                        p004031.BrokerId,
                        p004031.Account,
                        p004031.StockNO,
                        p004031.ApplyQTY,
                        p004031.ReplyQTY,
                        p004031.ApplyDate,
                        p004031.ApplyTime,
                        p004031.ReplyTime,
                        p004031.Seqno,
                        p004031.ErrCode,
                        p004031.ErrMsg,
                        };
                        dgv4031.Rows.Add(row4031);
                        break;

                    case DT.P004033:  // 有價證券資料查詢回應
                        P004033 p004033 = (P004033)package;

                        // Cells follow dgv4033's column order. As with 4031, each reply adds one
                        // row and earlier rows remain.
                        string[] row4033 = new string[]
                        {
                            p004033.ErrCode  ,
                            p004033.ErrMsg   ,
                            p004033.StockNO  ,
                            p004033.StockName   ,
                            p004033.Source ,
                            p004033.DealStatus,
                            p004033.MarginStatus   ,
                            p004033.ShortStatus   ,
                            p004033.Market    ,
                            p004033.StockType ,
                            p004033.TransType,
                            p004033.MarginDateB,
                            p004033.MarginDateE,
                            p004033.ShortDateB,
                            p004033.ShortDateE,
                            p004033.StopMark  ,
                            p004033.MarignQty ,
                            p004033.ShortQty  ,
                            p004033.HPercent ,
                            p004033.LPercent ,
                            p004033.DepositRate  ,
                            p004033.MarkM,
                            p004033.MarkT  ,
                            p004033.ShortLastDate ,
                            p004033.MarginRate ,
                            p004033.ShortRate   ,
                            p004033.BrokerWarn ,
                            p004033.DTCode  ,
                            p004033.MarketControl,
                            p004033.PGCL,
                            p004033.TradeUnit  ,
                            p004033.TradeUT2  ,
                            p004033.Currency   ,
                            p004033.CurrName
                        };
                        dgv4033.Rows.Add(row4033);
                        break;
                    case DT.P007008: // 集保存券申請指示回覆 7008
                        P007008 p007008 = (P007008)package;
                        // Code and Message are joined with no separator in the log line.
                        AddInfo("集保存券申請結果 : " + p007008.Code + p007008.Message);
                        break;
                    case DT.P007010: // 集保存券匯撥申請查詢回覆 7010
                        P007010 p007010 = (P007010)package;
                        AddInfo("集保存券匯撥申請查詢筆數 : " + p007010.CNT);

                        // Unlike the append-only grids, dgv7010 is cleared first, so it shows only
                        // the latest query result.
                        dgv7010.Rows.Clear();

                        // The loop is bounded by CNT and indexes Detail directly, so Detail must
                        // hold at least CNT entries. With CNT 0 the grid is left empty.
                        for (int i = 0; i < p007010.CNT; i++)
                        {
                            P007010_2 P007010Res = p007010.Detail[i];

                            // The receiving broker ID and account are joined into one cell with no
                            // separator.
                            string[] row7010 = new string[]
                        {
                            P007010Res.ApplyDate,
                            P007010Res.ApplyTime,
                            P007010Res.StockNo,
                            P007010Res.StockName,
                            P007010Res.Qty.ToString(),
                            P007010Res.ApplyNo,
                            P007010Res.ToBrokerID + P007010Res.ToAccount,
                            P007010Res.ReasonCode,
                            P007010Res.ReasonContent,
                            P007010Res.SignCode,
                            P007010Res.SignStatus,
                            P007010Res.MessageCode,
                            P007010Res.Message,
                            P007010Res.RtnDate,
                            P007010Res.RtnTime,
                            P007010Res.Supervisor,
                            P007010Res.Sales
                        };

                            dgv7010.Rows.Add(row7010);
                        }

                        break;

                    case DT.P007012: // 集保存券庫存查詢回覆 7012
                        P007012 p007012 = (P007012)package;
                        AddInfo("集保存券庫存查詢筆數 : " + p007012.CNT);

                        // The label shows broker, account and sub-account joined by hyphens,
                        // followed by PayableTdayFlag as received.
                        lb7012.Text = string.Format("帳號:{0}-{1}-{2} 當日應付款{3}",
                            p007012.BrokerID,
                            p007012.Account,
                            p007012.SubAccount,
                            p007012.PayableTdayFlag);

                        // Cleared before filling, as with dgv7010, so stock rows from an earlier
                        // query do not linger.
                        dgv7012.Rows.Clear();

                        for (int i = 0; i < p007012.CNT; i++)
                        {

                            P007012_2 P007012Res = p007012.Detail[i];

                            string[] row7012 = new string[]
                        {
                            P007012Res.StockNo,
                            P007012Res.StockName,
                            P007012Res.AvailableQty.ToString(),
                            P007012Res.BuyQtyT1.ToString(),
                            P007012Res.BuyQtyT2.ToString(),
                            P007012Res.TransitQty.ToString()
                        };
                            dgv7012.Rows.Add(row7012);
                        }
                       
                        break;

                    case DT.P007014:  // 券差表超過150secs未產生
                        // These notices, like 7018 below, only log one line each with the
                        // package's Code or Info and touch no grid or list.
                        AddInfo("券差表超過150s未生成 [" + (package as P007014).Code + "]");
                        break;
                    case DT.P007015:  // 券差只有申報資料，沒有驗證資料
                        AddInfo("券差只有申報資料，沒有驗證資料 ["
                            + (package as P007015).Code + "]");
                        break;
                    case DT.P007016:  // 超過900sec未收到集保回應資料
                        AddInfo("券差超過900s未收到集保回應資料 ["
                            + (package as P007016).Code + "]");
                        break;
                    case DT.P007017:  // 集保數位STP 申請回覆 7017
                        P007017 p007017 = (P007017)package;
                        // The STP application reply is logged with its kind, message ID, code and
                        // code text. No grid changes for it.
                        AddInfo(string.Format("集保數位STP [{0}] 申請回覆 MSGID:[{1}]  Code:[{2}] CodeMsg:{3}",
                            p007017.ApplyKind,
                            p007017.MSGID,
                            p007017.Code,
                            p007017.CodeMsg));
                        break;
                    case DT.P007018:  // 券差計算結果
                        AddInfo("券差異常沖銷結果：" + (package as P007018).Info);
                        break;

                    case DT.P007019: // 集保存券匯撥申請結果回報 7019
                        P007019 p007019 = (P007019)package;
                        // An error packet logs only its code and returns, leaving list7019,
                        // lbSTPRes and dgvSTP as they were.
                        if(p007019.Code != (int)STMessageCode.Success)
                        {
                            AddInfo("RCV 7019 Error:" + p007019.Code);
                            return;
                        }

                        if (p007019.NowCount == 1)
                            list7019.Clear();

                        for (int i = 0; i < p007019.Detail.Count(); i++)
                            list7019.Add(p007019.Detail[i]);

                        if (p007019.NowCount == p007019.TotalCount)
                        {
                            // The log line uses RowCount as carried in the packet, while the label
                            // below uses list7019.Count, the rows actually gathered from the
                            // batch's packets.
                            AddInfo("RCV 7019 [" + p007019.Code + "]" +
                                "[總封包筆數:" + p007019.TotalCount +
                            "明細總筆數[" + p007019.RowCount + "]"); 

                            lbSTPRes.Text = string.Format("Recv 7019 總封包數:{0} 資料總筆數:{1}",
                                p007019.TotalCount, list7019.Count);

                            // An empty batch leaves dgvSTP bound to whatever it showed before.
                            // Setting DataSource to null first forces a rebind. Assigning the same
                            // list object again is not treated as a change, so without it the grid
                            // would keep showing the old rows.
                            if (list7019.Count() > 0)
                            {
                                dgvSTP.DataSource = null;
                                dgvSTP.DataSource = list7019;
                                SetSTPGridHeader(7019);
                            }

                        }

                        break;

                    case DT.P007020: // 成交類資料回報 7020
                        P007020 p007020 = (P007020)package;
                        if(p007020.Code != (int)STMessageCode.Success)
                        {
                            AddInfo("RCV 7020 Error:" + p007020.Code);
                            return;
                        }

                        // 7020, 7021 and 7022 repeat the 7019 steps, each with its own list. All
                        // three bind to dgvSTP and write lbSTPRes, so whichever batch completes
                        // last is the one on screen.
                        if(p007020.NowCount == 1)
                            list7020.Clear();

                        for (int i = 0; i < p007020.Detail.Count(); i++)
                            list7020.Add(p007020.Detail[i]);

                        if(p007020.NowCount == p007020.TotalCount)
                        {
                            AddInfo("RCV 7020 [" + p007020.Code + "]" +
                                "[總封包筆數:" + p007020.TotalCount +
                            "明細總筆數[" + p007020.RowCount + "]"); 

                            lbSTPRes.Text = string.Format("Recv 7020 總封包數:{0} 資料總筆數:{1}",
                                p007020.TotalCount, list7020.Count);

                            if(list7020.Count() > 0)
                            {
                                dgvSTP.DataSource = null;
                                dgvSTP.DataSource = list7020;
                                SetSTPGridHeader(7020);
                            }

                        }

                        break;

                    case DT.P007021: // 券款交割結果批次回報 7021
                        P007021 p007021 = (P007021)package;
                        if (p007021.Code != (int)STMessageCode.Success)
                        {
                            AddInfo("RCV 7021 Error:" + p007021.Code);
                            return;
                        }

                        if (p007021.NowCount == 1)
                            list7021.Clear();

                        for (int i = 0; i < p007021.Detail.Count(); i++)
                            list7021.Add(p007021.Detail[i]);

                        if (p007021.NowCount == p007021.TotalCount)
                        {
                            AddInfo("RCV 7021 [" + p007021.Code + "]" +
                                "[總封包筆數:" + p007021.TotalCount +
                            "明細總筆數[" + p007021.RowCount + "]");

                            lbSTPRes.Text = string.Format("Recv 7021 總封包數:{0} 資料總筆數:{1}",
                                p007021.TotalCount , list7021.Count);

                            if (list7021.Count() > 0)
                            {
                                dgvSTP.DataSource = null;
                                dgvSTP.DataSource = list7021;
                                SetSTPGridHeader(7021);
                            }
                        }

                        break;                    

                    case DT.P007022: // 申請不成交一批回報 7022
                        P007022 p007022 = (P007022)package;
                        if (p007022.Code != (int)STMessageCode.Success)
                        {
                            AddInfo("RCV 7022 Error:" + p007022.Code);
                            return;
                        }

                        if (p007022.NowCount == 1)
                            list7022.Clear();

                        for (int i = 0; i < p007022.Detail.Count(); i++)
                            list7022.Add(p007022.Detail[i]);

                        if (p007022.NowCount == p007022.TotalCount)
                        {
                            AddInfo("RCV 7022 [" + p007022.Code + "]" +
                                "[總封包筆數:" + p007022.TotalCount +
                            "明細總筆數[" + p007022.RowCount + "]");

                            lbSTPRes.Text = string.Format("Recv 7022 總封包數:{0} 資料總筆數:{1}",
                                p007022.TotalCount, list7022.Count);

                            if (list7022.Count() > 0)
                            {
                                dgvSTP.DataSource = null;
                                dgvSTP.DataSource = list7022;
                                SetSTPGridHeader(7022);
                            }

                        }
                        break;
                }
                #endregion
            }
        }

        /// <summary>
        /// OnRcvServerTime 掛載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="serverTime"></param>
        /// <param name="ConnQuality"></param>
        private void OnRcvServerTime(object sender, DateTime serverTime, int ConnQuality)
        {
            // Same Invoke pattern as OnRcvMessage: the call is repeated on the form's thread and
            // the raising thread waits for it.
            if (this.InvokeRequired)
            {
                #region Invoke
                OnRcvServerTime_EventHandler d = new OnRcvServerTime_EventHandler(OnRcvServerTime);
                this.Invoke(d, new object[] { sender, serverTime, ConnQuality });
                #endregion
            }
            else
            {
                #region NoInvoke
                // The bar is inverted: a higher ConnQuality number gives a shorter bar. For 30 the
                // bar is set to 70 and for 100 it is 0. Anything above 100 is clamped to 0 so the
                // value never goes below zero.
                if (ConnQuality > 100)
                {
                    pbConnQuality.Value = 0;
                }
                else
                {
                    pbConnQuality.Value = 100 - ConnQuality;
                }

                // Only the time of day is shown, in 24-hour form with milliseconds; the date part
                // of serverTime is dropped. The raw ConnQuality number is shown beside it in
                // brackets.
                labelServerTime.Text = string.Format("{0:HH:mm:ss.fff}", serverTime);
                labelConnQuality.Text = "[" + ConnQuality + "]";
                #endregion
            }
        }

        /// <summary>
        /// OnRecoverStatus 掛載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="Topic"></param>
        /// <param name="status"></param>
        /// <param name="RecoverCount"></param>
        private void OnRecoverStatus(object sender, string Topic, Intelligence.RECOVER_STATUS status, UInt32 RecoverCount)
        {
            // Same Invoke pattern as the other handlers, using the library's OnRecover_EvenHandler
            // delegate type.
            if (this.InvokeRequired)
            {
                #region Invoke
                OnRecover_EvenHandler d = new OnRecover_EvenHandler(OnRecoverStatus);
                this.Invoke(d, new object[] { sender, Topic, status, RecoverCount });
                #endregion
            }
            else
            {
                #region NoInvoke
                // Statuses other than Start and End leave the switch without a log line.
                switch (status)
                {                    
                    case RECOVER_STATUS.Start:                                            
                        AddInfo(string.Format("開始回補 Topic:[{0}]", Topic));                        
                        break;
                    case RECOVER_STATUS.End:
                        // A RecoverCount of 0 leaves the count out of the End message. For
                        // example, 25 gives a message that names the topic followed by 25.
                        if (RecoverCount == 0)
                            AddInfo(string.Format("結束回補 Topic:[{0}]", Topic));                        
                        else
                            AddInfo(string.Format("結束回補 Topic:[{0} 筆數:{1}]", Topic, RecoverCount));
                        break;
                }
                #endregion
            }
        }
    }
}
