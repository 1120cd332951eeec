/*
 * Maps one user's scored record for a course chapter: course, chapter and unit names, score, time
 * used, user name and icon, and a dateline held as a long. Int, long and the string RecordId
 * ignore JSON null.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseMyWorkInfo
    {
        [JsonProperty(PropertyName = "name")]
        public string CourseName { get; set; }

        [JsonProperty(PropertyName = "dateline", NullValueHandling = NullValueHandling.Ignore)]
        public long DateLine { get; set; }

        /// <summary>
        /// TimeString is excluded from JSON and stays null until other code sets it.
        /// </summary>
        [JsonIgnore]
        public string TimeString { get; set; }

        /// <summary>
        /// RecordId is a string with NullValueHandling.Ignore, so a null id is also left out when
        /// this object is serialized.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string RecordId { get; set; }

        [JsonProperty(PropertyName = "uid", NullValueHandling = NullValueHandling.Ignore)]
        public int UserId { get; set; }

        [JsonProperty(PropertyName = "catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId { get; set; }

        [JsonProperty(PropertyName = "news_id", NullValueHandling = NullValueHandling.Ignore)]
        public int NewsId { get; set; }

        [JsonProperty(PropertyName = "point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string ChapterName { get; set; }

        [JsonProperty(PropertyName = "catname")]
        public string UnitName { get; set; }

        [JsonProperty(PropertyName = "used_time", NullValueHandling = NullValueHandling.Ignore)]
        public int UsedTime { get; set; }

        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "user_ico")]
        public string UserIco { get; set; }
    }
}
