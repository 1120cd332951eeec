/*
 * JSON model for membership purchase conditions. Json.NET maps price_list to a list of
 * PayPriceInfo and user_info to a PayUserInfo describing the buyer.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 会员购买条件描述
    /// </summary>
    public class UserVIPPayConditionInfo
    {
        public UserVIPPayConditionInfo() { }

        /// <summary>
        /// 价格区间列表
        /// </summary>
        [JsonProperty("price_list")]
        public List<PayPriceInfo> PriceList { get; set; }

        /// <summary>
        /// 买家个人信息
        /// </summary>
        [JsonProperty("user_info")]
        public PayUserInfo UserInfo { get; set; }
    }
}
