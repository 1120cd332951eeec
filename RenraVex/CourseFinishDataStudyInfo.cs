/*
 * Summarises a study record: the course count, the elapsed seconds and the credits earned today.
 * Each reads 0 when the server sends null or omits it.
 */
namespace RenraVex
{
    /// <summary>
    /// 课程完成的相关数据-学习信息
    /// </summary>
    public class CourseFinishDataStudyInfo
    {
        /// <summary>
        /// 学习课程的总数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("studycount",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int StudyCount
        {
            get;
            set;
        }

        /// <summary>
        /// 完成的时间，单位是秒
        /// </summary>
        [Newtonsoft.Json.JsonProperty("seconds",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int FinishSeconds
        {
            // Stored as whole seconds in an int; for example, 150 means two and a half minutes. No
            // conversion happens here.
            get;
            set;
        }

        /// <summary>
        /// 当日获取的积分
        /// </summary>
        [Newtonsoft.Json.JsonProperty("credits",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Credits
        {
            get;
            set;
        }

    }
}
