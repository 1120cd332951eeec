/*
 * Wraps a listening course record with the follow state and study progress that a view binds to.
 * Every setter goes through Caliburn.Micro's Set, which raises PropertyChanged only on an actual
 * change.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 听力课程扩展信息（也作为关注、取消关注的消息）
    /// </summary>
    public class CourseDataItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 课程信息
        /// </summary>
        private CourseDataItemInfo coursesDataInfo;
        /// <summary>
        /// 课程信息
        /// </summary>
        public CourseDataItemInfo CoursesDataInfo
        {
            get { return coursesDataInfo; }
            // Replacing the record raises a change for CoursesDataInfo only. This wrapper does not
            // announce edits made to fields inside the record.
            set { Set(ref coursesDataInfo, value); }
        }

        /// <summary>
        /// 是否已关注
        /// </summary>
        private bool isAttention;
        /// <summary>
        /// 是否已关注
        /// </summary>
        public bool IsAttention
        {
            get { return isAttention; }
            set { Set(ref isAttention, value); }
        }

        /// <summary>
        /// 学习进度（百分比）
        /// </summary>
        private double progressValue;
        /// <summary>
        /// 学习进度（百分比）
        /// </summary>
        public double ProgressValue
        {
            get { return progressValue; }
            // ProgressValue and ProgressShowValue are stored independently, so setting one leaves
            // the other unchanged and callers must keep them in step.
            set { Set(ref progressValue, value); }
        }

        /// <summary>
        /// 进度条显示值，如 "30,200"
        /// </summary>
        private string progressShowValue;
        /// <summary>
        /// 进度条显示值，如 "30,200"
        /// </summary>
        public string ProgressShowValue
        {
            get { return progressShowValue; }
            set { Set(ref progressShowValue, value); }
        }
    }
}
