/*
 * Holds one maths textbook as Json.NET reads it from the server's JSON, mapping the book_id, name,
 * ico and shortname keys onto these properties.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 一本数学教材（math_getcourselist 的列表项，也是 math_getbookdetailinfo 的详情），键名与
    /// CourseUnitDataInfo 的教材头一致
    /// </summary>
    public class MathsCourseInfo
    {
        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null for book_id is skipped, so CourseId stays 0
        /// instead of failing to convert null to int.
        /// </summary>
        [JsonProperty(PropertyName = "book_id", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string CourseName { get; set; }

        [JsonProperty(PropertyName = "ico")]
        public string CourseImage { get; set; }

        /// <summary>
        /// 出版社简称
        /// </summary>
        [JsonProperty(PropertyName = "shortname")]
        public string PressName { get; set; }
    }
}
