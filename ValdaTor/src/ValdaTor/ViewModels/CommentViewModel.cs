/*
 * Shows one target's comments page by page and lets the user post, reply, praise, delete their own
 * comments and attach one image. OnInitialize loads page 1, which sets pageCount;
 * CommentListDataLoading then loads further pages until pageIndex reaches pageCount. Service
 * results are wrapped in CommentItemInfoEx and CommentReplyInfoEx by ConvertCommentInfo and
 * ConvertReplyInfo, and later changes edit those objects in place instead of reloading.
 * ReplyCommentInfo decides whether PublishComment posts a new comment or a reply, and CancelReply
 * clears it after a reply or after that comment is deleted.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 评论页面：浏览评论（分页），发表评论（可带图片），回复、点赞、删除自己的评论
    /// </summary>
    /// <remarks>
    /// CommentType 33 为通用评论（如口语作品，CommentId 为作品记录ID）；其它为课程评论，
    /// CommentId 为视频/课程ID（整数），ProgramId 为所属课程ID。
    /// </remarks>
    public class CommentViewModel : ViewModelBase
    {
        #region 声明变量

        /// <summary>
        /// 评论页码
        /// </summary>
        private int pageIndex = 1, pageCount;

        #endregion

        #region 参数

        /// <summary>
        /// 评论对象ID（视频/课程ID，或作品记录ID）
        /// </summary>
        public object CommentId { get; set; }

        /// <summary>
        /// 所属课程ID
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 评论类型 33 通用评论，其它为课程评论
        /// </summary>
        public int CommentType { get; set; }

        /// <summary>
        /// 页面标题
        /// </summary>
        private string commentTitle;
        public string CommentTitle
        {
            get => commentTitle;
            set => Set(ref commentTitle, value);
        }

        /// <summary>
        /// 输入框提示文字
        /// </summary>
        private string watermarkText;
        public string WatermarkText
        {
            get => watermarkText;
            set => Set(ref watermarkText, value);
        }

        /// <summary>
        /// 是否可以上传图片
        /// </summary>
        private bool showUploadImage;
        public bool ShowUploadImage
        {
            get => showUploadImage;
            set => Set(ref showUploadImage, value);
        }

        #endregion

        #region 绑定属性

        /// <summary>
        /// 评论列表
        /// </summary>
        private BindableCollection<CommentItemInfoEx> commentList;
        public BindableCollection<CommentItemInfoEx> CommentList
        {
            get => commentList;
            set => Set(ref commentList, value);
        }

        /// <summary>
        /// 是否存在评论
        /// </summary>
        private bool isExistsCommentList;
        public bool IsExistsCommentList
        {
            get => isExistsCommentList;
            set => Set(ref isExistsCommentList, value);
        }

        /// <summary>
        /// 评论是否全部加载
        /// </summary>
        private bool isAllCommentLoaded;
        public bool IsAllCommentLoaded
        {
            get => isAllCommentLoaded;
            set => Set(ref isAllCommentLoaded, value);
        }

        /// <summary>
        /// 输入的评论内容
        /// </summary>
        private string commentContent;
        public string CommentContent
        {
            get => commentContent;
            set => Set(ref commentContent, value);
        }

        /// <summary>
        /// 正在回复的评论，为空时发表新评论
        /// </summary>
        private CommentItemInfoEx replyCommentInfo;
        public CommentItemInfoEx ReplyCommentInfo
        {
            get => replyCommentInfo;
            set => Set(ref replyCommentInfo, value);
        }

        /// <summary>
        /// 回复提示，如 "回复 某某"
        /// </summary>
        private string replyText;
        public string ReplyText
        {
            get => replyText;
            set => Set(ref replyText, value);
        }

        /// <summary>
        /// 是否正在回复
        /// </summary>
        private bool isReply;
        public bool IsReply
        {
            get => isReply;
            set => Set(ref isReply, value);
        }

        /// <summary>
        /// 选择的本地图片
        /// </summary>
        private string uploadImagePath;
        public string UploadImagePath
        {
            get => uploadImagePath;
            set => Set(ref uploadImagePath, value);
        }

        /// <summary>
        /// 是否已选择图片
        /// </summary>
        private bool isHasUploadImage;
        public bool IsHasUploadImage
        {
            get => isHasUploadImage;
            set => Set(ref isHasUploadImage, value);
        }

        #endregion

        #region 绑定命令

        /// <summary>
        /// 发表评论或回复
        /// </summary>
        public async Task PublishComment()
        {
            // Blank or whitespace-only input is rejected before any request; what is sent is the
            // trimmed text.
            if (string.IsNullOrWhiteSpace(CommentContent))
            {
                NotifyInfo("请输入评论信息");
                return;
            }
            LoadingOperate("正在发布...");
            if (ReplyCommentInfo != null)
            {
                await ReplyComment(ReplyCommentInfo, CommentContent.Trim());
            }
            else
            {
                await WriteComment(CommentContent.Trim());
            }
            // Passing an empty string clears the loading indicator set above.
            LoadingOperate("");
        }

        /// <summary>
        /// 点击评论：回复该评论
        /// </summary>
        public void SelectedCommentInfo(CommentItemInfoEx info)
        {
            if (info?.CommentInfo != null)
            {
                ReplyCommentInfo = info;
                ReplyText = "回复 " + info.CommentInfo.UserName;
                IsReply = true;
            }
        }

        /// <summary>
        /// 取消回复
        /// </summary>
        public void CancelReply()
        {
            ReplyCommentInfo = null;
            ReplyText = "";
            IsReply = false;
        }

        /// <summary>
        /// 评论点赞
        /// </summary>
        public async Task PraiseClick(CommentItemInfoEx info)
        {
            if (info?.CommentInfo == null)
            {
                return;
            }
            if (info.IsPraised)
            {
                NotifyInfo("您已经赞过了");
                return;
            }
            var status = await CourseService.ServiceInstance.PraiseCommentRequestSubmit(info.CommentInfo.CommentId);
            // Only status 1 counts as success; the count and colour are then updated locally, with
            // the same orange that ConvertCommentInfo uses for praised comments.
            if (status == 1)
            {
                info.IsPraised = true;
                info.PraiseNum += 1;
                info.PraiseForeground = "#FFFF6600";
            }
            else
            {
                NotifyInfo("点赞失败,请重试");
            }
        }

        /// <summary>
        /// 删除自己的评论
        /// </summary>
        public async Task DeleteComment(CommentItemInfoEx info)
        {
            // IsShowDelete is true only for the current user's own comments, so other people's
            // comments cannot be deleted from here.
            if (info?.CommentInfo == null || !info.IsShowDelete)
            {
                return;
            }
            LoadingOperate("删除中");
            if (await CourseService.ServiceInstance.DeleteCommentInfo(info.CommentInfo.CommentId))
            {
                CommentList?.Remove(info);
                IsExistsCommentList = CommentList?.Count > 0;
                // If the deleted comment was the reply target, the reply is cancelled so the next
                // publish does not reply to a removed comment.
                if (ReplyCommentInfo == info)
                {
                    CancelReply();
                }
                NotifyInfo("删除成功");
            }
            else
            {
                NotifyInfo("删除失败,请重试");
            }
            LoadingOperate("");
        }

        /// <summary>
        /// 查看全部回复（读取评论详情）
        /// </summary>
        public async Task MoreReplyClick(CommentItemInfoEx info)
        {
            if (info?.CommentInfo == null)
            {
                return;
            }
            LoadingOperate("加载中");
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseCommentDetailInfo(info.CommentInfo.CommentId));
            if (res.Data != null)
            {
                var item = ConvertCommentInfo(res.Data);
                // The same list object is updated field by field, so it keeps its place in
                // CommentList. Only the comment data, replies and praise count are replaced.
                info.CommentInfo = item.CommentInfo;
                info.ReplyList = item.ReplyList;
                info.IsExistsReply = item.IsExistsReply;
                info.PraiseNum = item.PraiseNum;
                // The detail carries the full reply list, so the "more replies" count and link are
                // cleared.
                info.ReplayMoreNum = 0;
                info.IsExistsMoreReply = false;
            }
            LoadingOperate("");
        }

        /// <summary>
        /// 选择评论图片
        /// </summary>
        public void SelectImage()
        {
            var ofd = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = false,
                Title = "请选择图片",
                Filter = "图片文件(*.jpg,*.png,*.bmp)|*.jpg;*.png;*.bmp"
            };
            // ShowDialog returns a nullable bool, and only an explicit true means a file was
            // picked.
            if (ofd.ShowDialog() == true)
            {
                UploadImagePath = ofd.FileName;
                IsHasUploadImage = true;
            }
        }

        /// <summary>
        /// 移除已选择的图片
        /// </summary>
        public void RemoveImage()
        {
            UploadImagePath = null;
            IsHasUploadImage = false;
        }

        /// <summary>
        /// 加载下一页评论
        /// </summary>
        public async Task CommentListDataLoading()
        {
            // Example with pageCount 3: the first call moves to page 2 and loads it, the second
            // loads page 3 and sets IsAllCommentLoaded, and later calls return at once.
            if (pageIndex >= pageCount)
            {
                IsAllCommentLoaded = true;
                return;
            }
            pageIndex++;
            await LoadCommentList();
            IsAllCommentLoaded = pageIndex >= pageCount;
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            // A watermark set by the caller before activation is kept; only an empty one gets the
            // default.
            if (string.IsNullOrEmpty(WatermarkText))
            {
                WatermarkText = "说点什么吧......";
            }
            CommentList = new BindableCollection<CommentItemInfoEx>();
            return LoadingDataOperateInfo(LoadCommentList(), "加载中");
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 读取一页评论
        /// </summary>
        private async Task LoadCommentList()
        {
            // 课程评论的对象ID是整数（服务里强制转换），通用评论原样发送
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseCommentList(ProgramId, CommentType == 33 ? CommentId : Convert.ToInt32(CommentId ?? 0), CommentType, pageIndex));
            if (res.Data != null)
            {
                if (CommentList == null)
                {
                    CommentList = new BindableCollection<CommentItemInfoEx>();
                }
                CommentList.AddRange(res.Data.Select(ConvertCommentInfo));
                // The total page count is taken only from the first page's response.
                if (pageIndex == 1)
                {
                    pageCount = res.PageCount;
                }
            }
            // The lifted comparison is false when CommentList is null, so a null list counts as
            // empty.
            IsExistsCommentList = CommentList?.Count > 0;
            IsAllCommentLoaded = pageIndex >= pageCount;
        }

        /// <summary>
        /// 发表新评论（先上传图片）
        /// </summary>
        private async Task WriteComment(string content)
        {
            string imageUrl = null;
            // The image is sent only when uploads are allowed, an image is selected and the file
            // still exists; otherwise the comment goes out without one.
            if (ShowUploadImage && IsHasUploadImage && File.Exists(UploadImagePath))
            {
                using (var stream = File.OpenRead(UploadImagePath))
                {
                    // Example: UserId 12345 with a .png file gives a key starting
                    // "data/comment/000012345_", then the Unix time from DateTimeToUnixTime, then
                    // ".png". The absolute value keeps the nine-digit padding free of a minus
                    // sign.
                    var saveKey = $"data/comment/{Math.Abs(AppConfigDataInfo.UserId):d9}_{DateTime.Now.DateTimeToUnixTime()}{Path.GetExtension(UploadImagePath)}";
                    imageUrl = await FileService.ServiceInstance.FileUpload(2, saveKey, stream);
                }
                // A failed upload stops the whole comment, so a comment is never posted without
                // the image the user chose.
                if (string.IsNullOrEmpty(imageUrl))
                {
                    NotifyInfo("图片上传失败,请重试");
                    return;
                }
            }
            var res = await DataHandle(() => CourseService.ServiceInstance.WriteCommentRequestSubmit(new CommentRequestInfo
            {
                CommentType = CommentType,
                ProgramId = ProgramId,
                TargetId = CommentId,
                UserName = AppConfigDataInfo.UserName,
                Content = content,
                ImageUrl = imageUrl
            }));
            if (res.Data != null)
            {
                if (CommentList == null)
                {
                    CommentList = new BindableCollection<CommentItemInfoEx>();
                }
                // The new comment goes to the top of the list without reloading any page. The
                // input and the selected image are cleared only on success, so a failed post keeps
                // what the user typed.
                CommentList.Insert(0, ConvertCommentInfo(res.Data));
                IsExistsCommentList = true;
                CommentContent = "";
                RemoveImage();
                // A server message, if any, takes the place of the default success text.
                NotifyInfo(string.IsNullOrEmpty(res.Msg) ? "评论成功" : res.Msg);
            }
            else if (!string.IsNullOrEmpty(res.Msg))
            {
                NotifyInfo(res.Msg);
            }
        }

        /// <summary>
        /// 回复评论
        /// </summary>
        private async Task ReplyComment(CommentItemInfoEx info, string content)
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.ReplyCommentRequestSubmit(info.CommentInfo.CommentId, AppConfigDataInfo.UserName, content));
            if (res.Data != null)
            {
                if (info.ReplyList == null)
                {
                    info.ReplyList = new BindableCollection<CommentReplyInfoEx>();
                }
                // The reply is appended locally; ReplyCount and the "more replies" number are left
                // as they were.
                info.ReplyList.Add(ConvertReplyInfo(res.Data));
                info.IsExistsReply = true;
                CommentContent = "";
                CancelReply();
                NotifyInfo(string.IsNullOrEmpty(res.Msg) ? "回复成功" : res.Msg);
            }
            else if (!string.IsNullOrEmpty(res.Msg))
            {
                NotifyInfo(res.Msg);
            }
        }

        /// <summary>
        /// 评论数据转为显示数据
        /// </summary>
        private CommentItemInfoEx ConvertCommentInfo(CommentItemInfo info)
        {
            // A null reply list from the server becomes an empty collection, so the counts below
            // work without null checks.
            var replyList = info.ReplyList?.Select(ConvertReplyInfo).ToBindableCollection() ?? new BindableCollection<CommentReplyInfoEx>();
            return new CommentItemInfoEx
            {
                CommentInfo = info,
                CommentDate = info.CommentTime.ToCalculateTime(),
                IsExistsImage = !string.IsNullOrEmpty(info.ImageUrl),
                IsExistsReply = replyList.Count > 0,
                ReplyList = replyList,
                ReplayMoreNum = Math.Max(info.ReplyCount - replyList.Count, 0),
                IsExistsMoreReply = info.ReplyCount > replyList.Count,
                IsShowDelete = info.UserId == AppConfigDataInfo.UserId,
                IsPraised = info.IsPraise == 1,
                PraiseNum = info.PraiseCount,
                PraiseForeground = info.IsPraise == 1 ? "#FFFF6600" : "#FF9CA4AB",
                CommentHorizontal = HorizontalAlignment.Left
            };
        }

        /// <summary>
        /// 回复数据转为显示数据
        /// </summary>
        private static CommentReplyInfoEx ConvertReplyInfo(CommentReplyInfo info)
        {
            return new CommentReplyInfoEx
            {
                ReplyInfo = info,
                ReplyTime = info.ReplyTime.ToCalculateTime(),
                IsShowReplyOrther = !string.IsNullOrEmpty(info.ToUserName)
            };
        }

        #endregion
    }
}
