using KsSecurity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using suixingPay;
using System;

namespace suixingPay
{
    class ScanPayHeader : CommonRequestHeader
    {
        /// <summary>
        /// 商户编号
        /// </summary>
        public string mno;

        /// <summary>
        /// 订单号
        /// </summary>
        public string ordNo;

        /// <summary>
        /// 金额，单位：分
        /// </summary>
        public int amt;

        /// <summary>
        /// 扫码枪获取的付款码
        /// </summary>
        public string authCode;

        /// <summary>
        /// 支付方式10:微信 20:支付宝
        /// </summary>
        string payType;

        /// <summary>
        /// 订单标题
        /// </summary>
        public string subject;

        /// <summary>
        /// Read this only after the public fields are set; each read rebuilds reqData and returns a
        /// newly signed body with a new reqId.
        /// </summary>
        public string Generate
        {
            get
            {
                // amt is in cents and is sent in yuan: 1234 becomes "12.34", 5 becomes "0.05", 0
                // becomes "0.00".
                decimal result = (Convert.ToDecimal(amt) / 100);

                // payType is not placed in reqData; only these seven fields are sent, and null
                // ones are dropped at serialization.
                this.reqData = new JObject()
                {
                    { "mno",mno },
                    { "ordNo",ordNo },
                    { "amt",result.ToString("F2") },
                    { "authCode",authCode },
                    { "scene",scene },
                    { "subject",subject },
                    { "trmIp",trmIp }
                };

                return this.content;
            }

        }

        /// <summary>
        /// 交易场景：1-条码支付（B扫C、手持终端扫） 2-公众号 3-APP支付 4-刷脸支付 5-二维码支付
        /// </summary>
        public string scene = "1";

        /// <summary>
        /// 终端IP
        /// </summary>
        public string trmIp = "127.0.0.1";
    }
}
