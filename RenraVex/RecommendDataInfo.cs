namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 推荐数据信息
    /// </summary>
    public class RecommendDataInfo : PropertyChangedBase
    {
        /// <summary>
        /// 栏目标识
        /// </summary>
        private int categoryId;
        /// <summary>
        /// 栏目标识
        /// </summary>
        public int CategoryId
        {
            get { return categoryId; }
            // One recommended group: a column and its article list.
            set { Set(ref categoryId, value); }
        }
        /// <summary>
        /// 栏目名称
        /// </summary>
        private string categoryName;
        /// <summary>
        /// 栏目名称
        /// </summary>
        public string CategoryName
        {
            get { return categoryName; }
            set { Set(ref categoryName, value); }
        }
        /// <summary>
        /// 推荐文章列表
        /// </summary>
        private BindableCollection<ArticleItemInfo> recommendArticleList;
        /// <summary>
        /// 推荐文章列表
        /// </summary>
        public BindableCollection<ArticleItemInfo> RecommendArticleList
        {
            get { return recommendArticleList; }
            // Items are normally built with the Parse helpers of ModelExtension.
            set { Set(ref recommendArticleList, value); }
        }
        /// <summary>
        /// 题目模板类型
        /// </summary>
        public int ArticleTemplateCategory { get; set; }
    }
}
