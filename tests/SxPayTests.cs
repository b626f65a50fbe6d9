/*
 * Drives SxPay only through IKsPayChannel, as the host would, and calls
 * SignatureUtility.VerifySign directly, against a gateway whose orders and refunds outlive each
 * test. Every test takes fresh order and refund numbers from NewNo, because the gateway refuses an
 * order or refund number a merchant has already used. Most tests pay first through Pay and then
 * act on that order by its number or transaction id, so calls within a test must run in order,
 * while tests need no order among themselves.
 */
using System;
using IKsPayBasic;
using Newtonsoft.Json.Linq;
using suixingPay;
using Xunit;

// Runs against the stand-in server that tests/run.sh starts and points SXPAY_URL at.
public class SxPayTests
{
    const string Mno = "M1";
    readonly IKsPayChannel channel = new SxPay();

    static string NewNo() => Guid.NewGuid().ToString("N");

    /// <summary>
    /// The 16-digit code meets the gateway's 16 to 24 digit rule, so the order is paid, and "1234"
    /// is the amount that the tests later compare total against.
    /// </summary>
    PayResult Pay(string out_sheet_no) => channel.submit(Mno, "1234567890123456", out_sheet_no, "1234", "127.0.0.1", null, "商品", null);

    /// <summary>
    /// A JsPay order stays PAYING at the gateway and is never paid, which the close test relies on.
    /// </summary>
    string JsPay(string out_sheet_no) => channel.JsPay("WECHAT", Mno, "openid", out_sheet_no, "990", "127.0.0.1", null, "商品", null);

    [Fact]
    public void ApplyAuthChannel_is_true_only_for_a_listed_wallet()
    {
        // The first name is one SxPay accepts and the second one it refuses.
        Assert.True(channel.ApplyAuthChannel("微信"));
        Assert.False(channel.ApplyAuthChannel("现金"));
    }

    [Fact]
    public void submit_pays_with_total_and_sheet_no()
    {
        var paid = Pay(NewNo());
        Assert.Equal(PayState.PAY_SUCCESS, paid.state);
        Assert.Equal(1234, paid.total);
        Assert.False(string.IsNullOrEmpty(paid.sheet_no));
    }

    [Fact]
    public void query_finds_a_paid_order()
    {
        var no = NewNo();
        var paid = Pay(no);
        // Only out_sheet_no is given, so the gateway finds the order by its ordNo.
        var found = channel.query(Mno, no, null, null);
        Assert.Equal(PayState.PAY_SUCCESS, found.state);
        Assert.Equal(paid.sheet_no, found.sheet_no);
        Assert.Equal(1234, found.total);
    }

    [Fact]
    public void refund_by_order_number()
    {
        var no = NewNo();
        Pay(no);
        // This refunds 500 of the 1234 paid, found by order number, and total echoes the refunded
        // amount.
        var refund = channel.refund(Mno, NewNo(), no, null, null, "1234", "500");
        Assert.Equal(PayState.REFUND, refund.state);
        Assert.Equal(500, refund.total);
    }

    [Fact]
    public void refund_by_transaction_id_alone_finds_the_order_through_query()
    {
        var no = NewNo();
        var paid = Pay(no);
        var refundNo = NewNo();
        // The gateway's refund finds the paid order only by origOrderNo or origSxfUuid, never by
        // transaction id, so success here means SxPay sent one of those on its own.
        var refund = channel.refund(Mno, refundNo, null, paid.out_transaction_id, null, "1234", "300");
        Assert.Equal(PayState.REFUND, refund.state);
        Assert.Equal(refundNo, refund.refund_sheet_no);
    }

    [Fact]
    public void queryRefund_reports_the_refund()
    {
        var no = NewNo();
        var refundNo = NewNo();
        Pay(no);
        var refund = channel.refund(Mno, refundNo, no, null, null, "1234", "500");
        // Only the refund number is given; the query result's refund_sheet_no is checked against
        // the refund result's out_refund_sheet_no, so the same number comes back under different
        // field names.
        var found = channel.queryRefund(Mno, refundNo, null);
        Assert.Equal(PayState.REFUND, found.state);
        Assert.Equal(500, found.total);
        Assert.Equal(no, found.out_sheet_no);
        Assert.Equal(refund.out_refund_sheet_no, found.refund_sheet_no);
        Assert.Equal(refund.out_transaction_id, found.out_transaction_id);
    }

    [Fact]
    public void JsPay_order_is_paying_until_close_cancels_it()
    {
        var no = NewNo();
        Assert.Equal("0000", (string)JObject.Parse(JsPay(no))["respData"]["bizCode"]);
        // The gateway's PAYING state comes back as PAY_TO_PAY.
        Assert.Equal(PayState.PAY_TO_PAY, channel.query(Mno, no, null, null).state);
        // Close works only because the order is unpaid; the gateway refuses to close one whose
        // state is SUCCESS.
        var closed = channel.close(Mno, no, null, null);
        Assert.Equal("SUCCESS", closed.result_code);
        Assert.Equal(PayState.CANCEL, closed.state);
        Assert.Equal(PayState.CANCEL, channel.query(Mno, no, null, null).state);
    }

    [Fact]
    public void submit_throws_for_each_empty_required_argument()
    {
        // Besides the exception type, ParamName must name the argument, and null and "" both count
        // as empty.
        void Throws(string name, string mch_no, string auth_code, string out_sheet_no, string amount, string subject) =>
            Assert.Equal(name, Assert.Throws<ArgumentNullException>(() => channel.submit(mch_no, auth_code, out_sheet_no, amount, "127.0.0.1", null, subject, null)).ParamName);
        // Each call leaves exactly one required argument empty and fills all the others.
        Throws("mch_no", "", "1", "1", "1", "s");
        Throws("auth_code", "m", null, "1", "1", "s");
        Throws("out_sheet_no", "m", "1", "", "1", "s");
        Throws("amount", "m", "1", "1", null, "s");
        Throws("subject", "m", "1", "1", "1", "");
    }

    [Fact]
    public void submit_with_an_invalid_auth_code_fails()
    {
        // "12" fails the gateway's digit rule; the gateway still stores the order as FAIL and
        // answers bizCode 2001.
        Assert.Equal(PayState.PAY_FAILED, channel.submit(Mno, "12", NewNo(), "100", "127.0.0.1", null, "商品", null).state);
    }

    [Fact]
    public void refund_refuses_an_unknown_transaction_and_an_amount_past_the_paid_one()
    {
        // No order has this transaction id, and the failure comes back in return_msg, whereas the
        // refused amount below comes back in result_msg.
        Assert.Equal("单据不存在", channel.refund(Mno, NewNo(), null, "T" + NewNo(), null, "1", "1").return_msg);
        var no = NewNo();
        Pay(no);
        // Nothing refunded yet plus 1235 exceeds the 1234 paid, so the gateway's sum check refuses
        // it.
        var refund = channel.refund(Mno, NewNo(), no, null, null, "1234", "1235");
        Assert.Equal("FAIL", refund.result_code);
        Assert.Equal("退款金额超过可退金额", refund.result_msg);
    }

    [Fact]
    public void VerifySign_accepts_a_reply_as_sent_and_refuses_it_changed_or_unsigned()
    {
        var reply = JsPay(NewNo());
        Assert.True(SignatureUtility.VerifySign(reply));
        var changed = JObject.Parse(reply);
        // The gateway signs respData as compact JSON, so changing one member makes the signature
        // fail.
        changed["respData"]["ordNo"] = "X";
        Assert.False(SignatureUtility.VerifySign(changed.ToString()));
        var unsigned = JObject.Parse(reply);
        // Without a sign member the reply must be refused.
        unsigned.Remove("sign");
        Assert.False(SignatureUtility.VerifySign(unsigned.ToString()));
    }
}
