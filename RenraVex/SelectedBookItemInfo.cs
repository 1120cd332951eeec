/*
 * Newtonsoft.Json reads one selectable textbook into this class. Because book_id uses
 * NullValueHandling.Ignore, CourseId stays 0 when the server sends null.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 可选教材列表项，键名与 CourseUnitDataInfo 的教材头一致
    /// </summary>
    public class SelectedBookItemInfo
    {
        [JsonProperty(PropertyName = "book_id", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string CourseName { get; set; }

        [JsonProperty(PropertyName = "ico")]
        public string CourseImage { get; set; }
    }
}
