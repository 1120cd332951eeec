using Caliburn.Micro;

namespace RaldaVel.Background
{
    /// <summary>
    /// 后台下载项
    /// </summary>
    public class BackgroundFileItem : PropertyChangedBase
    {
        #region 下载信息
        /// <summary>
        /// 文件Id(文章/资源Id 的字符串, 也是保存的文件名)
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 下载类型(1 音频, 存为 .mp3; 2 视频, 存为 .mp4)
        /// </summary>
        public int DownloadType { get; set; }

        /// <summary>
        /// 保存目录
        /// </summary>
        public string DownloadDirectory { get; set; }
        #endregion

        #region 下载状态
        private int downloadStatus = 1;

        /// <summary>
        /// 下载状态, 取值同 UserAritcleTable.DownloadStatus(1 正在等待; 2 正在下载; 0 下载失败; -1 下载成功)
        /// </summary>
        public int DownloadStatus
        {
            get { return downloadStatus; }
            set { Set(ref downloadStatus, value); }
        }

        private double downloadPercent;

        /// <summary>
        /// 下载百分比(0-100)
        /// </summary>
        public double DownloadPercent
        {
            get { return downloadPercent; }
            set { Set(ref downloadPercent, value); }
        }
        #endregion
    }
}
