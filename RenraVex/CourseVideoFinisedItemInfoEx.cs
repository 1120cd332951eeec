namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 课程已完成列表单项信息扩充信息
    /// </summary>
    public class CourseVideoFinisedItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 已完成的课程信息
        /// </summary>
        private CourseVideoFinisedItemInfo courseInfo;
        /// <summary>
        /// 已完成的课程信息
        /// </summary>
        public CourseVideoFinisedItemInfo CourseInfo
        {
            get { return courseInfo; }
            // Wraps the finished-course record so the three star images can change without
            // altering it.
            set { Set(ref courseInfo, value); }
        }
        /// <summary>
        /// 星星1地址
        /// </summary>
        private string oneStarUrl;
        /// <summary>
        /// 星星1地址
        /// </summary>
        public string OneStarUrl
        {
            get { return oneStarUrl; }
            // Each star holds its own image address, so the view picks lit or unlit images per
            // star; a score maps to how many of the three show as lit.
            set { Set(ref oneStarUrl, value); }
        }
        /// <summary>
        /// 星星2地址
        /// </summary>
        private string twoStarUrl;
        /// <summary>
        /// 星星2地址
        /// </summary>
        public string TwoStarUrl
        {
            get { return twoStarUrl; }
            // Second star image, set the same way as the first.
            set { Set(ref twoStarUrl, value); }
        }
        /// <summary>
        /// 星星3地址
        /// </summary>
        private string threeStarUrl;
        /// <summary>
        /// 星星3地址
        /// </summary>
        public string ThreeStarUrl
        {
            get { return threeStarUrl; }
            set { Set(ref threeStarUrl, value); }
        }
    }
}
