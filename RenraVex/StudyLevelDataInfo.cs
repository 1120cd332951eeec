using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 用户学习难度（年级）数据
    /// </summary>
    public class StudyLevelDataInfo
    {
        /// <summary>
        /// 可选等级列表（list_flag 为 1 时返回）
        /// </summary>
        [JsonProperty("list")]
        public List<StudyLevelInfo> LevelList { get; set; }

        /// <summary>
        /// 用户当前的等级，没有设置时为空
        /// </summary>
        [JsonProperty("user_level")]
        public StudyLevelInfo UserLevelInfo { get; set; }
    }
}
