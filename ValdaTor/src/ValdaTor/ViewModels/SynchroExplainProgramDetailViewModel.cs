/*
 * View model for a course detail page. It pulls the course items and the comments page by page
 * from CourseService. It also lets the user post comments or replies and praise a comment, and
 * pick items for offline download, which writes rows to the local user database and queues files
 * on DownloadFileManager. OnInitialize must run first: it creates payInfo and then loads the first
 * page of items and the first page of comments at the same time. Later pages come through
 * ListDataLoading and CommentListDataLoading. Practice scores published as
 * SynchroExplainProgramInfoTran messages reach HandleAsync through the event aggregator and
 * relight the flower images on the matching item.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RaldaVel.Background;
using RalletraControl.Common;
using RalletraControl.Common.Tools.Interface;
using RalletraControl.DataBase;
using RalletraControl.IOExtension;
using RalletraControl.Service;
using RalletraControl.Windows.Alert;
using RalletraControl.Windows.CommonExtension;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 说课课程详情
    /// </summary>
    public class SynchroExplainProgramDetailViewModel : ViewModelBase, Caliburn.Micro.IHandle<SynchroExplainProgramInfoTran>
    {
        /// <summary>
        /// Item page to request next. It starts at 1 and ListDataLoading raises it before each
        /// extra load. Only page 1 fills the header fields in LoadProgramDetail.
        /// </summary>
        int pageIndex = 1;

        /// <summary>
        /// Total item pages, taken from the page-1 response only. ListDataLoading compares
        /// pageIndex against it to decide when every page is in.
        /// </summary>
        int pageCount;

        /// <summary>
        /// Built in OnInitialize and filled by the first item page. PayCourse and
        /// StartDownloadClick read it, so OnInitialize must have run before either.
        /// </summary>
        PayContentInfo payInfo;

        /// <summary>
        /// Comment page to request next. It follows the same rules as pageIndex and is reset to 1
        /// by PaySuccessOperate.
        /// </summary>
        int cmtPageIndex = 1;

        /// <summary>
        /// Total comment pages, set only when comment page 1 returns comments.
        /// </summary>
        int cmtPageCount;

        public SynchroExplainProgramDetailViewModel()
        {
            // Subscribes so that HandleAsync receives the score messages on the thread that
            // publishes them.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        /// <summary>
        /// 课程id
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 课程来源
        /// </summary>
        public int SubjectType { get; set; }

        #region 评论部分
        /// <summary>
        /// 回复Id
        /// </summary>
        int replyId;

        /// <summary>
        /// Blocks a second StartDownloadClick while one run is still awaiting. It is set at the
        /// start and cleared on both exit paths inside the guarded block.
        /// </summary>
        bool isLoading;

        /// <summary>
        /// 评论内容
        /// </summary>
        string commentContent;

        /// <summary>
        /// Text bound to the comment input. SelectedCommentInfo pre-fills it with a reply prefix
        /// and CancelComment empties it.
        /// </summary>
        public string CommentContent
        {
            get { return commentContent; }
            set { this.Set(ref commentContent, value); }
        }

        /// <summary>
        /// 是否显示评论区域
        /// </summary>
        bool isShowCommentArea;

        /// <summary>
        /// Whether the comment input is shown. ToComment and SelectedCommentInfo open it, and
        /// CancelComment closes it.
        /// </summary>
        public bool IsShowCommentArea
        {
            get { return isShowCommentArea; }
            set { this.Set(ref isShowCommentArea, value); }
        }

        /// <summary>
        /// 是否加载完所有评论
        /// </summary>
        bool isAllCmtDataLoaded;

        /// <summary>
        /// Turned on by CommentListDataLoading once cmtPageIndex reaches cmtPageCount, which tells
        /// the view to stop asking for more comments.
        /// </summary>
        public bool IsAllCmtDataLoaded
        {
            get { return isAllCmtDataLoaded; }
            set { this.Set(ref isAllCmtDataLoaded, value); }
        }

        /// <summary>
        /// 评论是否加载完成
        /// </summary>
        bool isCmtDataLoaded;

        /// <summary>
        /// CommentListDataLoading sets this to true and straight back to false, so the view gets
        /// two change notifications after each extra page.
        /// </summary>
        public bool IsCmtDataLoaded
        {
            get { return isCmtDataLoaded; }
            set { this.Set(ref isCmtDataLoaded, value); }
        }

        /// <summary>
        /// 评论列表是否存在数据
        /// </summary>
        bool isExistsCommentList;

        /// <summary>
        /// Set when the first comment page has entries or after a successful post. It is never set
        /// back to false here.
        /// </summary>
        public bool IsExistsCommentList
        {
            get { return isExistsCommentList; }
            set { this.Set(ref isExistsCommentList, value); }
        }

        /// <summary>
        /// 评论列表
        /// </summary>
        BindableCollection<ProgramCommentInfoEx> commentList;

        /// <summary>
        /// Stays null until the first comment page with data or the first successful post creates
        /// it.
        /// </summary>
        public BindableCollection<ProgramCommentInfoEx> CommentList
        {
            get { return commentList; }
            set { this.Set(ref commentList, value); }
        }
        #endregion

        #region 下载部分

        /// <summary>
        /// 是否选择了下载内容
        /// </summary>
        bool isHasDownloadData;

        /// <summary>
        /// True when at least one item is selected, as kept by SetDownloadTextInfo.
        /// </summary>
        public bool IsHasDownloadData
        {
            get { return isHasDownloadData; }
            set { this.Set(ref isHasDownloadData, value); }
        }

        /// <summary>
        /// 选中的数量
        /// </summary>
        string downloadButtonText;

        /// <summary>
        /// Shows the selected count as "下载(n)". OnInitialize starts it at zero and
        /// SetDownloadTextInfo keeps it current.
        /// </summary>
        public string DownloadButtonText
        {
            get
            {
                return downloadButtonText;
            }
            set { this.Set(ref downloadButtonText, value); }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        bool isAllChecked;

        /// <summary>
        /// Bound to the select-all box. Setting it selects nothing by itself; AllSelectedClick
        /// reads it and applies it to the items.
        /// </summary>
        public bool IsAllChecked
        {
            get { return isAllChecked; }
            set
            {
                this.Set(ref isAllChecked, value);
            }
        }

        /// <summary>
        /// 是否开启下载权限
        /// </summary>
        bool isEnableDownload;

        /// <summary>
        /// Download-selection mode. While it is on, SelectedItemInfo toggles selection instead of
        /// opening content, and newly loaded items show checkboxes.
        /// </summary>
        public bool IsEnableDownload
        {
            get { return isEnableDownload; }
            set { this.Set(ref isEnableDownload, value); }
        }
        #endregion

        /// <summary>
        /// 是否加载完所有数据
        /// </summary>
        bool isAllDataLoaded;

        /// <summary>
        /// Turned on by ListDataLoading once pageIndex reaches pageCount.
        /// </summary>
        public bool IsAllDataLoaded
        {
            get { return isAllDataLoaded; }
            set { this.Set(ref isAllDataLoaded, value); }
        }

        /// <summary>
        /// 数据是否加载完成
        /// </summary>
        bool isDataLoaded;

        /// <summary>
        /// ListDataLoading pulses this to true and then false after each extra page.
        /// </summary>
        public bool IsDataLoaded
        {
            get { return isDataLoaded; }
            set { this.Set(ref isDataLoaded, value); }
        }

        /// <summary>
        /// 课程详情列表是否加载数据
        /// </summary>
        bool isExistsItemList;

        /// <summary>
        /// Set only on page 1, from whether that page returned any groups.
        /// </summary>
        public bool IsExistsItemList
        {
            get { return isExistsItemList; }
            set { this.Set(ref isExistsItemList, value); }
        }

        BindableCollection<ProgramDetailDataInfo> doubleItemList;

        /// <summary>
        /// Item groups, one per category in the response, each holding its own ItemList. It is
        /// created on page 1 and appended to on later pages.
        /// </summary>
        public BindableCollection<ProgramDetailDataInfo> DoubleItemList
        {
            get { return doubleItemList; }
            set { this.Set(ref doubleItemList, value); }
        }

        /// <summary>
        /// 想要开通
        /// </summary>
        bool isWantPay;

        /// <summary>
        /// True when the user is not a VIP, set on page 1. It sends StartEnableDownload and
        /// non-audition item taps to the pay prompt.
        /// </summary>
        public bool IsWantPay
        {
            get { return isWantPay; }
            set { this.Set(ref isWantPay, value); }
        }

        /// <summary>
        /// 课程简介
        /// </summary>
        string programBrief;

        public string ProgramBrief
        {
            get { return programBrief; }
            set { this.Set(ref programBrief, value); }
        }

        /// <summary>
        /// 课程人气
        /// </summary>
        double hitsValue;

        /// <summary>
        /// Popularity count copied from the page-1 response.
        /// </summary>
        public double HitsValue
        {
            get { return hitsValue; }
            set { this.Set(ref hitsValue, value); }
        }

        /// <summary>
        /// 课程图片
        /// </summary>
        string programImage;

        public string ProgramImage
        {
            get { return programImage; }
            set { this.Set(ref programImage, value); }
        }

        /// <summary>
        /// 课程标题
        /// </summary>
        string proTitle;

        public string ProTitle
        {
            get { return proTitle; }
            set { this.Set(ref proTitle, value); }
        }

        /// <summary>
        /// 客户电话
        /// </summary>
        public void OpenCallCenter()
        {
            // Hands the support page address to explorer.exe so it opens outside the app.
            Process.Start("explorer.exe", "https://support.example/about/kefu.html");
        }

        /// <summary>
        /// 点赞操作
        /// </summary>
        /// <param name="args"></param>
        public async Task PraiseClick(MouseButtonEventArgs args, ProgramCommentInfoEx info)
        {
            // Marks the mouse event handled so it stops routing to elements further up the tree.
            args.Handled = true;
            // Only comments not yet praised are sent. A null info does nothing, but CommentInfo on
            // a non-null info is read without a check.
            if (info != null && info.CommentInfo.IsPraise == 0)
            {
                LoadingOperate("正在处理...");
                string praiseResult = await CourseService.ServiceInstance.PointPraiseInfo(1, info.CommentInfo.CommentId);
                // Shows the service's text, or a fallback when none came back. Success is detected
                // only by the reply containing "成功".
                NotifyInfo(string.IsNullOrEmpty(praiseResult) ? "点赞失败" : praiseResult, false);
                if (praiseResult?.Contains("成功") == true)
                {
                    // Updates the row in place so the icon and count change without reloading the
                    // list.
                    info.CommentInfo.IsPraise = 1;
                    info.IsShowPraiseNum = true;
                    info.IsPraiseImgUrl = "/Images/praise.png";
                    info.PraiseNum++;
                }
                // An empty text hides the loading indicator again.
                LoadingOperate("");
            }
        }

        /// <summary>
        /// 取消评论
        /// </summary>
        public void CancelComment()
        {
            IsShowCommentArea = false;
            CommentContent = "";
            // Clearing replyId makes the next post a plain comment, even if the user later types a
            // reply prefix by hand.
            replyId = 0;
        }

        /// <summary>
        /// 发布评论
        /// </summary>
        public async Task PublishComment()
        {
            if (string.IsNullOrEmpty(CommentContent))
            {
                NotifyInfo("请输入评论信息", false);
                return;
            }
            // The text is split on the first ':' so a reply started by SelectedCommentInfo ("回复name:text")
            // is sent as a reply with the text after the first colon. Other text goes out whole
            // as a plain comment with an empty ReplyId.
            var strArr = CommentContent.Split(new[] { ':' }, 2);
            // For example, with replyId 5 and text "回复Tom:hi", isReply is true, "hi" is sent with
            // ReplyId "5" and CommentType 1. The text "hello" has no colon, so it goes as a type-0
            // comment.
            var isReply = strArr.Length > 1 && replyId != 0 && strArr[0].StartsWith("回复");
            if (strArr.Length > 0)
            {
                LoadingOperate("正在发布...");
                var result = await this.DataHandle(() => CourseService.ServiceInstance.WriteCommentContent(new ProgramCommentContentPara()
                {
                    ProgramId = ProgramId,
                    CommentContent = isReply ? strArr[1] : CommentContent,
                    ReplyId = isReply ? replyId.ToString() : "",
                    CommentType = isReply ? 1 : 0,
                    UserName = AppConfigDataInfo.UserName
                }), true);
                // A null result leaves the input open with its text. Any non-null result clears
                // the input, whether or not Data came back.
                if (result != null)
                {
                    if (result.Data != null)
                    {
                        if (CommentList == null)
                        {
                            CommentList = new BindableCollection<ProgramCommentInfoEx>();
                        }
                        IsExistsCommentList = true;
                        // Inserted at index 0 so the new comment shows first. It uses the same
                        // field mapping as LoadProgramCommentList.
                        CommentList.Insert(0, new ProgramCommentInfoEx()
                        {
                            CommentInfo = result.Data,
                            CommentDate = result.Data.CommentTime.ToCalculateTime(),
                            CommentReplyDate = result.Data.CommentReply?.CommentTime.ToCalculateTime(),
                            IsPraiseImgUrl = $"/Images/{(result.Data.IsPraise == 1 ? "" : "un")}praise.png",
                            IsExistsReply = result.Data.CommentReply != null,
                            PraiseNum = result.Data.PraiseCount,
                            IsShowPraiseNum = result.Data.PraiseCount > 0
                        });
                    }
                    // Shows the service message, or the error text when the message is empty.
                    NotifyInfo(string.IsNullOrEmpty(result.Msg) ? result.Error : result.Msg, false);
                    CancelComment();
                }
                LoadingOperate("");
            }
        }

        /// <summary>
        /// 去参与评论
        /// </summary>
        public void ToComment()
        {
            // Only opens the input. replyId is not touched, so a reply chosen earlier is still
            // active unless the prefix is edited away.
            IsShowCommentArea = true;
        }

        /// <summary>
        /// 选择要回复的那个评论
        /// </summary>
        public void SelectedCommentInfo(ProgramCommentInfoEx info)
        {
            if (info != null)
            {
                // replyId is only read when the posted text keeps the reply prefix, and it is
                // cleared when the input is cancelled.
                replyId = info.CommentInfo.CommentId;
                // The prefix uses the target user's name followed by ':' so that PublishComment
                // can split it off.
                CommentContent = $"回复{info.CommentInfo.UserName}:";
                IsShowCommentArea = true;
            }
        }

        /// <summary>
        /// 评论列表数据加载
        /// </summary>
        /// <returns></returns>
        public async Task CommentListDataLoading()
        {
            // The index is raised before loading, so the first call asks for page 2. With
            // cmtPageCount 3, the call that requests page 3 also marks everything loaded.
            cmtPageIndex++;
            await LoadProgramCommentList();
            IsCmtDataLoaded = true;
            IsCmtDataLoaded = false;
            if (cmtPageIndex >= cmtPageCount)
            {
                IsAllCmtDataLoaded = true;
            }
        }

        /// <summary>
        /// 课程评论数据加载
        /// </summary>
        /// <returns></returns>
        async Task LoadProgramCommentList()
        {
            // Asks for page cmtPageIndex. A null response or an empty page adds nothing and leaves
            // the page count unchanged.
            var res = await this.DataHandle(() => CourseService.ServiceInstance.GetProgramCommentList(ProgramId, cmtPageIndex), true);
            if (res?.Data?.Count > 0)
            {
                if (CommentList == null)
                {
                    CommentList = new BindableCollection<ProgramCommentInfoEx>();
                }
                // Each comment is wrapped with a relative time, the praise icon (praise.png when
                // IsPraise is 1, otherwise unpraise.png) and flags for showing the reply and the
                // praise count.
                CommentList.AddRange(res.Data?.Select(p => new ProgramCommentInfoEx()
                {
                    CommentInfo = p,
                    CommentDate = p.CommentTime.ToCalculateTime(),
                    CommentReplyDate = p.CommentReply?.CommentTime.ToCalculateTime(),
                    IsPraiseImgUrl = $"/Images/{(p.IsPraise == 1 ? "" : "un")}praise.png",
                    IsExistsReply = p.CommentReply != null,
                    IsShowPraiseNum = p.PraiseCount > 0,
                    PraiseNum = p.PraiseCount
                }).ToList());
                // Only page 1 records the page count and marks the list as non-empty; later pages
                // just append.
                if (cmtPageIndex == 1 && CommentList?.Count > 0)
                {
                    cmtPageCount = res.PageCount;
                    IsExistsCommentList = true;
                }
            }
        }

        /// <summary>
        /// 开通全套课程（跳出小窗口）
        /// </summary>
        public void PayCourse()
        {
            // PayType 1 is set before showing the prompt for the full-course purchase.
            payInfo.PayType = 1;
            ShowPayCoursePrompt(payInfo);
        }

        /// <summary>
        /// 设置下载按钮的显示
        /// </summary>
        /// <param name="isShow"></param>
        async Task SetItemShowCheck(bool isShow)
        {
            // With isShow true, this awaits one local-database lookup per item in turn. Items
            // found with a non-zero DownloadStatus are marked downloaded and keep their current
            // checkbox state; the others get a cleared, visible checkbox.
            foreach (var info in DoubleItemList)
            {
                foreach (var subItem in info.ItemList)
                {
                    if (isShow)
                    {
                        var item = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == subItem.ItemId);
                        subItem.IsDownloaded = (item?.DownloadStatus ?? 0) != 0;
                        if (!subItem.IsDownloaded)
                        {
                            subItem.IsSelected = false;
                            subItem.IsShowCheckBox = true;
                        }
                    }
                    else
                    {
                        // Leaving download mode clears and hides every checkbox, downloaded or
                        // not.
                        subItem.IsSelected = false;
                        subItem.IsShowCheckBox = false;
                    }
                }
            }
        }

        /// <summary>
        /// 设置下载按钮的文字内容
        /// </summary>
        /// <param name="count"></param>
        void SetDownloadTextInfo(int count)
        {
            DownloadButtonText = $"下载({count})";
            // Zero selected items disables the download action in the view.
            IsHasDownloadData = count > 0;
        }

        /// <summary>
        /// 全选操作
        /// </summary>
        public void AllSelectedClick()
        {
            // Items already downloaded always end up unselected; the others follow IsAllChecked.
            // The button text is then recounted.
            DoubleItemList?.ForEach(p => p.ItemList?.ForEach(l => l.IsSelected = !l.IsDownloaded && IsAllChecked));
            ContentCheckClick();
        }

        /// <summary>
        /// 取消下载操作
        /// </summary>
        public async Task CancelDownloadClick()
        {
            // Resets the select-all box and the mode flag before hiding the checkboxes and zeroing
            // the count.
            IsAllChecked = false;
            IsEnableDownload = false;
            await SetItemShowCheck(false);
            SetDownloadTextInfo(0);
        }

        /// <summary>
        /// 开始下载操作
        /// </summary>
        public async Task StartDownloadClick()
        {
            if (!isLoading)
            {
                isLoading = true;
                LoadingOperate("正在处理");
                List<ProgramDetailItemInfo> itList = new List<ProgramDetailItemInfo>();
                foreach (var info in DoubleItemList)
                {
                    foreach (var subItem in info.ItemList)
                    {
                        // Only items whose checkbox is shown count, so a hidden item with a stale
                        // selection is skipped.
                        if (subItem.IsShowCheckBox && subItem.IsSelected)
                        {
                            itList.Add(subItem);
                        }
                    }
                }
                if (itList.Count > 0)
                {
                    // If any chosen item is type 6, has no play URL, or points to a .swf file, the
                    // whole batch is refused and nothing is queued.
                    if (itList.Count(p => p.ItemType == 6 || string.IsNullOrEmpty(p.ItemPlayUrl) || p.ItemPlayUrl.Contains(".swf")) > 0)
                    {
                        NotifyInfo("部分文章本PC端不支持下载，请到移动端进行下载学习！", false);
                        await CancelDownloadClick();
                        LoadingOperate("");
                        isLoading = false;
                        return;
                    }
                    //循环下载意味内容到开始下载区域
                    int count = 0;
                    Dictionary<int, ChapterDataInfo> cdList = new Dictionary<int, ChapterDataInfo>();
                    List<UserAritcleTable> uatList = new List<UserAritcleTable>();
                    List<Task> cDataTaskList = new List<Task>();
                    // Chapter data is fetched for every item at once. The shared dictionary is
                    // locked because these tasks may run on different pool threads.
                    itList.ForEach(p => cDataTaskList.Add(Task.Run(async () =>
                    {
                        var ci = await GetChapterDataInfo(2, p.ItemId, ProgramId);
                        if (ci != null)
                        {
                            // A null result is still stored under its ItemId, and the article row
                            // then gets null content.
                            ci.ResourceType = 2;
                        }
                        lock (cdList)
                        {
                            cdList.Add(p.ItemId, ci);
                        }
                    })));
                    // Every fetch has finished before the sequential database work below begins.
                    await Task.WhenAll(cDataTaskList);
                    foreach (var item in itList)
                    {
                        // No local row means a new row is collected for a bulk insert later. An
                        // existing row only gets its test fields refreshed and saved.
                        var audio = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == item.ItemId);
                        if (audio == null)
                        {
                            uatList.Add(new UserAritcleTable()
                            {
                                ArticleId = item.ItemId,
                                AritcleName = item.ItemTitle,
                                ArticleType = item.ItemType,
                                DownloadUrl = item.ItemDownloadUrl,
                                ArticleLevel = 2,
                                AritcleContent = cdList?.ContainsKey(item.ItemId) == true ? this.ConvertToEncryString(cdList[item.ItemId], true, true) : null,
                                ProgramId = ProgramId,
                                LastUpdateTime = DateTime.Now.DateTimeToUnixTime(),
                                DownloadStatus = 1,
                                IsHasTest = item.IsTest,
                                TestUnitId = item.GroupId,
                                TestSubject = SubjectType,
                                TestThumb = item.ItemImgUrl
                            });
                        }
                        else
                        {
                            audio.IsHasTest = item.IsTest;
                            audio.TestUnitId = item.GroupId;
                            audio.TestSubject = SubjectType;
                            audio.TestThumb = item.ItemImgUrl;
                            await DBExtension.UpdateEntity(UserDBContext.Instance, audio);
                        }
                        // The program row is looked up on every pass, but only the first pass can
                        // find it missing and add it.
                        var program = await DBExtension.GetEntityByWhere<UserProgramTable>(UserDBContext.Instance, p => p.ProgramId == ProgramId);
                        if (program == null)
                        {
                            program = new UserProgramTable()
                            {
                                ProgramId = ProgramId,
                                ProgramName = ProTitle,
                                ProgramImage = ProgramImage,
                                ProgramPrice = payInfo?.TotalBeans ?? 0
                            };
                            await DBExtension.AddEntity(UserDBContext.Instance, program, false);
                        }
                        // An item that is already in the download list is neither re-added nor
                        // counted.
                        var itemInfo = DownloadFileManager.Manager.DownloadList?.SingleOrDefault(p => p.FileId == item.ItemId.ToString());
                        if (itemInfo == null)
                        {
                            // Item types above 4 are queued as video (DownloadType 2, Video
                            // folder), the rest as audio. For example, type 5 goes to Video and
                            // type 3 to Audio.
                            DownloadFileManager.Manager.DownloadList.Add(new BackgroundFileItem()
                            {
                                FileId = item.ItemId.ToString(),
                                DownloadUrl = item.ItemDownloadUrl,
                                DownloadType = item.ItemType > 4 ? 2 : 1,
                                DownloadDirectory = Path.Combine(AppConfigDataInfo.DownloadDirectory, item.ItemType > 4 ? "Video" : "Audio"),
                            });
                            // Only rows that already existed are found here; new rows still sit in
                            // uatList and are inserted with DownloadStatus 1 after the loop.
                            var audioTable = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == item.ItemId);
                            if (audioTable != null)
                            {
                                audioTable.DownloadStatus = 1;
                                await DBExtension.UpdateEntity(UserDBContext.Instance, audioTable);
                            }
                            // Counts only the files newly queued, which is the number the final
                            // notice reports.
                            count++;
                        }
                    }
                    // The new article rows are written in one call after the loop.
                    await DBExtension.AddMultipleEntity(UserDBContext.Instance, uatList);
                    // Starts the background downloader only if it is not already running.
                    if (!DownloadFileManager.Manager.IsStarted)
                    {
                        DownloadFileManager.Manager.PlayDownload();
                    }
                    // Leaves download mode once the batch is queued.
                    await CancelDownloadClick();
                    NotifyInfo($"{count}个任务已加入离线下载队伍中", false);
                }
                else
                {
                    NotifyInfo("未选取任何内容", false);
                }
                LoadingOperate("");
                isLoading = false;
            }
        }

        /// <summary>
        /// 单个选框
        /// </summary>
        public void ContentCheckClick()
        {
            // Sums the selected items across all groups. It expects DoubleItemList and each
            // ItemList to be present.
            SetDownloadTextInfo(DoubleItemList.Sum(p => p.ItemList.Count(l => l.IsSelected)));
        }

        /// <summary>
        /// 启用下载
        /// </summary>
        /// <returns></returns>
        public async Task StartEnableDownload()
        {
            // Non-VIP users get the pay prompt instead of download mode.
            if (IsWantPay)
            {
                PayCourse();
                return;
            }
            // Checkboxes are prepared behind the "准备中..." indicator. The mode flag is set only
            // after that finishes.
            await LoadingDataOperateInfo(SetItemShowCheck(true), "准备中...");
            IsEnableDownload = true;
        }

        /// <summary>
        /// 选择操作位置
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedItemInfo(ProgramDetailItemInfo info)
        {
            if (info != null)
            {
                if (IsEnableDownload)
                {
                    // In download mode, downloaded items ignore taps, and each toggle updates the
                    // button count.
                    if (!info.IsDownloaded)
                    {
                        info.IsSelected = !info.IsSelected;
                        ContentCheckClick();
                    }
                }
                else
                {
                    // A non-VIP user tapping an item that is not a free audition gets the pay
                    // prompt.
                    if (IsWantPay && !info.IsEnableAudition)
                    {
                        PayCourse();
                    }
                    else
                    {
                        // Opens the item in a new window. An empty thumbnail is passed as "-1",
                        // and the window is maximized when the current host window is wider than
                        // 920.
                        await NavigationToWindow(new OtherContentViewModel()
                        {
                            ShowViewModel = new SynchroExplainContentViewModel()
                            {
                                PlayVideoId = info.ItemId,
                                UnitId = info.GroupId,
                                ProgramId = ProgramId,
                                PlayVideoName = info.ItemTitle,
                                PlayUrl = info.ItemPlayUrl,
                                DownloadUrl = info.ItemDownloadUrl,
                                ThumbUrl = string.IsNullOrEmpty(info.ItemImgUrl) ? "-1" : info.ItemImgUrl,
                                SubjectType = 2,
                                IsNewWindow = true
                            },
                            IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 列表数据加载
        /// </summary>
        /// <returns></returns>
        public async Task ListDataLoading()
        {
            // Same paging scheme as CommentListDataLoading, applied to the item list.
            pageIndex++;
            await LoadProgramDetail();
            IsDataLoaded = true;
            IsDataLoaded = false;
            if (pageIndex >= pageCount)
            {
                IsAllDataLoaded = true;
            }
        }

        /// <summary>
        /// 支付成功后的操作
        /// </summary>
        public override async void PaySuccessOperate()
        {
            // Resets both pagers and lists and reruns OnInitialize, so IsWantPay, IsPay and
            // IsEnableAudition are rebuilt for the new paid status.
            pageIndex = 1;
            cmtPageIndex = 1;
            IsAllDataLoaded = false;
            IsAllCmtDataLoaded = false;
            DoubleItemList?.Clear();
            CommentList?.Clear();
            await OnInitialize();
        }

        /// <summary>
        /// 下载完成时
        /// </summary>
        /// <param name="item"></param>
        /// <param name="e"></param>
        public override void DownloadCompleted(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            // Acts only on a finished, non-null download. The first item whose ItemId matches the
            // file id is marked downloaded and loses its checkbox.
            if (e.ProgressPercentage >= 100 && item != null)
            {
                foreach (var info in DoubleItemList)
                {
                    var subItem = info.ItemList?.FirstOrDefault(p => p.ItemId.ToString() == item?.FileId);
                    if (subItem != null)
                    {
                        subItem.IsShowCheckBox = false;
                        subItem.IsDownloaded = true;
                        break;
                    }
                }
            }
        }

        protected override Task OnInitialize()
        {
            // payInfo is built here before the loads start, because LoadProgramDetail writes into
            // it on page 1.
            DownloadButtonText = "下载(0)";
            payInfo = new PayContentInfo()
            {
                PayTitle = "开通全套课程",
                PayId = ProgramId
            };
            // Both first pages load at the same time behind one "加载中" indicator, and the returned
            // task ends when both finish.
            return LoadingDataOperateInfo(Task.WhenAll(new List<Task>()
            {
                LoadProgramDetail(),
                LoadProgramCommentList()
            }), "加载中");
        }

        public async Task HandleAsync(SynchroExplainProgramInfoTran message, CancellationToken cancellationToken)
        {
            if (message != null)
            {
                // The group is found by UnitId and the item by ChapterId. No match at either level
                // leaves everything unchanged.
                ProgramDetailItemInfo item = DoubleItemList?.SingleOrDefault(p => p.DataId == message.UnitId)?.ItemList?.SingleOrDefault(p => p.ItemId == message.ChapterId);
                if (item != null)
                {
                    // A finished item stays finished; an unfinished one becomes finished at a
                    // score of 70 or more.
                    if (!item.IsPraciteFinish)
                    {
                        item.IsPraciteFinish = message.Score >= 70;
                    }
                    // Each flower lights above its own threshold: 59, 74 and 89. For example, a
                    // score of 80 lights the first two flowers and leaves the third unlit.
                    item.ImgFlower1 = "/Images/level" + (message.Score > 59 ? "" : "un") + "flower.png";
                    item.ImgFlower2 = "/Images/level" + (message.Score > 74 ? "" : "un") + "flower.png";
                    item.ImgFlower3 = "/Images/level" + (message.Score > 89 ? "" : "un") + "flower.png";
                }
                await Task.Delay(1);
            }
        }

        /// <summary>
        /// 数据加载
        /// </summary>
        /// <returns></returns>
        async Task LoadProgramDetail()
        {
            // The response is read without a null check, but a null Data skips all work for this
            // page.
            var res = await this.DataHandle(() => CourseService.ServiceInstance.GetSyncLessonDetailDataInfo(ProgramId, false, true, pageIndex), true);
            if (res.Data != null)
            {
                // Page 1 fills the title, image, popularity and brief, plus the price details in
                // payInfo.
                if (pageIndex == 1)
                {
                    if (DoubleItemList == null)
                    {
                        DoubleItemList = new BindableCollection<ProgramDetailDataInfo>();
                    }
                    pageCount = res.PageCount;
                    payInfo.ProTitle = ProTitle = res.Data.CatName;
                    payInfo.TotalPrice = res.Data.Price;
                    payInfo.TotalBeans = res.Data.PlayCost;
                    payInfo.Num = res.Data.Num;
                    payInfo.ArticleTotalNumText = $"预计更新{res.Data.Total}期";
                    payInfo.IsFinished = res.Data.IsFinish == 1;
                    ProgramImage = res.Data.Videothumb;
                    HitsValue = res.Data.Hits;
                    ProgramBrief = res.Data.Intro;
                    IsWantPay = !AppConfigDataInfo.UserIsVIP;
                    IsExistsItemList = res.Data.DoubleContentList?.Count > 0;
                }
                // Relative media paths below are prefixed with the first value returned by
                // GetRequestHost.
                string PlayHost = CourseService.ServiceInstance.GetRequestHost().Item1;
                if (res.Data.DoubleContentList?.Count > 0)
                {
                    List<ProgramDetailDataInfo> list = new List<ProgramDetailDataInfo>();
                    foreach (var item in res.Data.DoubleContentList)
                    {
                        List<ProgramDetailItemInfo> sList = new List<ProgramDetailItemInfo>();
                        foreach (var subItem in item.CourseContentList)
                        {
                            // Any path not starting with "http" counts as relative and loses its
                            // leading slashes. For example, "/a/b.mp4" becomes the host followed
                            // by "a/b.mp4".
                            if (subItem.PlayUrl is not null && !subItem.PlayUrl.StartsWith("http") && !subItem.PlayUrl.StartsWith("https"))
                            {
                                subItem.PlayUrl = PlayHost + subItem.PlayUrl?.TrimStart('/');
                            }
                            if (subItem.Download is not null && !subItem.Download.StartsWith("http") && !subItem.Download.StartsWith("https"))
                            {
                                subItem.Download = PlayHost + subItem.Download?.TrimStart('/');
                            }
                            // The item's local row decides whether it is shown as already
                            // downloaded.
                            var local = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, d => d.ArticleId == subItem.Id);
                            sList.Add(new ProgramDetailItemInfo()
                            {
                                GroupId = item.CategoryId,
                                ItemId = subItem.Id,
                                ItemTitle = subItem.Title,
                                ItemPlayUrl = subItem.PlayUrl,
                                ItemDownloadUrl = subItem.Download,
                                ItemImgUrl = subItem.Thumb,
                                ItemType = subItem.Type,
                                ItemHits = subItem.Hits,
                                UpdateTime = subItem.UpdateTime,
                                ItemDuration = subItem.DurationText,
                                IsPay = subItem.PlayCost > 0 && !AppConfigDataInfo.UserIsVIP,
                                IsShowDuration = !string.IsNullOrEmpty(subItem.DurationText),
                                IsShowHits = subItem.Hits > 0,
                                IsShowCheckBox = IsEnableDownload,
                                IsEnableAudition = IsWantPay && subItem.IsFree == 1,
                                IsDownloaded = (local?.DownloadStatus ?? 0) != 0,
                                IsTest = res.Data.ExamType == 1,
                                IsDeepenBackgroun = sList.Count % 2 != 0,
                                IsPraciteFinish = subItem.AvgPoint > -1,
                                ImgFlower1 = "/Images/level" + (subItem.AvgPoint > 59 ? "" : "un") + "flower.png",
                                ImgFlower2 = "/Images/level" + (subItem.AvgPoint > 74 ? "" : "un") + "flower.png",
                                ImgFlower3 = "/Images/level" + (subItem.AvgPoint > 89 ? "" : "un") + "flower.png"
                            });
                        }
                        list.Add(new ProgramDetailDataInfo()
                        {
                            DataId = item.CategoryId,
                            DataTitle = item.CategoryName,
                            ItemList = sList?.ToBindableCollection(),
                        });
                    }
                    // Each page's groups are appended as new entries and are not merged with
                    // groups already in the list.
                    DoubleItemList.AddRange(list);
                }
            }
        }

    }
}
