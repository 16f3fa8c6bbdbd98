// Stand-in for the broker's trading component (the form's gateway): the packages that cross the
// wire between it and the stand-in server. Row types bound to a grid have one property a column.
using System;
using System.Collections.Generic;
using Intelligence;

namespace Package
{
    [Serializable]
    public class PackageBase
    {
        public DT DT;
        public PackageBase() { DT = (DT)Enum.Parse(typeof(DT), GetType().Name); }
    }

    [Serializable] public class P001503 : PackageBase { public int Code; }

    [Serializable]
    public class PT04002 : PackageBase
    {
        public long RequestId; public string OrderNo; public int ErrorCode;
        public string ToLog() { return string.Format("{0} RequestId:{1} OrderNo:{2} ErrorCode:{3} ", DT, RequestId, OrderNo, ErrorCode); }
    }
    [Serializable] public class PT06002 : PT04002 { }

    [Serializable]
    public class TextNotice : PackageBase
    {
        public string Text;
        public string ToLog() { return DT + " " + Text; }
    }
    [Serializable] public class PT05002 : TextNotice { }
    [Serializable] public class PT05003 : TextNotice { }

    [Serializable]
    public class OrderReport : PackageBase
    {
        public char OrderFunc, Channel, Market, Side, OrdLot, OrdClass, PriceFlagN, TimeInForceN;
        public string BrokerId, Account, SubAccount, OmniAccount, AgentId, OrderNo, TradeDate, ReportTime, CNT, StockID, Price;
        public string ReportTimeN, CNTN, ChannelN, PriceN;
    }
    [Serializable]
    public class PT04010 : OrderReport
    {
        public string ClientOrderTime, BeforeQty, AfterQty, ErrCode, ErrMsg, ClientOrderTimeN, Qty, BeforeQtyN, AfterQtyN;
    }
    [Serializable] public class PT04011 : OrderReport { public string DealQty, MarketNo, DealQtyN, AvgPriceN, SumQtyN, MarketNoN; }

    [Serializable] public class WsReply : PackageBase { public int Code; public string CodeDesc, BrokerID, Account; }
    [Serializable]
    public class PT04302 : WsReply
    {
        public int Rows1, Rows2; public List<PT04302_2> Detail1; public List<PT04302_3> Detail2;
    }
    [Serializable] public class PT04304 : WsReply { public int Rows; public List<PT04304_2> Detail; }
    [Serializable] public class PT04306 : WsReply { public int Rows; public List<PT04306_2> Detail; }
    [Serializable] public class Paged<T> : WsReply { public int NowCount, TotalCount, RowCount; public List<T> Detail; }
    [Serializable] public class PT04308 : Paged<PT04308_2> { }
    [Serializable] public class PT04310 : Paged<PT04310_2> { }
    [Serializable] public class PT04312 : Paged<PT04312_2> { }
    [Serializable] public class PT04314 : Paged<PT04314_2> { }
    [Serializable] public class P007019 : Paged<P007019_2> { }
    [Serializable] public class P007020 : Paged<P007019_2> { }
    [Serializable] public class P007021 : Paged<P007019_2> { }
    [Serializable] public class P007022 : Paged<P007019_2> { }

    [Serializable]
    public class PT04302_2
    {
        public string StockID { get; set; } public string Side { get; set; } public long Qty { get; set; } public decimal Amount { get; set; }
    }
    [Serializable]
    public class PT04302_3
    {
        public string Account { get; set; } public string Currency { get; set; }
        public decimal BuyAmount { get; set; } public decimal SellAmount { get; set; } public decimal NetAmount { get; set; }
    }
    [Serializable]
    public class PT04304_2
    {
        public string TradeDate { get; set; } public string OrderNo { get; set; } public string StockID { get; set; } public string Side { get; set; }
        public long Qty { get; set; } public decimal Price { get; set; } public decimal Amount { get; set; }
    }
    [Serializable]
    public class PT04306_2
    {
        public string TradeDate { get; set; } public decimal BuyAmount { get; set; } public decimal SellAmount { get; set; } public decimal NetAmount { get; set; }
    }
    [Serializable]
    public class PT04308_2
    {
        public string StockID { get; set; } public string StockName { get; set; } public string Class { get; set; } public long Qty { get; set; }
        public decimal AvgCost { get; set; } public decimal RefPrice { get; set; } public decimal MarketValue { get; set; } public decimal UnrealizedPL { get; set; }
    }
    [Serializable] public class PT04310_2 { public string StockID { get; set; } public string StockName { get; set; } public long Qty { get; set; } }
    [Serializable]
    public class PT04312_2
    {
        public string TradeDate { get; set; } public string StockID { get; set; } public string Side { get; set; } public long Qty { get; set; } public decimal Amount { get; set; }
    }
    [Serializable]
    public class PT04314_2
    {
        public string TradeDate { get; set; } public string StockID { get; set; } public long Qty { get; set; }
        public decimal SellAmount { get; set; } public decimal Cost { get; set; } public decimal ProfitLoss { get; set; }
    }
    [Serializable]
    public class P007019_2
    {
        public string ApplyDate { get; set; } public string ApplyTime { get; set; } public string MsgId { get; set; } public string Kind { get; set; }
        public string SubType { get; set; } public string StockNo { get; set; } public long Qty { get; set; } public string Seller { get; set; }
        public string OtherAccount { get; set; } public string Status { get; set; }
    }

    [Serializable]
    public class P004031 : PackageBase
    {
        public long RequestId; public char TCode;
        public string Webid, BrokerId, Account, StockNO, ApplyQTY, ReplyQTY, ApplyDate, ApplyTime, ReplyTime, Seqno, ErrCode, ErrMsg;
    }
    [Serializable]
    public class P004033 : PackageBase
    {
        public string ErrCode, ErrMsg, StockNO, StockName, Source, DealStatus, MarginStatus, ShortStatus, Market, StockType, TransType;
        public string MarginDateB, MarginDateE, ShortDateB, ShortDateE, StopMark, MarignQty, ShortQty, HPercent, LPercent, DepositRate;
        public string MarkM, MarkT, ShortLastDate, MarginRate, ShortRate, BrokerWarn, DTCode, MarketControl, PGCL, TradeUnit, TradeUT2;
        public string Currency, CurrName;
    }

    [Serializable] public class P007008 : PackageBase { public int Code; public string Message; }
    [Serializable] public class P007010 : PackageBase { public int CNT; public List<P007010_2> Detail; }
    [Serializable]
    public class P007010_2
    {
        public string ApplyDate, ApplyTime, StockNo, StockName, ApplyNo, ToBrokerID, ToAccount, ReasonCode, ReasonContent;
        public string SignCode, SignStatus, MessageCode, Message, RtnDate, RtnTime, Supervisor, Sales;
        public long Qty;
    }
    [Serializable]
    public class P007012 : PackageBase
    {
        public string BrokerID, Account, SubAccount, PayableTdayFlag; public int CNT; public List<P007012_2> Detail;
    }
    [Serializable]
    public class P007012_2 { public string StockNo, StockName; public long AvailableQty, BuyQtyT1, BuyQtyT2, TransitQty; }

    [Serializable] public class CodeNotice : PackageBase { public int Code; }
    [Serializable] public class P007014 : CodeNotice { }
    [Serializable] public class P007015 : CodeNotice { }
    [Serializable] public class P007016 : CodeNotice { }
    [Serializable] public class P007017 : PackageBase { public string ApplyKind, MSGID, CodeMsg; public int Code; }
    [Serializable] public class P007018 : PackageBase { public string Info; }
}
