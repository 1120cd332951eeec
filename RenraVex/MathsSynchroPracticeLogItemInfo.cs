/*
 * Carries one maths unit practice result as Json.NET writes it for upload: unit, level, score,
 * time taken, finish time and the per-question results.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 数学单元练习的上传日志项（math_setsyntestlog 的 log_list），每题结果与同步讲解测试的相同
    /// </summary>
    public class MathsSynchroPracticeLogItemInfo
    {
        [JsonProperty(PropertyName = "two_unit_id")]
        public int UnitId { get; set; }

        [JsonProperty(PropertyName = "fromid")]
        public int FromId { get; set; }

        [JsonProperty(PropertyName = "level")]
        public int Level { get; set; }

        /// <summary>
        /// 得分（百分制）
        /// </summary>
        [JsonProperty(PropertyName = "point")]
        public int Point { get; set; }

        /// <summary>
        /// 用时（秒）
        /// </summary>
        [JsonProperty(PropertyName = "used_time")]
        public int UsedTime { get; set; }

        /// <summary>
        /// 完成时间（Unix 秒）
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public long Timestamp { get; set; }

        /// <summary>
        /// No property here sets NullValueHandling, so an unset list is written as "test_result":
        /// null rather than being left out.
        /// </summary>
        [JsonProperty(PropertyName = "test_result")]
        public List<SynchroExplainTestingExamLogTestInfo> TestResultList { get; set; }
    }
}
