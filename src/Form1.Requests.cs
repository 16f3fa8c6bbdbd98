/*
 * Lets a Windows Forms window drive a trading gateway object, tfcom, and show what it reports.
 * Status callbacks from the gateway are moved onto the UI thread, decoded from bytes with the
 * form's encoding field, and logged through AddInfo as timestamped rows at the top of the Info
 * grid. Each button handler reads text boxes and combo boxes, converts them to the library's enum
 * and number types, calls one tfcom method, and then either shows a message for a nonzero return
 * code or logs that the request was sent. Many combo entries have the form "code:label", and
 * GetStringValue cuts out the code. SetLoginInfo must copy the connection settings into tfcom
 * before ShowLogin runs, and on close the form logs out before disposing the gateway.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
// 1：引入TradeCom.dll 用來呼叫下單元輸出API函數  
//	  TradeCom.dll 用來寄送/接收往不同伺服器的網路資料包。

using Smart;
using Intelligence;


namespace TradeComExample_ZENREREX {
    public partial class Form1 : Form {
        /// <summary>
        /// Most statuses carry text in msg, which is decoded with the form's encoding.
        /// Login_Success ignores msg and shows the sender's account list instead. Inventory_Error
        /// reads msg as binary data.
        /// </summary>
        private void OnGetStatusUpdateUI(object sender, Intelligence.COM_STATUS staus, byte[] msg) {
            // Like the other gateway events, a status can arrive on a non-UI thread.
            if (this.InvokeRequired) {
                // Invoke blocks the gateway's thread until the UI thread has run this same method
                // with the same arguments. The return then keeps the first call from running the
                // switch a second time off the UI thread.
                this.Invoke(new OnGetStatus_EventHandler(OnGetStatusUpdateUI), new object[] { sender, staus, msg });
                return;
            }
            // 6: 系統狀態碼物件. 
            Smart.TaiFexCom o = (Smart.TaiFexCom)sender;
            // 7: 成功登入, 唯一系統狀態代碼包
            string log = null;
            // Some cases take values from the sender o, while the connection cases read the form's
            // own tfcom field.
            switch (staus) {
                case Intelligence.COM_STATUS.Login_Success:
                    AddInfo("登入成功:" + o.Accounts);
                    break;
                case Intelligence.COM_STATUS.Partial_Login_Accounts_Error:
                    log = this.encoding.GetString(msg);
                    AddInfo(string.Format("部份帳號取得失敗:[{0}]", log));
                    break;
                case COM_STATUS.Login_Fail:// 失敗 & 錯誤訊息
                    AddInfo(string.Format("登入失敗:[{0}]", encoding.GetString(msg)));
                    break;
                case COM_STATUS.Login_Status_Unknown:
                    AddInfo(string.Format("登入狀態不明:[{0}]", encoding.GetString(msg)));
                    break;
                case COM_STATUS.Connection_Succeeded:
                    // {0} is a line break, so the entry shows three lines: the server's host and
                    // port, the server's decoded reply, and whether isInternal marks this side as
                    // inside (內) or outside (外) together with tfcom.MyIP.
                    log = string.Format("伺服器{1}:{2}{0}伺服器回應: [{3}]{0}本身為{4}部 IP:{5}", Environment.NewLine
                        , tfcom.ServerHost
                        , tfcom.ServerPort
                        , encoding.GetString(msg), tfcom.isInternal ? "內" : "外", tfcom.MyIP);
                    AddInfo(log);
                    break;
                case COM_STATUS.Connection_Failure: // 失敗
                    log = encoding.GetString(msg);
                    // The decoded reason comes first and the configured host:port is added after
                    // it. For example, reason "timeout" with host h and port 8000 logs
                    // "連線失敗:timeout h:8000".
                    AddInfo("連線失敗:" + log + " " + tfcom.ServerHost + ":" + tfcom.ServerPort);
                    break;
                case COM_STATUS.Connection_Closed: // 斷線
                    log = encoding.GetString(msg);
                    AddInfo("斷線:" + log);
                    break;
                case COM_STATUS.Login_Conn2Push_Success:
                    // These three push-connection statuses only log the decoded text with a fixed
                    // prefix. They change no state.
                    AddInfo("AS400 連線成功:" + this.encoding.GetString(msg));
                    break;
                case COM_STATUS.Login_Conn2Push_Fail:
                    AddInfo("AS400 連線失敗:" + this.encoding.GetString(msg));
                    break;
                case COM_STATUS.Login_Conn2Push_Closed:
                    AddInfo("AS400 連線斷線:" + this.encoding.GetString(msg));
                    break;

                case Intelligence.COM_STATUS.Register_Success:
                    // Registration success goes to the component's own log through WriterLog (the
                    // byte length first, then the text) as well as to the on-screen Info grid.
                    o.WriterLog("msg.Length=" + msg.Length);
                    log = encoding.GetString(msg);
                    o.WriterLog(string.Format("註冊:[{0}]", log));
                    AddInfo(string.Format("註冊:[{0}]", log));
                    break;
                case Intelligence.COM_STATUS.Register_Fail:
                    log = encoding.GetString(msg);
                    AddInfo(string.Format("取消註冊:[{0}]", log));
                    break;
                case Intelligence.COM_STATUS.Inventory_Error: // 庫存不足  
                    // BitConverter reads bytes 0–7 as an Int64 in the machine's byte order, and
                    // byte 8 is read separately. A msg shorter than 9 bytes makes these reads
                    // throw.
                    long request = BitConverter.ToInt64(msg, 0);
                    byte side = msg[8];
                    break;
                default: // 不作任何事情, 目前用到的 case 只有上面列舉的這幾種
                    break;
            }
        }

        /// <summary>
        /// Builds a two-cell row of time and text, then inserts it at index 0, so the newest entry
        /// is always on top. Any exception from the insert is swallowed, so a logging failure never
        /// reaches the caller. Because it touches the grid directly, it must run on the UI thread,
        /// which is why the status handler marshals first.
        /// </summary>
        private void AddInfo(string msg) {
            // The "HH:mm:ss:fff" pattern gives 24-hour time with the milliseconds after a colon,
            // for example 14:05:09:007.
            string[] rec = { System.DateTime.Now.ToString("HH:mm:ss:fff"), msg };
            try {
                this.Info.Rows.Insert(0, rec);
            } catch {
            }
        }

      /// <summary>
      /// Sets up six result grids. For each one it sets ColumnCount to the length of a header array
      /// and then labels the columns in array order. Rows later written into these grids must
      /// follow the same column positions, so adding or reordering a name shifts every column after
      /// it.
      /// </summary>
      private void InitDGVHeader()
        {
            // There are 32 names here, so dgv4010 gets 32 columns. The Chinese labels and the
            // N-suffixed names are all separate columns.
            string[] data_4010_head =
            {
			"委託型態","分公司代號","帳號","子帳","綜合帳戶","營業員代碼",
			"委託書號","交易日期","回報時間","委託日期時間","商品代號","電子單號",
			"委託來源別","市場別","買賣","委託別","委託種類","委託價格","改量前數量",
			"改量後數量","錯誤代碼","錯誤訊息","ReportTimeN","ClientOrderTimeN"
            ,"CNTN","ChannelN","PriceFlagN","TimeInForceN","PriceN"
            ,"Qty","BeforeQtyN","AfterQtyN"
            };

            // There are 29 names here, giving dgv4011 29 columns.
            string[] data_4011_head =
            {
			"委託型態","分公司代號","帳號","子帳","綜合帳戶","營業員代碼",
			"委託書號","交易日期","回報時間","電子單號",
			"來源別","市場別","商品代碼","買賣別","委託別","委託種類",
			"成交價格","成交數量","市場成交序號"
            ,"ReportTimeN","CNTN","ChannelN","PriceFlagN","TimeInForceN","PriceN"
            ,"DealQty","AvgPriceN","SumQtyN","MarketNoN"
            };

            // There are 14 names here, giving dgv4031 14 columns.
            string[] data_4031_head =
			{
			"Requestid","webid","1.圈/D.解圈","分公司代號",
			"帳號","證券代號","申請張數","回覆張數",
			"申請日期","申請時間","回覆時間","序號","代碼","訊息"
			};

            // There are 34 names here, giving dgv4033 34 columns.
            string[] data_4033_head =
			{
				"代碼","錯誤訊息","證券代號","證券名稱","來源別","現股交易狀態",
				"融資狀況","融券狀況","市場別","證券分類","上市分類","停資日起",
				"停資日迄","停券日起","停券日迄","停資券註記","融資配額張數","融卷配額張數",
				"高融成數","低融成數","保證金成數","平盤下可否放空;","可否融券當沖","融券最後回補日",
				"融資成數","融券成數","券商警示","現股當沖碼","市場控管","預收款券",
				"交易單位股數","價金乘數","幣別","幣別名稱"
			};

            // There are 17 names here, giving dgv7010 17 columns.
            string[] data_7010_head =
			{
				"申請日期",
				"申請時間",
				"商品代碼",		
				"商品名稱",		
				"股數",			
				"申請序號",		
				"匯入帳號",		
				"原因代碼",		
				"原因",			
				"簽核碼",		
				"狀態",			
				"訊息代碼",		
				"訊息內容",		
				"回報日期",		
				"回報時間",		
				"簽核主管",		
				"營業員"
			};

            // There are 6 names here, giving dgv7012 6 columns.
            string[] data_7012_head =
			{
				"商品代碼",
				"商品名稱",
				"當日可下單庫存",
				"T-1買進股數",
				"T-2 買進股數",
				"在途股數"
			};

            // ColumnCount is set before the loop because Columns[i] throws
            // ArgumentOutOfRangeException when the grid has fewer than i+1 columns. On an array,
            // Count() equals Length.
            dgv4010.ColumnCount = data_4010_head.Count(); for (int i = 0; i < data_4010_head.Count(); i++) dgv4010.Columns[i].HeaderText = data_4010_head[i];
            dgv4011.ColumnCount = data_4011_head.Count(); for (int i = 0; i < data_4011_head.Count(); i++) dgv4011.Columns[i].HeaderText = data_4011_head[i];
            dgv4031.ColumnCount = data_4031_head.Count(); for (int i = 0; i < data_4031_head.Count(); i++) dgv4031.Columns[i].HeaderText = data_4031_head[i];
            dgv4033.ColumnCount = data_4033_head.Count(); for (int i = 0; i < data_4033_head.Count(); i++) dgv4033.Columns[i].HeaderText = data_4033_head[i];
            dgv7010.ColumnCount = data_7010_head.Count(); for (int i = 0; i < data_7010_head.Count(); i++) dgv7010.Columns[i].HeaderText = data_7010_head[i];
            dgv7012.ColumnCount = data_7012_head.Count(); for (int i = 0; i < data_7012_head.Count(); i++) dgv7012.Columns[i].HeaderText = data_7012_head[i];
        }

        /// <summary>
        /// Relabels the web-service detail grid for a query kind. Kinds not listed return without
        /// changing anything. Unlike InitDGVHeader, it does not set ColumnCount, so dgvWSDetail1
        /// must already have at least as many columns as the chosen header array.
        /// </summary>
        private void SetWSGridHeader(ushort dt)
        {
            string[] header;
            if (dt == 4302) header = header4302_1;
            else if (dt == 4304) header = header4304;
            else if (dt == 4306) header = header4306;
            else if (dt == 4308) header = header4308;
            else if (dt == 4310) header = header4310;
            else if (dt == 4312) header = header4312;
            else if (dt == 4314) header = header4314;
            else return;

            // If the grid has fewer columns than the header, this throws. If it has more, the
            // extra columns keep their old headers.
            for (int i = 0; i < header.Count(); i++) dgvWSDetail1.Columns[i].HeaderText = header[i];

            // Only kind 4302 uses the second detail grid, which gets its own header array,
            // header4302_2.
            if (dt == 4302)
            {
                for (int i = 0; i < header4302_2.Count(); i++) dgvWSDetail2.Columns[i].HeaderText = header4302_2[i];
            }
        }

        /// <summary>
        /// This works the same way as SetWSGridHeader, but for dgvSTP and kinds 7019–7022. Any
        /// other kind leaves the headers as they are.
        /// </summary>
        private void SetSTPGridHeader(ushort dt)
        {
            string[] header;
            if (dt == 7019) header = header7019;
            else if (dt == 7020) header = header7020;
            else if (dt == 7021) header = header7021;
            else if (dt == 7022) header = header7022;
            else return;

            for (int i = 0; i < header.Count(); i++) dgvSTP.Columns[i].HeaderText = header[i];
        }

        /// <summary>
        /// Copies the connection and subscription choices from the form into tfcom. It must run
        /// before ShowLogin, because the login uses these values.
        /// </summary>
        private void SetLoginInfo()
        {
            tfcom.ServerHost = cbHost.Text;
            // TryParse writes 0 when it fails, so empty text, "abc" or an out-of-range "70000" all
            // leave ServerPort at 0. Passing it with out also means ServerPort is a field, not a
            // property.
            UInt16.TryParse(cbPort.Text, out tfcom.ServerPort);

            if (cbConn2Push.Checked)
            {	//同時建立即時回報(底層直接啟動執行緒自動登入)，否則要等登入成功後再另外呼叫 tfcom.PConn2Push 或 tfcom.PConn2AP
                // This and the second host and port are only set when the box is checked.
                // Unchecking it later does not set AutoRedirectPushLogin back to false in this
                // method.
                tfcom.AutoRedirectPushLogin = true;
                // connect second push server
				tfcom.ServerHost2 = cbHost2.Text;
                // The second port is parsed the same way: text that fails to parse gives 0.
                UInt16.TryParse(cbPort2.Text, out tfcom.ServerPort2);
                // 設定 移轉推播伺服器訊息timeout 
                tfcom.LoginTimeout = 8000;
            }

            // 不主動更新商品資訊
            tfcom.AutoRetriveProductInfo = false;

            // 不主動訂閱即時委託
            tfcom.AutoSubReport = false;

            // 不主動訂閱外幣即時委託
            tfcom.AutoSubReportForeign = false;

            // 依勾選訂閱證券即時委託
            tfcom.AutoSubReportSecurity = cbSubReportSecu.Checked;

            // 證券委託需要會回補的委託
            tfcom.AutoRecoverReportSecurity = cbRecoverSecu.Checked;
        } // end SetLoginInfo

        /// <summary>
        /// Applies the settings first so that the login started by ShowLogin sees the current host,
        /// port and flags.
        /// </summary>
        private void btnLogin_Click(object sender, EventArgs e) {
            this.SetLoginInfo();
            tfcom.ShowLogin();
        }

        private void btnLogout_Click(object sender, EventArgs e) {
            tfcom.Logout();
        }


        /// <summary>
        /// Builds one stock order from the form. decimal.Parse and ushort.Parse throw on empty or
        /// non-numeric text. This means the price box needs a number for every price flag, and the
        /// quantity must be between 0 and 65535.
        /// </summary>
        private void btnSecOrd_Click(object sender, EventArgs e)
        {
            //使用的 API :  public Int64 SecurityOrder(Int64 _RequestId, Intelligence.Security_OrdType _OrderType, Intelligence.Security_Lot _Lot,
            //                   Intelligence.Security_Class _Class, string _Brkid, string _Account, string _StockId,
            //                    Intelligence.SIDE_FLAG _BS, ushort _Qty, decimal _Price, Intelligence.Security_PriceFlag _PriceFlag,
            //					string _SubAccount,string _Staffid)
			//
            long reqId;

            string brkid = tbSBroke.Text;						// 證券委託需填
            string account = tbSAcct.Text;						// 證券委託需填
            string stock = tbStockID.Text;						// 股票代碼
            decimal price = decimal.Parse(tbSPrice.Text);		// 下單價格 (非 "市價"  時才需填)
            ushort qty = ushort.Parse(tbSQty.Text);

            Intelligence.Security_OrdType modType = Intelligence.Security_OrdType.SOD_Order;	// 委託單
            // Each combo is matched on its first character only. Empty text makes Text[0] throw
            // IndexOutOfRangeException. A character with no case keeps the default set on the line
            // above. For example, "C…" selects a cancel, and "X…" stays a new order.
            switch (cbSModType.Text[0])
            {
                case 'O': modType = Intelligence.Security_OrdType.SOD_Order; break;
                case 'C': modType = Intelligence.Security_OrdType.SOD_CancleOrder; break;
                case 'P': modType = Intelligence.Security_OrdType.SOD_UpdatePrice; break;
                case 'Q': modType = Intelligence.Security_OrdType.SOD_Quantity; break;
            } //end switch


            Intelligence.Security_Lot lot = Intelligence.Security_Lot.SLT_Normal;				// 正常交易
            // Lot codes '0' to '4' are mapped. Any other first character stays SLT_Normal.
            switch (cbSOrdlot.Text[0])
            {
                case '0': lot = Intelligence.Security_Lot.SLT_Normal; break;					// 正常交易
                case '1': lot = Intelligence.Security_Lot.SLT_OddLot; break;					// 盤後定價零股交易	
                case '2': lot = Intelligence.Security_Lot.SLT_FixedPriced; break;				// 盤後定價交易
                case '3': lot = Intelligence.Security_Lot.SLT_Odd; break;						// 零股集合競價
                case '4': lot = Intelligence.Security_Lot.SLT_BlockTradeDeal; break;			// 鉅額交易
            } //end switch



            Intelligence.Security_Class s_class = Intelligence.Security_Class.SCS_Normal;		//現股/一般類交易
            // There are no cases for '1' or '2', so those characters, like any other unlisted one,
            // leave s_class at SCS_Normal.
            switch (cbSClass.Text[0])
            {
                case '0': s_class = Intelligence.Security_Class.SCS_Normal; break;				// 一般 (現股/一般類交易)
                case '3': s_class = Intelligence.Security_Class.SCS_DayTrade; break;           	// 融資
                case '4': s_class = Intelligence.Security_Class.SCS_Stock; break;               // 融券
                case '5': s_class = Intelligence.Security_Class.SCS_DayTradeAndSell; break;     // 現賣
                case '6': s_class = Intelligence.Security_Class.SCS_DayTradeAndStock; break;    // 現股當沖
                case '7': s_class = Intelligence.Security_Class.SCS_WarrantSales; break;        // 可展延
                case '8': s_class = Intelligence.Security_Class.SCS_SalesPayPrepay; break;      // 餘額交割
                case '9': s_class = Intelligence.Security_Class.SCS_SalesPrepay; break;         // 餘額預收
            } //end switch

            Intelligence.Security_PriceFlag priceFlag = Intelligence.Security_PriceFlag.SDAY_ORDERS;	// 普通
            // Price flags '0' to '4' are mapped. Any other first character stays SDAY_ORDERS.
            switch (cbSPF.Text[0])
            {
                
                case '0': priceFlag = Intelligence.Security_PriceFlag.SDAY_ORDERS; break;		// 普通(現股/一般類交易)/零股/鉅額
                case '1': priceFlag = Intelligence.Security_PriceFlag.SAT_Market; break;		// 市價
                case '2': priceFlag = Intelligence.Security_PriceFlag.SAT_Fixed; break;			// 定價(零股交易/現股/一般類交易)
                case '3': priceFlag = Intelligence.Security_PriceFlag.SAT_Flat; break;			// 平盤
                case '4': priceFlag = Intelligence.Security_PriceFlag.SAT_PriceLimit; break;	// 範圍
                
            } //end switch
            

            Intelligence.SIDE_FLAG bs = Intelligence.SIDE_FLAG.SFG_Buy;
            // Only a first character of 'S' or 's' makes a sell order. Anything else, such as "B"
            // or "X", stays a buy.
            if (tbSBS.Text[0] == 'S' || tbSBS.Text[0] == 's') bs = Intelligence.SIDE_FLAG.SFG_Sell;

            //鉅額(4)/定價(2)                                   ->只能選擇 ROD
            //零股集合競價(3)/一般類(0)/融資融券類(3~9)         ->ROD/FOK/IOC 都可以
            //零股/盤後定價交易(1/2) & (6~9) & SAT_Fixed(2)     ->只能選擇 ROD 

            Intelligence.TIME_IN_FORCE timeInForce = Intelligence.TIME_IN_FORCE.SRD_ROD;
            // The whole text must match exactly and with the same case. Anything else, such as
            // "rod", stops the handler before an order is sent. The lot and time-in-force rules in
            // the comment above are not checked by this code.
            switch (cbROD.Text) {
                case "ROD":
                    timeInForce = Intelligence.TIME_IN_FORCE.SRD_ROD;
                    break;
                case "FOK":
                    timeInForce = Intelligence.TIME_IN_FORCE.SRD_FOK;
                    break;
                case "IOC":
                    timeInForce = Intelligence.TIME_IN_FORCE.SRD_IOC;
                    break;
                default:
                    MessageBox.Show("ROD/FOK/IOC 項目錯誤");
                    return;
            }

            // for 現股
            string BS_LendSecu = "";
            string OrdNo = "";
            // Only modifications (price, quantity, cancel) send an order number. A new order sends
            // an empty string.
            if (modType != Intelligence.Security_OrdType.SOD_Order)
            {
                // 改價/改量/取消 需要填委託書號
                OrdNo = tbSOrdNo.Text;
            }

            //子帳號
            string subAccount = this.txtSubAccount.Text;

            //營業員代號
            string staffid = this.txtAgent.Text;

            // 進階新語法
            reqId = tfcom.GetRequestId();
            // A fresh request id is taken for each submission. A return code of 0 counts as sent,
            // and no message is shown for it.
            long RetCode = tfcom.SecurityOrder(reqId, modType, lot, s_class, brkid, account, stock, bs, qty, price, priceFlag
                                                , subAccount, staffid, OrdNo, timeInForce);
            if (RetCode != 0)
            {
                // Any nonzero code is turned into readable text by the gateway's GetOrderErrMsg.
                MessageBox.Show(tfcom.GetOrderErrMsg(RetCode));
            }


        } // end btnSecOrd_Click

        /// <summary>
        /// The form logs out first, while the gateway object is still usable, and then disposes it.
        /// tfcom must not be used after this.
        /// </summary>
        private void Form1_FormClosed(object sender , FormClosedEventArgs e) 
        {
            tfcom.Logout();
            tfcom.Dispose();
        }

        /// <summary>
        /// Sends an earmark request. The flag is Apply_Modify unless the kind text starts with 'C',
        /// which switches to Apply_Cancel and also sends the sequence number. decimal.Parse throws
        /// on empty or non-numeric quantity text.
        /// </summary>
        private void btnEarmark_Click(object sender, EventArgs e)
        {
            long req = tfcom.GetRequestId();
            Intelligence.Apply_Type flag = Intelligence.Apply_Type.Apply_Modify;
            string mSqno="";
            if (cbKind.Text[0] == 'C') 
            {
                flag = Intelligence.Apply_Type.Apply_Cancel;
                mSqno = tbSeqno.Text;
            }
            decimal qty = decimal.Parse(tbQty.Text);
            long ret = tfcom.SetEarMark(req, flag, tbBrkid.Text, tbAcct.Text, tbStk.Text, qty, mSqno);
            string strMsg = "";
            // Known negative codes are mapped to messages, and 0 shows nothing. For example, -9
            // reports that webid and sequence number are required for a cancel, and -7 shows
            // "Unknow Code: -7".
            switch( ret )
            {
                case  0: strMsg = ""; break;
                case -4: strMsg = "非回傳帳號"; break;
                case -3: strMsg = "尚未安裝簽章元件"; break;
                case -1: strMsg = "尚未連線"; break;
                case -9: strMsg = "取消時webid & 序號必須輸入";break;
				case -13:strMsg = "找不到有效憑證";break;
                default: strMsg = "Unknow Code: " + ret; break;
            }
            if (strMsg != "") MessageBox.Show(strMsg);
        }

        /// <summary>
        /// Returns the FType choices for a query kind as "code:label" strings. Unknown kinds get
        /// one empty entry, so the list is never empty and the caller can set SelectedIndex = 0.
        /// </summary>
        private string[] GetFTypeValue(string dt)
        {
            string[] rec = null;
            switch(dt)
            {
                case "4302": rec = new string[]{ "M:股票+交易類別彙總", "D :明細", "S :台幣彙總(不含外幣)", "SS:彙總多筆(客戶+幣別)" }; break; 
                case "4304": rec = new string[]{"D:明細"}; break; 
                case "4306": rec = new string[]{"S:台幣 含當日即時應收付金額試算" ,"S1:台幣 若未結帳則不計算當日應收付金額" ,"SS:台外幣 含當日即時應收付金額試算" ,"SS1:台外幣  若未結帳則不計算當日應收付金額"}; break; 
                case "4308": rec = new string[]{"S:帳號彙總成1筆(台幣) " ,"SS:帳號彙總成多筆 (客戶+幣別)" ,"M:股票+交易類別小計" ,"M1:股票+交易類別小計" , "D:明細 (現資券合併)" , "D1:明細 (資券分開無現股)"}; break; 
                case "4310": rec = new string[]{"A:現股以張數顯示", "B:現股以股數顯示"}; break; 
                case "4312": rec = new string[]{"D:明細", "M:日彙總" }; break; 
                case "4314": rec = new string[]{"D:明細", "M:日彙總" }; break;
                default: rec = new string[] {""}; break;
            }
            return rec;
        }

        /// <summary>
        /// Returns DType choices, which exist only for kinds 4308 and 4312. These are the same two
        /// kinds whose DType btnWebService_Click reads. Other kinds get a single empty entry.
        /// </summary>
        private string[] GetDtypeValue(string dt)
        {
            string[] rec = null;
            switch (dt) {
                case "4308": rec = new string[]{"A:全部 (今日留存庫存的未實現損益)" 
												,"A0:現股 (今日留存庫存的未實現損益,含現賣庫存 )" 
												,"A3:融資 (今日留存庫存的未實現損益 )"
												,"A4:融券 (今日留存庫存的 未實現損益 )" 
												,"B0:現股當日新增 (今日新增庫存,含現賣庫存 )"
												,"B4:融券當日新增 (今日新增庫存)" 
												,"S:現賣"}; break; 
                // The code is the text before the colon, so " :全部" sends a single space as the
                // DType.
                case "4312": rec = new string[]{"T: 交易", "N:非交易", " :全部" }; break;
                default: rec = new string[] {""}; break;
            } //end switch

            return rec;
        }

        /// <summary>
        /// Sends one account query chosen by the kind code. The code first clears both detail grids
        /// and the result labels, so earlier output is gone before the new request. Only kinds 4312
        /// and 4314 send the date arguments. A kind that is not listed makes no call, and RetCode
        /// stays 0.
        /// </summary>
        private void btnWebService_Click(object sender, EventArgs e) {
        long RetCode = 0;
        dgvWSDetail1.DataSource = null;
        dgvWSDetail2.DataSource = null;
        lbResult.Text = "";
        lbResult1.Text = "";

        // GetStringValue needs a colon in the combo text, and the kind code is the part before it.
        string K = GetStringValue(cbWsKind.Text, ':' , 0);	//Kind
        string B = tbWsBrk.Text.Trim();						//broker
        string A = tbWsAcct.Text.Trim();					//Account
        string F = GetStringValue(cbWsFtype.Text, ':' , 0);	//FType
        string S = tbWsSym.Text;							//證券代號 ex: 2330
        string E = tbWsNo.Text;								//外幣交易號碼
        //DType: 全部項下的股票現賣及 庫存接續或新增  - 不分市場交易與  非交易市場交易之損益
        string D = (K == "4308" || K == "4312") ? GetStringValue(cbWsDType.Text, ':' , 0) : ""; //依Kind值決定是否取用 DType

        // The list field that belongs to kinds 4310, 4312 or 4314 is emptied before the new query
        // of that kind.
        if (K == "4310") list4310.Clear();
        else if (K == "4312") list4312.Clear();
        else if (K == "4314") list4314.Clear();
        // In date-range mode, period stays 0. It is also 0 when the day count fails to parse.
        int period = 0;
        //日期起迄分為日期起則以格式8碼顯示，不足8碼顯自行動補0
        string bdate = "";
        string edate = "";
        // Range mode sends a start date and an end date. The other mode sends an empty start date,
        // uses tbbdate as the end date, and sends a day count.
        if (this.rbDates.Checked) {
            bdate = this.tbdates.Text;
            edate = this.tbdatee.Text;
        }
        //日期及天數 轉換為由日期(日報或月報查詢)
        else {
            edate = this.tbbdate.Text;
            Int32.TryParse(this.tbdays.Text, out period);
        }

        switch (K)   //依選取 '查詢明細' 決定呼叫 API
        {
            case "4302": RetCode = tfcom.RetrieveWsSettleAmtTrial(F, B, A, S);break;		//交割金額試算
            case "4304": RetCode = tfcom.RetrieveWsSettleAmtDetail(F, B, A, S, E);break;	//查詢交易(外幣)明細
            case "4306": RetCode = tfcom.RetrieveWsSettleAmt(F, B, A); break;				//交割彙總
            case "4308": RetCode = tfcom.RetrieveWsInventory(F, B, A, S, D); break;			//現股(宣稱未實現)損益試算
            case "4310": RetCode = tfcom.RetrieveWsInventorySum(F, B, A, S);break;			//現股當日庫存
            case "4312": RetCode = tfcom.RetrieveWsBalanceStatement(F, B, A, S, D,bdate,edate,period);break;			//結餘彙總表
            case "4314": RetCode = tfcom.RetrieveWsRealizePL(F, B, A, S, D,bdate,edate,period); break;               //已實現損益查詢
        }

        // Only -1 gets a message. Other nonzero codes are not shown here.
        if (RetCode == -1) MessageBox.Show("無查詢權限!!!");
    } //end btnWebService_Click

        /// <summary>
        /// Refills both the FType and DType combos whenever the kind text changes, and selects
        /// their first entries. This works because GetFTypeValue and GetDtypeValue always return at
        /// least one entry.
        /// </summary>
        private void cbWsKind_TextChanged(object sender, EventArgs e) {
	        string dt = GetStringValue(cbWsKind.Text, ':' , 0);
            string[] rec = GetFTypeValue(dt);

            cbWsFtype.Items.Clear();
            cbWsFtype.Items.AddRange(rec);
            cbWsFtype.SelectedIndex = 0;
        

            string[] items = GetDtypeValue(dt);
            cbWsDType.Items.Clear();
            cbWsDType.Items.AddRange(items);
            cbWsDType.SelectedIndex = 0;
        }

        /// <summary>
        /// Switches to the credit tab and resets dgv4033 to one empty row before sending. Index 1
        /// selects Type_Stock, and any other index, including -1 when nothing is selected, selects
        /// Type_Brok.
        /// </summary>
        private void btnCredit_Click(object sender, EventArgs e) {
            tcResult.SelectedTab = tpCreditInfo;
            dgv4033.Rows.Clear();
            dgv4033.RowCount = 1;
            string brk = tbcreBrk.Text.Trim();
            //1:股票, 0:類股
            Intelligence.CreditQType type = cbcreType.SelectedIndex == 1 ? Intelligence.CreditQType.Type_Stock : Intelligence.CreditQType.Type_Brok;
            string stkNo = tbcreNo.Text.Trim();
            long bRet = tfcom.RetrieveTSECreditInfo(brk, type, stkNo);
            if (bRet != 0) {
                // -1 means no permission, -2 means no code was entered, and every other nonzero
                // value shows a general query error.
                string tipMsg = bRet == -1 ? "無權限" : (bRet == -2 ? "股票/類股代碼未輸入" : "查詢錯誤");
                MessageBox.Show(tipMsg);
            }
        } // end btnCredit_Click

        /// <summary>
        /// With kind 0 it returns the text before the first separator. With any other kind it
        /// returns the text after it. For example, "4308:A" gives "4308" or "A", and ":全部" gives ""
        /// with kind 0. If the separator is missing, p is -1: kind 0 then throws
        /// ArgumentOutOfRangeException, while any other kind returns the whole string.
        /// </summary>
        private string GetStringValue(string value, char sepchar, int kind)
        {
            int p = value.IndexOf(sepchar);
            if (kind == 0) return value.Substring(0, p);
            else return value.Substring(p + 1, value.Length - p - 1);
        }

        #region 匯撥申請
        /// <summary>
        /// Sends a transfer application. Quantity text that fails to parse is sent as 0. Reason
        /// indexes 0–2 are mapped, and every other index, including -1, becomes TRANSREASON_OTHER.
        /// </summary>
        private void btnTrans_Click(object sender, EventArgs e) {
            int qty = 0;
            Int32.TryParse(tbTransQty.Text, out qty);
            Intelligence.Security_TransReason reason = Intelligence.Security_TransReason.TRANSREASON_OTHER;
            switch (cbReasonCode.SelectedIndex) {
                case 0: reason = Intelligence.Security_TransReason.TRANSREASON_COMMON; break; //一般轉出
                case 1: reason = Intelligence.Security_TransReason.TRANSREASON_REGISTER; break;  //查詢須註記
                case 2: reason = Intelligence.Security_TransReason.TRANSREASON_INHERITED; break; //繼承或受贈必須註記
                default: reason = Intelligence.Security_TransReason.TRANSREASON_OTHER; break; //其他
            }
            // The texts of all the boxes are passed as they are, with no trimming or checks.
            long RetCode = tfcom.TransferApply(tbbrkTrans.Text, tbacctTrans.Text, tbsubacctTran.Text, tbStock.Text, qty,
                tbToBrk.Text, tbToAcct.Text, reason, tbReason.Text, tbSales.Text);

            if (RetCode != 0) {
                MessageBox.Show("失敗:" + RetCode + " " + tfcom.GetOrderErrMsg(RetCode));
            }
            else {
                AddInfo("匯撥申請送出");
            }
        } // end btnTrans_Click

        /// <summary>
        /// Resets dgv7010 to one blank row, then sends the query with the date boxes' raw text.
        /// </summary>
        private void btnTransQ_Click(object sender, EventArgs e) {
            dgv7010.Rows.Clear();
            dgv7010.RowCount = 1;
            long RetCode = tfcom.TransferQry(tbbrkTranQ.Text, tbacctTranQ.Text, tbsubTranQ.Text, tbappdate.Text, tbenddate.Text);
            if (RetCode != 0) {
                MessageBox.Show("失敗:" + RetCode + " " + tfcom.GetOrderErrMsg(RetCode));
            }
            else {
                AddInfo("匯撥申請查詢送出");
            }
        }

        /// <summary>
        /// Resets dgv7012 to one blank row, then sends the inventory query for the given stock.
        /// </summary>
        private void btnQry_Click(object sender, EventArgs e) {
            dgv7012.Rows.Clear();
            dgv7012.RowCount = 1;
            long RetCode = tfcom.TransferQryInv(tbbrkinv.Text, tbacctinv.Text, tbsubacctinv.Text, tbstkinv.Text);
            if (RetCode != 0) {
                MessageBox.Show("失敗:" + RetCode + " " + tfcom.GetOrderErrMsg(RetCode));
            }
            else {
                AddInfo("匯撥庫存查詢送出");
            }
        }

        #endregion
        #region 存券領回代轉
        /// <summary>
        /// The STP handlers share the broker, account, seller, stock and quantity boxes, so editing
        /// them affects all four applications. The type is the combo code before the colon, and a
        /// quantity that fails to parse is sent as 0.
        /// </summary>
        private void btn127_Click(object sender, EventArgs e) {
            string type = GetStringValue(cb127type.Text, ':', 0);
            int qty = 0;
            Int32.TryParse(tbSTPQty.Text, out qty);
            long RetCode = tfcom.TransferDeposit(type, tbSTPbrkid.Text, tbSTPacct.Text, tbSTPseller.Text, cb127private.Checked,
                tb127phone.Text, tb127idseq.Text, tbSTPSTK.Text, qty);
            if (RetCode != 0) {
                MessageBox.Show("存券領回代轉申請送出失敗:" + RetCode + " " + tfcom.GetOrderErrMsg(RetCode));
            }
            else {
                AddInfo("存券領回代轉申請 送出");
            }
        }

        /// <summary>
        /// This uses the same shared STP boxes as the other STP handlers, plus its own buyer
        /// account, order number and date fields.
        /// </summary>
        private void btn235_Click(object sender, EventArgs e) {
            string type = GetStringValue(cb235type.Text, ':', 0);
            int qty = 0;
            Int32.TryParse(tbSTPQty.Text, out qty);
            long RetCode = tfcom.TransferPhysical(type, tbSTPbrkid.Text, tbSTPacct.Text, tbSTPseller.Text, tb235buyacct.Text,
                tb235ordno.Text, tbdealdate.Text, tb235orddate.Text, tbSTPSTK.Text, qty);
            if (RetCode != 0) {
                MessageBox.Show("實物履約轉撥申請送出失敗:" + RetCode + " " + tfcom.GetOrderErrMsg(RetCode));
            }
            else {
                AddInfo("實物履約轉撥申請 送出");
            }
        }

        /// <summary>
        /// This uses the shared STP boxes plus the buyer account for this application. There is no
        /// type code.
        /// </summary>
        private void btn425_Click(object sender, EventArgs e) {
            int qty = 0;
            Int32.TryParse(tbSTPQty.Text, out qty);

            long RetCode = tfcom.TransferBalance(tbSTPbrkid.Text, tbSTPacct.Text, tbSTPseller.Text, tb425buyacct.Text, tbSTPSTK.Text, qty);
            if (RetCode != 0) {
                MessageBox.Show("借入餘額匯撥申請送出失敗:" + RetCode + " " + tfcom.GetOrderErrMsg(RetCode));
            }
            else {
                AddInfo("借入餘額匯撥申請 送出");
            }
        }

        /// <summary>
        /// This has the same inputs as btn425_Click, with its own buyer account box.
        /// </summary>
        private void btnA63_Click(object sender, EventArgs e) {
            int qty = 0;
            Int32.TryParse(tbSTPQty.Text, out qty);

            long RetCode = tfcom.TransferControlledDeposit(tbSTPbrkid.Text, tbSTPacct.Text, tbSTPseller.Text, tbA63buyacct.Text, tbSTPSTK.Text, qty);
            if (RetCode != 0) {
                MessageBox.Show("控管證券存券匯撥申請送出失敗:" + RetCode + " " + tfcom.GetOrderErrMsg(RetCode));
            }
            else {
                AddInfo("控管證券存券匯撥申請 送出");
            }
        }

        /// <summary>
        /// Both values come from the text before a colon. An entry such as ":全部" sends an empty
        /// dType.
        /// </summary>
        private void btnSTPQ_Click(object sender, EventArgs e) {
            string accType = GetStringValue(cbSTPAkind.Text, ':', 0);
            string dType = GetStringValue(cbQdtype.Text, ':', 0);

            long RetCode = tfcom.QuerySTPApply(accType, dType, tbSTPbrkid.Text, tbSTPacct.Text, tbQdateS.Text, tbQdateE.Text, tbQsymbol.Text);
            if (RetCode != 0) {
                MessageBox.Show("STP 查詢送出失敗:" + accType + RetCode + " " + tfcom.GetOrderErrMsg(RetCode));
            }
            else {
                AddInfo("STP [" + accType + "] 查詢 送出");
            }
        }

        /// <summary>
        /// Rebuilds the query-type choices for account kinds "127" and "235" and selects the first
        /// entry, ":全部". For any other kind it sets the text to ":" and disables the combo, so
        /// btnSTPQ_Click still finds a colon and sends an empty dType.
        /// </summary>
        private void cbSTPAkind_SelectedIndexChanged(object sender, EventArgs e) {
            cbQdtype.Items.Clear();
            string type = GetStringValue(cbSTPAkind.Text, ':', 0);
            switch (type) {
                case "127":
                    cbQdtype.Items.Add(":全部");
                    cbQdtype.Items.Add("0:轉(交)換");
                    cbQdtype.Items.Add("1:買回／贖回／賣回");
                    cbQdtype.Items.Add("2:附認股權請求認股");
                    cbQdtype.Items.Add("3:實體股票註銷");
                    cbQdtype.Items.Add("4:無實體股票註銷");
                    cbQdtype.Items.Add("5:員工認股權請求履約");
                    cbQdtype.Items.Add("6:存託憑證兌回");
                    cbQdtype.Items.Add("7:轉(交)換債、附認股權公司債、認股權憑證註銷");
                    cbQdtype.SelectedIndex = 0;
                    cbQdtype.Enabled = true;
                    break;
                case "235":
                    cbQdtype.Items.Add(":全部");
                    cbQdtype.Items.Add("0:買賣斷");
                    cbQdtype.Items.Add("1:附條件賣出");
                    cbQdtype.Items.Add("2:附條件賣還");
                    cbQdtype.SelectedIndex = 0;
                    cbQdtype.Enabled = true;
                    break;
                default:
                    cbQdtype.Text = ":";
                    cbQdtype.Enabled = false;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The designer components are disposed only when disposing is true. tfcom is not released
        /// here; Form1_FormClosed logs it out and disposes it.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    } // end partial class Form1
} // end namespace TradeComExample_ZENREREX
