/*
 * Holds one wrong question from the error book, read by Newtonsoft.Json. The question_read value
 * can arrive in two shapes, so it is captured as an untyped object and later converted into
 * QuestionReadList or QuestionReadText. Both of those properties are JsonIgnore, so the serializer
 * never fills or writes them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 错题本里的一道错题
    /// </summary>
    public class SynchroTestingErrorBookTopicInfo
    {
        /// <summary>
        /// 题目Id，删除错题时作为 qid 发送
        /// </summary>
        [JsonProperty(PropertyName = "qid", NullValueHandling = NullValueHandling.Ignore)]
        public int QuestionId { get; set; }

        /// <summary>
        /// qid and type tolerate a JSON null and stay 0; the string keys simply become null.
        /// </summary>
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public int TopicType { get; set; }

        [JsonProperty(PropertyName = "question_desc")]
        public string QuestionDesc { get; set; }

        [JsonProperty(PropertyName = "question")]
        public string QuestionText { get; set; }

        /// <summary>
        /// 阅读材料：可能是讲解句列表（JArray），也可能是文本，读取后分别转到下面两个属性
        /// </summary>
        [JsonProperty(PropertyName = "question_read")]
        public object QuestionRead { get; set; }

        /// <summary>
        /// JsonIgnore keeps this derived form out of the JSON, so only the raw question_read value
        /// round-trips.
        /// </summary>
        [JsonIgnore]
        public List<ChapterExplainInfo> QuestionReadList { get; set; }

        [JsonIgnore]
        public string QuestionReadText { get; set; }

        /// <summary>
        /// 选择题的选项；不是选择题时为 null
        /// </summary>
        [JsonProperty(PropertyName = "option")]
        public List<string> Option { get; set; }

        /// <summary>
        /// 正确答案，多空题用"|"分隔
        /// </summary>
        [JsonProperty(PropertyName = "answer")]
        public string Answer { get; set; }

        [JsonProperty(PropertyName = "analyze")]
        public string Analyze { get; set; }

        /// <summary>
        /// 做错的时间（Unix 秒）
        /// </summary>
        [JsonProperty(PropertyName = "time", NullValueHandling = NullValueHandling.Ignore)]
        public long TopicTime { get; set; }
    }
}
