/*
 * Implements a payment channel against a remote gateway: barcode payment, JSAPI payment, payment
 * and refund queries, refunds and order closing. Most operations put business fields in a JObject,
 * wrap them with CommonParam into a signed JSON envelope, post it with HttpHelper.Post to a
 * relative path and deserialize the reply. submit instead gets its body from
 * ScanPayHeader.Generate. Parsed replies are read in two layers: a top-level code of "0000" plus
 * SignatureUtility.VerifySign on the raw text, then business codes and a transaction status mapped
 * onto PayState. Caller amounts are in cents; refund and JsPay divide by 100 before sending, and
 * totals read back are multiplied by 100.
 */
using IKsPayBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using suixingPay.LogUtility;
namespace suixingPay
{
    /// <summary>
    /// Implements IKsPayChannel and keeps no instance state, so each call builds its own request
    /// and result.
    /// </summary>
    public class SxPay : IKsPayChannel
    {
        public string Name => "随行付";

        #region 公共参数
        /// <summary>
        /// Builds the signed envelope used by every request except submit. The fixed fields, a new
        /// reqId and a timestamp go into a SortedDictionary, so GenSign sees the keys in sorted
        /// order. reqData is first turned into a JSON string so that it is a single value in that
        /// map. The sign is added only after signing, so it is not part of the signed content, and
        /// the whole map is returned as one flat JSON object.
        /// </summary>
        private string CommonParam(JObject reqData)
        {
            SortedDictionary<string, string> param = new SortedDictionary<string, string>()
                {
                    { "signType", "RSA" },
                    { "version","1.0" },
                    {"orgId","YOUR_ORG_ID"}
                };
            //请求流水
            param.Add("reqId", Guid.NewGuid().ToString("N"));
            // Local time as 14 digits, year through seconds; the reqId above is a new Guid in
            // format N, 32 hex digits with no hyphens.
            param.Add("timestamp", DateTime.Now.ToString("yyyyMMddHHmmss"));
            param.Add("reqData", JsonConvert.SerializeObject(reqData, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));

            //生成签名
            var sign = SignatureUtility.GenSign(param, Configure.privateKey);
            param.Add("sign", sign);
            return JsonConvert.SerializeObject(param);
        }

        #endregion

        /// <summary>
        /// Queries a payment by merchant number plus any of merchant order number, gateway id and
        /// third-party transaction id. A failed post or unparseable reply is not reported as a
        /// failure. It comes back as PAY_TO_PAY with the exception message, so the caller can query
        /// again. Only a "0000" code with a valid signature reaches the status switch.
        /// </summary>
        public QueryResult query(string mch_no, string out_sheet_no, string out_transaction_id, string sheet_no)
        {
            string url = "query/tradeQuery";
            //请求数据
            JObject reqData = new JObject();
            reqData.Add("mno", mch_no);
            reqData.Add("ordNo", out_sheet_no);
            reqData.Add("sxfUuid", sheet_no);
            reqData.Add("transactionId", out_transaction_id);
            var param = CommonParam(reqData);
            string jsonStr;
            QueryReponseMessage respData;
            QueryResult queryResult = new QueryResult();
            try
            {
                jsonStr = HttpHelper.Post(url, param);
                respData = JsonConvert.DeserializeObject<QueryReponseMessage>(jsonStr);
            }
            catch (Exception x)
            {
                queryResult.return_code = "SUCCESS";
                queryResult.result_code = "SUCCESS";
                queryResult.error_msg = x.Message;
                queryResult.state = PayState.PAY_TO_PAY;
                return queryResult;
            }

            // From here on return_code is SUCCESS whatever the code; only result_code and state
            // tell the outcomes apart.
            queryResult.return_code = "SUCCESS";
            if (respData.code == "0000")
            {
                queryResult.result_code = "SUCCESS";
                // The signature is checked only on a "0000" reply, and a mismatch leaves the order
                // pending rather than failed.
                if (!SignatureUtility.VerifySign(jsonStr))
                {
                    queryResult.state = PayState.PAY_TO_PAY;
                    queryResult.error_code = "验签失败,需要重新查询";
                    return queryResult;
                }
                // bizMsg is the default message. The SUCCESS, FAIL and CANCELED/CLOSED branches
                // replace it with tradeMsg, and the default branch keeps it.
                queryResult.error_msg = respData.bizMsg;
                switch (respData.tranSts)
                {
                    case "SUCCESS":
                        queryResult.result_code = "SUCCESS";
                        queryResult.sheet_no = respData.sxfUuid;
                        queryResult.out_sheet_no = respData.ordNo;
                        queryResult.out_transaction_id = respData.transactionId;
                        queryResult.merchant_id = mch_no;
                        queryResult.pay_time = respData.payTime;
                        // settleAmt is in yuan and a missing value counts as zero; for example
                        // "12.34" becomes 1234 cents.
                        queryResult.total = Convert.ToInt32((Convert.ToDouble(respData.settleAmt == null ? "0" : respData.settleAmt) * 100));
                        queryResult.buyer_id = respData.buyerAccount;//买家账户
                        queryResult.open_id = respData.buyerId;//买家微信号
                        queryResult.state = PayState.PAY_SUCCESS;
                        queryResult.error_msg = respData.tradeMsg;
                        break;
                    case "FAIL":
                        queryResult.error_code = "FAIL";
                        queryResult.error_msg = respData.tradeMsg;
                        queryResult.state = PayState.PAY_FAILED;
                        break;
                    // Cancelled and closed orders both map to PayState.CANCEL.
                    case "CANCELED":
                    case "CLOSED":
                        queryResult.error_code = "FAIL";
                        queryResult.error_msg = respData.tradeMsg;
                        queryResult.state = PayState.CANCEL;
                        break;
                    // Any other status is reported as still awaiting payment.
                    default:
                        queryResult.result_code = "SUCCESS";
                        queryResult.state = PayState.PAY_TO_PAY;
                        break;
                }
            }
            else
            {
                // A top-level code other than "0000" is read as a failed payment, with the
                // business code and message passed through.
                queryResult.result_code = "FAIL";
                queryResult.error_code = respData.bizCode;
                queryResult.error_msg = respData.bizMsg;
                queryResult.state = PayState.PAY_FAILED;
            }
            return queryResult;
        }

        /// <summary>
        /// Requests a refund and maps the reply to a RefundResult. Unlike query, an exception from
        /// the post or from parsing is not caught here and reaches the caller.
        /// </summary>
        public RefundResult refund(string mch_no, string refund_sheet_no, string out_sheet_no, string out_transaction_id, string sheet_no, string amount, string refund_amount)
        {

            RefundResult refundResult = new RefundResult();
            // When only the third-party transaction id is known, the merchant order number is
            // recovered through query. query fills sheet_no and out_sheet_no only when the order's
            // status is SUCCESS, so any other state ends here as "单据不存在". sheet_no itself stays
            // null, and only out_sheet_no is replaced.
            if (string.IsNullOrEmpty(out_sheet_no) && string.IsNullOrEmpty(sheet_no) && !string.IsNullOrEmpty(out_transaction_id))
            {
                //需要查单
                var qr = query(mch_no, null, out_transaction_id,null);
                if(string.IsNullOrEmpty(qr.sheet_no))
                {
                    refundResult.return_code = "FAIL";
                    refundResult.return_msg = "单据不存在";
                    return refundResult;
                }
                out_sheet_no = qr.out_sheet_no;
            }

            //退款金额（退款金额不能大于支付金额）
            float money = Convert.ToSingle(refund_amount) / 100;
            // refund_amount arrives in cents and is sent as yuan text, for example "1050" gives
            // 10.5.
            string url = "order/refund";
            var data = new JObject();
            data.Add("mno", mch_no);
            data.Add("ordNo", refund_sheet_no);
            data.Add("amt", money.ToString());
            data.Add("origOrderNo", out_sheet_no);
            data.Add("origSxfUuid", sheet_no);
            var param = CommonParam(data);
            var jstr = HttpHelper.Post(url, param);
            CommonResponseMessage respData = JsonConvert.DeserializeObject<CommonResponseMessage>(jstr);
            // A top-level failure and a bad signature both set return_code FAIL and return before
            // the business body is read.
            if (respData.code != "0000")
            {
                refundResult.return_code = "FAIL";
                refundResult.return_msg = respData.msg;
                return refundResult;
            }

            if (!SignatureUtility.VerifySign(jstr))
            {
                refundResult.return_code = "FAIL";
                refundResult.return_msg = "验签失败";
                return refundResult;
            }
            refundResult.return_code = "SUCCESS";
            JObject respBody = respData.respData;
            // bizCode "0001" means the refund was accepted but not finished, so it is reported as
            // REFUNDING. Any other non-"0000" code is a business failure carrying bizMsg.
            if (respBody["bizCode"].ToString() != "0000")
            {
                if (respBody["bizCode"].ToString() == "0001")
                {
                    refundResult.result_code = "SUCCESS";
                    refundResult.error_msg = "退款中";
                    refundResult.state = PayState.REFUNDING;
                }
                else
                {
                    refundResult.result_code = "FAIL";
                    refundResult.result_msg = respBody["bizMsg"].ToString();
                }
                return refundResult;
            }

            refundResult.result_code = "SUCCESS";
            switch (respBody["tranSts"].ToString())
            {
                case "REFUNDSUC":
                    refundResult.state = PayState.REFUND;
                    break;
                case "REFUNDFAIL":
                    refundResult.state = PayState.REFUND_FAILED;
                    break;
                case "REFUNDING":
                    refundResult.state = PayState.REFUNDING;
                    break;
                // Unrecognised refund statuses fall back to PAY_TO_PAY, whereas queryRefund treats
                // them as REFUNDING.
                default:
                    refundResult.state = PayState.PAY_TO_PAY;
                    break;
            }
            // bizMsg is copied as the error message for every state except a completed refund.
            if (refundResult.state != PayState.REFUND)
            {
                refundResult.error_msg = respBody["bizMsg"].ToString();
            }
            // balance is not taken from the reply; it is set to -1.
            refundResult.balance = -1;
            refundResult.merchant_id = mch_no;
            refundResult.out_refund_sheet_no = respBody["sxfUuid"].ToString();
            // Only transactionId is null-checked; sxfUuid, finishTime and amt are read without a
            // check.
            refundResult.out_transaction_id = respBody["transactionId"] == null ? null : respBody["transactionId"].ToString();
            refundResult.refund_sheet_no = refund_sheet_no;
            refundResult.refund_time = respBody["finishTime"].ToString();
            // amt comes back in yuan and is converted to cents, for example 10.5 becomes 1050.
            refundResult.total = Convert.ToInt32(Convert.ToSingle(respBody["amt"]) * 100);
            refundResult.open_id = CommonHandler.JsonString(respBody, "buyerId");
            return refundResult;

        }

        /// <summary>
        /// Starts a JSAPI payment and returns the gateway's raw reply text without parsing or
        /// verifying it, so the caller must do both. The amount is divided by 100 and added as a
        /// number, not as text as in refund.
        /// </summary>
        public string JsPay(string pay_type, string mch_no, string open_id, string out_sheet_no, string amount, string ip, string device_info, string subject, string goods)
        {

            float money = Convert.ToSingle(amount) / 100;
            string url = "order/jsapiScan";
            var data = new JObject();
            data.Add("mno", mch_no);
            data.Add("ordNo", out_sheet_no);
            data.Add("amt", money);
            data.Add("payType", pay_type);
            data.Add("payWay", "02");
            data.Add("subject", subject);
            data.Add("trmIp", ip);
            data.Add("timeExpire", "2");
            data.Add("userId", open_id);
            data.Add("ylTrmNo", device_info);
            var param = CommonParam(data);
            var jstr = HttpHelper.Post(url, param);
            return jstr;


        }

        /// <summary>
        /// Charges a customer's payment code. Merchant number, auth code, order number, amount and
        /// subject are required and throw ArgumentNullException when null or empty. The body comes
        /// from ScanPayHeader.Generate rather than CommonParam. amount is passed as an integer,
        /// without the division by 100 used by refund and JsPay.
        /// </summary>
        public PayResult submit(string mch_no, string auth_code, string out_sheet_no, string amount, string ip, string device_info, string subject, string goods)
        {
            PayResult result = new PayResult();
            if (string.IsNullOrEmpty(mch_no)) { throw new System.ArgumentNullException("mch_no"); }
            if (string.IsNullOrEmpty(auth_code)) { throw new System.ArgumentNullException("auth_code"); }
            if (string.IsNullOrEmpty(out_sheet_no)) { throw new System.ArgumentNullException("out_sheet_no"); }
            if (string.IsNullOrEmpty(amount)) { throw new System.ArgumentNullException("amount"); }
            if (string.IsNullOrEmpty(subject)) { throw new System.ArgumentNullException("subject"); }
            string url = "order/reverseScan";
            ScanPayHeader payHeader = new ScanPayHeader()
            {
                mno = mch_no,
                ordNo = out_sheet_no,
                subject = subject,
                amt = Convert.ToInt32(amount),
                authCode = auth_code,
                trmIp = ip,
            };
            string data = payHeader.Generate;
            ScanReponseMessage respData;
            try
            {
                // data is overwritten with the raw reply text, which VerifySign reads below.
                data = HttpHelper.Post(url, data);
                respData = JsonConvert.DeserializeObject<ScanReponseMessage>(data);
            }
            catch (Exception x)
            {
                // As in query, a failed call is reported as pending with the exception message, so
                // the payment can be queried later.
                result.return_code = "SUCCESS";
                result.result_code = "SUCCESS";
                result.error_msg = x.Message;
                result.state = PayState.PAY_TO_PAY;
                return result;
            }
            if (respData.code == "0000")
            {
                // A signature mismatch on a "0000" reply is also left pending rather than failed.
                if (!SignatureUtility.VerifySign(data))
                {
                    result.return_code = "SUCCESS";
                    result.result_code = "SUCCESS";
                    result.error_msg = "验签失败，需要重新查询";
                    result.state = PayState.PAY_TO_PAY;
                    return result;
                }
                //业务响应参数
                result.return_code = "SUCCESS";
                result.result_code = "SUCCESS";
                result.error_msg = respData.bizMsg;
                // total is set for every status from settleAmt in yuan, for example "0.01" gives 1
                // cent, and a missing value gives 0.
                result.total = Convert.ToInt32(Convert.ToSingle(respData.settleAmt == null ? "0" : respData.settleAmt) * 100);
                switch (respData.tranSts)
                {
                    //交易成功
                    case "SUCCESS":
                        result.buyer_id = respData.buyerAccount;
                        result.open_id = respData.buyerId;
                        result.sheet_no = respData.sxfUuid;
                        result.out_sheet_no = respData.ordNo;
                        result.out_transaction_id = respData.transactionId;
                        result.merchant_id = mch_no;
                        result.pay_time = respData.payTime;
                        result.state = PayState.PAY_SUCCESS;
                        break;
                    //交易失败
                    case "FAIL":
                        result.state = PayState.PAY_FAILED;
                        result.error_code = "FAIL";
                        break;
                    //交易中
                    default:
                        // Any status other than SUCCESS and FAIL stays PAY_TO_PAY.
                        result.state = PayState.PAY_TO_PAY;
                        break;
                }
            }
            else
            {
                // When the code is not "0000", a reply that still carries a uuid is left pending
                // rather than failed. Without a uuid, return_code is FAIL with the gateway
                // message.
                if (string.IsNullOrEmpty(respData.uuid))
                {
                    result.return_code = "FAIL";
                    result.return_msg = respData.msg;
                }
                else
                {
                    result.return_code = "SUCCESS";
                    result.result_code = "SUCCESS";
                    result.state = PayState.PAY_TO_PAY;
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up a refund by merchant refund number or gateway refund id. As in refund,
        /// exceptions from the post or from parsing are not caught.
        /// </summary>
        public QueryRefundResult queryRefund(string mch_no, string out_refund_sheet_no, string refund_no)
        {
            string url = "query/refundQuery";
            //请求数据
            JObject reqData = new JObject();
            reqData.Add("mno", mch_no);
            reqData.Add("ordNo", out_refund_sheet_no);
            reqData.Add("uuid", refund_no);

            var param = CommonParam(reqData);
            var strJson = HttpHelper.Post(url, param);

            CommonResponseMessage respData = JsonConvert.DeserializeObject<CommonResponseMessage>(strJson);
            QueryRefundResult qrr = new QueryRefundResult();
            if (respData.code != "0000")
            {
                qrr.return_code = "FAIL";
                qrr.return_msg = respData.msg;
                return qrr;
            }
            if (!SignatureUtility.VerifySign(strJson))
            {
                qrr.return_code = "FAIL";
                qrr.return_msg = "验签失败";
                return qrr;
            }


            qrr.return_code = "SUCCESS";
            JObject respBody = respData.respData;
            if (respBody["bizCode"].ToString() != "0000")
            {
                // Here "2002", not "0001" as in refund, is the business code treated as still
                // refunding.
                if (respBody["bizCode"].ToString() == "2002")
                {
                    qrr.result_code = "SUCCESS";
                    qrr.error_msg = "退款中";
                    qrr.state = PayState.REFUNDING;
                }
                else
                {
                    qrr.result_code = "FAIL";
                    qrr.result_msg = respBody["bizMsg"].ToString();
                }

                return qrr;

            }

            qrr.result_code = "SUCCESS";
            qrr.balance = -1;
            qrr.merchant_id = mch_no;
            // totalAmount and refundAmount arrive in yuan and become cents in order_total and
            // total, for example "20.5" gives 2050.
            qrr.order_total = Convert.ToInt32(Convert.ToSingle(respBody["totalAmount"].ToString()) * 100);
            qrr.out_refund_sheet_no = respBody["ordNo"].ToString();
            qrr.out_transaction_id = respBody["transactionId"].ToString();
            qrr.out_sheet_no = respBody["origOrdNo"].ToString();
            qrr.refund_sheet_no = respBody["sxfUuid"].ToString();
            qrr.total = Convert.ToInt32(Convert.ToSingle(respBody["refundAmount"].ToString()) * 100);

            switch (respBody["tranSts"].ToString())
            {
                case "REFUNDSUC":
                    qrr.state = PayState.REFUND;
                    break;
                case "REFUNDFAIL":
                    qrr.state = PayState.REFUND_FAILED;
                    break;
                case "REFUNDING":
                    qrr.state = PayState.REFUNDING;
                    break;
                default:
                    // Unknown statuses count as still refunding.
                    qrr.state = PayState.REFUNDING;
                    break;
            }
            qrr.sheet_no = respBody["origUuid"].ToString();
            // refund_total is not read from the reply and is set to -1, like balance.
            qrr.refund_total = -1;
            qrr.refund_time = respBody["payTime"].ToString();
            return qrr;
        }


        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="mch_no">商户号</param>
        /// <param name="out_sheet_no">商户单号</param>
        /// <param name="out_transaction_id">微信支付宝单号</param>
        /// <param name="sheet_no">系统单号</param>
        /// <returns></returns>
        public CloseResult close(string mch_no, string out_sheet_no, string out_transaction_id, string sheet_no)
        {

            // Follows the same checks as refund: top-level code, then signature, then bizCode.
            // Only a bizCode of "0000" yields CANCEL. Exceptions from the post or from parsing are
            // not caught.
            string url = "/query/close";
            //请求数据
            JObject reqData = new JObject();
            reqData.Add("mno", mch_no);
            reqData.Add("origOrderNo", out_sheet_no);
            reqData.Add("origUuid", sheet_no);

            var param = CommonParam(reqData);
            var strJson = HttpHelper.Post(url, param);
            CommonResponseMessage respData = JsonConvert.DeserializeObject<CommonResponseMessage>(strJson);
            CloseResult closeResult = new CloseResult();
            if (respData.code != "0000")
            {
                closeResult.return_code = "FAIL";
                closeResult.return_msg = respData.msg;
                return closeResult;
            }
            if (!SignatureUtility.VerifySign(strJson))
            {
                closeResult.return_code = "FAIL";
                closeResult.return_msg = "验签失败";
                return closeResult;
            }
            closeResult.return_code = "SUCCESS";
            if (respData.respData["bizCode"].ToString() != "0000")
            {
                closeResult.result_code = "FAIL";
                closeResult.result_msg = respData.respData["bizMsg"].ToString();
                return closeResult;
            }
            closeResult.result_code = "SUCCESS";
            closeResult.state = PayState.CANCEL;
            return closeResult;
        }

        /// <summary>
        /// Returns true only for an exact match with one of the five listed channel names; any
        /// other value, including null, gives false.
        /// </summary>
        public bool ApplyAuthChannel(string channel_name)
        {
            bool hasapp = false;
            if (channel_name == "阿里" || channel_name == "微信" || channel_name == "云闪付" || channel_name == "数字人民币" || channel_name == "翼支付")
            {
                hasapp = true;
            }
            return hasapp;
        }

        /// <summary>
        /// 本渠道的设置参数
        /// </summary>
        public void wSettings()
        {
            // The channel takes no settings, so this only shows a notice.
            MessageBox.Show("无需配置");
        }



    }
}
