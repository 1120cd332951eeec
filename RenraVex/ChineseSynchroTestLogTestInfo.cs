/*
 * Holds one answered question as a log entry, mapping each property to a snake_case JSON key
 * through Newtonsoft attributes; reply and reply2 fill two separate answer lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    public class ChineseSynchroTestLogTestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public int QuestionId { get; set; }

        [JsonProperty(PropertyName = "type")]
        public int QuestionType { get; set; }

        [JsonProperty(PropertyName = "point")]
        public int QuestionPoint { get; set; }

        [JsonProperty(PropertyName = "catid")]
        public int KnowledgeId { get; set; }

        [JsonProperty(PropertyName = "used_time")]
        public int UsedTime { get; set; }

        [JsonProperty(PropertyName = "reply")]
        public List<string> AnswerList { get; set; }

        [JsonProperty(PropertyName = "reply2")]
        public List<string> AnswerList2 { get; set; }

        /// <summary>
        /// QuestionSubCount is excluded from JSON in both directions, so it stays 0 after
        /// deserializing until other code sets it.
        /// </summary>
        [JsonIgnore]
        public int QuestionSubCount { get; set; }
    }
}
