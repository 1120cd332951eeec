/*
 * Holds one course as shown in a user's course lists, mapping server keys to descriptive names
 * such as CourseId and AttentionNum. Several flags (is_book, rank, isattention, close, ting) are
 * strings here, so a JSON number 1 arrives as the text "1" and must be compared as a string.
 * StudyProgress has no JsonProperty attribute, so it is filled only if the payload has a key
 * matching its own name.
 */
namespace RenraVex
{
    /// <summary>
    /// 课程信息
    /// </summary>
    public class CourseDataItemInfo
    {
        /// <summary>
        /// 课程编号
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CourseId
        {
            get;
            set;
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catname")]
        public string CourseName
        {
            get;
            set;
        }

        /// <summary>
        /// 是否精品课，true是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_book")]
        public string IsBook
        {
            // As a string, it holds the server's text unchanged, and a missing key leaves null, so
            // comparisons need a null check.
            get;
            set;
        }

        /// <summary>
        /// 课程难度系数，显示n颗⭐
        /// </summary>
        [Newtonsoft.Json.JsonProperty("rank")]
        public string CourseLevel
        {
            // A star count kept as text. Parse it before using it as a number, and expect null
            // when rank is missing.
            get;
            set;
        }

        /// <summary>
        /// 课程图标
        /// </summary>
        [Newtonsoft.Json.JsonProperty("lmpic")]
        public string CourseImage
        {
            get;
            set;
        }

        /// <summary>
        /// 课程类型，1是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("classtype",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CourseType
        {
            // Bound to classtype, while CourseArtType below takes the type key.
            get;
            set;
        }

        /// <summary>
        /// 文章类型，1是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CourseArtType
        {
            get;
            set;
        }

        /// <summary>
        /// 关注人数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("guanzhu",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int AttentionNum
        {
            get;
            set;
        }

        /// <summary>
        /// 是否已关注，true已关注
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isattention")]
        public string IsAttention
        {
            // A string flag. A null or missing isattention leaves null rather than a false value.
            get;
            set;
        }

        /// <summary>
        /// 专辑文章数量
        /// </summary>
        [Newtonsoft.Json.JsonProperty("num",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ArticleNum
        {
            get;
            set;
        }

        /// <summary>
        /// 更新日期
        /// </summary>
        [Newtonsoft.Json.JsonProperty("updatetime")]
        public string UpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 是否已购买
        /// </summary>
        [Newtonsoft.Json.JsonProperty("close")]
        public string IsClose
        {
            get;
            set;
        }

        /// <summary>
        /// 是否听同款
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ting")]
        public string IsTing
        {
            get;
            set;
        }

        /// <summary>
        /// 类型顶级id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TopId
        {
            get;
            set;
        }

        /// <summary>
        /// 类型顶级名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topname")]
        public string TopName
        {
            get;
            set;
        }

        /// <summary>
        /// 已经学完的数量
        /// </summary>
        [Newtonsoft.Json.JsonProperty("finishcount",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int FinishCount
        {
            get;
            set;
        }

        /// <summary>
        /// 学习进度 ，0-100
        /// </summary>
        public int StudyProgress
        {
            // The range 0 to 100 is not checked here, and the setter stores any int.
            get;
            set;
        }


    }
}
