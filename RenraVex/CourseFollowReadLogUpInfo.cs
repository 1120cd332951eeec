/*
 * Carries one follow-read result with article, type, program id, time used, point, accuracy,
 * fluency, integrity, audio URL and per-sentence entries, under snake_case keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseFollowReadLogUpInfo
    {
        /// <summary>
        /// The int properties have no NullValueHandling setting, so a JSON null for any of them
        /// makes Newtonsoft throw instead of giving 0.
        /// </summary>
        [JsonProperty(PropertyName = "news_id")]
        public int ArticleId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string ArticleTitle { get; set; }

        [JsonProperty(PropertyName = "type")]
        public int FollowReadType { get; set; }

        [JsonProperty(PropertyName = "catid")]
        public int ProgramId { get; set; }

        [JsonProperty(PropertyName = "used_time")]
        public int UsedTime { get; set; }

        [JsonProperty(PropertyName = "point")]
        public int Point { get; set; }

        [JsonProperty(PropertyName = "accuracy")]
        public int Accuracy { get; set; }

        [JsonProperty(PropertyName = "fluency")]
        public int Fluency { get; set; }

        [JsonProperty(PropertyName = "integrity")]
        public int Integrity { get; set; }

        [JsonProperty(PropertyName = "audio_url")]
        public string AudioUrl { get; set; }

        [JsonProperty(PropertyName = "sentences")]
        public List<CourseFollowReadLogSentenceInfo> SentenceList { get; set; }

        /// <summary>
        /// IsUpSuccess and UpCount have no attributes, so by default they are serialized under
        /// their own property names.
        /// </summary>
        public bool IsUpSuccess { get; set; }
        public int UpCount { get; set; }
    }
}
