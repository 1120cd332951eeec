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

        /// <summary>
        /// 所属课程（栏目）ID
        /// </summary>
        [JsonProperty("cid")]
        public int ProgramId { get; set; }

        /// <summary>
        /// 评论对象ID：课程评论为视频/课程ID（整数），通用评论为作品记录ID等
        /// </summary>
        [JsonProperty("vid")]
        public object TargetId { get; set; }

        /// <summary>
        /// 评论人昵称
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("message")]
        public string Content { get; set; }

        /// <summary>
        /// 上传后的图片地址，没有图片时为空
        /// </summary>
        [JsonProperty("image")]
        public string ImageUrl { get; set; }
    }
}
