using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 错题本分类列表的一项：分类信息、错题总数、子分类与展开状态
    /// </summary>
    public class SynchroTestingErrorCategoryInfoEx : PropertyChangedBase
    {
        private SynchroTestingErrorCategoryInfo categoryInfo;

        /// <summary>
        /// 分类信息
        /// </summary>
        public SynchroTestingErrorCategoryInfo CategoryInfo
        {
            get { return categoryInfo; }
            set { Set(ref categoryInfo, value); }
        }

        private int categoryCount;

        /// <summary>
        /// 子分类错题数之和
        /// </summary>
        public int CategoryCount
        {
            get { return categoryCount; }
            set { Set(ref categoryCount, value); }
        }

        private BindableCollection<SynchroTestingErrorCategoryInfo> categorySubList;

        /// <summary>
        /// 子分类
        /// </summary>
        public BindableCollection<SynchroTestingErrorCategoryInfo> CategorySubList
        {
            get { return categorySubList; }
            set { Set(ref categorySubList, value); }
        }

        private bool isExpand;

        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpand
        {
            get { return isExpand; }
            set { Set(ref isExpand, value); }
        }
    }
}
