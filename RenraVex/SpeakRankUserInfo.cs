using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 口语跟读排行榜中的单个用户作品
    /// </summary>
    public class SpeakRankUserInfo
    {
        /// <summary>
        /// 作品（录音）ID
        /// </summary>
        [JsonProperty("id")]
        public string RecordId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public int UserId { get; set; }

        /// <summary>
        /// 用户昵称
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 课本ID
        /// </summary>
        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId { get; set; }

        /// <summary>
        /// 名次，0 表示未上榜
        /// </summary>
        [JsonProperty("rank", NullValueHandling = NullValueHandling.Ignore)]
        public int Rank { get; set; }

        /// <summary>
        /// 点赞次数
        /// </summary>
        [JsonProperty("praise_num", NullValueHandling = NullValueHandling.Ignore)]
        public int PraiseNum { get; set; }
    }
}
