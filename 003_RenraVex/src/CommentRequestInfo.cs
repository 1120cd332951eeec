using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 发表评论请求参数
    /// </summary>
    public class CommentRequestInfo
    {
        /// <summary>
        /// 评论类型，33 为通用评论，其它为课程评论
        /// </summary>
        [JsonProperty("type_flag")]
        public int CommentType { get; set; }
    }
}
