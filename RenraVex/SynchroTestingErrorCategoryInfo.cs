using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 错题本分类（章节或知识点），子分类是同一类型
    /// </summary>
    public class SynchroTestingErrorCategoryInfo
    {
        [JsonProperty(PropertyName = "catid", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "catname")]
        public string Name { get; set; }

        /// <summary>
        /// 该分类下的错题数
        /// </summary>
        [JsonProperty(PropertyName = "count", NullValueHandling = NullValueHandling.Ignore)]
        public int Count { get; set; }

        /// <summary>
        /// 子分类；"child"缺失时为 null
        /// </summary>
        [JsonProperty(PropertyName = "child")]
        public List<SynchroTestingErrorCategoryInfo> CategoryList { get; set; }

        /// <summary>
        /// 是否是父分类里的最后一项，本地设置，供界面画分隔线
        /// </summary>
        [JsonIgnore]
        public bool IsLast { get; set; }
    }
}
