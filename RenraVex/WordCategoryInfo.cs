using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 单词分类
    /// </summary>
    public class WordCategoryInfo
    {
        /// <summary>
        /// The id and catname keys map to the renamed properties CategoryId and CategoryName.
        /// </summary>
        public WordCategoryInfo()
        {
        }

        /// <summary>
        /// 分类ID
        /// </summary>
        [JsonProperty("id")]
        public int CategoryId { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        [JsonProperty("catname")]
        public string CategoryName { get; set; }
    }
}
