/*
 * Holds the sync and kouyu points, passes and exam counts for a course, using the same six syn_
 * and kouyu_ keys as CourseReportInfo but naming the speaking ones KouYu. All are ints that read 0
 * on a JSON null.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseTestScoreProgressInfo
    {
        [JsonProperty(PropertyName = "syn_point", NullValueHandling = NullValueHandling.Ignore)]
        public int SyncPoint { get; set; }

        [JsonProperty(PropertyName = "syn_pass", NullValueHandling = NullValueHandling.Ignore)]
        public int SyncPass { get; set; }

        [JsonProperty(PropertyName = "kouyu_point", NullValueHandling = NullValueHandling.Ignore)]
        public int KouYuPoint { get; set; }

        [JsonProperty(PropertyName = "kouyu_pass", NullValueHandling = NullValueHandling.Ignore)]
        public int KouYuPass { get; set; }

        [JsonProperty(PropertyName = "syn_exam_num", NullValueHandling = NullValueHandling.Ignore)]
        public int SyncExamNum { get; set; }

        [JsonProperty(PropertyName = "kouyu_exam_num", NullValueHandling = NullValueHandling.Ignore)]
        public int KouYuExamNum { get; set; }
    }
}
