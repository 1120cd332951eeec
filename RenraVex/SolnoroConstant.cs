namespace RenraVex
{
    /// <summary>
    /// 程序常量
    /// </summary>
    public static class SolnoroConstant
    {
        /// <summary>
        /// 生词本上次同步时间(Unix 时间)的保存键
        /// </summary>
        public const string WordBookSyncTime = nameof(WordBookSyncTime);
    }
}
