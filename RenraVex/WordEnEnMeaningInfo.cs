using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 英英释义
    /// </summary>
    public class WordEnEnMeaningInfo
    {
        /// <summary>
        /// Type and MeaningList bind by property name because only TitleList has an explicit key.
        /// </summary>
        public WordEnEnMeaningInfo()
        {
        }

        /// <summary>
        /// 词性
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 词义列表
        /// </summary>
        [JsonProperty("titlelist")]
        public List<string> TitleList { get; set; }

        /// <summary>
        /// 释义例句列表
        /// </summary>
        public List<WordExampleInfo> MeaningList { get; set; }
    }
}
