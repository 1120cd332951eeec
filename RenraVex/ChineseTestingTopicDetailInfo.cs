/*
 * Maps one detail entry of a test question: title, pinyin and the res key, which lands in Result,
 * all as plain strings.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class ChineseTestingTopicDetailInfo
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "pinyin")]
        public string PinYin { get; set; }

        [JsonProperty(PropertyName = "res")]
        public string Result { get; set; }
    }
}
