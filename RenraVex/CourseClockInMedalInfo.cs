/*
 * Describes one check-in medal: its day threshold, its image and whether it has been earned.
 */
namespace RenraVex
{
    /// <summary>
    /// Used for both the continue_medal and total_medal lists of CourseClockInDataInfo. No member
    /// sets null handling, so a JSON null in need_day or is_get throws during deserialization.
    /// </summary>
    public class CourseClockInMedalInfo
    {
        /// <summary>
        /// 连续打卡达到天数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("need_day")]
        public int NeedDay
        {
            get;
            set;
        }

        /// <summary>
        /// 勋章图片
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pic")]
        public string MedalImage
        {
            get;
            set;
        }

        /// <summary>
        /// 是否达成，1是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_get")]
        public int IsGet
        {
            get;
            set;
        }


    }
}
