using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 会员购买价格区间
    /// </summary>
    public class PayPriceInfo
    {
        /// <summary>
        /// 会员月数，0 表示不限期
        /// </summary>
        [JsonProperty("months", NullValueHandling = NullValueHandling.Ignore)]
        public int Months { get; set; }
    }
}
