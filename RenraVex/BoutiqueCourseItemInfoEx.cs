using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 精品课单个课程扩展信息
    /// </summary>
    public class BoutiqueCourseItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 课程信息
        /// </summary>
        private BoutiqueCourseItemInfo courseInfo;
        /// <summary>
        /// 课程信息
        /// </summary>
        public BoutiqueCourseItemInfo CourseInfo
        {
            get { return courseInfo; }
            set { Set(ref courseInfo, value); }
        }

        /// <summary>
        /// 价格显示文本
        /// </summary>
        private string payShowText;
        /// <summary>
        /// 价格显示文本
        /// </summary>
        public string PayShowText
        {
            get { return payShowText; }
            set { Set(ref payShowText, value); }
        }

        /// <summary>
        /// 更新期数文本
        /// </summary>
        private string updateText;
        /// <summary>
        /// 更新期数文本
        /// </summary>
        public string UpdateText
        {
            get { return updateText; }
            set { Set(ref updateText, value); }
        }

        /// <summary>
        /// 列表项宽度
        /// </summary>
        private double itemWidth;
        /// <summary>
        /// 列表项宽度
        /// </summary>
        public double ItemWidth
        {
            get { return itemWidth; }
            // Reset on every window resize at the 920 breakpoint.
            set { Set(ref itemWidth, value); }
        }
    }
}
