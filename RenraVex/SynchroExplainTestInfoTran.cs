namespace RenraVex
{
    /// <summary>
    /// 同步讲解测试完成后发出的消息
    /// </summary>
    public class SynchroExplainTestInfoTran
    {
        /// <summary>
        /// 是否数学测试
        /// </summary>
        public bool IsMaths { get; set; }

        /// <summary>
        /// 是否语文测试
        /// </summary>
        public bool IsChinese { get; set; }

        /// <summary>
        /// 测试得分（百分制）
        /// </summary>
        public int SyncTestingScore { get; set; }
    }
}
