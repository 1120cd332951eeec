using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 单词详情 基本信息
    /// </summary>
    public class WordDetailInfo
    {
        /// <summary>
        /// Word has no JsonProperty, so it binds to a JSON key named Word.
        /// </summary>
        public WordDetailInfo()
        { }

        /// <summary>
        /// 单词
        /// </summary>
        public string Word { get; set; }

        /// <summary>
        /// 单词播放路径（对应接口字段：pronunciation）
        /// </summary>
        [JsonProperty("pronunciation")]
        public string PlayUrl { get; set; }

        /// <summary>
        /// 英语单词拼写
        /// </summary>
        [JsonProperty("spell")]
        public string EnSpell { get; set; }

        /// <summary>
        /// 美式单词拼写
        /// </summary>
        [JsonProperty("american_spell")]
        public string USSpell { get; set; }

        /// <summary>
        /// 英语音标播放MP3
        /// </summary>
        [JsonProperty("voice")]
        public string EnVoice { get; set; }

        /// <summary>
        /// 美式音标播放MP3
        /// </summary>
        [JsonProperty("american_voice")]
        public string USVoice { get; set; }

        /// <summary>
        /// 释义
        /// </summary>
        [JsonProperty("meaning")]
        public string Desc { get; set; }

        /// <summary>
        /// 释义分析 
        /// </summary>
        [JsonProperty("meaning_analyse")]
        public string DescAnalyse { get; set; }
    }
}
