using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 句子或讲解里的一段文字样式（"des"列表的一项）
    /// </summary>
    public class ExplainOperateInfo
    {
        /// <summary>
        /// 样式起始位置；start 4 与 length 3 覆盖第4到第6个字符
        /// </summary>
        [JsonProperty(PropertyName = "start", NullValueHandling = NullValueHandling.Ignore)]
        public int StartPosition { get; set; }

        /// <summary>
        /// 样式长度
        /// </summary>
        [JsonProperty(PropertyName = "length", NullValueHandling = NullValueHandling.Ignore)]
        public int OperateLength { get; set; }

        /// <summary>
        /// 文字颜色，带或不带"#"、六位或八位都可以，调用方会补成"#AARRGGBB"
        /// </summary>
        [JsonProperty(PropertyName = "color")]
        public string TextColor { get; set; }

        /// <summary>
        /// 是否加粗，整数标志，1 为加粗
        /// </summary>
        [JsonProperty(PropertyName = "bold", NullValueHandling = NullValueHandling.Ignore)]
        public int IsBold { get; set; }
    }
}
