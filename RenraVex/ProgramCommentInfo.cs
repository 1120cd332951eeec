using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 栏目评论信息
    /// </summary>
    public class ProgramCommentInfo
    {
        /// <summary>
        /// 评论ID
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int CommentId { get; set; }

        /// <summary>
        /// 评论人昵称
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 评论内容（评论列表显示）
        /// </summary>
        [JsonProperty("message")]
        public string CommentContent { get; set; }

        /// <summary>
        /// 评论时间（Unix 时间）
        /// </summary>
        [JsonProperty("dateline", NullValueHandling = NullValueHandling.Ignore)]
        public long CommentTime { get; set; }

        /// <summary>
        /// 当前用户是否已点赞，1 已点赞
        /// </summary>
        [JsonProperty("is_praise", NullValueHandling = NullValueHandling.Ignore)]
        public int IsPraise { get; set; }

        /// <summary>
        /// 点赞次数
        /// </summary>
        [JsonProperty("praise_num", NullValueHandling = NullValueHandling.Ignore)]
        public int PraiseCount { get; set; }

        /// <summary>
        /// 对该评论的回复，没有回复时为空
        /// </summary>
        [JsonProperty("reply")]
        public ProgramCommentInfo CommentReply { get; set; }
    }
}
