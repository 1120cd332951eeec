/*
 * Holds a second-level category: its ID and name plus the CategorySubItemRes courses listed under
 * menu_list.
 */
using System;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 课程分类二级栏目数据
    /// </summary>
    public class CategorySubDataItemRes
    {
        /// <summary>
        /// 课程分类ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catid")]
        public int CatId
        {
            get;
            set;
        }

        /// <summary>
        /// 课程分类名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("channel")]
        public string CatName
        {
            // Bound to channel, not to catname like the other CatName properties in this
            // namespace.
            get;
            set;
        }

        /// <summary>
        /// 课程类型，值为：1=二级
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type")]
        public int Type
        {
            // Has no null handling, so a JSON null for type throws, whereas
            // CategorySubItemRes.Type tolerates it.
            get;
            set;
        }

        /// <summary>
        /// 课程分类对应的课程数据列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("menu_list")]
        public List<CategorySubItemRes> CategoryList
        {
            get;
            set;
        }


    }
}
