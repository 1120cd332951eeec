using System;

namespace RaldaVel.Background
{
    /// <summary>
    /// 上传下载进度
    /// </summary>
    public class UpDownProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 进度百分比(100 为完成)
        /// </summary>
        public double ProgressPercentage { get; set; }

        /// <summary>
        /// 已传输字节
        /// </summary>
        public long BytesTransferred { get; set; }

        /// <summary>
        /// 总字节
        /// </summary>
        public long TotalBytes { get; set; }
    }
}
