using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using suixingPay;

namespace suixingPay
{
    /// <summary>
    /// 契约返回信息
    /// </summary>
    class CommonResponseMessage
    {
        /// <summary>
        /// 响应码
        /// </summary>
        public string code;

        /// <summary>
        /// 响应码描述
        /// </summary>
        public string msg;

        /// <summary>
        /// 平台商编号
        /// </summary>
        public string orgId;

        /// <summary>
        /// 请求全局唯一标识
        /// </summary>
        public string reqId;

        /// <summary>
        /// 响应报文体
        /// </summary>
        public JObject respData;

        /// <summary>
        /// 签名类型
        /// </summary>
        public string signType;

        /// <summary>
        /// 签名
        /// </summary>
        public string sign;
    }

    /// <summary>
    /// Every property reads its field from respData on each access and caches nothing, so values
    /// follow respData if it is replaced; all come back as raw strings.
    /// </summary>
    class QueryReponseMessage : CommonResponseMessage
    {
        /// <summary>
        /// 合作方错误码
        /// </summary>
        public string bizCode => IKsPayBasic.CommonHandler.JsonString(this.respData, "bizCode");

        /// <summary>
        /// 合作方错误信息
        /// </summary>
        public string bizMsg => IKsPayBasic.CommonHandler.JsonString(this.respData, "bizMsg");

        /// <summary>
        /// 交易状态
        /// </summary>
        public string tranSts => IKsPayBasic.CommonHandler.JsonString(this.respData, "tranSts");

        /// <summary>
        /// 商户订单号
        /// </summary>
        public string ordNo => IKsPayBasic.CommonHandler.JsonString(this.respData, "ordNo");

        /// <summary>
        /// 唯一订单号
        /// </summary>
        public string uuid => IKsPayBasic.CommonHandler.JsonString(this.respData, "uuid");

        /// <summary>
        /// 消费时间
        /// </summary>
        public string payTime => IKsPayBasic.CommonHandler.JsonString(this.respData, "payTime");

        /// <summary>
        /// 交易金额 单位分
        /// </summary>
        public string oriTranAmt => IKsPayBasic.CommonHandler.JsonString(this.respData, "oriTranAmt");

        /// <summary>
        /// 支付方式
        /// </summary>
        public string payType => IKsPayBasic.CommonHandler.JsonString(this.respData, "payType");

        /// <summary>
        /// 支付通道
        /// </summary>
        public string payWay => IKsPayBasic.CommonHandler.JsonString(this.respData, "payWay");

        /// <summary>
        /// 渠道方交易号 如微信流水等
        /// </summary>
        public string transactionId => IKsPayBasic.CommonHandler.JsonString(this.respData, "transactionId");

        /// <summary>
        /// 渠道方商户ID
        /// </summary>
        public string channelId => IKsPayBasic.CommonHandler.JsonString(this.respData, "channelId");

        /// <summary>
        /// 交易表述 如交易失败原因
        /// </summary>
        public string tradeMsg => IKsPayBasic.CommonHandler.JsonString(this.respData, "tradeMsg");

        /// <summary>
        /// 买家微信支付openId 支付宝2088号 微信用户号
        /// </summary>
        public string buyerId => IKsPayBasic.CommonHandler.JsonString(this.respData, "buyerId");

        /// <summary>
        /// 买家支付宝账号
        /// </summary>
        public string buyerAccount => IKsPayBasic.CommonHandler.JsonString(this.respData, "buyerAccount");

        /// <summary>
        /// 门店名称 支付宝固定2015050700000000
        /// </summary>
        public string storeName => IKsPayBasic.CommonHandler.JsonString(this.respData, "storeName");

        /// <summary>
        /// 交易场景 支付宝64 微信1
        /// </summary>
        public string scene => IKsPayBasic.CommonHandler.JsonString(this.respData, "scene");

        /// <summary>
        /// 微信大额交易 + 支付优惠券 有该字段返回 1-vip 2-代金券
        /// </summary>
        public string drType => IKsPayBasic.CommonHandler.JsonString(this.respData, "drType");

        /// <summary>
        /// 商家总代金金额 + 会员总代金金额 + 支付优惠券总代金金额
        /// </summary>
        public string totalOffstAmt => IKsPayBasic.CommonHandler.JsonString(this.respData, "totalOffstAmt");

        /// <summary>
        /// 结算金额
        /// </summary>
        public string settleAmt => IKsPayBasic.CommonHandler.JsonString(this.respData, "settleAmt");

        /// <summary>
        /// 随行付个性化门店号
        /// </summary>
        public string sxfUuid => IKsPayBasic.CommonHandler.JsonString(this.respData, "sxfUuid");

        /// <summary>
        /// 下单时间
        /// </summary>
        public string finishTime => IKsPayBasic.CommonHandler.JsonString(this.respData, "finishTime");
    }




    /// <summary>
    /// Same fields as QueryReponseMessage except channelId, tradeMsg and storeName; both share
    /// CommonResponseMessage.
    /// </summary>
    class ScanReponseMessage : CommonResponseMessage
    {
        /// <summary>
        /// 合作方错误码
        /// </summary>
        public string bizCode => IKsPayBasic.CommonHandler.JsonString(this.respData, "bizCode");

        /// <summary>
        /// 合作方错误信息
        /// </summary>
        public string bizMsg => IKsPayBasic.CommonHandler.JsonString(this.respData, "bizMsg");

        /// <summary>
        /// 交易状态
        /// </summary>
        public string tranSts => IKsPayBasic.CommonHandler.JsonString(this.respData, "tranSts");

        /// <summary>
        /// 商户订单号
        /// </summary>
        public string ordNo => IKsPayBasic.CommonHandler.JsonString(this.respData, "ordNo");

        /// <summary>
        /// 唯一订单号
        /// </summary>
        public string uuid => IKsPayBasic.CommonHandler.JsonString(this.respData, "uuid");

        /// <summary>
        /// 消费时间
        /// </summary>
        public string payTime => IKsPayBasic.CommonHandler.JsonString(this.respData, "payTime");

        /// <summary>
        /// 交易金额 单位分
        /// </summary>
        public string oriTranAmt => IKsPayBasic.CommonHandler.JsonString(this.respData, "oriTranAmt");

        /// <summary>
        /// 支付方式
        /// </summary>
        public string payType => IKsPayBasic.CommonHandler.JsonString(this.respData, "payType");

        /// <summary>
        /// 支付通道
        /// </summary>
        public string payWay => IKsPayBasic.CommonHandler.JsonString(this.respData, "payWay");

        /// <summary>
        /// 渠道方交易号 如微信流水等
        /// </summary>
        public string transactionId => IKsPayBasic.CommonHandler.JsonString(this.respData, "transactionId");

        /// <summary>
        /// 买家微信支付openId 支付宝2088号 微信用户号
        /// </summary>
        public string buyerId => IKsPayBasic.CommonHandler.JsonString(this.respData, "buyerId");

        /// <summary>
        /// 买家支付宝账号
        /// </summary>
        public string buyerAccount => IKsPayBasic.CommonHandler.JsonString(this.respData, "buyerAccount");

        /// <summary>
        /// 交易场景 支付宝64 微信1
        /// </summary>
        public string scene => IKsPayBasic.CommonHandler.JsonString(this.respData, "scene");

        /// <summary>
        /// 微信大额交易 + 支付优惠券 有该字段返回 1-vip 2-代金券
        /// </summary>
        public string drType => IKsPayBasic.CommonHandler.JsonString(this.respData, "drType");

        /// <summary>
        /// 商家总代金金额 + 会员总代金金额 + 支付优惠券总代金金额
        /// </summary>
        public string totalOffstAmt => IKsPayBasic.CommonHandler.JsonString(this.respData, "totalOffstAmt");

        /// <summary>
        /// 结算金额
        /// </summary>
        public string settleAmt => IKsPayBasic.CommonHandler.JsonString(this.respData, "settleAmt");

        /// <summary>
        /// 随行付个性化门店号
        /// </summary>
        public string sxfUuid => IKsPayBasic.CommonHandler.JsonString(this.respData, "sxfUuid");

        /// <summary>
        /// 下单时间
        /// </summary>
        public string finishTime => IKsPayBasic.CommonHandler.JsonString(this.respData, "finishTime");
    }
}
