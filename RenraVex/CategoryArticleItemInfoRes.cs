/*
 * Carries one course row from a category article list response, bound key by key to the server's
 * snake_case JSON. Counts and flags are ints that read 0 when the server sends null or omits them.
 * The three cost fields are doubles, so fractional amounts survive. Several keys of
 * BoutiqueCourseItemInfo reappear under other names, such as num as ArticleNum, guanzhu as
 * SubscribeNum and lmpic as CatImage, and timestamp is an int here rather than a long.
 */
namespace RenraVex
{
    /// <summary>
    /// 课程文章数据信息
    /// </summary>
    public class CategoryArticleItemInfoRes
    {
        /// <summary>
        /// 标题
        /// </summary>
        [Newtonsoft.Json.JsonProperty("article_title")]
        public string ArticleTitle
        {
            get;
            set;
        }

        /// <summary>
        /// 是否精品课
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_book",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsBank
        {
            // Bound to is_book, the key the other course classes expose as IsBook. A null or
            // absent value leaves 0.
            get;
            set;
        }

        /// <summary>
        /// 课程难度系数，显示n颗⭐
        /// </summary>
        [Newtonsoft.Json.JsonProperty("rank",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Rank
        {
            get;
            set;
        }

        /// <summary>
        /// 相关文章数量，显示xx篇文章
        /// </summary>
        [Newtonsoft.Json.JsonProperty("num",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ArticleNum
        {
            // Bound to num, which BannerItemInfo uses as a 1/2 display flag instead of a count.
            get;
            set;
        }

        /// <summary>
        /// 订阅数量，显示xx人关注
        /// </summary>
        [Newtonsoft.Json.JsonProperty("guanzhu",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SubscribeNum
        {
            get;
            set;
        }

        /// <summary>
        /// 播放量，显示xx人阅读
        /// </summary>
        [Newtonsoft.Json.JsonProperty("linkcount",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Hits
        {
            get;
            set;
        }

        /// <summary>
        /// 收听积分，显示“X积分/次”
        /// </summary>
        [Newtonsoft.Json.JsonProperty("playcost",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double PlayScore
        {
            // A double, so a value such as 1.5 is kept as sent, unlike the int PlayCost on
            // BoutiqueCourseItemInfo.
            get;
            set;
        }

        /// <summary>
        /// 购买价格
        /// </summary>
        [Newtonsoft.Json.JsonProperty("price",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double Price
        {
            // Here price is an amount held as a double, while BoutiqueCourseItemInfo maps the same
            // key to an int documented as purchase status.
            get;
            set;
        }

        /// <summary>
        /// 下载消费，显示“X积分/小时”
        /// </summary>
        [Newtonsoft.Json.JsonProperty("downloadcost",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double DownloadScore
        {
            get;
            set;
        }

        /// <summary>
        /// 视频的第一帧图片
        /// </summary>
        [Newtonsoft.Json.JsonProperty("videothumb")]
        public string VideoThumbUrl
        {
            get;
            set;
        }

        /// <summary>
        /// 返回课程编号，进入课程列表时传入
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
        /// 缩略图
        /// </summary>
        [Newtonsoft.Json.JsonProperty("lmpic")]
        public string CatImage
        {
            get;
            set;
        }

        /// <summary>
        /// 时间戳
        /// </summary>
        [Newtonsoft.Json.JsonProperty("timestamp",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Timestamp
        {
            // An int holds at most 2,147,483,647, and Json.NET rejects a larger JSON integer for
            // this property. BoutiqueCourseItemInfo uses long for the same key.
            get;
            set;
        }

        /// <summary>
        /// 更新日期
        /// </summary>
        [Newtonsoft.Json.JsonProperty("updatetime")]
        public string UpDatetime
        {
            get;
            set;
        }

        /// <summary>
        /// 是否已购买，1已购买，其他为未购买
        /// </summary>
        [Newtonsoft.Json.JsonProperty("close",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsClose
        {
            // Bound to close. Only 1 counts as bought, so a 0 from a null or absent key reads as
            // not bought.
            get;
            set;
        }

        /// <summary>
        /// 是否听同款
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ting",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Ting
        {
            get;
            set;
        }

        /// <summary>
        /// 课程类型，值为：1=二级
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ArticleType
        {
            // Bound to type, and only the value 1 is documented.
            get;
            set;
        }

        /// <summary>
        /// 类型顶级id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TopId
        {
            get;
            set;
        }

        /// <summary>
        /// Bound to topname with no null handling. Being a string, it simply stays null on a JSON
        /// null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topname")]
        public string TopName
        {
            get;
            set;
        }


        /// <summary>
        /// 是否正在听该课程，1是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("play",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsPlay
        {
            get;
            set;
        }

        /// <summary>
        /// 是否外部链接课程，1是 0不是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_web",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsExternalLLink
        {
            // Bound to is_web, which BannerItemInfo documents with values 1 and 2. Here the
            // summary uses 1 and 0, and an absent key also reads 0.
            get;
            set;
        }

        /// <summary>
        /// 外部链接课程地址
        /// </summary>
        [Newtonsoft.Json.JsonProperty("url")]
        public string ExternalLLinkUrl
        {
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
    }
}
