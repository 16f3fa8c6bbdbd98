// Stand-in for the broker's trading server: orders and their reports, the 4302-4314 queries,
// earmarks, credit data, depository transfers and STP applications, all computed from what the
// server was sent and what it recorded since its start.
using System;
using System.Collections.Generic;
using System.Linq;
using Intelligence;
using Package;
using Smart;

namespace GatewayServer
{
    public partial class Server
    {
        class Order { public string No, Key, Brk, Acct, Sub, Agent, Stock, Cnt, Time; public char Side, Lot, Class, Flag, Tif; public decimal Price; public long Qty, Open; }
        class Deal { public string No, OrderNo, Key, Stock, Date; public char Side, Class; public long Shares; public decimal Price, Cost; public decimal Amount { get { return Shares * Price; } } }
        class Position { public string Key, Stock; public char Class; public long Shares; public decimal Cost; }

        readonly List<Order> orders = new List<Order>();
        readonly List<Deal> deals = new List<Deal>();
        readonly List<Position> positions = new List<Position>();
        readonly List<KeyValuePair<string, PackageBase>> reports = new List<KeyValuePair<string, PackageBase>>();
        readonly Dictionary<string, P004031> earmarks = new Dictionary<string, P004031>();
        readonly List<KeyValuePair<string, P007010_2>> transfers = new List<KeyValuePair<string, P007010_2>>();
        readonly List<KeyValuePair<string, P007019_2>> stpApplies = new List<KeyValuePair<string, P007019_2>>();
        int sequence;

        string Next(string prefix) { return prefix + (++sequence).ToString("D5"); }
        static string Today { get { return DateTime.Now.ToString("yyyyMMdd"); } }
        static string Now { get { return DateTime.Now.ToString("HHmmss"); } }
        static string Text(STMessageCode code) { return TaiFexCom.MessageOf((int)code); }

        Position Pos(string key, string stock, char cls)
        {
            Position p = positions.FirstOrDefault(x => x.Key == key && x.Stock == stock && x.Class == cls);
            if (p == null) positions.Add(p = new Position { Key = key, Stock = stock, Class = cls });
            return p;
        }

        long Pending(string key, string stock)
        {
            return transfers.Where(t => t.Key == key && t.Value.StockNo == stock && t.Value.SignStatus == "待簽核").Sum(t => t.Value.Qty);
        }

        void Trade(Session s, object[] a)
        {
            string name = (string)a[0];
            switch (name)
            {
                case "SecurityOrder": SecurityOrder(s, a); return;
                case "SetEarMark": SetEarMark(s, a); return;
                case "RetrieveTSECreditInfo": Credit(s, (CreditQType)a[2], ((string)a[3]).Trim()); return;
                case "TransferApply": TransferApply(s, a); return;
                case "TransferQry": TransferQry(s, a); return;
                case "TransferQryInv": TransferQryInv(s, a); return;
                case "QuerySTPApply": QuerySTPApply(s, a); return;
                case "127": case "235": case "425": case "A63": StpApply(s, a); return;
            }
            Query(s, name, ((string)a[1]).Trim(), (string)a[2], (string)a[3], ((string)a[4]).Trim(), a);
        }

        void SecurityOrder(Session s, object[] a)
        {
            long reqId = (long)a[1];
            char func = (char)(Security_OrdType)a[2], lot = (char)(Security_Lot)a[3];
            string key = a[5] + "-" + a[6];
            Order o = func == 'O'
                ? new Order { Key = key, Brk = (string)a[5], Acct = (string)a[6], Stock = ((string)a[7]).Trim(), Side = (char)(SIDE_FLAG)a[8],
                    Qty = (ushort)a[9], Price = (decimal)a[10], Flag = (char)(Security_PriceFlag)a[11], Sub = (string)a[12],
                    Agent = (string)a[13], Tif = (char)(TIME_IN_FORCE)a[15], Lot = lot, Class = (char)(Security_Class)a[4],
                    Cnt = reqId.ToString(), Time = Now }
                : orders.FirstOrDefault(x => x.No == ((string)a[14]).Trim() && x.Key == key && x.Open > 0);
            STMessageCode code = o == null ? STMessageCode.OrderNotFound
                : !stocks.ContainsKey(o.Stock) ? STMessageCode.StockNotFound
                : func == 'O' && o.Qty == 0 ? STMessageCode.QtyError
                : func == 'O' && o.Side == 'S' && o.Class == '0' && Shares(o, o.Qty) > Pos(key, o.Stock, '0').Shares ? STMessageCode.InventoryShortage
                : STMessageCode.Success;
            if (code != STMessageCode.Success)
            {
                Send(s, new PT04002 { RequestId = reqId, OrderNo = (string)a[14], ErrorCode = (int)code });
                if (code == STMessageCode.InventoryShortage)
                    Send(s, new object[] { COM_STATUS.Inventory_Error, BitConverter.GetBytes(reqId).Concat(new[] { (byte)o.Side }).ToArray() });
                return;
            }
            long before = o.Open;
            if (func == 'O') { o.No = Next("A"); o.Open = o.Qty; orders.Add(o); }
            else if (func == 'C') o.Open = 0;
            else if (func == 'Q') o.Open = Math.Max(0, o.Open - (ushort)a[9]);
            else o.Price = (decimal)a[10];
            Send(s, new PT04002 { RequestId = reqId, OrderNo = o.No });
            Report(o, Report4010(o, func, before, o.Open));
            if (func == 'O' || func == 'P') Match(o);
        }

        static long Shares(Order o, long qty) { return o.Lot == '1' || o.Lot == '3' ? qty : qty * 1000; }

        /// <summary>A market order, a buy at or above the reference price or a sell at or below it fills whole; else IOC and FOK are cancelled.</summary>
        void Match(Order o)
        {
            decimal refPrice = stocks[o.Stock].RefPrice, price = o.Flag == '1' ? refPrice : o.Price;
            if (o.Flag == '1' || (o.Side == 'B' ? price >= refPrice : price <= refPrice))
            {
                long shares = Shares(o, o.Open);
                Position p = Pos(o.Key, o.Stock, o.Class);
                decimal avg = p.Shares > 0 ? p.Cost / p.Shares : price;
                Deal d = new Deal { No = Next("M"), OrderNo = o.No, Key = o.Key, Stock = o.Stock, Date = Today, Side = o.Side, Class = o.Class, Shares = shares, Price = price };
                if (o.Side == 'B') { p.Shares += shares; p.Cost += d.Amount; }
                else { p.Shares -= shares; p.Cost -= d.Cost = avg * shares; }
                deals.Add(d);
                PT04011 r = Fill(new PT04011(), o, 'O');
                r.Price = r.PriceN = r.AvgPriceN = price.ToString();
                r.DealQty = r.DealQtyN = r.SumQtyN = o.Open.ToString();
                r.MarketNo = r.MarketNoN = d.No;
                o.Open = 0;
                Report(o, r);
            }
            else if (o.Tif != 'R')
            {
                long before = o.Open;
                o.Open = 0;
                Report(o, Report4010(o, 'C', before, 0));
            }
        }

        static T Fill<T>(T r, Order o, char func) where T : OrderReport
        {
            r.OrderFunc = func; r.BrokerId = o.Brk; r.Account = o.Acct; r.SubAccount = o.Sub; r.OmniAccount = ""; r.AgentId = o.Agent;
            r.OrderNo = o.No; r.TradeDate = Today; r.ReportTime = r.ReportTimeN = Now; r.CNT = r.CNTN = o.Cnt; r.Channel = 'A';
            r.ChannelN = "A"; r.Market = 'T'; r.StockID = o.Stock; r.Side = o.Side; r.OrdLot = o.Lot; r.OrdClass = o.Class;
            r.PriceFlagN = o.Flag; r.TimeInForceN = o.Tif; r.Price = r.PriceN = o.Price.ToString();
            return r;
        }

        static PT04010 Report4010(Order o, char func, long before, long after)
        {
            PT04010 r = Fill(new PT04010(), o, func);
            r.ClientOrderTime = r.ClientOrderTimeN = o.Time; r.Qty = o.Qty.ToString();
            r.BeforeQty = r.BeforeQtyN = before.ToString(); r.AfterQty = r.AfterQtyN = after.ToString();
            r.ErrCode = "0"; r.ErrMsg = Text(STMessageCode.Success);
            return r;
        }

        /// <summary>Keeps the report for recovery and sends it to the subscribed connections of users holding the account.</summary>
        void Report(Order o, PackageBase p)
        {
            reports.Add(new KeyValuePair<string, PackageBase>(o.Key, p));
            foreach (Session s in sessions.Where(x => x.Subscribed && x.User.Accounts.Contains(o.Key)).ToList()) Send(s.Push ?? s, p);
        }

        static bool InRange(string date, string begin, string end, int period)
        {
            begin = begin.Trim(); end = end.Trim();
            if (begin == "" && end != "" && period > 0) begin = DateTime.ParseExact(end, "yyyyMMdd", null).AddDays(-period).ToString("yyyyMMdd");
            return (begin == "" || string.CompareOrdinal(date, begin) >= 0) && (end == "" || string.CompareOrdinal(date, end) <= 0);
        }

        static decimal Sum(IEnumerable<Deal> ds, char side) { return ds.Where(d => d.Side == side).Sum(d => d.Amount); }

        static W Ws<W>(W w, string brk, string acct) where W : WsReply
        {
            w.CodeDesc = Text(STMessageCode.Success); w.BrokerID = brk; w.Account = acct;
            return w;
        }

        /// <summary>At most two rows a package, NowCount 1 to TotalCount; an empty answer is one package with no rows.</summary>
        void SendPaged<P, T>(Session s, string brk, string acct, List<T> rows) where P : Paged<T>, new()
        {
            int total = Math.Max(1, (rows.Count + 1) / 2);
            for (int i = 1; i <= total; i++)
                Send(s, Ws(new P { NowCount = i, TotalCount = total, RowCount = rows.Count, Detail = rows.Skip(i * 2 - 2).Take(2).ToList() }, brk, acct));
        }

        /// <summary>The 4302 to 4314 queries, answered from the account's deals and positions.</summary>
        void Query(Session s, string kind, string f, string brk, string acct, string stock, object[] a)
        {
            string key = brk + "-" + acct, dtype = a.Length > 5 ? ((string)a[5]).Trim() : "";
            List<Deal> ds = deals.Where(d => d.Key == key && (stock == "" || d.Stock == stock)
                && (a.Length < 9 || InRange(d.Date, (string)a[6], (string)a[7], (int)a[8]))).ToList();
            IEnumerable<Position> held = positions.Where(p => p.Key == key && p.Shares != 0 && (stock == "" || p.Stock == stock));
            switch (kind)
            {
                case "4302":
                    List<PT04302_2> rows1 = ds.GroupBy(d => f == "D" ? d.No : d.Stock + d.Side).Select(g => new PT04302_2 { StockID = g.First().Stock,
                        Side = g.First().Side.ToString(), Qty = g.Sum(d => d.Shares), Amount = g.Sum(d => d.Amount) }).ToList();
                    List<PT04302_3> rows2 = new List<PT04302_3> { new PT04302_3 { Account = key, Currency = "TWD", BuyAmount = Sum(ds, 'B'),
                        SellAmount = Sum(ds, 'S'), NetAmount = Sum(ds, 'S') - Sum(ds, 'B') } };
                    Send(s, Ws(new PT04302 { Rows1 = rows1.Count, Rows2 = rows2.Count, Detail1 = rows1, Detail2 = rows2 }, brk, acct));
                    break;
                case "4304":
                    List<PT04304_2> rows = ds.Select(d => new PT04304_2 { TradeDate = d.Date, OrderNo = d.OrderNo, StockID = d.Stock,
                        Side = d.Side.ToString(), Qty = d.Shares, Price = d.Price, Amount = d.Amount }).ToList();
                    Send(s, Ws(new PT04304 { Rows = rows.Count, Detail = rows }, brk, acct));
                    break;
                case "4306":
                    List<PT04306_2> days = ds.GroupBy(d => d.Date).Select(g => new PT04306_2 { TradeDate = g.Key, BuyAmount = Sum(g, 'B'),
                        SellAmount = Sum(g, 'S'), NetAmount = Sum(g, 'S') - Sum(g, 'B') }).ToList();
                    Send(s, Ws(new PT04306 { Rows = days.Count, Detail = days }, brk, acct));
                    break;
                case "4308":
                    IEnumerable<Position> ps = dtype == "S"
                        ? ds.Where(d => d.Side == 'S' && d.Date == Today).GroupBy(d => d.Stock + d.Class).Select(g => new Position { Stock = g.First().Stock,
                            Class = g.First().Class, Shares = g.Sum(d => d.Shares), Cost = g.Sum(d => d.Cost) })
                        : held.Where(p => dtype == "A" || (dtype.Length == 2 && dtype[1] == p.Class));
                    SendPaged<PT04308, PT04308_2>(s, brk, acct, ps.Select(p => new PT04308_2 { StockID = p.Stock, StockName = stocks[p.Stock].Name,
                        Class = p.Class.ToString(), Qty = p.Shares, AvgCost = Math.Round(p.Cost / p.Shares, 2), RefPrice = stocks[p.Stock].RefPrice,
                        MarketValue = p.Shares * stocks[p.Stock].RefPrice, UnrealizedPL = p.Shares * stocks[p.Stock].RefPrice - p.Cost }).ToList());
                    break;
                case "4310":
                    SendPaged<PT04310, PT04310_2>(s, brk, acct, held.Where(p => p.Class == '0').Select(p => new PT04310_2 { StockID = p.Stock,
                        StockName = stocks[p.Stock].Name, Qty = f == "A" ? p.Shares / 1000 : p.Shares }).ToList());
                    break;
                case "4312":
                    SendPaged<PT04312, PT04312_2>(s, brk, acct, ds.Where(d => dtype != "N").GroupBy(d => f == "M" ? d.Date : d.No)
                        .Select(g => new PT04312_2 { TradeDate = g.First().Date, StockID = f == "M" ? "" : g.First().Stock,
                            Side = f == "M" ? "" : g.First().Side.ToString(), Qty = g.Sum(d => d.Shares), Amount = g.Sum(d => d.Amount) }).ToList());
                    break;
                case "4314":
                    SendPaged<PT04314, PT04314_2>(s, brk, acct, ds.Where(d => d.Side == 'S').GroupBy(d => f == "M" ? d.Date : d.No)
                        .Select(g => new PT04314_2 { TradeDate = g.First().Date, StockID = f == "M" ? "" : g.First().Stock, Qty = g.Sum(d => d.Shares),
                            SellAmount = g.Sum(d => d.Amount), Cost = g.Sum(d => d.Cost), ProfitLoss = g.Sum(d => d.Amount - d.Cost) }).ToList());
                    break;
            }
        }

        /// <summary>An apply earmarks the lots the position covers; a cancel releases the earmark of that sequence number.</summary>
        void SetEarMark(Session s, object[] a)
        {
            string brk = (string)a[3], acct = (string)a[4], stock = ((string)a[5]).Trim(), seq = ((string)a[7]).Trim();
            P004031 e, r = new P004031 { RequestId = (long)a[1], Webid = s.User.Id, TCode = (char)(Apply_Type)a[2], BrokerId = brk, Account = acct,
                StockNO = stock, ApplyQTY = ((long)(decimal)a[6]).ToString(), ReplyQTY = "0", ApplyDate = Today, ApplyTime = Now, ReplyTime = Now,
                Seqno = seq, ErrCode = "0", ErrMsg = Text(STMessageCode.Success) };
            if (r.TCode != 'D')
            {
                long lots = Pos(brk + "-" + acct, stock, '0').Shares / 1000
                    - earmarks.Values.Where(x => x.BrokerId == brk && x.Account == acct && x.StockNO == stock).Sum(x => long.Parse(x.ReplyQTY));
                r.ReplyQTY = Math.Max(0, Math.Min(long.Parse(r.ApplyQTY), lots)).ToString();
                earmarks[r.Seqno = Next("E")] = r;
            }
            else if (earmarks.TryGetValue(seq, out e) && e.BrokerId == brk && e.Account == acct)
            {
                r.StockNO = e.StockNO; r.ReplyQTY = e.ReplyQTY;
                earmarks.Remove(seq);
            }
            else { r.ErrCode = ((int)STMessageCode.DataNotFound).ToString(); r.ErrMsg = Text(STMessageCode.DataNotFound); }
            Send(s, r);
        }

        void Credit(Session s, CreditQType type, string code)
        {
            List<Stock> found = stocks.Values.Where(x => (type == CreditQType.Type_Stock ? x.No : x.Category) == code).ToList();
            foreach (Stock x in found)
                Send(s, new P004033 { ErrCode = "0", ErrMsg = Text(STMessageCode.Success), StockNO = x.No, StockName = x.Name, Market = x.Market,
                    StockType = x.Category, MarginRate = x.MarginRate, ShortRate = x.ShortRate });
            if (found.Count == 0)
                Send(s, new P004033 { ErrCode = ((int)STMessageCode.DataNotFound).ToString(), ErrMsg = Text(STMessageCode.DataNotFound) });
        }

        void TransferApply(Session s, object[] a)
        {
            string key = a[1] + "-" + a[2], stock = ((string)a[4]).Trim();
            int qty = (int)a[5];
            STMessageCode code = !stocks.ContainsKey(stock) ? STMessageCode.StockNotFound : qty <= 0 ? STMessageCode.QtyError
                : qty > Pos(key, stock, '0').Shares - Pending(key, stock) ? STMessageCode.InventoryShortage : STMessageCode.Success;
            if (code != STMessageCode.Success) { Send(s, new P007008 { Code = (int)code, Message = Text(code) }); return; }
            P007010_2 t = new P007010_2 { ApplyDate = Today, ApplyTime = Now, StockNo = stock, StockName = stocks[stock].Name, Qty = qty,
                ApplyNo = Next("T"), ToBrokerID = (string)a[6], ToAccount = (string)a[7], ReasonCode = ((int)(Security_TransReason)a[8]).ToString(),
                ReasonContent = (string)a[9], SignStatus = "待簽核", MessageCode = "0", Message = Text(STMessageCode.Success), Sales = (string)a[10] };
            transfers.Add(new KeyValuePair<string, P007010_2>(key, t));
            Send(s, new P007008 { Message = "申請成功 申請序號:" + t.ApplyNo });
        }

        void TransferQry(Session s, object[] a)
        {
            List<P007010_2> rows = transfers.Where(t => t.Key == a[1] + "-" + a[2] && InRange(t.Value.ApplyDate, (string)a[4], (string)a[5], 0))
                .Select(t => t.Value).ToList();
            Send(s, new P007010 { CNT = rows.Count, Detail = rows });
        }

        long Bought(string key, string stock, int daysAgo)
        {
            string date = DateTime.Now.AddDays(-daysAgo).ToString("yyyyMMdd");
            return deals.Where(d => d.Key == key && d.Stock == stock && d.Side == 'B' && d.Date == date).Sum(d => d.Shares);
        }

        void TransferQryInv(Session s, object[] a)
        {
            string key = a[1] + "-" + a[2], stock = ((string)a[4]).Trim();
            List<P007012_2> rows = positions.Where(p => p.Key == key && p.Class == '0' && p.Shares != 0 && (stock == "" || p.Stock == stock))
                .Select(p => new P007012_2 { StockNo = p.Stock, StockName = stocks[p.Stock].Name, AvailableQty = p.Shares - Pending(key, p.Stock),
                    BuyQtyT1 = Bought(key, p.Stock, 1), BuyQtyT2 = Bought(key, p.Stock, 2), TransitQty = Pending(key, p.Stock) }).ToList();
            List<Deal> today = deals.Where(d => d.Key == key && d.Date == Today).ToList();
            Send(s, new P007012 { BrokerID = (string)a[1], Account = (string)a[2], SubAccount = (string)a[3], CNT = rows.Count, Detail = rows,
                PayableTdayFlag = Sum(today, 'B') > Sum(today, 'S') ? "Y" : "N" });
        }

        /// <summary>The four STP kinds: kind, sub-type, broker, account, seller, other account, ..., stock, quantity.</summary>
        void StpApply(Session s, object[] a)
        {
            string kind = (string)a[0], stock = ((string)a[a.Length - 2]).Trim();
            int qty = (int)a[a.Length - 1];
            STMessageCode code = !stocks.ContainsKey(stock) ? STMessageCode.StockNotFound : qty <= 0 ? STMessageCode.QtyError : STMessageCode.Success;
            P007017 r = new P007017 { ApplyKind = kind, Code = (int)code, CodeMsg = Text(code) };
            if (code == STMessageCode.Success)
                stpApplies.Add(new KeyValuePair<string, P007019_2>(a[2] + "-" + a[3], new P007019_2 { ApplyDate = Today, ApplyTime = Now,
                    MsgId = r.MSGID = Next("S"), Kind = kind, SubType = ((string)a[1]).Trim(), StockNo = stock, Qty = qty, Seller = (string)a[4],
                    OtherAccount = (string)a[5], Status = "已申請" }));
            Send(s, r);
        }

        void QuerySTPApply(Session s, object[] a)
        {
            string kind = (string)a[1], dtype = ((string)a[2]).Trim(), brk = (string)a[3], acct = (string)a[4], symbol = ((string)a[7]).Trim();
            List<P007019_2> rows = stpApplies.Where(x => x.Key == brk + "-" + acct && x.Value.Kind == kind && (dtype == "" || x.Value.SubType == dtype)
                && InRange(x.Value.ApplyDate, (string)a[5], (string)a[6], 0) && (symbol == "" || x.Value.StockNo == symbol)).Select(x => x.Value).ToList();
            switch (kind)
            {
                case "127": SendPaged<P007019, P007019_2>(s, brk, acct, rows); break;
                case "235": SendPaged<P007020, P007019_2>(s, brk, acct, rows); break;
                case "425": SendPaged<P007021, P007019_2>(s, brk, acct, rows); break;
                case "A63": SendPaged<P007022, P007019_2>(s, brk, acct, rows); break;
            }
        }
    }
}
