namespace RenraVex
{
    /// <summary>
    /// VIP使用次数提示信息
    /// </summary>
    public class VIPCountPromptInfo
    {
        /// <summary>
        /// 总次数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 剩余次数
        /// </summary>
        public int SurplusCount { get; set; }
    }
}
