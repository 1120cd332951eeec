/*
 * Wraps a boutique course filter entry with a selection flag for binding. Both setters go through
 * Caliburn.Micro's Set, which stores the value and raises PropertyChanged only when it differs
 * from the old one.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 精品课分类筛选项扩展信息
    /// </summary>
    public class BoutiqueCourseCategoryFilterInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 筛选项信息
        /// </summary>
        private BoutiqueCourseCategoryFilterInfo filterInfo;
        /// <summary>
        /// 筛选项信息
        /// </summary>
        public BoutiqueCourseCategoryFilterInfo FilterInfo
        {
            get { return filterInfo; }
            set { Set(ref filterInfo, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            // Setting the same selection state again raises no notification, so the bound view is
            // not updated.
            set { Set(ref isSelected, value); }
        }
    }
}
