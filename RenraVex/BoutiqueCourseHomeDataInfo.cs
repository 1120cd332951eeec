/*
 * Groups the four lists that make up the boutique course home response: categories, banners,
 * topics and hot courses, each bound to its own JSON key. Each list is null until Json.NET finds
 * its key, so a response without hot_list leaves HotList null rather than empty. The element types
 * are the sibling classes in this namespace.
 */
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 精品课首页相关数据
    /// </summary>
    public class BoutiqueCourseHomeDataInfo
    {

        /// <summary>
        /// 精品课分类
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cate_list")]
        public List<BoutiqueCourseCategoryInfo> CategoryList
        {
            get;
            set;
        }

        /// <summary>
        /// 精品课banner
        /// </summary>
        [Newtonsoft.Json.JsonProperty("banner_list")]
        public List<BannerItemInfo> BannerList
        {
            get;
            set;
        }

        /// <summary>
        /// 专题ID列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topic_list")]
        public List<BoutiqueCourseTopicInfo> TopicList
        {
            get;
            set;
        }

        /// <summary>
        /// 热门课程
        /// </summary>
        [Newtonsoft.Json.JsonProperty("hot_list")]
        public List<BoutiqueCourseItemInfo> HotList
        {
            get;
            set;
        }

    }
}
