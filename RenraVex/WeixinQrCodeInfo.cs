using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 微信支付 订单信息
    /// </summary>
    public class WeixinQrCodeInfo
    {
        /// <summary>
        /// When pay_url is null it is left out of the JSON on writing.
        /// </summary>
        public WeixinQrCodeInfo() { }

        /// <summary>
        /// api返回的二维码链接
        /// </summary>
        [JsonProperty("pay_url", NullValueHandling = NullValueHandling.Ignore)]
        public string PayQrCodeUrl { get; set; }

        /// <summary>
        /// 用户订单号
        /// </summary>
        [JsonProperty("order_id")]
        public string OrderId { get; set; }
    }

}
