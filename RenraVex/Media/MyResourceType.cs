namespace RenraVex.Media
{
    /// <summary>
    /// 本地资料（下载）类型
    /// </summary>
    public enum MyResourceType
    {
        /// <summary>
        /// 音频，下载到 Audio 目录，下载类型 1
        /// </summary>
        Audio = 1
    }
}
