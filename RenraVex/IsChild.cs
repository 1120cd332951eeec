namespace RenraVex
{
    /// <summary>
    /// 分类是否有子分类（接口 is_child 的值）：有子分类的分类打开子分类页，没有的直接打开课程列表
    /// </summary>
    public enum IsChild
    {
        /// <summary>
        /// 没有子分类
        /// </summary>
        False = 0,

        /// <summary>
        /// 有子分类
        /// </summary>
        True = 1
    }
}
