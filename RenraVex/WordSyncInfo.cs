using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 单词同步实体
    /// </summary>
    public class WordSyncInfo
    {
        /// <summary>
        /// One record stands for one word operation, and status holds the kind of operation.
        /// </summary>
        public WordSyncInfo()
        {

        }

        /// <summary>
        /// 单词名称
        /// </summary>
        [JsonProperty("word")]
        public string Word { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
        public int WordLevel { get; set; }

        /// <summary>
        /// 单词音标
        /// </summary>
        [JsonProperty("spell")]
        public string Spell { get; set; }

        /// <summary>
        /// 美音
        /// </summary>
        [JsonProperty("american_spell")]
        public string AmericanSpell { get; set; }

        /// <summary>
        /// 操作状态
        /// </summary>
        [JsonProperty("status")]
        public int OperateStatus { get; set; }

        /// <summary>
        /// 单词分类
        /// </summary>
        [JsonProperty("cid")]
        public int WordCategoryId { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [JsonProperty("created_time")]
        public long OperateTime { get; set; }

        /// <summary>
        /// 单词释义
        /// </summary>
        [JsonProperty("meaning")]
        public string Desc { get; set; }

        /// <summary>
        /// 单词播放路径（对应接口字段：pronunciation）
        /// </summary>
        [JsonProperty("pronunciation")]
        public string PlayUrl { get; set; }
    }
}
