namespace RenraVex.Media
{
    /// <summary>
    /// 文章下载状态，存入 UserAritcleTable.DownloadStatus
    /// </summary>
    public enum ArticleDownloadStatus
    {
        /// <summary>
        /// 播放文件已下载(UserAritcleTable: -1 下载成功)
        /// </summary>
        PlayFileDownloaded = -1
    }
}
