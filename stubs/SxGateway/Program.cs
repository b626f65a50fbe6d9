// Stand-in for the payment provider's open API, which can't be had here. It checks each request's
// SHA1withRSA signature with the merchant's public key, keeps orders and refunds in memory and
// answers with replies signed by its own private key, written from what SxPay sends and reads.
// Keys from stubs/keys.sh; start: dotnet run --project stubs/SxGateway -- --urls http://127.0.0.1:PORT
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var merchantKey = RSA.Create();
merchantKey.ImportSubjectPublicKeyInfo(Convert.FromBase64String(Environment.GetEnvironmentVariable("SXGATEWAY_MERCHANT_KEY")), out _);
var serverKey = RSA.Create();
serverKey.ImportPkcs8PrivateKey(Convert.FromBase64String(Environment.GetEnvironmentVariable("SXGATEWAY_PRIVATE_KEY")), out _);
var orders = new List<Order>();
var refunds = new List<Refund>();
var required = new Dictionary<string, string[]>
{
    ["order/reverseScan"] = new[] { "mno", "ordNo", "amt", "authCode", "subject" },
    ["order/jsapiScan"] = new[] { "mno", "ordNo", "amt", "payType" },
    ["query/tradeQuery"] = new[] { "mno" },
    ["order/refund"] = new[] { "mno", "ordNo", "amt" },
    ["query/refundQuery"] = new[] { "mno" },
    ["query/close"] = new[] { "mno" },
};

var app = WebApplication.Create(args);
app.MapPost("/{**path}", async (string path, HttpRequest http) =>
{
    var req = JObject.Parse(await new StreamReader(http.Body).ReadToEndAsync());
    lock (orders) return Results.Content(Handle(path, req), "application/json");
});
app.Run();

string Handle(string path, JObject req)
{
    if (!Verified(req)) return Reply(req, null, "1001", "验签失败");
    if (!required.ContainsKey(path)) return Reply(req, null, "1002", "接口不存在: " + path);
    JObject data;
    try { data = JObject.Parse((string)req["reqData"]); }
    catch (Exception) { return Reply(req, null, "1000", "reqData 不是 JSON 对象"); }
    string F(string name) => data[name] == null || data[name].Type == JTokenType.Null ? null : (string)data[name];
    var missing = required[path].FirstOrDefault(name => string.IsNullOrEmpty(F(name)));
    if (missing != null) return Reply(req, null, "1000", "缺少参数: " + missing);
    var mno = F("mno");
    var now = DateTime.Now.ToString("yyyyMMddHHmmss");
    decimal amt = 0;
    if (F("amt") != null && (!decimal.TryParse(F("amt"), NumberStyles.Number, CultureInfo.InvariantCulture, out amt) || amt <= 0))
        return Reply(req, Biz("金额无效"));
    Order order;
    switch (path)
    {
        case "order/reverseScan":
            if (orders.Any(o => o.Mno == mno && o.OrdNo == F("ordNo")))
                return Reply(req, Trade(new Order { OrdNo = F("ordNo"), TranSts = "FAIL" }, "订单号重复"));
            order = new Order { Mno = mno, OrdNo = F("ordNo"), Amt = amt, Uuid = NewId(), TranSts = "FAIL" };
            orders.Add(order);
            // Any code of 16 to 24 digits counts as paid at once here, and no wallet decides,
            // unlike the provider's service, where the buyer's wallet approves or refuses the
            // payment.
            if (!Regex.IsMatch(F("authCode"), @"^\d{16,24}$")) return Reply(req, Trade(order, "付款码无效"));
            order.TranSts = "SUCCESS";
            order.PayTime = now;
            order.TransactionId = "T" + NewId();
            order.BuyerId = "buyer" + F("authCode").Substring(F("authCode").Length - 4);
            order.BuyerAccount = "***" + F("authCode").Substring(F("authCode").Length - 4);
            return Reply(req, Trade(order, "成功"));
        case "order/jsapiScan":
            if (orders.Any(o => o.Mno == mno && o.OrdNo == F("ordNo"))) return Reply(req, Biz("订单号重复"));
            order = new Order { Mno = mno, OrdNo = F("ordNo"), Amt = amt, Uuid = NewId(), TranSts = "PAYING" };
            orders.Add(order);
            return Reply(req, new JObject { ["bizCode"] = "0000", ["bizMsg"] = "成功", ["ordNo"] = order.OrdNo, ["uuid"] = order.Uuid });
        case "query/tradeQuery":
            order = orders.FirstOrDefault(o => o.Mno == mno && (o.OrdNo == F("ordNo") || o.Uuid == F("sxfUuid") || (o.TransactionId != null && o.TransactionId == F("transactionId"))));
            return Reply(req, order == null ? Biz("订单不存在") : Trade(order, "成功"));
        case "order/refund":
            order = orders.FirstOrDefault(o => o.Mno == mno && o.TranSts == "SUCCESS" && (o.OrdNo == F("origOrderNo") || o.Uuid == F("origSxfUuid")));
            if (order == null) return Reply(req, Biz("原订单不存在或未支付"));
            if (refunds.Any(r => r.Order.Mno == mno && r.OrdNo == F("ordNo"))) return Reply(req, Biz("退款单号重复"));
            if (refunds.Where(r => r.Order == order).Sum(r => r.Amt) + amt > order.Amt) return Reply(req, Biz("退款金额超过可退金额"));
            var refund = new Refund { Order = order, OrdNo = F("ordNo"), Amt = amt, Uuid = NewId(), TransactionId = "T" + NewId(), Time = now };
            refunds.Add(refund);
            return Reply(req, new JObject
            {
                ["bizCode"] = "0000", ["bizMsg"] = "成功", ["tranSts"] = "REFUNDSUC", ["ordNo"] = refund.OrdNo, ["uuid"] = refund.Uuid,
                ["sxfUuid"] = refund.Uuid, ["transactionId"] = refund.TransactionId, ["finishTime"] = refund.Time,
                ["amt"] = Yuan(refund.Amt), ["buyerId"] = order.BuyerId,
            });
        case "query/refundQuery":
            var found = refunds.FirstOrDefault(r => r.Order.Mno == mno && (r.OrdNo == F("ordNo") || r.Uuid == F("uuid")));
            if (found == null) return Reply(req, Biz("退款单不存在"));
            return Reply(req, new JObject
            {
                ["bizCode"] = "0000", ["bizMsg"] = "成功", ["tranSts"] = "REFUNDSUC", ["ordNo"] = found.OrdNo, ["sxfUuid"] = found.Uuid,
                ["transactionId"] = found.TransactionId, ["origOrdNo"] = found.Order.OrdNo, ["origUuid"] = found.Order.Uuid,
                ["totalAmount"] = Yuan(found.Order.Amt), ["refundAmount"] = Yuan(found.Amt), ["payTime"] = found.Time,
            });
        default: // query/close
            order = orders.FirstOrDefault(o => o.Mno == mno && (o.OrdNo == F("origOrderNo") || o.Uuid == F("origUuid")));
            if (order == null) return Reply(req, Biz("订单不存在"));
            if (order.TranSts == "SUCCESS") return Reply(req, Biz("订单已支付，不能关闭"));
            order.TranSts = "CLOSED";
            return Reply(req, new JObject { ["bizCode"] = "0000", ["bizMsg"] = "成功", ["ordNo"] = order.OrdNo, ["uuid"] = order.Uuid });
    }
}

bool Verified(JObject req)
{
    try
    {
        var content = string.Join("&", req.Properties().Where(p => p.Name != "sign")
            .OrderBy(p => p.Name, StringComparer.Ordinal).Select(p => p.Name + "=" + (string)p.Value));
        return merchantKey.VerifyData(Encoding.UTF8.GetBytes(content), Convert.FromBase64String((string)req["sign"]),
            HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
    }
    catch (Exception) { return false; }
}

// Signs the string that SxPay's SignatureUtility.VerifySign rebuilds: keys sorted, sign left out,
// respData as compact JSON in its own member order, CR, LF and tab removed.
string Reply(JObject req, JObject respData, string code = "0000", string msg = "成功")
{
    var reply = new JObject { ["code"] = code, ["msg"] = msg, ["orgId"] = (string)req["orgId"] ?? "", ["reqId"] = (string)req["reqId"] ?? "" };
    if (respData != null) reply["respData"] = respData;
    reply["signType"] = "RSA";
    var content = string.Join("&", reply.Properties().OrderBy(p => p.Name, StringComparer.Ordinal)
        .Select(p => p.Name + "=" + (p.Value is JObject o ? o.ToString(Formatting.None) : (string)p.Value)));
    content = content.Replace("\r", "").Replace("\n", "").Replace("\t", "");
    reply["sign"] = Convert.ToBase64String(serverKey.SignData(Encoding.UTF8.GetBytes(content), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
    return reply.ToString(Formatting.None);
}

// bizCode 0001 and 2002 stay unused: SxPay reads them as a refund still in progress.
JObject Biz(string msg) => new JObject { ["bizCode"] = "2001", ["bizMsg"] = msg };

JObject Trade(Order o, string msg) => new JObject
{
    ["bizCode"] = o.TranSts == "FAIL" ? "2001" : "0000", ["bizMsg"] = msg, ["tranSts"] = o.TranSts, ["tradeMsg"] = msg,
    ["ordNo"] = o.OrdNo, ["uuid"] = o.Uuid ?? "", ["sxfUuid"] = o.Uuid ?? "", ["transactionId"] = o.TransactionId ?? "",
    ["settleAmt"] = Yuan(o.Amt), ["payTime"] = o.PayTime ?? "", ["buyerId"] = o.BuyerId ?? "", ["buyerAccount"] = o.BuyerAccount ?? "",
};

string Yuan(decimal amount) => amount.ToString("F2", CultureInfo.InvariantCulture);

string NewId() => Guid.NewGuid().ToString("N");

class Order
{
    public string Mno, OrdNo, Uuid, TransactionId, TranSts, PayTime, BuyerId, BuyerAccount;
    public decimal Amt;
}

class Refund
{
    public Order Order;
    public string OrdNo, Uuid, TransactionId, Time;
    public decimal Amt;
}
