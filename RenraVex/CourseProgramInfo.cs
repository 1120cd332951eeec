/*
 * Maps one program entry from JSON, as found in the recom_list of CourseFollowReadResultDataInfo:
 * ids, name, images, prices, counters, rank, an optional url with ad text, and several int flags.
 * All numeric properties ignore JSON null, so a null number reads as 0 or 0.0; strings take null.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseProgramInfo
    {
        /// <summary>
        /// IsBook and IsBook2 read two distinct keys, is_book and isBook; each is set only from its
        /// own key, so one can be 0 while the other holds a value.
        /// </summary>
        [JsonProperty(PropertyName = "is_book", NullValueHandling = NullValueHandling.Ignore)]
        public int IsBook { get; set; }

        [JsonProperty(PropertyName = "isBook", NullValueHandling = NullValueHandling.Ignore)]
        public int IsBook2 { get; set; }

        [JsonProperty(PropertyName = "rank", NullValueHandling = NullValueHandling.Ignore)]
        public int Rank { get; set; }

        [JsonProperty(PropertyName = "catid", NullValueHandling = NullValueHandling.Ignore)]
        public int ProgramId { get; set; }

        [JsonProperty(PropertyName = "catname")]
        public string ProgramName { get; set; }

        /// <summary>
        /// PlayCost and Price are doubles, unlike the int costs in CourseContentItemInfo, so
        /// fractional amounts survive deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "playcost", NullValueHandling = NullValueHandling.Ignore)]
        public double PlayCost { get; set; }

        [JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
        public double Price { get; set; }

        [JsonProperty(PropertyName = "guanzhu", NullValueHandling = NullValueHandling.Ignore)]
        public int Attention { get; set; }

        [JsonProperty(PropertyName = "linkcount", NullValueHandling = NullValueHandling.Ignore)]
        public int LinkCount { get; set; }

        [JsonProperty(PropertyName = "lmpic")]
        public string ProgramImage { get; set; }

        [JsonProperty(PropertyName = "thumb_big")]
        public string ThumbBigIamge { get; set; }

        [JsonProperty(PropertyName = "videothumb")]
        public string VideoThumb { get; set; }

        [JsonProperty(PropertyName = "num", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseNum { get; set; }

        [JsonProperty(PropertyName = "updatetime")]
        public string UpDatetime { get; set; }

        [JsonProperty(PropertyName = "article_title")]
        public string ArticleTitle { get; set; }

        /// <summary>
        /// Timestamp is a long, wide enough for values past the int range.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp", NullValueHandling = NullValueHandling.Ignore)]
        public long Timestamp { get; set; }

        [JsonProperty(PropertyName = "close", NullValueHandling = NullValueHandling.Ignore)]
        public int Close { get; set; }

        [JsonProperty(PropertyName = "ting", NullValueHandling = NullValueHandling.Ignore)]
        public int Ting { get; set; }

        /// <summary>
        /// ProgramType reads the key type, and DirType reads dir_type; both are kept as raw ints.
        /// </summary>
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public int ProgramType { get; set; }

        [JsonProperty(PropertyName = "topid", NullValueHandling = NullValueHandling.Ignore)]
        public int TopId { get; set; }

        [JsonProperty(PropertyName = "topname")]
        public string TopName { get; set; }

        /// <summary>
        /// IsWeb is the raw is_web int; Url and AdIntro are separate strings and nothing here ties
        /// them to it.
        /// </summary>
        [JsonProperty(PropertyName = "is_web", NullValueHandling = NullValueHandling.Ignore)]
        public int IsWeb { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "ad_intro")]
        public string AdIntro { get; set; }

        [JsonProperty(PropertyName = "dir_type", NullValueHandling = NullValueHandling.Ignore)]
        public int DirType { get; set; }
    }
}
