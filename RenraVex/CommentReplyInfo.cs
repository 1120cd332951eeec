using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 课程评论的回复信息
    /// </summary>
    public class CommentReplyInfo
    {
        /// <summary>
        /// 回复ID
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int ReplyId { get; set; }

        /// <summary>
        /// 回复人昵称
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 被回复人昵称，直接回复评论时为空
        /// </summary>
        [JsonProperty("tousername")]
        public string ToUserName { get; set; }

        /// <summary>
        /// 回复内容
        /// </summary>
        [JsonProperty("message")]
        public string Content { get; set; }

        /// <summary>
        /// 回复时间（Unix 时间）
        /// </summary>
        [JsonProperty("dateline", NullValueHandling = NullValueHandling.Ignore)]
        public long ReplyTime { get; set; }
    }
}
