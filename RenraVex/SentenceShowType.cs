namespace RenraVex
{
    /// <summary>
    /// 句子显示类型（SentenceInfo.SentenceType 的取值，与课程播放页的映射相同：类型3 → 1，类型4 → 2，其它 → 4）
    /// </summary>
    public enum SentenceShowType
    {
        /// <summary>
        /// 视频内容（课程类型3）
        /// </summary>
        MP4Content = 1,

        /// <summary>
        /// 音频内容（课程类型4）
        /// </summary>
        MP3Content = 2,

        /// <summary>
        /// 不显示视频的视频内容（其它类型）
        /// </summary>
        MP4_NoShowVideoContent = 4
    }
}
