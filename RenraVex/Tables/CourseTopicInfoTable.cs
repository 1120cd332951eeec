/*
 * Maps the TopicInfo SQLite table, one row per TopicId. Each row stores the topic's name, image,
 * level, course count and type, book flag, member-only flag, collection state and collect time.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 专题表
    /// </summary>
    [Table("TopicInfo")]
    public class CourseTopicInfoTable : IUserTableMapping
    {
        /// <summary>
        /// The caller supplies this key; SQLite does not assign it.
        /// </summary>
        [PrimaryKey]
        public int TopicId { get; set; }

        public string TopicName { get; set; }

        public string TopicImg { get; set; }

        public int TopicLevel { get; set; }

        public int CouseCount { get; set; }

        public int CourseType { get; set; }

        public int IsBook { get; set; }

        /// <summary>
        /// 是否会员专属（0 不是）
        /// </summary>
        public bool IsVIP { get; set; }

        /// <summary>
        /// 是否已经收藏
        /// </summary>
        public bool IsCollect { get; set; }

        /// <summary>
        /// 专题收藏时间
        /// </summary>
        public long CollectTime { get; set; }
    }
}
