namespace RenraVex.Media
{
    /// <summary>
    /// 课程文章的等级类型，存入 UserAritcleTable.ArticleLevel
    /// </summary>
    public enum ClassArticleLevelType
    {
        /// <summary>
        /// 初中级，与其它音频课程保存的等级 1 相同
        /// </summary>
        PrimaryIntermediate = 1
    }
}
