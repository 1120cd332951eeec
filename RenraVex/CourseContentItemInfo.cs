/*
 * Maps one course content item from JSON: ids, title and thumbnail, play, mini play, download and
 * share URLs, costs, counters, and audio size and length. Every int property uses
 * NullValueHandling.Ignore, so a JSON null leaves 0; string properties have no such setting and
 * take null for a null value.
 */
using System;
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseContentItemInfo
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "news_id", NullValueHandling = NullValueHandling.Ignore)]
        public int NewsId { get; set; }

        /// <summary>
        /// IsFree holds the raw is_free number; no mapping to a bool happens here.
        /// </summary>
        [JsonProperty(PropertyName = "is_free", NullValueHandling = NullValueHandling.Ignore)]
        public int IsFree { get; set; }

        [JsonProperty(PropertyName = "thumb")]
        public string Thumb { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "one_cate", NullValueHandling = NullValueHandling.Ignore)]
        public int OneCate { get; set; }

        [JsonProperty(PropertyName = "download")]
        public string Download { get; set; }

        [JsonProperty(PropertyName = "playurl")]
        public string PlayUrl { get; set; }

        [JsonProperty(PropertyName = "mini_playurl")]
        public string MiNiPlayUrl { get; set; }

        [JsonProperty(PropertyName = "total", NullValueHandling = NullValueHandling.Ignore)]
        public int Total { get; set; }

        [JsonProperty(PropertyName = "playcost", NullValueHandling = NullValueHandling.Ignore)]
        public int PlayCost { get; set; }

        [JsonProperty(PropertyName = "downloadcost", NullValueHandling = NullValueHandling.Ignore)]
        public int DownloadCost { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        [JsonProperty(PropertyName = "switch", NullValueHandling = NullValueHandling.Ignore)]
        public int Switch { get; set; }

        /// <summary>
        /// UpdateTime stays the raw updatetime string, unparsed.
        /// </summary>
        [JsonProperty(PropertyName = "updatetime")]
        public string UpdateTime { get; set; }

        [JsonProperty(PropertyName = "hits", NullValueHandling = NullValueHandling.Ignore)]
        public int Hits { get; set; }

        /// <summary>
        /// Mp3Size reads mp3size as an int while Mp3Byte reads mp3byte as a string; the two are
        /// separate keys and nothing here keeps them consistent.
        /// </summary>
        [JsonProperty(PropertyName = "mp3size", NullValueHandling = NullValueHandling.Ignore)]
        public int Mp3Size { get; set; }

        [JsonProperty(PropertyName = "mp3byte")]
        public string Mp3Byte { get; set; }

        [JsonProperty(PropertyName = "shareurl")]
        public string ShareUrl { get; set; }

        /// <summary>
        /// DurationText keeps mp3len as the raw string; no parsing into a number or TimeSpan is
        /// done here.
        /// </summary>
        [JsonProperty(PropertyName = "mp3len")]
        public string DurationText { get; set; }

        /// <summary>
        /// CatId and CatName come from catid and catname; OneCate is filled from a separate key,
        /// one_cate.
        /// </summary>
        [JsonProperty(PropertyName = "catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId { get; set; }

        [JsonProperty(PropertyName = "catname")]
        public string CatName { get; set; }

        [JsonProperty(PropertyName = "avg_point", NullValueHandling = NullValueHandling.Ignore)]
        public int AvgPoint { get; set; }

        [JsonProperty(PropertyName = "news_sign", NullValueHandling = NullValueHandling.Ignore)]
        public int NewsSign { get; set; }
    }
}
