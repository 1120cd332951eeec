/*
 * Holds a user's course check-in summary: streak and total counters, today's status, and two medal
 * lists for streak and cumulative goals. None of the integer members set NullValueHandling.Ignore,
 * so a JSON null in any of them fails deserialization, while a missing key leaves 0. Both medal
 * lists share the CourseClockInMedalInfo element type and stay null when their key is absent.
 */
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 课程打卡数据
    /// </summary>
    public class CourseClockInDataInfo
    {
        /// <summary>
        /// 连续天数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("continue_day")]
        public int ContinueDay
        {
            get;
            set;
        }

        /// <summary>
        /// 连续最高天数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("max_continue")]
        public int MaxContinue
        {
            get;
            set;
        }

        /// <summary>
        /// 累计签到天数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total_day")]
        public int TotalDay
        {
            get;
            set;
        }

        /// <summary>
        /// 听课篇数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("listen_num")]
        public int ListenNum
        {
            get;
            set;
        }

        /// <summary>
        /// 累计积分
        /// </summary>
        [Newtonsoft.Json.JsonProperty("max_point")]
        public int MaxPoint
        {
            get;
            set;
        }

        /// <summary>
        /// 今天是否已签到
        /// </summary>
        [Newtonsoft.Json.JsonProperty("today_sgin")]
        public int TodayClockIn
        {
            // Bound to the key today_sgin. It is an int flag that reads 0 when the key is missing.
            get;
            set;
        }

        /// <summary>
        /// 连续打卡徽章
        /// </summary>
        [Newtonsoft.Json.JsonProperty("continue_medal")]
        public List<CourseClockInMedalInfo> MedalList
        {
            get;
            set;
        }

        /// <summary>
        /// 累计打卡徽章
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total_medal")]
        public List<CourseClockInMedalInfo> TotalMedalList
        {
            // Filled from total_medal independently of MedalList. Each element carries its own
            // NeedDay threshold and IsGet flag.
            get;
            set;
        }


    }
}
