using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 数学单元练习一个单元的关卡（math_getunitsynexampeoplecount）
    /// </summary>
    public class MathsSynchroPracticeUnitDetailDataInfo
    {
        /// <summary>
        /// 关卡列表；"level_list"缺失时为 null
        /// </summary>
        [JsonProperty(PropertyName = "level_list")]
        public List<MathsSynchroPracticeLevelInfo> LevelList { get; set; }
    }
}
