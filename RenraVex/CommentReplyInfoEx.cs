/*
 * Pairs a CommentReplyInfo with its formatted time and a flag for showing the other party's reply.
 * Each property raises a change notification through Caliburn.Micro's Set when its value changes.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class CommentReplyInfoEx : PropertyChangedBase
    {
        private CommentReplyInfo replyInfo;

        public CommentReplyInfo ReplyInfo
        {
            get { return replyInfo; }
            set { this.Set(ref replyInfo, value); }
        }

        private string replyTime;

        public string ReplyTime
        {
            get { return replyTime; }
            set { this.Set(ref replyTime, value); }
        }

        private bool isShowReplyOrther;
        /// <summary>
        /// 是否显示Orther回复
        /// </summary>
        public bool IsShowReplyOrther
        {
            get { return isShowReplyOrther; }
            set { this.Set(ref isShowReplyOrther, value); }
        }
    }
}
