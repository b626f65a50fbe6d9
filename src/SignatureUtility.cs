/*
 * Signs outgoing request fields and checks signed responses with RSA over SHA1 through KsSecurity.
 * GenSign joins already-sorted string pairs as key=value with & and signs them with the merchant
 * private key, unless another key is passed. VerifySign parses the response JSON and takes out
 * sign. It rebuilds the signed text with GetSignContent and checks it against
 * Configure.suixin_public_key; any exception gives false.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace suixingPay
{
    static class SignatureUtility
    {
        public static bool VerifySign(string message)
        {
            try
            {
                var jobj = JsonConvert.DeserializeObject<Dictionary<string, object>>(message,
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

                // A response without a sign key makes the indexer throw KeyNotFoundException,
                // which the catch turns into false.
                var sign = jobj["sign"]?.ToString();

                jobj.Remove("sign");

                var signContent = GetSignContent(jobj);

                return KsSecurity.RSAFromPkcs1.SHA1WithVerify(signContent, sign, Configure.suixin_public_key);
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="body"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GenSign(SortedDictionary<string, string> body, string key = null)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var kv in body)
            {
                sb.Append(kv.Key + "=" + kv.Value + "&");
            }

            // Drops the trailing &, so {a:1, b:2} gives "a=1&b=2"; an empty dictionary throws
            // here, because Remove(-1, 1) is out of range.
            string str = sb.Remove(sb.Length - 1, 1).ToString();

            KsSecurity.RSA.securityType = KsSecurity.RSA.Classifty.RSA;

            return KsSecurity.RSA.SHA1WithRSA(str, key ?? Configure.privateKey);
        }

        static string ObjectToJSON(object obj)
        {
            try
            {
                // The date format affects only DateTime values; the strings passed in from
                // DictionaryToStr are only quoted and escaped.
                var timeConverter = new IsoDateTimeConverter
                {
                    DateTimeFormat = "yyyy-MM-dd"
                };
                return JsonConvert.SerializeObject(obj, Formatting.Indented, timeConverter);
            }
            catch (Exception ex)
            {
                throw new Exception("JSONHelper.ObjectToJSON(): " + ex.Message);
            }
        }

        /// <summary>
        /// Joins the sorted pairs as key=value with &amp;, skipping empty keys and null values.
        /// Only respData is re-rendered as compact JSON; every other value is appended through its
        /// own ToString. Finally CR, LF and tab are stripped from the whole text.
        /// </summary>
        static string GetSignContent(IDictionary<string, object> parameters)
        {
            //第一步：把字典按Key的字母顺序排序
            IDictionary<string, object> sortedParams = new SortedDictionary<string, object>(parameters);
            IEnumerator<KeyValuePair<string, object>> dem = sortedParams.GetEnumerator();

            //第二步：把所有参数名和参数值串在一起
            StringBuilder query = new StringBuilder("");
            while (dem.MoveNext())
            {
                string key = dem.Current.Key;
                var value = dem.Current.Value;
                if (!string.IsNullOrEmpty(key) && value != null)
                {
                    if (key == "respData")
                    {
                        // respData is serialized indented, read back as string-to-string pairs,
                        // then rewritten as {"k":"v",...}. A nested object value makes the read
                        // throw, so VerifySign returns false.
                        value = DictionaryToStr(RowFromJSON(ObjectToJSON(value)));
                        query.Append(key).Append("=").Append(value).Append("&");
                    }
                    else
                    {
                        query.Append(key).Append("=").Append(value).Append("&");
                    }
                }
            }
            var content = query.ToString().Substring(0, query.Length - 1);

            return replaceStr(content);

        }

        static T JSONToObject<T>(string jsonText)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(jsonText);
            }
            catch (Exception ex)
            {
                throw new Exception("JSONHelper.JSONToObject(): " + ex.Message);
            }
        }
        static Dictionary<string, string> RowFromJSON(string jsonText)
        {
            return JSONToObject<Dictionary<string, string>>(jsonText);
        }

        static string replaceStr(string sr)
        {
            sr = sr.Replace("\r", "");
            sr = sr.Replace("\n", "");
            sr = sr.Replace("\t", "");
            return sr;
        }

        static string DictionaryToStr(IDictionary<string, string> dic)
        {
            string str = "{";
            foreach (KeyValuePair<string, string> pair in dic)
            {
                if (!string.IsNullOrEmpty(pair.Key) && pair.Value != null)
                {
                    // ObjectToJSON quotes and escapes a string, so the pair ("a", "1") adds
                    // "a":"1".
                    str += string.Format("\"{0}\":{1}", pair.Key, ObjectToJSON(pair.Value));
                    str += ",";
                }
            }
            // Drops the trailing comma; an empty dictionary gives "{}".
            str = str.TrimEnd(',');
            str += "}";

            return str;
        }
    }
}
