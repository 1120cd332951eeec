namespace RenraVex
{
    /// <summary>
    /// 栏目详情的期段选择项
    /// </summary>
    public class ProgramSelectionsInfo
    {
        /// <summary>
        /// 期段文本，如 "21-40"
        /// </summary>
        public string Intervals { get; set; }

        /// <summary>
        /// 对应的页码
        /// </summary>
        public int SearchPage { get; set; }
    }
}
