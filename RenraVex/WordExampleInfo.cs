using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 通用例句
    /// </summary>
    public class WordExampleInfo
    {
        /// <summary>
        /// SerialNo and Voice have no explicit key, so they bind by property name and are often
        /// filled locally.
        /// </summary>
        public WordExampleInfo()
        { }

        /// <summary>
        /// 序号
        /// </summary>
        public int SerialNo { get; set; }

        /// <summary>
        /// 英文例句
        /// </summary>
        [JsonProperty("en")]
        public string EnExample { get; set; }

        /// <summary>
        /// 汉语例句
        /// </summary>
        [JsonProperty("cn")]
        public string CnExample { get; set; }

        /// <summary>
        /// 词汇音频链接
        /// </summary>
        public string Voice { get; set; }
    }
}
