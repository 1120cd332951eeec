using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 视频课程当天打卡的本地记录
    /// </summary>
    public class CourseClockInLogInfo
    {
        /// <summary>
        /// 记录日期（Unix 时间）
        /// </summary>
        [JsonProperty("today_date", NullValueHandling = NullValueHandling.Ignore)]
        public long TodayDate { get; set; }

        /// <summary>
        /// 是否已完成课程
        /// </summary>
        [JsonProperty("is_finish_course", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsFinishCourse { get; set; }

        /// <summary>
        /// 是否已达到60分
        /// </summary>
        [JsonProperty("is_reach_sixty", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsReachSixtyScore { get; set; }
    }
}
