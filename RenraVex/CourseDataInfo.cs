/*
 * Wraps the course_list key as a list of CourseInfo, null when the key is missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseDataInfo
    {
        [JsonProperty(PropertyName = "course_list")]
        public List<CourseInfo> CourseList { get; set; }
    }
}
