/*
 * Sends JSON request bodies as UTF-8 POSTs through one shared HttpClient, whose base address comes
 * from Configure.Url when the class is first used.
 */
using Newtonsoft.Json;
using suixingPay;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace suixingPay
{
    static class HttpHelper
    {
        static HttpClient httpClient;

        static HttpHelper()
        {
            var handler = new HttpClientHandler()
            {
                MaxConnectionsPerServer = 200,
                UseProxy = false
            };

            // Configure.Url is read only once here, so Configure.Dev or SXPAY_URL must be set
            // before the first Post.
            httpClient = new HttpClient(handler) { BaseAddress = new Uri(Configure.Url) };
            httpClient.Timeout = TimeSpan.FromSeconds(10);
        }

        public static string Post(string path, string body)
        {
            var content = new StringContent(body, Encoding.UTF8, "application/json");

            try
            {
                var task = httpClient.PostAsync(path, content);
                // Blocks on both async calls; a non-success status throws, which the catch logs
                // and rethrows.
                return task.Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            }
            catch (Exception ex)
            {
                LogUtility.LogHelper.WriteFile("请求服务器发生异常:" + ex.Message + "," + ex.InnerException?.Message);
                throw;
            }


        }
    }
}
