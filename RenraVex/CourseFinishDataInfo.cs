namespace RenraVex
{
    /// <summary>
    /// 已完成课程的学习统计
    /// </summary>
    public class CourseFinishDataInfo
    {
        /// <summary>
        /// 学习分钟数
        /// </summary>
        public int MinuteNum { get; set; }

        /// <summary>
        /// 学习课程数
        /// </summary>
        public int CourseNum { get; set; }

        /// <summary>
        /// 获得的可可豆数
        /// </summary>
        public int SolnoRoBeansNum { get; set; }
    }
}
