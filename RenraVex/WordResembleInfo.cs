using System;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 近义词/反义词
    /// </summary>
    public class WordResembleInfo
    {
        /// <summary>
        /// Synonym, antonym and analysis sections all use these pinyin-named JSON keys.
        /// </summary>
        public WordResembleInfo()
        {
        }

        /// <summary>
        /// 词性
        /// </summary>
        [JsonProperty("cixing")]
        public string Type { get; set; }

        /// <summary>
        /// 单词
        /// </summary>
        [JsonProperty("danci")]
        public string Words { get; set; }

        /// <summary>
        /// 英文辨析
        /// </summary>
        [JsonProperty("bianxi")]
        public string Discrimination { get; set; }

        /// <summary>
        /// 中文解释
        /// </summary>
        [JsonProperty("analyse")]
        public string CnDesc { get; set; }
    }
}
