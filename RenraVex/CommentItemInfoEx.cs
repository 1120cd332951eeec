/*
 * Wraps a CommentItemInfo with the display state a comment row needs. This covers the formatted
 * date, flags for location, images, replies and the delete button, praise count and color, the
 * reply list, and layout width and alignment. Every setter uses Caliburn.Micro's Set, which raises
 * PropertyChanged only when the value differs, so flags and counts can be reassigned without
 * redundant refreshes. Nothing here derives one field from another; for instance, IsExistsReply,
 * IsExistsMoreReply and ReplayMoreNum are set independently of ReplyList.
 */
using System;
using Caliburn.Micro;
using System.Windows;

namespace RenraVex
{
    public class CommentItemInfoEx : PropertyChangedBase
    {
        private CommentItemInfo commentInfo;

        /// <summary>
        /// 评论信息
        /// </summary>
        public CommentItemInfo CommentInfo
        {
            get { return commentInfo; }
            set { this.Set(ref commentInfo, value); }
        }

        private string commentDate;

        /// <summary>
        /// 评论日期
        /// </summary>
        public string CommentDate
        {
            get { return commentDate; }
            set { this.Set(ref commentDate, value); }
        }

        private bool isShowLocation;

        /// <summary>
        /// 是否显示地理位置
        /// </summary>
        public bool IsShowLocation
        {
            get { return isShowLocation; }
            set { this.Set(ref isShowLocation, value); }
        }

        private bool isExistsImage;

        /// <summary>
        /// 是否存在图片
        /// </summary>
        public bool IsExistsImage
        {
            get { return isExistsImage; }
            set { this.Set(ref isExistsImage, value); }
        }

        private bool isExistsReply;

        /// <summary>
        /// 是否存在回复
        /// </summary>
        public bool IsExistsReply
        {
            get { return isExistsReply; }
            set { this.Set(ref isExistsReply, value); }
        }

        private bool isShowDelete;

        /// <summary>
        /// 是否显示删除按钮
        /// </summary>
        public bool IsShowDelete
        {
            get { return isShowDelete; }
            set { this.Set(ref isShowDelete, value); }
        }

        private bool isPraised;

        /// <summary>
        /// 是否已经赞扬
        /// </summary>
        public bool IsPraised
        {
            get { return isPraised; }
            set { this.Set(ref isPraised, value); }
        }

        /// <summary>
        /// A plain int with no link to IsPraised; toggling praise does not change the count here.
        /// </summary>
        private int praiseNum;

        /// <summary>
        /// 点赞次数
        /// </summary>
        public int PraiseNum
        {
            get { return praiseNum; }
            set { this.Set(ref praiseNum, value); }
        }

        /// <summary>
        /// Stored as text; this class does not choose the color from IsPraised.
        /// </summary>
        private string praiseForeground;

        /// <summary>
        /// 赞扬的前景色
        /// </summary>
        public string PraiseForeground
        {
            get { return praiseForeground; }
            set { this.Set(ref praiseForeground, value); }
        }

        /// <summary>
        /// Null until assigned. Changes inside the collection raise its own collection events
        /// rather than PropertyChanged on ReplyList.
        /// </summary>
        private BindableCollection<CommentReplyInfoEx> replyList;

        public BindableCollection<CommentReplyInfoEx> ReplyList
        {
            get { return replyList; }
            set { this.Set(ref replyList, value); }
        }

        private int replayMoreNum;

        /// <summary>
        /// 更多回复条数
        /// </summary>
        public int ReplayMoreNum
        {
            get { return replayMoreNum; }
            set { this.Set(ref replayMoreNum, value); }
        }

        private bool isExistsMoreReply;

        /// <summary>
        /// 是否存在更多回复消息
        /// </summary>
        public bool IsExistsMoreReply
        {
            get { return isExistsMoreReply; }
            set { this.Set(ref isExistsMoreReply, value); }
        }

        /// <summary>
        /// Not checked to be a member of ReplyList.
        /// </summary>
        private CommentReplyInfoEx selectedReplyInfo;

        public CommentReplyInfoEx SelectedReplyInfo
        {
            get { return selectedReplyInfo; }
            set { this.Set(ref selectedReplyInfo, value); }
        }

        /// <summary>
        /// Starts as NaN, which WPF reads as automatic sizing when it is bound to a Width. Double
        /// equality treats NaN as equal to NaN, so setting NaN again raises no notification.
        /// </summary>
        private double commentWidth = Double.NaN;

        /// <summary>
        /// 评论区域的宽度
        /// </summary>
        public double CommentWidth
        {
            get { return commentWidth; }
            set { this.Set(ref commentWidth, value); }
        }

        /// <summary>
        /// If never set, it holds the enum's zero value, HorizontalAlignment.Left.
        /// </summary>
        private HorizontalAlignment commentHorizontal;

        /// <summary>
        /// 水平布局
        /// </summary>
        public HorizontalAlignment CommentHorizontal
        {
            get { return commentHorizontal; }
            set { this.Set(ref commentHorizontal, value); }
        }
    }
}
