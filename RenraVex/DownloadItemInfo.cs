using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 下载管理中的一项（来自 UserAritcleTable 的记录，进度随下载更新）
    /// </summary>
    public class DownloadItemInfo : PropertyChangedBase
    {
        /// <summary>
        /// 文章（资源）ID，也是下载文件名
        /// </summary>
        public int ArticleId { get; set; }

        /// <summary>
        /// 文章名称
        /// </summary>
        public string ArticleName { get; set; }

        /// <summary>
        /// 文章类型（大于4为视频）
        /// </summary>
        public int ArticleType { get; set; }

        /// <summary>
        /// 资源页面类型（1 普通 2 精品）
        /// </summary>
        public int ArticleLevel { get; set; }

        /// <summary>
        /// 所属节目ID
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 所属节目名称
        /// </summary>
        public string ProgramName { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 播放地址
        /// </summary>
        public string PlayUrl { get; set; }

        private double downloadPercent;
        /// <summary>
        /// 下载百分比
        /// </summary>
        public double DownloadPercent
        {
            get { return downloadPercent; }
            set { Set(ref downloadPercent, value); }
        }

        private int downloadStatus;
        /// <summary>
        /// 下载状态（1 等待 2 下载中 0 失败 -1 完成）
        /// </summary>
        public int DownloadStatus
        {
            get { return downloadStatus; }
            set { Set(ref downloadStatus, value); }
        }

        private string statusText;
        /// <summary>
        /// 状态文字
        /// </summary>
        public string StatusText
        {
            get { return statusText; }
            set { Set(ref statusText, value); }
        }

        private string fileSizeText;
        /// <summary>
        /// 已下载文件大小
        /// </summary>
        public string FileSizeText
        {
            get { return fileSizeText; }
            set { Set(ref fileSizeText, value); }
        }
    }
}
