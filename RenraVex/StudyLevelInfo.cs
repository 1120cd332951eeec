using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 学习难度（年级）等级
    /// </summary>
    public class StudyLevelInfo
    {
        /// <summary>
        /// 等级ID
        /// </summary>
        [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
        public int LevelId { get; set; }
    }
}
