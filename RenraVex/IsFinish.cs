namespace RenraVex
{
    /// <summary>
    /// 精品课是否完结(接口 is_finish): 0-未完结 1-已完结
    /// </summary>
    public enum IsFinish
    {
        /// <summary>
        /// 未完结(显示"更新至N期")
        /// </summary>
        未完结 = 0,

        /// <summary>
        /// 已完结(显示"共N期")
        /// </summary>
        完结 = 1
    }
}
