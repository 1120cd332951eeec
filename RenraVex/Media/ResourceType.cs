namespace RenraVex.Media
{
    /// <summary>
    /// 请求章节内容时的资源类型
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// 文章（音频课程的文稿），GetChapterDataInfo 的类型 1
        /// </summary>
        Article = 1
    }
}
