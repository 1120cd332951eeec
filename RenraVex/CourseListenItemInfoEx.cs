using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 课程首页推荐听力课程扩展信息
    /// </summary>
    public class CourseListenItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 听力课程信息
        /// </summary>
        private CourseListenItemInfo listenItemInfo;
        /// <summary>
        /// 听力课程信息
        /// </summary>
        public CourseListenItemInfo ListenItemInfo
        {
            get { return listenItemInfo; }
            set { Set(ref listenItemInfo, value); }
        }

        /// <summary>
        /// 外框宽度
        /// </summary>
        private int itemWidth;
        /// <summary>
        /// 外框宽度
        /// </summary>
        public int ItemWidth
        {
            get { return itemWidth; }
            set { Set(ref itemWidth, value); }
        }

        /// <summary>
        /// 外边距
        /// </summary>
        private string itemMargin;
        /// <summary>
        /// 外边距
        /// </summary>
        public string ItemMargin
        {
            get { return itemMargin; }
            set { Set(ref itemMargin, value); }
        }
    }
}
