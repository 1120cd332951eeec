/*
 * Holds one top-level course category column and, under cmenu, the CategoryItemInfoRes courses it
 * contains. CatImage and CatImageWP come from two separate keys, catpic and catpic_wp, filled
 * independently. CatId has no null handling, so a JSON null for catid fails deserialization, and
 * CategoryList stays null when cmenu is absent.
 */
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 课程分类栏目信息数据
    /// </summary>
    public class CategoryDataItemRes
    {
        /// <summary>
        /// 栏目ID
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
        /// 栏目图标
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catpic")]
        public string CatImage
        {
            get;
            set;
        }


        /// <summary>
        /// 栏目图标
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catpic_wp")]
        public string CatImageWP
        {
            get;
            set;
        }


        /// <summary>
        /// 课程分类对应的课程数据列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cmenu")]
        public List<CategoryItemInfoRes> CategoryList
        {
            get;
            set;
        }

    }
}
