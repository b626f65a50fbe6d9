// Stand-in for the point-of-sale host's plug-in contract (IKsPayBasic), which the host program
// hands to its payment channels and which can't be had here: only what SxPay uses.
using Newtonsoft.Json.Linq;

namespace IKsPayBasic
{
    public interface IKsPayChannel
    {
        string Name { get; }
        QueryResult query(string mch_no, string out_sheet_no, string out_transaction_id, string sheet_no);
        RefundResult refund(string mch_no, string refund_sheet_no, string out_sheet_no, string out_transaction_id, string sheet_no, string amount, string refund_amount);
        string JsPay(string pay_type, string mch_no, string open_id, string out_sheet_no, string amount, string ip, string device_info, string subject, string goods);
        PayResult submit(string mch_no, string auth_code, string out_sheet_no, string amount, string ip, string device_info, string subject, string goods);
        QueryRefundResult queryRefund(string mch_no, string out_refund_sheet_no, string refund_no);
        CloseResult close(string mch_no, string out_sheet_no, string out_transaction_id, string sheet_no);
        bool ApplyAuthChannel(string channel_name);
        void wSettings();
    }

    public enum PayState { PAY_TO_PAY, PAY_SUCCESS, PAY_FAILED, CANCEL, REFUNDING, REFUND, REFUND_FAILED }

    public class PayResult
    {
        public string return_code, return_msg, result_code, error_code, error_msg;
        public string sheet_no, out_sheet_no, out_transaction_id, merchant_id, pay_time, buyer_id, open_id;
        public int total;
        public PayState state;
    }

    public class QueryResult
    {
        public string return_code, result_code, error_code, error_msg;
        public string sheet_no, out_sheet_no, out_transaction_id, merchant_id, pay_time, buyer_id, open_id;
        public int total;
        public PayState state;
    }

    public class RefundResult
    {
        public string return_code, return_msg, result_code, result_msg, error_msg;
        public string merchant_id, out_refund_sheet_no, out_transaction_id, refund_sheet_no, refund_time, open_id;
        public int total, balance;
        public PayState state;
    }

    public class QueryRefundResult
    {
        public string return_code, return_msg, result_code, result_msg, error_msg;
        public string merchant_id, out_refund_sheet_no, out_transaction_id, out_sheet_no, refund_sheet_no, sheet_no, refund_time;
        public int total, balance, order_total, refund_total;
        public PayState state;
    }

    public class CloseResult
    {
        public string return_code, return_msg, result_code, result_msg;
        public PayState state;
    }

    public static class CommonHandler
    {
        /// <summary>
        /// The member's text, or null where the object or the member is missing.
        /// </summary>
        public static string JsonString(JObject obj, string name)
        {
            return obj?[name]?.ToString();
        }
    }
}
