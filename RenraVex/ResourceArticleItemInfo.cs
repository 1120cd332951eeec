/*
 * Newtonsoft.Json maps one article object of a course programme's article list onto this class,
 * using the key names in the JsonProperty attributes. A key missing from the JSON leaves its
 * property at the default value. The int fields marked NullValueHandling.Ignore keep 0 when the
 * server sends null, instead of failing the whole deserialization.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 通用课程节目里的单篇文章（ResourceDataInfo 的"list"列表项）
    /// </summary>
    public class ResourceArticleItemInfo
    {
        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null id leaves ArticleId at 0 instead of raising a
        /// conversion error; type, hits, playcost and is_free below behave the same way.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string ArticleTitle { get; set; }

        [JsonProperty(PropertyName = "thumb")]
        public string ArticleImg { get; set; }

        /// <summary>
        /// 相对地址由调用方补上请求主机
        /// </summary>
        [JsonProperty(PropertyName = "playurl")]
        public string PlayUrl { get; set; }

        [JsonProperty(PropertyName = "download")]
        public string DownloadUrl { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleType { get; set; }

        [JsonProperty(PropertyName = "hits", NullValueHandling = NullValueHandling.Ignore)]
        public int Hits { get; set; }

        /// <summary>
        /// 时长文本，原样显示；空或"0"时不显示时长
        /// </summary>
        [JsonProperty(PropertyName = "mp3len")]
        public string AudioLen { get; set; }

        /// <summary>
        /// This is kept as the raw updatetime string, and no date parsing happens during
        /// deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "updatetime")]
        public string UpDatetime { get; set; }

        /// <summary>
        /// 播放所需的可可豆，大于0表示收费
        /// </summary>
        [JsonProperty(PropertyName = "playcost", NullValueHandling = NullValueHandling.Ignore)]
        public int PlayScore { get; set; }

        /// <summary>
        /// 是否可试听，整数标志，1 为免费
        /// </summary>
        [JsonProperty(PropertyName = "is_free", NullValueHandling = NullValueHandling.Ignore)]
        public int IsFree { get; set; }
    }
}
