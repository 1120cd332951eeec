using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 买家个人信息
    /// </summary>
    public class PayUserInfo
    {
        /// <summary>
        /// VIP 到期时间（日期文本，为空表示没有）
        /// </summary>
        [JsonProperty("end_time")]
        public string EndTime { get; set; }
    }
}
