using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 课程动态扩展信息
    /// </summary>
    public class CourseDynamicItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 动态信息
        /// </summary>
        private CourseDynamicItemInfo dynamicInfo;
        /// <summary>
        /// 动态信息
        /// </summary>
        public CourseDynamicItemInfo DynamicInfo
        {
            get { return dynamicInfo; }
            set { Set(ref dynamicInfo, value); }
        }

        /// <summary>
        /// 难度文本
        /// </summary>
        private string levelTitle;
        /// <summary>
        /// 难度文本
        /// </summary>
        public string LevelTitle
        {
            get { return levelTitle; }
            set { Set(ref levelTitle, value); }
        }

        /// <summary>
        /// 时间文本
        /// </summary>
        private string timeTitle;
        /// <summary>
        /// 时间文本
        /// </summary>
        public string TimeTitle
        {
            get { return timeTitle; }
            set { Set(ref timeTitle, value); }
        }
    }
}
