using System;

namespace suixingPay
{
    /// <summary>
    /// 配置信息类
    /// </summary>
    class Configure
    {
        /// <summary>
        /// 开发环境
        /// </summary>
        private const string devApi = "https://openapi-test.tianquetech.com";

        /// <summary>
        /// 生产环境
        /// </summary>
        private const string api = "https://openapi.tianquetech.com";

        /// <summary>
        /// 微信公众号AppID
        /// </summary>
        private const string wx_app_id = "YOUR_WX_APP_ID";

        /// <summary>
        /// 测试环境
        /// </summary>
        public static bool Dev = false;

        /// <summary>
        /// 请求
        /// </summary>
        public static string Url => Environment.GetEnvironmentVariable("SXPAY_URL") ?? (Dev ? devApi : api);

        /// <summary>
        /// 商户私钥
        /// </summary>
        public static readonly string privateKey = Environment.GetEnvironmentVariable("SXPAY_PRIVATE_KEY") ?? "YOUR_MERCHANT_PRIVATE_KEY";

        /// <summary>
        /// 商户公钥
        /// </summary>
        public const string publicKey = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCNy7x44Ak0rA2ioHZkZ8bLoEr2\r\ncv3BD1kezgrGh6I4oLtH0bMp0fy0TuLwf90HZqX248vB2R9kPVNyAjnZlDWfr4fG\r\nss7KVXf1bbOCbj7vp5ZMfIegNy2q9ok5oECLCpYYAmCYKRP6Bf8zkXcDu/koNXKo\r\nuBhJPhbxxK+ApCV9YwIDAQAB";

        /// <summary>
        /// 随行公钥
        /// </summary>
        public static readonly string suixin_public_key = Environment.GetEnvironmentVariable("SXPAY_PUBLIC_KEY") ?? "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAjo1+KBcvwDSIo+nMYLeOJ19Ju4ii0xH66ZxFd869EWFWk/EJa3xIA2+4qGf/Ic7m7zi/NHuCnfUtUDmUdP0JfaZiYwn+1Ek7tYAOc1+1GxhzcexSJLyJlR2JLMfEM+rZooW4Ei7q3a8jdTWUNoak/bVPXnLEVLrbIguXABERQ0Ze0X9Fs0y/zkQFg8UjxUN88g2CRfMC6LldHm7UBo+d+WlpOYH7u0OTzoLLiP/04N1cfTgjjtqTBI7qkOGxYs6aBZHG1DJ6WdP+5w+ho91sBTVajsCxAaMoExWQM2ipf/1qGdsWmkZScPflBqg7m0olOD87ymAVP/3Tcbvi34bDfwIDAQAB";
    }
}
