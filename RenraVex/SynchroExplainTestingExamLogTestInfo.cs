/*
 * Holds one question's answer record inside the exam log's TestResultList, written and read by
 * Newtonsoft.Json. None of the int keys use NullValueHandling, so a null value for any of them
 * makes deserialization fail rather than default to 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 同步讲解测试的单题答题记录，键名与 ChineseSynchroTestLogTestInfo 相同
    /// </summary>
    public class SynchroExplainTestingExamLogTestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public int QuestionId { get; set; }

        [JsonProperty(PropertyName = "type")]
        public int QuestionType { get; set; }

        /// <summary>
        /// 得分，满分 100
        /// </summary>
        [JsonProperty(PropertyName = "point")]
        public int QuestionPoint { get; set; }

        /// <summary>
        /// Here catid is the question's knowledge id, while catid in the parent exam log is the
        /// programme id.
        /// </summary>
        [JsonProperty(PropertyName = "catid")]
        public int KnowledgeId { get; set; }

        /// <summary>
        /// 本题用时（秒）
        /// </summary>
        [JsonProperty(PropertyName = "used_time")]
        public int UsedTime { get; set; }

        /// <summary>
        /// Answers are kept as strings under reply, whatever the question type.
        /// </summary>
        [JsonProperty(PropertyName = "reply")]
        public List<string> AnswerList { get; set; }

        /// <summary>
        /// 小题数，计分权重。没有特性，按属性名写入本地缓存，续做时才能重新计分
        /// </summary>
        public int QuestionSubCount { get; set; }
    }
}
