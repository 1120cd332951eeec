/*
 * Describes one boutique course category, as listed in the cate_list of
 * BoutiqueCourseHomeDataInfo.
 */
namespace RenraVex
{
    /// <summary>
    /// 精品课 - 分类
    /// </summary>
    public class BoutiqueCourseCategoryInfo
    {
        /// <summary>
        /// 分类ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("kind_id")]
        public int CategoryId
        {
            // Has no NullValueHandling.Ignore, so a JSON null for kind_id makes deserialization
            // throw. A missing key still leaves 0.
            get;
            set;
        }

        /// <summary>
        /// 分类名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("kind_name")]
        public string CategoryName
        {
            get;
            set;
        }

        /// <summary>
        /// 分类图标
        /// </summary>
        [Newtonsoft.Json.JsonProperty("image")]
        public string CategoryImage
        {
            get;
            set;
        }


    }
}
