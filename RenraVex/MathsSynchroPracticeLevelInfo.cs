/*
 * Describes one level of a maths unit practice as read from JSON; each of the three integers
 * ignores a JSON null, so that value stays 0.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 数学单元练习的一个关卡：关卡号、练习人数与我的最好成绩
    /// </summary>
    public class MathsSynchroPracticeLevelInfo
    {
        /// <summary>
        /// 关卡号，请求题目时作为 level 发送
        /// </summary>
        [JsonProperty(PropertyName = "level", NullValueHandling = NullValueHandling.Ignore)]
        public int Level { get; set; }

        /// <summary>
        /// Number of users who have practised this level, read from user_cnt.
        /// </summary>
        [JsonProperty(PropertyName = "user_cnt", NullValueHandling = NullValueHandling.Ignore)]
        public int PersonCount { get; set; }

        /// <summary>
        /// 我的成绩（百分制），未练习为 0
        /// </summary>
        [JsonProperty(PropertyName = "point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score { get; set; }
    }
}
