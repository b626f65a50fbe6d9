/*
 * Builds the signed JSON body for a request. Subclasses fill reqData, then read content. It puts
 * the fixed fields, a fresh request id, a fresh timestamp and the serialized reqData into a
 * key-sorted dictionary. It signs those pairs with SignatureUtility.GenSign and adds the result as
 * sign.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using suixingPay;
using System;
using System.Collections.Generic;

namespace suixingPay
{
    /// <summary>
    /// 公共请求消息头
    /// </summary>
    class CommonRequestHeader
    {
        private const string orgId = "YOUR_ORG_ID";

        /// <summary>
        /// 请求消息体
        /// </summary>
        protected JObject reqData;

        private const string signType = "RSA";

        /// <summary>
        /// A new 32-hex-digit id without dashes is made on every read, so each content build
        /// carries its own id.
        /// </summary>
        private string reqId => Guid.NewGuid().ToString("N");

        private string sign;

        string timestamp => DateTime.Now.ToString("yyyyMMddHHmmss");

        private const string version = "1.0";

        /// <summary>
        /// 公共请求内容体
        /// </summary>
        protected string content
        {
            get
            {
                var dict = new SortedDictionary<string, string>() { { "signType", signType }, { "version", version }, { "orgId", orgId }, { "reqId", reqId }, { "timestamp", timestamp } };

                dict.Add("reqData", JsonConvert.SerializeObject(this.reqData, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }));

                var s = SignatureUtility.GenSign(dict);

                // sign is added only after GenSign, so the signed string never includes it.
                dict.Add("sign", s);

                return JsonConvert.SerializeObject(dict, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            }
        }
    }
}
