using System.Drawing;
using System.Windows.Forms;

namespace TradeComExample_ZENREREX
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private ComboBox cbHost, cbPort, cbHost2, cbPort2, cbSModType, cbSOrdlot, cbSClass, cbSPF, cbROD, cbKind, cbWsKind, cbWsFtype, cbWsDType;
        private ComboBox cbcreType, cbReasonCode, cb127type, cb235type, cbSTPAkind, cbQdtype;
        private CheckBox cbConn2Push, cbSubReportSecu, cbRecoverSecu, cbShowUI, cb127private;
        private Button btnLogin, btnLogout, btnSecOrd, btnEarmark, btnWebService, btnCredit, btnTrans, btnTransQ, btnQry;
        private Button btn127, btn235, btn425, btnA63, btnSTPQ;
        private Label labelServerTime, labelConnQuality, lb7012, lbResult, lbResult1;
        private ProgressBar pbConnQuality;
        private RadioButton rbDates, rbDays;
        private TabControl tcInput, tcResult;
        private TabPage tpCreditInfo;
        private DataGridView Info, dgv4010, dgv4011, dgv4031, dgv4033, dgv7010, dgv7012, dgvWSDetail1, dgvWSDetail2, dgvSTP;
        private TextBox tbSBroke, tbSAcct, txtSubAccount, txtAgent, tbStockID, tbSBS, tbSQty, tbSPrice, tbSOrdNo;
        private TextBox tbBrkid, tbAcct, tbStk, tbQty, tbSeqno, tbWsBrk, tbWsAcct, tbWsSym, tbWsNo, tbdates, tbdatee, tbbdate, tbdays;
        private TextBox tbcreBrk, tbcreNo, tbbrkTrans, tbacctTrans, tbsubacctTran, tbStock, tbTransQty, tbToBrk, tbToAcct, tbReason, tbSales;
        private TextBox tbbrkTranQ, tbacctTranQ, tbsubTranQ, tbappdate, tbenddate, tbbrkinv, tbacctinv, tbsubacctinv, tbstkinv;
        private TextBox tbSTPbrkid, tbSTPacct, tbSTPseller, tbSTPSTK, tbSTPQty, tb127phone, tb127idseq, tb235buyacct, tb235ordno;
        private TextBox tbdealdate, tb235orddate, tb425buyacct, tbA63buyacct, tbQdateS, tbQdateE, tbQsymbol;

        // Each input is a caption above its control; rows lie at y = 4, 46, 88 and 130.
        private T Add<T>(Control parent, T c, string caption, int x, int y, int w) where T : Control
        {
            if (caption != null) parent.Controls.Add(new Label { Text = caption, Left = x, Top = y, AutoSize = true });
            c.SetBounds(x, y + 16, w, 22);
            parent.Controls.Add(c);
            return c;
        }

        private TextBox Tb(Control p, string caption, int x, int y, int w = 80, string text = "")
        {
            return Add(p, new TextBox { Text = text }, caption, x, y, w);
        }

        private ComboBox Cb(Control p, string caption, int x, int y, int w, params string[] items)
        {
            ComboBox c = Add(p, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, caption, x, y, w);
            c.Items.AddRange(items);
            if (items.Length > 0) c.SelectedIndex = 0;
            return c;
        }

        private Button Btn(Control p, string text, int x, int y, System.EventHandler click)
        {
            Button b = Add(p, new Button { Text = text }, null, x, y, 90);
            b.SetBounds(x, y + 12, 90, 30);
            b.Click += click;
            return b;
        }

        private CheckBox Chk(Control p, string text, int x, int y, bool check = false)
        {
            return Add(p, new CheckBox { Text = text, Checked = check }, null, x, y, 90);
        }

        private DataGridView Grid(DockStyle dock = DockStyle.Fill)
        {
            return new DataGridView { Dock = dock, Height = 130, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
        }

        private Label Bar(DockStyle dock) { return new Label { Dock = dock, Height = 20 }; }

        private TabPage Page(TabControl tc, string text, params Control[] docked)
        {
            TabPage page = new TabPage(text);
            page.Controls.AddRange(docked);
            tc.TabPages.Add(page);
            return page;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            SuspendLayout();
            Text = "證券下單範例";
            ClientSize = new Size(1180, 820);
            FormClosed += Form1_FormClosed;

            // Login strip
            Panel top = new Panel { Dock = DockStyle.Top, Height = 46 };
            cbHost = Add(top, new ComboBox { Text = "127.0.0.1" }, "主機", 4, 4, 110);
            cbPort = Add(top, new ComboBox { Text = "8000" }, "埠號", 118, 4, 60);
            cbConn2Push = Chk(top, "同時登入推播", 184, 4);
            cbHost2 = Add(top, new ComboBox { Text = "127.0.0.1" }, "推播主機", 276, 4, 110);
            cbPort2 = Add(top, new ComboBox { Text = "8001" }, "推播埠號", 390, 4, 60);
            cbSubReportSecu = Chk(top, "證券回報", 456, 4, true);
            cbRecoverSecu = Chk(top, "回補", 548, 4);
            btnLogin = Btn(top, "登入", 640, 4, btnLogin_Click);
            btnLogout = Btn(top, "登出", 734, 4, btnLogout_Click);
            cbShowUI = Chk(top, "顯示回報", 830, 4, true);
            labelServerTime = Add(top, new Label { Text = "--:--:--.---" }, "伺服器時間", 924, 4, 100);
            pbConnQuality = Add(top, new ProgressBar(), "連線品質", 1028, 4, 100);
            labelConnQuality = Add(top, new Label(), null, 1132, 4, 44);

            tcInput = new TabControl { Dock = DockStyle.Top, Height = 200 };

            TabPage p = Page(tcInput, "證券下單");
            tbSBroke = Tb(p, "分公司", 4, 4, 60);
            tbSAcct = Tb(p, "帳號", 68, 4);
            txtSubAccount = Tb(p, "子帳", 152, 4, 60);
            txtAgent = Tb(p, "營業員", 216, 4, 60);
            tbStockID = Tb(p, "股票代號", 280, 4, 70);
            tbSBS = Tb(p, "買賣(B/S)", 354, 4, 60, "B");
            tbSQty = Tb(p, "數量", 418, 4, 60, "1");
            tbSPrice = Tb(p, "價格", 482, 4, 70, "0");
            tbSOrdNo = Tb(p, "委託書號(改/刪)", 556, 4, 100);
            cbSModType = Cb(p, "委託種類", 4, 46, 90, "O:委託", "C:取消", "P:改價", "Q:改量");
            cbSOrdlot = Cb(p, "交易別", 98, 46, 110, "0:普通", "1:盤後零股", "2:盤後定價", "3:零股", "4:鉅額");
            cbSClass = Cb(p, "交易類別", 212, 46, 100, "0:現股", "3:融資", "4:融券", "5:現賣", "6:現股當沖", "7:可展延", "8:餘額交割", "9:餘額預收");
            cbSPF = Cb(p, "價格別", 316, 46, 90, "0:限價", "1:市價", "2:定價", "3:平盤", "4:範圍");
            cbROD = Cb(p, "條件", 410, 46, 70, "ROD", "FOK", "IOC");
            btnSecOrd = Btn(p, "送出委託", 490, 46, btnSecOrd_Click);

            p = Page(tcInput, "圈存");
            tbBrkid = Tb(p, "分公司", 4, 4, 60);
            tbAcct = Tb(p, "帳號", 68, 4);
            tbStk = Tb(p, "股票代號", 152, 4, 70);
            tbQty = Tb(p, "張數", 226, 4, 60, "1");
            cbKind = Cb(p, "種類", 290, 4, 100, "1:圈存", "C:解圈");
            tbSeqno = Tb(p, "序號(解圈)", 394, 4);
            btnEarmark = Btn(p, "送出", 478, 4, btnEarmark_Click);

            p = Page(tcInput, "查詢");
            cbWsKind = Add(p, new ComboBox(), "查詢類別", 4, 4, 150);
            cbWsKind.Items.AddRange(new object[] { "4302:交割金額試算", "4304:交易明細", "4306:交割彙總", "4308:損益試算", "4310:庫存",
                "4312:結餘彙總", "4314:已實現損益" });
            cbWsKind.TextChanged += cbWsKind_TextChanged;
            cbWsFtype = Cb(p, "FType", 158, 4, 260);
            cbWsDType = Cb(p, "DType", 422, 4, 330);
            tbWsBrk = Tb(p, "分公司", 4, 46, 60);
            tbWsAcct = Tb(p, "帳號", 68, 46);
            tbWsSym = Tb(p, "股票代號", 152, 46, 70);
            tbWsNo = Tb(p, "外幣交易號碼", 226, 46, 100);
            rbDates = Add(p, new RadioButton { Text = "日期起迄", Checked = true }, null, 4, 88, 90);
            tbdates = Tb(p, "起日", 98, 88);
            tbdatee = Tb(p, "迄日", 182, 88);
            rbDays = Add(p, new RadioButton { Text = "日期及天數" }, null, 280, 88, 100);
            tbbdate = Tb(p, "日期", 384, 88);
            tbdays = Tb(p, "天數", 468, 88, 50);
            btnWebService = Btn(p, "查詢", 530, 88, btnWebService_Click);

            p = Page(tcInput, "信用資訊");
            tbcreBrk = Tb(p, "分公司", 4, 4, 60);
            cbcreType = Cb(p, "類別", 68, 4, 80, "0:類股", "1:股票");
            tbcreNo = Tb(p, "類股/股票代碼", 152, 4, 90);
            btnCredit = Btn(p, "查詢", 250, 4, btnCredit_Click);

            p = Page(tcInput, "匯撥");
            tbbrkTrans = Tb(p, "分公司", 4, 4, 60);
            tbacctTrans = Tb(p, "帳號", 68, 4);
            tbsubacctTran = Tb(p, "子帳", 152, 4, 60);
            tbStock = Tb(p, "股票代號", 216, 4, 70);
            tbTransQty = Tb(p, "股數", 290, 4, 70);
            tbToBrk = Tb(p, "匯入分公司", 364, 4, 70);
            tbToAcct = Tb(p, "匯入帳號", 438, 4);
            cbReasonCode = Cb(p, "原因", 522, 4, 160, "1:一般轉出", "2:查詢須註記", "3:繼承或受贈必須註記", "9:其他");
            tbReason = Tb(p, "原因說明", 686, 4, 120);
            tbSales = Tb(p, "營業員", 810, 4, 60);
            btnTrans = Btn(p, "匯撥申請", 880, 4, btnTrans_Click);
            tbbrkTranQ = Tb(p, "分公司", 4, 46, 60);
            tbacctTranQ = Tb(p, "帳號", 68, 46);
            tbsubTranQ = Tb(p, "子帳", 152, 46, 60);
            tbappdate = Tb(p, "申請日起", 216, 46);
            tbenddate = Tb(p, "申請日迄", 300, 46);
            btnTransQ = Btn(p, "申請查詢", 390, 46, btnTransQ_Click);
            tbbrkinv = Tb(p, "分公司", 4, 88, 60);
            tbacctinv = Tb(p, "帳號", 68, 88);
            tbsubacctinv = Tb(p, "子帳", 152, 88, 60);
            tbstkinv = Tb(p, "股票代號", 216, 88, 70);
            btnQry = Btn(p, "庫存查詢", 300, 88, btnQry_Click);

            p = Page(tcInput, "集保STP");
            tbSTPbrkid = Tb(p, "分公司", 4, 4, 60);
            tbSTPacct = Tb(p, "帳號", 68, 4);
            tbSTPseller = Tb(p, "賣方", 152, 4);
            tbSTPSTK = Tb(p, "股票代號", 236, 4, 70);
            tbSTPQty = Tb(p, "股數", 310, 4, 70);
            cbSTPAkind = Cb(p, "查詢類別", 420, 4, 150);
            cbSTPAkind.Items.AddRange(new object[] { "127:存券領回代轉", "235:實物履約轉撥", "425:借入餘額匯撥", "A63:控管證券存券匯撥" });
            cbSTPAkind.SelectedIndexChanged += cbSTPAkind_SelectedIndexChanged;
            cbQdtype = Add(p, new ComboBox(), "子類別", 574, 4, 160);
            tbQdateS = Tb(p, "起日", 738, 4);
            tbQdateE = Tb(p, "迄日", 822, 4);
            tbQsymbol = Tb(p, "股票代號", 906, 4, 70);
            btnSTPQ = Btn(p, "STP查詢", 980, 4, btnSTPQ_Click);
            cb127type = Cb(p, "127 類別", 4, 46, 200, "0:轉(交)換", "1:買回／贖回／賣回", "2:附認股權請求認股", "3:實體股票註銷",
                "4:無實體股票註銷", "5:員工認股權請求履約", "6:存託憑證兌回", "7:轉(交)換債、附認股權公司債、認股權憑證註銷");
            cb127private = Chk(p, "私人", 208, 46);
            tb127phone = Tb(p, "電話", 300, 46, 100);
            tb127idseq = Tb(p, "身分序號", 404, 46);
            btn127 = Btn(p, "127 申請", 490, 46, btn127_Click);
            cb235type = Cb(p, "235 類別", 4, 88, 120, "0:買賣斷", "1:附條件賣出", "2:附條件賣還");
            tb235buyacct = Tb(p, "買方帳號", 128, 88);
            tb235ordno = Tb(p, "委託書號", 212, 88);
            tbdealdate = Tb(p, "成交日", 296, 88);
            tb235orddate = Tb(p, "委託日", 380, 88);
            btn235 = Btn(p, "235 申請", 490, 88, btn235_Click);
            tb425buyacct = Tb(p, "425 買方帳號", 4, 130);
            btn425 = Btn(p, "425 申請", 90, 130, btn425_Click);
            tbA63buyacct = Tb(p, "A63 買方帳號", 200, 130);
            btnA63 = Btn(p, "A63 申請", 286, 130, btnA63_Click);

            tcResult = new TabControl { Dock = DockStyle.Fill };
            dgv4010 = Grid(); dgv4011 = Grid(); dgv4031 = Grid(); dgv4033 = Grid(); dgv7010 = Grid(); dgv7012 = Grid();
            dgvWSDetail1 = Grid(); dgvWSDetail2 = Grid(DockStyle.Bottom); dgvSTP = Grid();
            Page(tcResult, "4010 委託回報", dgv4010);
            Page(tcResult, "4011 成交回報", dgv4011);
            Page(tcResult, "4031 圈存", dgv4031);
            tpCreditInfo = Page(tcResult, "4033 信用資訊", dgv4033);
            Page(tcResult, "7010 匯撥申請", dgv7010);
            Page(tcResult, "7012 匯撥庫存", dgv7012, lb7012 = Bar(DockStyle.Top));
            Page(tcResult, "查詢結果", dgvWSDetail1, lbResult = Bar(DockStyle.Top), lbResult1 = Bar(DockStyle.Bottom), dgvWSDetail2);
            Page(tcResult, "STP 查詢", dgvSTP, lbSTPRes = Bar(DockStyle.Top));

            Info = Grid(DockStyle.Bottom);
            Info.Height = 160;
            Info.Columns.Add("Time", "時間");
            Info.Columns.Add("Message", "訊息");
            Info.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            Controls.AddRange(new Control[] { tcResult, tcInput, top, Info });
            ResumeLayout(false);
        }
    }
}
