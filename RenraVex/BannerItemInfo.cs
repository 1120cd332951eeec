/*
 * Holds one banner entry as Json.NET reads it from a server response, and instances fill the
 * banner_list of BoutiqueCourseHomeDataInfo. Each member is an auto-property bound to a snake_case
 * JSON key through JsonProperty. The type holds no logic. Integer members marked
 * NullValueHandling.Ignore keep their default 0 when the server sends null, and string members
 * simply take null.
 */
using System;

namespace RenraVex
{
    /// <summary>
    /// 轮播图数据信息
    /// </summary>
    public class BannerItemInfo
    {

        /// <summary>
        /// Bound to banner_id. With NullValueHandling.Ignore a JSON null is skipped instead of
        /// failing conversion to int, so both a null and a missing key leave 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("banner_id",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BannerId
        {
            get;
            set;
        }

        /// <summary>
        /// 是否展示当前轮播图，1 展示 2 不展示
        /// </summary>
        [Newtonsoft.Json.JsonProperty("num",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Num
        {
            // Only 1 and 2 are documented, so a 0 here means the server sent null or omitted num.
            get;
            set;
        }

        /// <summary>
        /// 轮加图地址路径
        /// </summary>
        [Newtonsoft.Json.JsonProperty("banner")]
        public string Banner
        {
            get;
            set;
        }

        /// <summary>
        /// 轮播图跳转地址
        /// </summary>
        [Newtonsoft.Json.JsonProperty("url")]
        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// 轮播图操作类型  1 通过拼接URL 进入新闻视频详细页 2 临时URL 直接用 WebView 打开
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Type
        {
            // A missing or null type leaves 0, which is outside both documented values.
            get;
            set;
        }

        /// <summary>
        /// 轮播文章存放的分类ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CatId
        {
            get;
            set;
        }

        /// <summary>
        /// 轮播图标题
        /// </summary>
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// 轮播图指令类型，指定列表显示，例如 can 指下次英语口语, 回音spk
		/// </summary>
        [Newtonsoft.Json.JsonProperty("lmpic")]
        public string Lmpic
        {
            get;
            set;
        }

        /// <summary>
        /// 轮播图操作类型  url：展示 App 的 WebView 地址 news:展示分类列表 app:跳转到 App
		/// </summary>
        [Newtonsoft.Json.JsonProperty("brand")]
        public string Brand
        {
            // Held as text. A missing key leaves null, so any comparison against url, news or app
            // needs a null check first.
            get;
            set;
        }

        /// <summary>
        /// 轮播图类型标识，type = 1 的才用到这个字段，从 type = 1 的类型找哪个类型
		/// </summary>
        [Newtonsoft.Json.JsonProperty("brand_type")]
        public string BrandType
        {
            get;
            set;
        }


        /// <summary>
        /// 排序权重
        /// </summary>
        [Newtonsoft.Json.JsonProperty("weight",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Weight
        {
            // Declared as a string although it is a weight, so a JSON number 10 arrives as the
            // text "10". Parse it before ordering, because as text "10" sorts before "9". With
            // Ignore, a null value is also left out when serializing.
            get;
            set;
        }

        /// <summary>
        /// 轮播图展示类型id，ios专有可忽略
        /// </summary>
        [Newtonsoft.Json.JsonProperty("showcatids")]
        public object ShowCatIdList
        {
            // Typed object, so Json.NET keeps whatever shape arrives: an array becomes a JArray,
            // an object a JObject, and a plain value its boxed primitive. Readers must test the
            // runtime type before use.
            get;
            set;
        }


        /// <summary>
        /// 是否精品课程，1 是 其他不是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_book",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsBook
        {
            get;
            set;
        }

        /// <summary>
        /// 轮播图顺序
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sort_order",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SortOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 轮播图点击次数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("click_count",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ClickCount
        {
            get;
            set;
        }

        /// <summary>
        /// 宫格推荐类型id，跳转的type也是1的精品课条件
        /// </summary>
        [Newtonsoft.Json.JsonProperty("banner_type_id",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BannerTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// 轮播图展示位置 408老版首页banner 409新版banner
        /// </summary>
        [Newtonsoft.Json.JsonProperty("display",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Display
        {
            get;
            set;
        }

        /// <summary>
        /// 是否展示：1展示 2不展示
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_web",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsWeb
        {
            // Uses the same 1/2 convention as Num, and reads 0 when the key is absent or null.
            get;
            set;
        }

        /// <summary>
        /// banner 来源： 404商品广告 458 小说封面 502新闻页
        /// </summary>
        [Newtonsoft.Json.JsonProperty("from_type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SourceType
        {
            get;
            set;
        }

        /// <summary>
        /// Bound to id. A null or missing id leaves 0, so 0 cannot be told apart from an absent
        /// value.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }


        /// <summary>
        /// Bound to dir_type with the same null handling. The same key also appears on the course
        /// item classes in this namespace.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("dir_type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DirType
        {
            get;
            set;
        }
    }
}
