/*
 * Newtonsoft.Json fills this class from one programme-detail response. The top-level keys give the
 * programme header, and the "list" array deserializes into ResourceArticleItemInfo items, one per
 * article of the page. Numeric keys marked NullValueHandling.Ignore stay at 0 when the server
 * sends null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 通用课程节目详情（v9_news_getnewslist），节目信息加一页文章；键名与 ProgramDataInfo 相同
    /// </summary>
    public class ResourceDataInfo
    {
        [JsonProperty(PropertyName = "channel")]
        public string ProgramTitle { get; set; }

        [JsonProperty(PropertyName = "lmname")]
        public string ProgramCategoryName { get; set; }

        [JsonProperty(PropertyName = "lmpic")]
        public string ProgramImgUrl { get; set; }

        [JsonProperty(PropertyName = "intro")]
        public string ProgramDesc { get; set; }

        /// <summary>
        /// The guanzhu key is mapped to SubscribeNum; a null value leaves it at 0.
        /// </summary>
        [JsonProperty(PropertyName = "guanzhu", NullValueHandling = NullValueHandling.Ignore)]
        public int SubscribeNum { get; set; }

        /// <summary>
        /// 已更新的期数
        /// </summary>
        [JsonProperty(PropertyName = "num", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleNum { get; set; }

        /// <summary>
        /// 预计的总期数
        /// </summary>
        [JsonProperty(PropertyName = "total", NullValueHandling = NullValueHandling.Ignore)]
        public int ArticleTotalNum { get; set; }

        /// <summary>
        /// Hits is a double here while ResourceArticleItemInfo.Hits is an int, so copying one count
        /// to the other needs a conversion.
        /// </summary>
        [JsonProperty(PropertyName = "hits", NullValueHandling = NullValueHandling.Ignore)]
        public double Hits { get; set; }

        /// <summary>
        /// 价格（元）与可可豆价格，都是 double，小数价格不丢
        /// </summary>
        [JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
        public double ProgramPrice { get; set; }

        /// <summary>
        /// This uses the same playcost key that the article items use for their per-article cost,
        /// but here it is read as a double.
        /// </summary>
        [JsonProperty(PropertyName = "playcost", NullValueHandling = NullValueHandling.Ignore)]
        public double ProgramScorePrice { get; set; }

        /// <summary>
        /// 最近发布作品的用户昵称
        /// </summary>
        [JsonProperty(PropertyName = "last_people")]
        public List<string> LastPeopleList { get; set; }

        /// <summary>
        /// 本页文章；"list"缺失时为 null
        /// </summary>
        [JsonProperty(PropertyName = "list")]
        public List<ResourceArticleItemInfo> ArticleList { get; set; }
    }
}
