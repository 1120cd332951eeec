namespace RenraVex
{
    /// <summary>
    /// 错题变动后通知错题本刷新的消息
    /// </summary>
    public class TestingErrorTopicMessageTran
    {
        /// <summary>
        /// 要刷新的列表类型，1 为错题本
        /// </summary>
        public int ListType { get; set; }
    }
}
