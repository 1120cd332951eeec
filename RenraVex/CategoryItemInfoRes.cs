/*
 * Describes one course inside the cmenu list of a category column.
 */
namespace RenraVex
{
    /// <summary>
    /// 课程分类数据信息
    /// </summary>
    public class CategoryItemInfoRes
    {
        /// <summary>
        /// 课程编号
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catid")]
        public int CatId
        {
            get;
            set;
        }

        /// <summary>
        /// 栏目名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catname")]
        public string CatName
        {
            get;
            set;
        }

        /// <summary>
        /// 是否有二级类型的课程
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_child")]
        public int IsChild
        {
            // An int flag with no null handling: a JSON null throws, and a missing key leaves 0,
            // which is indistinguishable from a sent 0.
            get;
            set;
        }

    }
}
