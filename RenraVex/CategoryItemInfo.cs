using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 分类页的一组分类信息
    /// </summary>
    public class CategoryItemInfo
    {
        /// <summary>
        /// 分类标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 分类图标
        /// </summary>
        public string IconUrl { get; set; }

        /// <summary>
        /// 子分类列表
        /// </summary>
        public BindableCollection<CategoryItemInfoRes> CategoryList { get; set; }
    }
}
