/*
 * Maps one chapter of a course unit: book, unit and txt ids, full and short title, audio URL, hits
 * and point.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseUnitChapterInfo
    {
        /// <summary>
        /// CourseId reads book_id and ChapterId reads txt_id, so the property names do not match
        /// the JSON keys.
        /// </summary>
        [JsonProperty(PropertyName = "book_id", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId { get; set; }

        [JsonProperty(PropertyName = "unit_id", NullValueHandling = NullValueHandling.Ignore)]
        public int UnitId { get; set; }

        [JsonProperty(PropertyName = "txt_id", NullValueHandling = NullValueHandling.Ignore)]
        public int ChapterId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string ChapterName { get; set; }

        [JsonProperty(PropertyName = "sub_title")]
        public string ChapterShortName { get; set; }

        [JsonProperty(PropertyName = "voice_url")]
        public string AudioUrl { get; set; }

        [JsonProperty(PropertyName = "hits", NullValueHandling = NullValueHandling.Ignore)]
        public int Hits { get; set; }

        /// <summary>
        /// Score reads point and, like the other ints, becomes 0 when JSON gives null.
        /// </summary>
        [JsonProperty(PropertyName = "point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score { get; set; }
    }
}
