using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 课程评论信息
    /// </summary>
    public class CommentItemInfo
    {
        /// <summary>
        /// 评论ID
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int CommentId { get; set; }

        /// <summary>
        /// 评论人ID（自己的评论可以删除）
        /// </summary>
        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public int UserId { get; set; }

        /// <summary>
        /// 评论人昵称
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 评论人头像
        /// </summary>
        [JsonProperty("usericon")]
        public string UserIcon { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("message")]
        public string Content { get; set; }

        /// <summary>
        /// 评论图片地址，没有图片时为空
        /// </summary>
        [JsonProperty("image")]
        public string ImageUrl { get; set; }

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
        /// 回复总条数
        /// </summary>
        [JsonProperty("reply_num", NullValueHandling = NullValueHandling.Ignore)]
        public int ReplyCount { get; set; }

        /// <summary>
        /// 回复列表（列表里只带最近几条，详情里带全部）
        /// </summary>
        [JsonProperty("reply")]
        public List<CommentReplyInfo> ReplyList { get; set; }
    }
}
