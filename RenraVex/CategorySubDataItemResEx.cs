using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 子分类页的一组分类扩展信息
    /// </summary>
    public class CategorySubDataItemResEx : PropertyChangedBase
    {
        /// <summary>
        /// 分类ID
        /// </summary>
        private int catId;
        /// <summary>
        /// 分类ID
        /// </summary>
        public int CatId
        {
            get { return catId; }
            set { Set(ref catId, value); }
        }

        /// <summary>
        /// 分类名称
        /// </summary>
        private string catName;
        /// <summary>
        /// 分类名称
        /// </summary>
        public string CatName
        {
            get { return catName; }
            set { Set(ref catName, value); }
        }

        /// <summary>
        /// 分类类型
        /// </summary>
        private int catType;
        /// <summary>
        /// 分类类型
        /// </summary>
        public int CatType
        {
            get { return catType; }
            set { Set(ref catType, value); }
        }

        /// <summary>
        /// 预览的子课程（固定三项）
        /// </summary>
        private BindableCollection<CategorySubItemResEx> categoryList;
        /// <summary>
        /// 预览的子课程（固定三项）
        /// </summary>
        public BindableCollection<CategorySubItemResEx> CategoryList
        {
            get { return categoryList; }
            set { Set(ref categoryList, value); }
        }
    }
}
