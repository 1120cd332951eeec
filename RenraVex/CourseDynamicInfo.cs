/*
 * Maps one record from JSON that ties a user (uid, username, user_ico) to a course name, chapter
 * title and thumbnail, with play count, score and a dateline held as a long. Int and long
 * properties ignore JSON null and keep 0.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseDynamicInfo
    {
        [JsonProperty(PropertyName = "uid", NullValueHandling = NullValueHandling.Ignore)]
        public int UserId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string CourseName { get; set; }

        [JsonProperty(PropertyName = "play_num", NullValueHandling = NullValueHandling.Ignore)]
        public int PlayNum { get; set; }

        [JsonProperty(PropertyName = "dateline", NullValueHandling = NullValueHandling.Ignore)]
        public long DateLine { get; set; }

        /// <summary>
        /// TimeString is excluded from JSON, so it stays null after deserializing until other code
        /// assigns it.
        /// </summary>
        [JsonIgnore]
        public string TimeString { get; set; }

        [JsonProperty(PropertyName = "news_id", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string ChapterName { get; set; }

        [JsonProperty(PropertyName = "thumb")]
        public string CourseImage { get; set; }

        [JsonProperty(PropertyName = "catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId { get; set; }

        /// <summary>
        /// RecordId reads id as a string while the other ids here are ints; a numeric JSON id still
        /// binds, as Newtonsoft converts it to text.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string RecordId { get; set; }

        [JsonProperty(PropertyName = "point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score { get; set; }

        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "user_ico")]
        public string UserIcon { get; set; }
    }
}
