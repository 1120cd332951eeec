using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 口语跟读章节排行详情
    /// </summary>
    public class SpeakRankDetailInfo
    {
        /// <summary>
        /// 章节标题
        /// </summary>
        [JsonProperty("title")]
        public string ChapterTitle { get; set; }

        /// <summary>
        /// 参与人数
        /// </summary>
        [JsonProperty("peoplecount", NullValueHandling = NullValueHandling.Ignore)]
        public int PeopleNum { get; set; }

        /// <summary>
        /// 平均分
        /// </summary>
        [JsonProperty("point", NullValueHandling = NullValueHandling.Ignore)]
        public int Point { get; set; }

        /// <summary>
        /// 用时（秒）
        /// </summary>
        [JsonProperty("used_time", NullValueHandling = NullValueHandling.Ignore)]
        public int UsedTime { get; set; }

        /// <summary>
        /// 我的排名，服务端总要返回
        /// </summary>
        [JsonProperty("my_sort")]
        public SpeakRankUserInfo MyRank { get; set; }

        /// <summary>
        /// 排行列表，已按名次排好
        /// </summary>
        [JsonProperty("list")]
        public List<SpeakRankUserInfo> RankList { get; set; }
    }
}
