using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 会员购买价格区间
    /// </summary>
    public class PayPriceInfo
    {
        /// <summary>
        /// 套餐ID（下单时的商品ID）
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        /// <summary>
        /// 套餐名称
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 价格（元）
        /// </summary>
        [JsonProperty("price", NullValueHandling = NullValueHandling.Ignore)]
        public double Price { get; set; }

        /// <summary>
        /// 会员月数，0 表示不限期
        /// </summary>
        [JsonProperty("months", NullValueHandling = NullValueHandling.Ignore)]
        public int Months { get; set; }
    }
}
