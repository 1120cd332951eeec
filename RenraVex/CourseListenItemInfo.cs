/*
 * Describes one recommended course from recommend_list, with its difficulty, name, thumbnail and
 * star rating.
 */
namespace RenraVex
{
    /// <summary>
    /// 为你推荐的课程信息
    /// </summary>
    public class CourseListenItemInfo
    {

        /// <summary>
        /// Bound to id. It tolerates null like the other integers here, reading 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// 课程难度等级
        /// </summary>
        [Newtonsoft.Json.JsonProperty("level",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Level
        {
            // Level and Rank come from separate keys, level and rank, and this class does not link
            // them.
            get;
            set;
        }

        /// <summary>
        /// 课程ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CatId
        {
            get;
            set;
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catname")]
        public string CatName
        {
            get;
            set;
        }

        /// <summary>
        /// 课程缩略图
        /// </summary>
        [Newtonsoft.Json.JsonProperty("lmpic")]
        public string Lmpic
        {
            get;
            set;
        }

        /// <summary>
        /// 课程几颗星
        /// </summary>
        [Newtonsoft.Json.JsonProperty("rank",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Rank
        {
            // A star count held as an int. It reads 0 when rank is null or absent.
            get;
            set;
        }


    }
}
