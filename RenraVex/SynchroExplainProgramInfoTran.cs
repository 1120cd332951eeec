namespace RenraVex
{
    /// <summary>
    /// 从单元列表页面跳转到配音展示页面的跳转信息
    /// </summary>
    public class SynchroExplainProgramInfoTran
    {
        /// <summary>
        /// 选中配音的章节Id
        /// </summary>
        public int ChapterId { get; set; }

        /// <summary>
        /// 配音单元Id
        /// </summary>
        public int UnitId { get; set; }

        /// <summary>
        /// 选中配音的章节成绩
        /// </summary>
        public int Score { get; set; }
    }
}
