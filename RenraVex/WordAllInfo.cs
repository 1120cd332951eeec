using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 单词详情 包含所有信息
    /// </summary>
    public class WordAllInfo
    {
        /// <summary>
        /// Each section maps to its own JSON key; a key missing from the response leaves that list
        /// null, not empty.
        /// </summary>
        public WordAllInfo()
        {
        }

        /// <summary>
        /// word
        /// </summary>
        [JsonProperty("word")]
        public WordDetailInfo DetailInfo { get; set; }

        /// <summary>
        /// 词组
        /// </summary>
        [JsonProperty("phrase")]
        public List<WordExampleInfo> WordPhrase { get; set; }

        /// <summary>
        /// 柯林斯词典 释义
        /// </summary>
        [JsonProperty("collins_meaning")]
        public List<WordCollinsInfo> CollinsWordInfo { get; set; }

        /// <summary>
        /// 21世纪词典
        /// </summary>
        [JsonProperty("century_wordclass")]
        public List<WordCenturyInfo> CenturyWordInfo { get; set; }

        /// <summary>
        /// 原创例句
        /// </summary>
        [JsonProperty("example")]
        public List<WordExampleInfo> ExampleSentence { get; set; }

        /// <summary>
        /// 同义词
        /// </summary>
        [JsonProperty("tongyi")]
        public List<WordResembleInfo> SynonymInfo { get; set; }

        /// <summary>
        /// 反义词
        /// </summary>
        [JsonProperty("fanyi")]
        public List<WordResembleInfo> AntonymInfo { get; set; }

        /// <summary>
        /// 词义分析
        /// </summary>
        [JsonProperty("analyse")]
        public List<WordResembleInfo> WordAnalyseInfo { get; set; }

        /// <summary>
        /// 英语释义
        /// </summary>
        [JsonProperty("en_meaning")]
        public List<WordEnEnMeaningInfo> EnMeaningInfo { get; set; }

        /// <summary>
        /// 网络释义
        /// </summary>
        [JsonProperty("web_meaning")]
        public List<WordExampleInfo> WebMeaningInfo { get; set; }
    }
}
