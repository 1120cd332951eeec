/*
 * Holds one unit from the math unit-practice list JSON; the ignore setting on its numeric ids
 * makes a JSON null leave them at 0.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 数学单元练习的单元列表项（math_getsynexamunitlist）
    /// </summary>
    public class MathSynchroPracticeUnitDataInfo
    {
        /// <summary>
        /// 单元Id，请求关卡与题目时作为 two_unit_id 发送
        /// </summary>
        [JsonProperty(PropertyName = "two_unit_id", NullValueHandling = NullValueHandling.Ignore)]
        public int UnitId { get; set; }

        /// <summary>
        /// 题目来源Id，请求关卡与题目时作为 fromid 发送
        /// </summary>
        [JsonProperty(PropertyName = "fromid", NullValueHandling = NullValueHandling.Ignore)]
        public int FromId { get; set; }

        /// <summary>
        /// Unit title from the JSON; a string can take a JSON null as is, so this property has no
        /// null-handling setting.
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string UnitName { get; set; }
    }
}
