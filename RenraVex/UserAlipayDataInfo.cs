using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 支付宝支付 订单信息
    /// </summary>
    public class UserAlipayDataInfo
    {
        /// <summary>
        /// 用户订单号
        /// </summary>
        [JsonProperty("order_id")]
        public string OrderId { get; set; }

        /// <summary>
        /// api返回的支付链接
        /// </summary>
        [JsonProperty("pay_url")]
        public string AliPayUrl { get; set; }
    }
}
