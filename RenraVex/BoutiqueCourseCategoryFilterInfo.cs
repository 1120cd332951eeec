/*
 * Describes one filter option on the boutique course category page, read from an element of
 * kind_list.
 */
namespace RenraVex
{
    /// <summary>
    /// 精品课分类筛选
    /// </summary>
    public class BoutiqueCourseCategoryFilterInfo
    {

        /// <summary>
        /// Bound to id. A null or absent value leaves 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// Uses kind_id, the key that BoutiqueCourseCategoryInfo and BoutiqueCourseItemInfo expose
        /// as CategoryId.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("kind_id",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int KindId
        {
            get;
            set;
        }

        /// <summary>
        /// Bound to top_kind_id and tolerates null like the other integers here, reading 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("top_kind_id",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TopKindId
        {
            get;
            set;
        }
        /// <summary>
        /// 标题
        /// </summary>
        [Newtonsoft.Json.JsonProperty("kind_name")]
        public string KindName
        {
            get;
            set;
        }

    }
}
