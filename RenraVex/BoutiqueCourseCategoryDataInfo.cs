/*
 * Wraps the boutique course category page response: kind_list deserializes into filter entries and
 * menu_list into course items. Neither list has an initializer, so each stays null when its key is
 * absent.
 */
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 精品课分类页相关数据
    /// </summary>
    public class BoutiqueCourseCategoryDataInfo
    {
        /// <summary>
        /// 精品课分类筛选信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("kind_list")]
        public List<BoutiqueCourseCategoryFilterInfo> FilterList
        {
            get;
            set;
        }

        /// <summary>
        /// 精品课分类列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("menu_list")]
        public List<BoutiqueCourseItemInfo> CourseList
        {
            get;
            set;
        }

    }
}
