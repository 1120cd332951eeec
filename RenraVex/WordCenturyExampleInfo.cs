using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 21世纪词典 释义
    /// </summary>
    public class WordCenturyExampleInfo
    {
        public WordCenturyExampleInfo() { }

        /// <summary>
        /// 序号
        /// </summary>
        public int SerialNo { get; set; }

        /// <summary>
        /// 释义
        /// </summary>
        [JsonProperty("meaning")]
        public string Desc { get; set; }

        /// <summary>
        /// 例句
        /// </summary>
        [JsonProperty("example")]
        public WordExampleInfo ExampleInfo { get; set; }
    }
}
