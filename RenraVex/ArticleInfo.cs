/*
 * Defines the Newtonsoft.Json shapes for article data. HomeArticleDataInfoRes describes one home
 * channel and nests a list of DefaultArticleItemInfoRes entries and a list of
 * CategoryArticleItemInfoRes entries, so one deserialization call fills the whole tree. The
 * classes hold no logic; JsonProperty maps each server key to a property. Numeric fields marked
 * NullValueHandling.Ignore stay at their default of 0 when the server sends null, because the
 * serializer skips the null instead of converting it into a value type. Strings and lists stay
 * null when their key is absent, so readers must check them before use.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// One article entry from the server. Every int and double here is marked Ignore, so a null in
    /// any of them reads back as 0 and does not fail the whole item.
    /// </summary>
    public class DefaultArticleItemInfoRes
    {
        /// <summary>
        /// 文章的id
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleId
        {
            get;
            set;
        }

        /// <summary>
        /// Filled from news_id, a different key from id, so the two values are read separately and
        /// can differ.
        /// </summary>
        [JsonProperty("news_id", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleNewsId
        {
            get;
            set;
        }

        [JsonProperty("title")]
        public string ArticleTitle
        {
            get;
            set;
        }

        [JsonProperty("thumb")]
        public string ArticleImg
        {
            get;
            set;
        }

        [JsonProperty("videothumb")]
        public string ArticleVideoImg
        {
            get;
            set;
        }

        [JsonProperty("download")]
        public string DownloadUrl
        {
            get;
            set;
        }

        [JsonProperty("playurl")]
        public string PlayUrl
        {
            get;
            set;
        }

        [JsonProperty("lrc")]
        public string ArticleLrc
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as an int rather than a bool, so callers compare it against numbers; it is 0 both
        /// when the key is null and when it is missing.
        /// </summary>
        [JsonProperty("islrc", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleIsLrc
        {
            get;
            set;
        }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleType
        {
            get;
            set;
        }

        [JsonProperty("switch", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleSwitch
        {
            get;
            set;
        }

        [JsonProperty("updatetime")]
        public string UpDateTime
        {
            get;
            set;
        }

        [JsonProperty("hits", NullValueHandling = NullValueHandling.Ignore)]
        public int Hits
        {
            get;
            set;
        }

        [JsonProperty("rank", NullValueHandling = NullValueHandling.Ignore)]
        public int Rank
        {
            get;
            set;
        }

        /// <summary>
        /// The playcost and downloadcost keys are read into ints named PlayScore and DownloadScore;
        /// a null in either leaves 0.
        /// </summary>
        [JsonProperty("playcost", NullValueHandling = NullValueHandling.Ignore)]
        public int PlayScore
        {
            get;
            set;
        }

        [JsonProperty("downloadcost", NullValueHandling = NullValueHandling.Ignore)]
        public int DownloadScore
        {
            get;
            set;
        }

        [JsonProperty("ismp4srt", NullValueHandling = NullValueHandling.Ignore)]
        public int IsMP4
        {
            get;
            set;
        }

        [JsonProperty("is_free", NullValueHandling = NullValueHandling.Ignore)]
        public int IsFree
        {
            get;
            set;
        }

        /// <summary>
        /// A double, unlike most numeric fields around it, so fractional values from the server
        /// keep their fraction.
        /// </summary>
        [JsonProperty("total", NullValueHandling = NullValueHandling.Ignore)]
        public double TotalCost
        {
            get;
            set;
        }

        [JsonProperty("mp3size", NullValueHandling = NullValueHandling.Ignore)]
        public double AudioSize
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as strings while mp3size is a double, so these values are the server's text and any
        /// arithmetic on them needs parsing first.
        /// </summary>
        [JsonProperty("mp3byte")]
        public string AudioBytes
        {
            get;
            set;
        }

        [JsonProperty("mp3len")]
        public string AudioLen
        {
            get;
            set;
        }

        [JsonProperty("shareurl")]
        public string ShareUrl
        {
            get;
            set;
        }

        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId
        {
            get;
            set;
        }

        [JsonProperty("catname")]
        public string CatName
        {
            get;
            set;
        }

        [JsonProperty("lmpic")]
        public string CatImage
        {
            get;
            set;
        }

        [JsonProperty("dir_type", NullValueHandling = NullValueHandling.Ignore)]
        public int DirType
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One channel on the home screen; both nested lists are filled by the same deserialization
    /// call as the channel fields.
    /// </summary>
    public class HomeArticleDataInfoRes
    {
        /// <summary>
        /// 类型id catid 根据这个判断类型请求文章列表
        /// </summary>
        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CategoryId
        {
            get;
            set;
        }

        /// <summary>
        /// 文章类型名可以用于TB的TAb显示
        /// </summary>
        [JsonProperty("channel")]
        public string CategoryTitle
        {
            get;
            set;
        }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int HomeArticleType
        {
            get;
            set;
        }

        /// <summary>
        /// 判断是否存在精读分类
        /// </summary>
        [JsonProperty("is_reader", NullValueHandling = NullValueHandling.Ignore)]
        public int IsReader
        {
            get;
            set;
        }

        /// <summary>
        /// 判断是否存在视频分类
        /// </summary>
        [JsonProperty("is_video", NullValueHandling = NullValueHandling.Ignore)]
        public int IsVideo
        {
            get;
            set;
        }

        /// <summary>
        /// 头条文章
        /// </summary>
        [JsonProperty("article_list")]
        public IList<DefaultArticleItemInfoRes> HomeDefaultArticleList
        {
            // Null when article_list is absent from the JSON; an empty array gives an empty list
            // instead.
            get;
            set;
        }

        /// <summary>
        /// 具体分类的文章列表
        /// </summary>
        [JsonProperty("menu_list")]
        public IList<CategoryArticleItemInfoRes> HomeTypeArticleList
        {
            get;
            set;
        }
    }
}
