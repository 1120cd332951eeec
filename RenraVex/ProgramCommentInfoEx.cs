using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 栏目评论扩展信息
    /// </summary>
    public class ProgramCommentInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 评论信息
        /// </summary>
        private ProgramCommentInfo commentInfo;
        /// <summary>
        /// 评论信息
        /// </summary>
        public ProgramCommentInfo CommentInfo
        {
            get { return commentInfo; }
            set { Set(ref commentInfo, value); }
        }

        /// <summary>
        /// 评论时间文本
        /// </summary>
        private string commentDate;
        /// <summary>
        /// 评论时间文本
        /// </summary>
        public string CommentDate
        {
            get { return commentDate; }
            set { Set(ref commentDate, value); }
        }

        /// <summary>
        /// 回复时间文本
        /// </summary>
        private string commentReplyDate;
        /// <summary>
        /// 回复时间文本
        /// </summary>
        public string CommentReplyDate
        {
            get { return commentReplyDate; }
            set { Set(ref commentReplyDate, value); }
        }

        /// <summary>
        /// 是否存在回复
        /// </summary>
        private bool isExistsReply;
        /// <summary>
        /// 是否存在回复
        /// </summary>
        public bool IsExistsReply
        {
            get { return isExistsReply; }
            set { Set(ref isExistsReply, value); }
        }

        /// <summary>
        /// 点赞图片
        /// </summary>
        private string isPraiseImgUrl;
        /// <summary>
        /// 点赞图片
        /// </summary>
        public string IsPraiseImgUrl
        {
            get { return isPraiseImgUrl; }
            set { Set(ref isPraiseImgUrl, value); }
        }

        /// <summary>
        /// 点赞次数
        /// </summary>
        private int praiseNum;
        /// <summary>
        /// 点赞次数
        /// </summary>
        public int PraiseNum
        {
            get { return praiseNum; }
            set { Set(ref praiseNum, value); }
        }

        /// <summary>
        /// 是否显示点赞次数
        /// </summary>
        private bool isShowPraiseNum;
        /// <summary>
        /// 是否显示点赞次数
        /// </summary>
        public bool IsShowPraiseNum
        {
            get { return isShowPraiseNum; }
            set { Set(ref isShowPraiseNum, value); }
        }
    }
}
