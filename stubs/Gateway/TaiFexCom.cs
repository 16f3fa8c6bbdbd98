// Stand-in for the broker's trading component (the form's gateway): a real TCP client of the
// stand-in server in stubs/GatewayServer. Each request is one BinaryFormatter object, the request's
// name and its arguments; replies and pushes come back on a reader thread and are raised as events.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Intelligence;
using Package;

namespace Smart
{
    public delegate void OnRcvMessage_EventHandler(object sender, PackageBase package);
    public delegate void OnGetStatus_EventHandler(object sender, COM_STATUS staus, byte[] msg);
    public delegate void OnRcvServerTime_EventHandler(object sender, DateTime serverTime, int ConnQuality);
    public delegate void OnRecover_EvenHandler(object sender, string Topic, RECOVER_STATUS status, UInt32 RecoverCount);

    public class TaiFexCom : IDisposable
    {
        public event OnRcvMessage_EventHandler OnRcvMessage;
        public event OnGetStatus_EventHandler OnGetStatus;
        public event OnRcvServerTime_EventHandler OnRcvServerTime;
        public event OnRecover_EvenHandler OnRecoverStatus;

        public string ServerHost = "", ServerHost2 = "", MyIP = "", Accounts = "";
        public ushort ServerPort, ServerPort2;
        public int LoginTimeout = 8000;
        public bool AutoRedirectPushLogin, AutoRetriveProductInfo, AutoSubReport, AutoSubReportForeign;
        public bool AutoSubReportSecurity, AutoRecoverReportSecurity, isInternal;

        TcpClient main, push;
        string id, password, topic;
        bool loggedIn;
        long requestId;

        public static string MessageOf(int code)
        {
            switch ((STMessageCode)code)
            {
                case STMessageCode.Success: return "成功";
                case STMessageCode.IdNotFound: return "查無此使用者";
                case STMessageCode.PasswordError: return "密碼錯誤";
                case STMessageCode.StockNotFound: return "商品代碼錯誤";
                case STMessageCode.QtyError: return "數量錯誤";
                case STMessageCode.InventoryShortage: return "庫存不足";
                case STMessageCode.OrderNotFound: return "查無委託或委託已不可異動";
                case STMessageCode.DataNotFound: return "查無資料";
                default: return "未知代碼 " + code;
            }
        }

        public string GetMessageMap(int code) { return MessageOf(code); }

        public string GetOrderErrMsg(long code)
        {
            switch (code)
            {
                case -1: return "尚未登入";
                case -2: return "代碼未輸入";
                case -4: return "非回傳帳號";
                case -9: return "取消時序號必須輸入";
                default: return "未知代碼 " + code;
            }
        }

        public long GetRequestId() { return Interlocked.Increment(ref requestId); }

        public void WriterLog(string msg)
        {
            lock (this)
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gateway.log"),
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff ") + msg + Environment.NewLine);
        }

        /// <summary>Asks for ID and password, connects to ServerHost:ServerPort and logs in.</summary>
        public void ShowLogin()
        {
            using (LoginForm f = new LoginForm())
            {
                if (f.ShowDialog() != DialogResult.OK) return;
                id = f.tbID.Text;
                password = f.tbPassword.Text;
            }
            string greeting;
            try { main = Open(ServerHost, ServerPort, out greeting); }
            catch (Exception ex) { Status(COM_STATUS.Connection_Failure, ex.GetBaseException().Message); return; }
            IPAddress ip = ((IPEndPoint)main.Client.LocalEndPoint).Address;
            byte[] b = ip.GetAddressBytes();
            MyIP = ip.ToString();
            isInternal = IPAddress.IsLoopback(ip) || b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168);
            Status(COM_STATUS.Connection_Succeeded, greeting);
            Listen(main);
            Send(main, "Login", id, password);
        }

        TcpClient Open(string host, int port, out string greeting)
        {
            TcpClient c = new TcpClient();
            if (!c.ConnectAsync(host, port).Wait(LoginTimeout)) throw new TimeoutException("連線逾時");
            c.ReceiveTimeout = LoginTimeout;
            greeting = (string)new BinaryFormatter().Deserialize(c.GetStream());
            c.ReceiveTimeout = 0;
            return c;
        }

        void Listen(TcpClient c)
        {
            new Thread(() =>
            {
                while (true)
                {
                    object o;
                    try { o = new BinaryFormatter().Deserialize(c.GetStream()); }
                    catch (Exception) { try { Close(c, "連線中斷"); } catch (Exception) { } return; }
                    try { Dispatch(o); }
                    catch (Exception ex) { WriterLog(ex.ToString()); }
                }
            }) { IsBackground = true }.Start();
        }

        void Dispatch(object o)
        {
            object[] a = o as object[];
            if (o is PackageBase) OnRcvMessage?.Invoke(this, (PackageBase)o);
            else if (o is DateTime) OnRcvServerTime?.Invoke(this, (DateTime)o, (int)(DateTime.Now - (DateTime)o).TotalMilliseconds);
            else if (a[0] is RECOVER_STATUS) OnRecoverStatus?.Invoke(this, (string)a[2], (RECOVER_STATUS)a[0], (uint)a[1]);
            else
            {
                COM_STATUS s = (COM_STATUS)a[0];
                byte[] msg = (byte[])a[1];
                if (s == COM_STATUS.Login_Success) { Accounts = Encoding.UTF8.GetString(msg); loggedIn = true; }
                if (s == COM_STATUS.Register_Success) topic = Encoding.UTF8.GetString(msg);
                OnGetStatus?.Invoke(this, s, msg);
                if (s == COM_STATUS.Login_Success) AfterLogin();
            }
        }

        void AfterLogin()
        {
            if (AutoSubReportSecurity) Send(main, "Subscribe");
            if (AutoRecoverReportSecurity) Send(main, "Recover");
            if (!AutoRedirectPushLogin) return;
            string greeting;
            try { push = Open(ServerHost2, ServerPort2, out greeting); }
            catch (Exception ex) { Status(COM_STATUS.Login_Conn2Push_Fail, ex.GetBaseException().Message); return; }
            Listen(push);
            Send(push, "LoginPush", id, password);
        }

        void Close(TcpClient c, string why)
        {
            COM_STATUS s;
            if (c != null && Interlocked.CompareExchange(ref push, null, c) == c) s = COM_STATUS.Login_Conn2Push_Closed;
            else if (c != null && Interlocked.CompareExchange(ref main, null, c) == c) s = COM_STATUS.Connection_Closed;
            else return;
            if (s == COM_STATUS.Connection_Closed) loggedIn = false;
            c.Close();
            Status(s, why);
        }

        void Status(COM_STATUS s, string text) { OnGetStatus?.Invoke(this, s, Encoding.UTF8.GetBytes(text)); }

        void Send(TcpClient c, params object[] a) { lock (c) new BinaryFormatter().Serialize(c.GetStream(), a); }

        long Check(string brk, string acct)
        {
            return !loggedIn ? -1 : acct != null && !Accounts.Split(';').Contains(brk + "-" + acct) ? -4 : 0;
        }

        /// <summary>-1 when not logged in, -4 for a broker-account not returned at login, else sends and returns 0.</summary>
        long Request(string brk, string acct, params object[] a)
        {
            long r = Check(brk, acct);
            if (r != 0) return r;
            try { Send(main, a); }
            catch (Exception) { return -1; }
            return 0;
        }

        public void Logout()
        {
            if (topic != null) Status(COM_STATUS.Register_Fail, topic);
            topic = null;
            if (loggedIn) Request(null, null, "Logout");
            Close(push, "登出");
            Close(main, "登出");
        }

        public void Dispose() { Logout(); }

        public long SecurityOrder(long _RequestId, Security_OrdType _OrderType, Security_Lot _Lot, Security_Class _Class, string _Brkid,
            string _Account, string _StockId, SIDE_FLAG _BS, ushort _Qty, decimal _Price, Security_PriceFlag _PriceFlag,
            string _SubAccount, string _Staffid, string _OrdNo, TIME_IN_FORCE _TimeInForce)
        {
            return Request(_Brkid, _Account, "SecurityOrder", _RequestId, _OrderType, _Lot, _Class, _Brkid, _Account, _StockId, _BS,
                _Qty, _Price, _PriceFlag, _SubAccount, _Staffid, _OrdNo, _TimeInForce);
        }

        public long SetEarMark(long _RequestId, Apply_Type _Type, string _Brkid, string _Account, string _StockNo, decimal _Qty, string _Seqno)
        {
            if (_Type == Apply_Type.Apply_Cancel && string.IsNullOrEmpty(_Seqno) && Check(_Brkid, _Account) == 0) return -9;
            return Request(_Brkid, _Account, "SetEarMark", _RequestId, _Type, _Brkid, _Account, _StockNo, _Qty, _Seqno);
        }

        public long RetrieveTSECreditInfo(string _Brkid, CreditQType _Type, string _Code)
        {
            if (string.IsNullOrEmpty(_Code) && Check(_Brkid, null) == 0) return -2;
            return Request(_Brkid, null, "RetrieveTSECreditInfo", _Brkid, _Type, _Code);
        }

        public long RetrieveWsSettleAmtTrial(string F, string B, string A, string S) { return Request(B, A, "4302", F, B, A, S); }
        public long RetrieveWsSettleAmtDetail(string F, string B, string A, string S, string E) { return Request(B, A, "4304", F, B, A, S, E); }
        public long RetrieveWsSettleAmt(string F, string B, string A) { return Request(B, A, "4306", F, B, A, ""); }
        public long RetrieveWsInventory(string F, string B, string A, string S, string D) { return Request(B, A, "4308", F, B, A, S, D); }
        public long RetrieveWsInventorySum(string F, string B, string A, string S) { return Request(B, A, "4310", F, B, A, S); }

        public long RetrieveWsBalanceStatement(string F, string B, string A, string S, string D, string BDate, string EDate, int Period)
        {
            return Request(B, A, "4312", F, B, A, S, D, BDate, EDate, Period);
        }

        public long RetrieveWsRealizePL(string F, string B, string A, string S, string D, string BDate, string EDate, int Period)
        {
            return Request(B, A, "4314", F, B, A, S, D, BDate, EDate, Period);
        }

        public long TransferApply(string _Brkid, string _Account, string _SubAccount, string _StockNo, int _Qty, string _ToBrkid,
            string _ToAccount, Security_TransReason _Reason, string _ReasonText, string _Sales)
        {
            return Request(_Brkid, _Account, "TransferApply", _Brkid, _Account, _SubAccount, _StockNo, _Qty, _ToBrkid, _ToAccount,
                _Reason, _ReasonText, _Sales);
        }

        public long TransferQry(string _Brkid, string _Account, string _SubAccount, string _BDate, string _EDate)
        {
            return Request(_Brkid, _Account, "TransferQry", _Brkid, _Account, _SubAccount, _BDate, _EDate);
        }

        public long TransferQryInv(string _Brkid, string _Account, string _SubAccount, string _StockNo)
        {
            return Request(_Brkid, _Account, "TransferQryInv", _Brkid, _Account, _SubAccount, _StockNo);
        }

        public long TransferDeposit(string _Type, string _Brkid, string _Account, string _Seller, bool _Private, string _Phone,
            string _IdSeq, string _StockNo, int _Qty)
        {
            return Request(_Brkid, _Account, "127", _Type, _Brkid, _Account, _Seller, "", _Private, _Phone, _IdSeq, _StockNo, _Qty);
        }

        public long TransferPhysical(string _Type, string _Brkid, string _Account, string _Seller, string _BuyAccount, string _OrdNo,
            string _DealDate, string _OrdDate, string _StockNo, int _Qty)
        {
            return Request(_Brkid, _Account, "235", _Type, _Brkid, _Account, _Seller, _BuyAccount, _OrdNo, _DealDate, _OrdDate, _StockNo, _Qty);
        }

        public long TransferBalance(string _Brkid, string _Account, string _Seller, string _BuyAccount, string _StockNo, int _Qty)
        {
            return Request(_Brkid, _Account, "425", "", _Brkid, _Account, _Seller, _BuyAccount, _StockNo, _Qty);
        }

        public long TransferControlledDeposit(string _Brkid, string _Account, string _Seller, string _BuyAccount, string _StockNo, int _Qty)
        {
            return Request(_Brkid, _Account, "A63", "", _Brkid, _Account, _Seller, _BuyAccount, _StockNo, _Qty);
        }

        public long QuerySTPApply(string _Kind, string _DType, string _Brkid, string _Account, string _BDate, string _EDate, string _StockNo)
        {
            return Request(_Brkid, _Account, "QuerySTPApply", _Kind, _DType, _Brkid, _Account, _BDate, _EDate, _StockNo);
        }
    }

    /// <summary>The component's own login dialog: ID, password, OK.</summary>
    public class LoginForm : Form
    {
        public TextBox tbID = new TextBox { Left = 80, Top = 12, Width = 140 };
        public TextBox tbPassword = new TextBox { Left = 80, Top = 40, Width = 140, PasswordChar = '*' };
        public Button btnOK = new Button { Text = "確定", Left = 80, Top = 72, DialogResult = DialogResult.OK };

        public LoginForm()
        {
            Text = "登入";
            ClientSize = new System.Drawing.Size(240, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            Controls.AddRange(new Control[] { new Label { Text = "ID", Left = 12, Top = 15, Width = 60 }, tbID,
                new Label { Text = "密碼", Left = 12, Top = 43, Width = 60 }, tbPassword, btnOK });
        }
    }
}
