/*
 * Maps the table named Aritcle, one row per ArticleId. Each row holds the article's name and
 * content, links, collection state, download status and percent, channel id, last update time, and
 * the test flag, unit, subject and thumb.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 我的历史
    /// </summary>
    [Table("Aritcle")]
    public class UserAritcleTable : IUserTableMapping
    {
        /// <summary>
        /// The caller supplies this primary key, not AutoIncrement. The table is separate from
        /// ArticleInfo, so a row with the same ArticleId in each table is stored twice, once per
        /// table.
        /// </summary>
        [PrimaryKey]
        public int ArticleId { get; set; }
        public string AritcleName { get; set; }
        public string AritcleContent { get; set; }

        public int ArticleType { get; set; }
        public int ArticleSwitch { get; set; }
        public int ArticleLevel { get; set; }

        public string DownloadUrl { get; set; }
        public string PlayUrl { get; set; }
        public string ArticleImgUrl { get; set; }
        public string ArticlePubTime { get; set; }


        /// <summary>
        /// The collect time is stored as a string, while LastUpdateTime below is stored as a long.
        /// </summary>
        public string ArticleCollectTime { get; set; }
        public bool IsCollect { get; set; }

        /// <summary>
        /// 下载状态（1 正在等待；2 正在下载；0 下载失败；3 取消下载；-1下载成功）
        /// </summary>
        public int DownloadStatus { get; set; }

        /// <summary>
        /// 频道ID
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 最近更新时间
        /// </summary>
        public long LastUpdateTime { get; set; }

        /// <summary>
        /// 下载百分比
        /// </summary>
        public int DownloadPercent { get; set; }


        /// <summary>
        /// 是否有作业
        /// </summary>
        public bool IsHasTest { get; set; }

        /// <summary>
        /// 作业单元ID
        /// </summary>
        public int TestUnitId { get; set; }

        /// <summary>
        /// 作业科目
        /// </summary>
        public int TestSubject { get; set; }
        public string TestThumb { get; set; }
    }
}
