/*
 * Maps the ArticleInfo SQLite table and is marked IUserTableMapping. Each row is one ArticleId
 * with the article's display fields, download and play URLs, collection state, download status,
 * channel and expected total size.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 目录表
    /// </summary>
    [Table("ArticleInfo")]
    public class ArticleInfoTable : IUserTableMapping
    {
        /// <summary>
        /// ArticleId is a primary key without AutoIncrement, so the caller sets the id. Inserting a
        /// second row with an existing id breaks SQLite's primary-key uniqueness.
        /// </summary>
        [PrimaryKey]
        public int ArticleId { get; set; }
        public string ArticleName { get; set; }
        public string ArticleImgUrl { get; set; }
        public string ArticlePubTime { get; set; }
        public int ArticleType { get; set; }
        public int ArticleSwitch { get; set; }
        public int ArticleLevel { get; set; }
        public string DownloadUrl { get; set; }
        public string PlayUrl { get; set; }
        public string ArticleCollectTime { get; set; }
        public bool IsCollect { get; set; }

        /// <summary>
        /// 下载状态（1 正在等待；2 正在下载；0 下载失败；3 取消下载；-1下载成功）
        /// </summary>
        public int DownStatus { get; set; }

        /// <summary> 
        /// 更新时间戳,标记历史数据是否需要重置
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// 频道ID
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 文件大小KB，请求资源总大小，用来计算下载文件总大小
        /// </summary>
        public long FileTotalSize { get; set; }
    }
}
