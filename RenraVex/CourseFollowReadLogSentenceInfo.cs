/*
 * Holds one sentence of a follow-read log: its en text plus start and end values, which read 0
 * when JSON gives null.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseFollowReadLogSentenceInfo
    {
        [JsonProperty(PropertyName = "en")]
        public string SentenceEnglish { get; set; }

        [JsonProperty(PropertyName = "start", NullValueHandling = NullValueHandling.Ignore)]
        public int SentenceStart { get; set; }

        [JsonProperty(PropertyName = "end", NullValueHandling = NullValueHandling.Ignore)]
        public int SentenceEnd { get; set; }
    }
}
