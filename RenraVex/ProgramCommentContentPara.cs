using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 发表栏目评论请求参数
    /// </summary>
    public class ProgramCommentContentPara
    {
        /// <summary>
        /// 栏目ID
        /// </summary>
        [JsonProperty("catid")]
        public int ProgramId { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("message")]
        public string CommentContent { get; set; }

        /// <summary>
        /// 回复的评论ID，不是回复时为空
        /// </summary>
        [JsonProperty("reply_id")]
        public string ReplyId { get; set; }

        /// <summary>
        /// 评论类型：0 评论，1 回复
        /// </summary>
        [JsonProperty("type")]
        public int CommentType { get; set; }

        /// <summary>
        /// 用户昵称
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }
    }
}
