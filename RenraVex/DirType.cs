namespace RenraVex
{
    /// <summary>
    /// 节目目录类型(接口 dir_type): 0 进入纯音频的节目详情, 其余进入文稿详情, 2 为文稿音频同步(双语对照)
    /// </summary>
    public enum DirType
    {
        /// <summary>
        /// 纯音频
        /// </summary>
        纯音频 = 0,

        /// <summary>
        /// 文稿音频同步
        /// </summary>
        文稿音频同步 = 2
    }
}
