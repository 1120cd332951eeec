/*
 * JSON model for one part-of-speech group in the 21st Century dictionary. The class key fills
 * Type, and meanings fills a list of WordCenturyExampleInfo meaning-and-example items.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 21世纪词典
    /// </summary>
    public class WordCenturyInfo
    {
        public WordCenturyInfo() { } 

        /// <summary>
        /// 词性
        /// </summary>
        [JsonProperty("class")]
        public string Type { get; set; }

        /// <summary>
        /// 释义集
        /// </summary>
        [JsonProperty("meanings")]
        public List<WordCenturyExampleInfo> CenturyExampleList { get; set; }
    }
}
