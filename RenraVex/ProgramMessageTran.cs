namespace RenraVex
{
    /// <summary>
    /// 播放页传给栏目详情页的消息
    /// </summary>
    public class ProgramMessageTran
    {
        /// <summary>
        /// 栏目（媒体）ID
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 是否需要打开购买提示
        /// </summary>
        public bool IsWantPay { get; set; }
    }
}
