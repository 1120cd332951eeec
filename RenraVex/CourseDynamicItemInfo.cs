/*
 * Holds one entry of a course activity feed: a user's comment together with the course, article
 * and topic it belongs to. Author fields (uid, username, icon, level, type_flag) arrive with the
 * content, so each item carries both the comment and its author's profile. Integer IDs and counts
 * read 0 when the server sends null, and DateLine is a long.
 */
namespace RenraVex
{
    /// <summary>
    /// 课程动态数据
    /// </summary>
    public class CourseDynamicItemInfo
    {
        /// <summary>
        /// 评论ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id
        {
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
        /// 文章ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("vid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Vid
        {
            // Bound to vid, and reads 0 when absent or null.
            get;
            set;
        }

        /// <summary>
        /// 用户ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("uid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UID
        {
            get;
            set;
        }

        /// <summary>
        /// 昵称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("username")]
        public string NickName
        {
            get;
            set;
        }

        /// <summary>
        /// 时间戳
        /// </summary>
        [Newtonsoft.Json.JsonProperty("dateline",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long DateLine
        {
            // A long, so a timestamp above the int range still fits. This class does not fix its
            // unit.
            get;
            set;
        }

        /// <summary>
        /// 评论内容
        /// </summary>
        [Newtonsoft.Json.JsonProperty("message")]
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        /// 用户类型
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type_flag")]
        public string TypeFlag
        {
            // A string, so a numeric flag arrives as text; for example, 1 becomes "1".
            get;
            set;
        }

        /// <summary>
        /// 头像
        /// </summary>
        [Newtonsoft.Json.JsonProperty("icon")]
        public string HeadIcon
        {
            get;
            set;
        }

        /// <summary>
        /// 文章标题，课程标题
        /// </summary>
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title
        {
            // One key serves both article and course titles, and Thumb below follows the same
            // pairing.
            get;
            set;
        }

        /// <summary>
        /// 用户等级
        /// </summary>
        [Newtonsoft.Json.JsonProperty("level",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Level
        {
            get;
            set;
        }

        /// <summary>
        /// 文章缩略图，课程缩略图
        /// </summary>
        [Newtonsoft.Json.JsonProperty("thumb")]
        public string Thumb
        {
            get;
            set;
        }

        /// <summary>
        /// 话题ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topicid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TopicId
        {
            // Reads 0 when the entry has no topic value, since null and a missing key both leave
            // the default.
            get;
            set;
        }

        /// <summary>
        /// 话题名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topicname")]
        public string TopicName
        {
            get;
            set;
        }

        /// <summary>
        /// 点赞量
        /// </summary>
        [Newtonsoft.Json.JsonProperty("hits",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Hits
        {
            // Bound to hits, which here counts likes rather than the views that linkcount holds on
            // the course classes.
            get;
            set;
        }
    }
}
