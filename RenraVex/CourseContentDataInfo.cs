/*
 * Groups course content items under one category: fid gives CategoryId, title gives CategoryName,
 * and child_arr fills CourseContentList with CourseContentItemInfo entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseContentDataInfo
    {
        [JsonProperty(PropertyName = "fid", NullValueHandling = NullValueHandling.Ignore)]
        public int CategoryId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string CategoryName { get; set; }

        [JsonProperty(PropertyName = "child_arr")]
        public List<CourseContentItemInfo> CourseContentList { get; set; }
    }
}
