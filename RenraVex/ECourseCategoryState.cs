namespace RenraVex
{
    /// <summary>
    /// 首页学习推荐的固定分类: 默认推文行(按视频/阅读/听力标志)与种子用户推荐行换成这些分类号,
    /// "更多"按它打开对应页面; 其他分类号是接口的栏目号
    /// </summary>
    public enum ECourseCategoryState
    {
        /// <summary>
        /// 视频课程(打开今日视频)
        /// </summary>
        VIP课程 = 1,

        /// <summary>
        /// 阅读课程(没有"更多"页)
        /// </summary>
        阅读课程 = 2,

        /// <summary>
        /// 听力课程(打开今日更新)
        /// </summary>
        听力课程 = 3,

        /// <summary>
        /// 精听版(种子用户推荐, 打开最新上架)
        /// </summary>
        精听版 = 4
    }
}
