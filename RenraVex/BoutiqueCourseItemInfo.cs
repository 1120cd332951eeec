/*
 * Holds one boutique course, as returned in hot_list of the home response and menu_list of the
 * category response. Integers marked NullValueHandling.Ignore fall back to 0 on a JSON null, but
 * CategoryId lacks that setting and throws on null. Several keys, such as catid, is_book,
 * playcost, rank and dir_type, repeat on CategoryArticleItemInfoRes, partly with different CLR
 * types.
 */
using System;

namespace RenraVex
{
    /// <summary>
    /// 精品课 - 单个课程信息
    /// </summary>
    public class BoutiqueCourseItemInfo
    {

        /// <summary>
        /// Bound to is_book, which elsewhere in this namespace is documented as 1 for a boutique
        /// course. A null or missing value leaves 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_book",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsBook
        {
            get;
            set;
        }

        /// <summary>
        /// 难度系数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("rank",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Rank
        {
            get;
            set;
        }

        /// <summary>
        /// 课程ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CatId
        {
            get;
            set;
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catname")]
        public string CatName
        {
            get;
            set;
        }

        /// <summary>
        /// 是否购买 1已购买 2未购买
        /// </summary>
        [Newtonsoft.Json.JsonProperty("price",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Price
        {
            // Read as purchase status, per its summary, rather than as an amount. A value of 0
            // means the key was null or absent.
            get;
            set;
        }

        /// <summary>
        /// 是否应试课程 1应试 小于1的为不是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("exam_type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ExamType
        {
            get;
            set;
        }

        /// <summary>
        /// 消费积分
        /// </summary>
        [Newtonsoft.Json.JsonProperty("playcost",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PlayCost
        {
            // Declared as int here, while CategoryArticleItemInfoRes and CategorySubItemRes
            // declare playcost as double.
            get;
            set;
        }

        /// <summary>
        /// 关注人数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("guanzhu",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int GuanZhu
        {
            get;
            set;
        }

        /// <summary>
        /// 缩略图
        /// </summary>
        [Newtonsoft.Json.JsonProperty("lmpic")]
        public string Lmpic
        {
            get;
            set;
        }

        /// <summary>
        /// 大图
        /// </summary>
        [Newtonsoft.Json.JsonProperty("thumb_big")]
        public string ThumbBig
        {
            get;
            set;
        }

        /// <summary>
        /// 点击次数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("linkcount",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Hits
        {
            get;
            set;
        }

        /// <summary>
        /// 视频缩略图
        /// </summary>
        [Newtonsoft.Json.JsonProperty("videothumb")]
        public string VideoThumb
        {
            get;
            set;
        }

        /// <summary>
        /// 文章数量
        /// </summary>
        [Newtonsoft.Json.JsonProperty("num",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Num
        {
            get;
            set;
        }

        /// <summary>
        /// 更新日期
        /// </summary>
        [Newtonsoft.Json.JsonProperty("updatetime")]
        public string UpDatetime
        {
            // Kept as the raw string the server sends, with no parsing here.
            get;
            set;
        }

        /// <summary>
        /// 时间戳
        /// </summary>
        [Newtonsoft.Json.JsonProperty("timestamp",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Timestamp
        {
            // A long, so values beyond the int range still fit, unlike the int used for the same
            // key on CategoryArticleItemInfoRes.
            get;
            set;
        }

        /// <summary>
        /// 是否听同款 1是 小于1的为不是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ting",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Ting
        {
            get;
            set;
        }


        /// <summary>
        /// 文章的名字 
        /// </summary>
        [Newtonsoft.Json.JsonProperty("article_title")]
        public string ArticleTitle
        {
            get;
            set;
        }

        /// <summary>
        /// 栏目的类型
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Type
        {
            // Reads 0 when type is absent or null.
            get;
            set;
        }


        /// <summary>
        /// Bound to dir_type, with the same null handling as the other integers.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("dir_type",
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DirType
        {
            get;
            set;
        }


        /// <summary>
        /// 精品课分类对应的ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("kind_id")]
        public int CategoryId
        {
            // Has no NullValueHandling.Ignore, so a JSON null for kind_id throws during
            // deserialization. A missing key leaves 0.
            get;
            set;
        }

        /// <summary>
        /// 精品课分类对应的名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("kind_name")]
        public string CategoryName
        {
            get;
            set;
        }

        /// <summary>
        /// 应试是否完结 1-未完结 2-已完结
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_finish",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsFinish
        {
            // Only 1 and 2 are documented, so 0 means no value arrived and matches neither state.
            get;
            set;
        }
    }
}
