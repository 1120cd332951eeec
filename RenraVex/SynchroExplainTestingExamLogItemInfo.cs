/*
 * Represents one explain-test attempt, written by Newtonsoft.Json both to the local cache and for
 * the upload. TestResultList holds one SynchroExplainTestingExamLogTestInfo per answered question.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 同步讲解测试的考试记录：本地缓存保存，完成后上传
    /// </summary>
    public class SynchroExplainTestingExamLogItemInfo
    {
        /// <summary>
        /// catid and news_id have no NullValueHandling, so unlike the response classes, a JSON null
        /// here fails deserialization instead of leaving 0.
        /// </summary>
        [JsonProperty(PropertyName = "catid")]
        public int ProgramId { get; set; }

        [JsonProperty(PropertyName = "news_id")]
        public int ChapterId { get; set; }

        /// <summary>
        /// 总分（百分制）
        /// </summary>
        [JsonProperty(PropertyName = "point")]
        public int Point { get; set; }

        /// <summary>
        /// 所有题目用时之和（秒）
        /// </summary>
        [JsonProperty(PropertyName = "used_time")]
        public int UsedTime { get; set; }

        /// <summary>
        /// 完成时间（Unix 时间）
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public long Timestamp { get; set; }

        [JsonProperty(PropertyName = "test_result")]
        public List<SynchroExplainTestingExamLogTestInfo> TestResultList { get; set; }

        /// <summary>
        /// 以下两项没有特性，只是本地状态：是否做完，成绩是否已上传
        /// </summary>
        public bool IsFinishExam { get; set; }
        /// <summary>
        /// Newtonsoft.Json still writes IsFinishExam and IsUpScore under their own property names
        /// by default, which is how they survive in the local cache. They are also included
        /// whenever this object is serialized.
        /// </summary>
        public bool IsUpScore { get; set; }
    }
}
