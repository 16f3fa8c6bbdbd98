// Stand-in for the broker's trading component (the form's gateway): its codes and flags.
// An enum value that crosses the wire as a one-letter code is that letter.
namespace Intelligence
{
    public enum DT
    {
        P001503, PT04002, PT04010, PT04011, PT04302, PT04304, PT04306, PT04308, PT04310, PT04312, PT04314,
        PT05002, PT05003, PT06002, P004031, P004033, P007008, P007010, P007012, P007014, P007015, P007016,
        P007017, P007018, P007019, P007020, P007021, P007022
    }

    public enum STMessageCode
    {
        Success = 0, IdNotFound = 1, PasswordError = 2, StockNotFound = 3, QtyError = 4, InventoryShortage = 5,
        OrderNotFound = 6, DataNotFound = 7
    }

    public enum COM_STATUS
    {
        Login_Success, Partial_Login_Accounts_Error, Login_Fail, Login_Status_Unknown, Connection_Succeeded,
        Connection_Failure, Connection_Closed, Login_Conn2Push_Success, Login_Conn2Push_Fail, Login_Conn2Push_Closed,
        Register_Success, Register_Fail, Inventory_Error
    }

    public enum RECOVER_STATUS { Start, End }
    public enum Security_OrdType { SOD_Order = 'O', SOD_CancleOrder = 'C', SOD_UpdatePrice = 'P', SOD_Quantity = 'Q' }
    public enum Security_Lot { SLT_Normal = '0', SLT_OddLot = '1', SLT_FixedPriced = '2', SLT_Odd = '3', SLT_BlockTradeDeal = '4' }

    public enum Security_Class
    {
        SCS_Normal = '0', SCS_DayTrade = '3', SCS_Stock = '4', SCS_DayTradeAndSell = '5', SCS_DayTradeAndStock = '6',
        SCS_WarrantSales = '7', SCS_SalesPayPrepay = '8', SCS_SalesPrepay = '9'
    }

    public enum Security_PriceFlag { SDAY_ORDERS = '0', SAT_Market = '1', SAT_Fixed = '2', SAT_Flat = '3', SAT_PriceLimit = '4' }
    public enum SIDE_FLAG { SFG_Buy = 'B', SFG_Sell = 'S' }
    public enum TIME_IN_FORCE { SRD_ROD = 'R', SRD_FOK = 'F', SRD_IOC = 'I' }
    public enum Apply_Type { Apply_Modify = '1', Apply_Cancel = 'D' }
    public enum CreditQType { Type_Brok, Type_Stock }
    public enum Security_TransReason { TRANSREASON_COMMON = 1, TRANSREASON_REGISTER = 2, TRANSREASON_INHERITED = 3, TRANSREASON_OTHER = 9 }
}
