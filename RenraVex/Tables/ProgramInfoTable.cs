using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 频道表
    /// </summary>
    [Table("ProgramInfo")]
    public class ProgramInfoTable : IUserTableMapping
    {
        /// <summary>
        /// Channel ids come from the server, and ProgramSort sets the display order.
        /// </summary>
        [PrimaryKey]
        public int ProgramId { get; set; }

        public string ProgramName { get; set; }

        public string ProgramImgUrl { get; set; }

        public int ProgramType { get; set; }

        /// <summary>
        /// 是否是教材专用
        /// </summary>
        public bool ProgramIsBook { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int ProgramSort { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public string ProgramPubTime { get; set; }

        /// <summary>
        /// 目录类型
        /// </summary>
        public int ProgramDirType { get; set; }

        /// <summary>
        /// 是否收藏（关注）
        /// </summary>
        public bool IsSubscribe { get; set; }
    }
}
