/*
 * Maps a course with its units: book id, name, press names, icon, grade, three int enable values,
 * chapter total and the unitInfo list. Each int ignores JSON null and keeps 0; strings and the
 * list take null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseUnitDataInfo
    {
        [JsonProperty(PropertyName = "book_id", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string CourseName { get; set; }

        /// <summary>
        /// PressName reads shortname while PressShortName reads press_shortname; these are two
        /// different keys.
        /// </summary>
        [JsonProperty(PropertyName = "shortname")]
        public string PressName { get; set; }

        [JsonProperty(PropertyName = "press_shortname")]
        public string PressShortName { get; set; }

        [JsonProperty(PropertyName = "ico")]
        public string CourseImage { get; set; }

        [JsonProperty(PropertyName = "grade", NullValueHandling = NullValueHandling.Ignore)]
        public int GradeId { get; set; }

        [JsonProperty(PropertyName = "is_ting", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableTing { get; set; }

        [JsonProperty(PropertyName = "is_kouyu", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableKouYu { get; set; }

        [JsonProperty(PropertyName = "is_bjz", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableReciteSentence { get; set; }

        [JsonProperty(PropertyName = "txt_total", NullValueHandling = NullValueHandling.Ignore)]
        public int ChapterTotal { get; set; }

        /// <summary>
        /// UnitList uses the camelCase key unitInfo, unlike the snake_case keys elsewhere, and
        /// holds CourseUnitInfo items that carry only a unit id.
        /// </summary>
        [JsonProperty(PropertyName = "unitInfo")]
        public List<CourseUnitInfo> UnitList { get; set; }
    }
}
