namespace RenraVex
{
    /// <summary>
    /// 课程已完成事务
    /// </summary>
    public class CoursesFinishedTran
    {
        /// <summary>
        /// 课程标识
        /// </summary>
        public int CourseId { get; set; }
        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsFinished { get; set; }
        /// <summary>
        /// 是否及格了
        /// </summary>
        public bool IsSixtyScore { get; set; }
    }
}
