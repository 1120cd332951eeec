/*
 * Maps one course entry from JSON with id, name, icon, download URL and further int fields; each
 * int ignores a JSON null and keeps 0.
 */
using System;
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseInfo
    {
        [JsonProperty(PropertyName = "course_id", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId { get; set; }

        [JsonProperty(PropertyName = "course_name")]
        public string CourseName { get; set; }

        /// <summary>
        /// TestType is read from is_test as an int, so it holds whatever number arrives rather than
        /// a bool.
        /// </summary>
        [JsonProperty(PropertyName = "is_test", NullValueHandling = NullValueHandling.Ignore)]
        public int TestType { get; set; }

        [JsonProperty(PropertyName = "version", NullValueHandling = NullValueHandling.Ignore)]
        public int Version { get; set; }

        [JsonProperty(PropertyName = "ico")]
        public string CourseImage { get; set; }

        [JsonProperty(PropertyName = "download_url")]
        public string DownloadUrl { get; set; }

        [JsonProperty(PropertyName = "is_bjz", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableReciteSentence { get; set; }
    }
}
