using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 子分类下单个课程的扩展信息
    /// </summary>
    public class CategorySubItemResEx : PropertyChangedBase
    {
        /// <summary>
        /// 课程信息，补位项为空
        /// </summary>
        private CategorySubItemRes subItemInfo;
        /// <summary>
        /// 课程信息，补位项为空
        /// </summary>
        public CategorySubItemRes SubItemInfo
        {
            get { return subItemInfo; }
            set { Set(ref subItemInfo, value); }
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        private bool isShow;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get { return isShow; }
            set { Set(ref isShow, value); }
        }
    }
}
