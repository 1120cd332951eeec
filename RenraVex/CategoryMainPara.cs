/*
 * Defines the Newtonsoft.Json shape of a home category request: HomeCategoryDataPara carries
 * counts and flags plus a list of HomeCategoryItemPara entries, one per category.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// No property here is marked Ignore, so every int is written on serialization, 0 included, and
    /// CategoryList is written as null when unset.
    /// </summary>
    public class HomeCategoryDataPara
    {
        [JsonProperty("level")]
        public int CategoryLevel
        {
            get;
            set;
        }

        [JsonProperty("articlecount")]
        public int CategoryArtCount
        {
            get;
            set;
        }

        [JsonProperty("newest_num")]
        public int LatestCount
        {
            get;
            set;
        }

        [JsonProperty("is_web")]
        public int QueryExternalLLink
        {
            get;
            set;
        }

        [JsonProperty("recom_num")]
        public int BoutiqueCount
        {
            get;
            set;
        }

        [JsonProperty("catidlist")]
        public IList<HomeCategoryItemPara> CategoryList
        {
            get;
            set;
        }

        [JsonProperty("flag")]
        public int Flag
        {
            get;
            set;
        }
    }

    public class HomeCategoryItemPara
    {
        [JsonProperty("catid")]
        public int CategoryId
        {
            get;
            set;
        }

        [JsonProperty("catname")]
        public string CategoryName
        {
            get;
            set;
        }

        /// <summary>
        /// Per-category count under the count key, separate from articlecount on the parent.
        /// </summary>
        [JsonProperty("count")]
        public int ArticleCount
        {
            get;
            set;
        }

        /// <summary>
        /// 1 有子级，0 没有
        /// </summary>
        [JsonProperty("is_child")]
        public int IsChild
        {
            get;
            set;
        }
    }
}
