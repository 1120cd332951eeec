namespace RenraVex
{
    /// <summary>
    /// 课程打卡事务
    /// </summary>
    public class CourseClockInTran
    {
        /// <summary>
        /// 是否打卡成功
        /// </summary>
        public bool IsClockInSuccess { get; set; }
        /// <summary>
        /// 已打卡天
        /// </summary>
        public int TotalClockInDays { get; set; }
    }
}
