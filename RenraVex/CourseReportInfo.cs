/*
 * Holds a course report as read from JSON: sync and speaking points, passes and exam counts, sign
 * values, total time used, average point, news_gold and rank. Every property is an int that
 * ignores JSON null, so a missing or null value reads as 0.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseReportInfo
    {
        [JsonProperty(PropertyName = "syn_point", NullValueHandling = NullValueHandling.Ignore)]
        public int SyncPoint { get; set; }

        [JsonProperty(PropertyName = "syn_pass", NullValueHandling = NullValueHandling.Ignore)]
        public int SyncPass { get; set; }

        /// <summary>
        /// Speaking properties come from keys prefixed kouyu_, and Sync properties from keys
        /// prefixed syn_.
        /// </summary>
        [JsonProperty(PropertyName = "kouyu_point", NullValueHandling = NullValueHandling.Ignore)]
        public int SpeakingPoint { get; set; }

        [JsonProperty(PropertyName = "kouyu_pass", NullValueHandling = NullValueHandling.Ignore)]
        public int SpeakingPass { get; set; }

        [JsonProperty(PropertyName = "news_sign", NullValueHandling = NullValueHandling.Ignore)]
        public int NewsSign { get; set; }

        [JsonProperty(PropertyName = "used_time_all", NullValueHandling = NullValueHandling.Ignore)]
        public int UsedTimeAll { get; set; }

        [JsonProperty(PropertyName = "avg_point", NullValueHandling = NullValueHandling.Ignore)]
        public int AvgPoint { get; set; }

        [JsonProperty(PropertyName = "news_gold", NullValueHandling = NullValueHandling.Ignore)]
        public int NewsGold { get; set; }

        /// <summary>
        /// Rank holds the raw rank number; 0 also results when rank is null or missing.
        /// </summary>
        [JsonProperty(PropertyName = "rank", NullValueHandling = NullValueHandling.Ignore)]
        public int Rank { get; set; }

        [JsonProperty(PropertyName = "syn_exam_num", NullValueHandling = NullValueHandling.Ignore)]
        public int SyncExamNum { get; set; }

        [JsonProperty(PropertyName = "kouyu_exam_num", NullValueHandling = NullValueHandling.Ignore)]
        public int SpeakingExamNum { get; set; }

        /// <summary>
        /// NewsSignCondition reads news_sign_con, a separate key from the news_sign behind
        /// NewsSign.
        /// </summary>
        [JsonProperty(PropertyName = "news_sign_con", NullValueHandling = NullValueHandling.Ignore)]
        public int NewsSignCondition { get; set; }
    }
}
