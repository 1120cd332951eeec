namespace RenraVex.Media
{
    /// <summary>
    /// 文章下载状态，存入 UserAritcleTable.DownloadStatus
    /// </summary>
    public enum ArticleDownloadStatus
    {
        /// <summary>
        /// 播放文件已下载。下载时写入的状态是 1，其它页面把非 0 都当作已下载。
        /// </summary>
        PlayFileDownloaded = 1
    }
}
