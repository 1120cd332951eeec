/*
 * Maps a follow-read result reply: id as the string LogId, per as the int BeatPercent, and
 * recom_list as a list of CourseProgramInfo.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseFollowReadResultDataInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string LogId { get; set; }

        [JsonProperty(PropertyName = "per")]
        public int BeatPercent { get; set; }

        [JsonProperty(PropertyName = "recom_list")]
        public List<CourseProgramInfo> ProgramList { get; set; }
    }
}
