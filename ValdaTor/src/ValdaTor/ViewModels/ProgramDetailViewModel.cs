/*
 * Drives a program detail page: it loads the program header, a paged item list (flat, or grouped
 * into categories when IsDouble is set) and a paged comment list, and turns commands into service
 * calls, local database writes and navigation. OnInitialize must run first, as it creates the item
 * collections and payInfo, which LoadProgramDetail fills from page 1 and the pay, download and
 * page-range code later read. The scroll handlers advance pageIndex and cmtPageIndex before
 * loading, and SortSwitch, SelectionInfo and PaySuccessOperate reset them. StartEnableDownload and
 * CancelDownloadClick enter and leave a checkbox mode for queueing offline downloads, and a timer
 * rotates notice text while the page is shown.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RaldaVel.Background;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RalletraControl.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Expression = System.Linq.Expressions.Expression;

namespace ValdaTor.ViewModels
{
    ///<inheritdoc />
    public class ProgramDetailViewModel : ViewModelBase
        , IHandle<ProgramMessageTran>
    {
        #region 声明变量

        ///<summary>
        /// 页码
        ///</summary>
        private int pageIndex = 1, pageCount;
        /// <summary>
        /// 评论页码
        /// </summary>
        private int cmtPageIndex = 1, cmtPageCount, replyId;
        /// <summary>
        /// 付费数据
        /// </summary>
        private PayContentInfo payInfo;

        /// <summary>
        /// 公告定时器
        /// </summary>
        private DispatcherTimer noticeTimer;

        #endregion

        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        public ProgramDetailViewModel()
            : base()
        {
            // Registers this instance with the aggregator so HandleAsync receives
            // ProgramMessageTran messages, run on the thread that publishes them.
            EventAggregator.SubscribeOnPublishedThread(this);
        }
        #endregion

        #region 绑定属性

        /// <summary>
        /// 节目ID
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 节目标识
        /// </summary>
        public int ProgramDetailType { get; set; }

        /// <summary>
        /// 通知信息索引
        /// </summary>
        public int NoticeInfoIndex
        {
            get { return noticeInfoIndex; }
            set { Set(ref noticeInfoIndex, value); }
        }
        /// <summary>
        /// Position in TextList of the notice being shown; the notice timer advances it and wraps
        /// back to 0.
        /// </summary>
        private int noticeInfoIndex;
        
        /// <summary>
        /// 通知信息集合
        /// </summary>
        public BindableCollection<string> TextList
        {
            get { return textList; }
            set { Set(ref textList, value); }
        }
        /// <summary>
        /// Built from the first page of a type 1 program's detail; a non-empty list is what lets
        /// NoticeKeepTimer start the rotation.
        /// </summary>
        private BindableCollection<string> textList;

        /// <summary>
        /// 是否展示底部列表
        /// </summary>
        public bool IsShowLastList
        {
            get { return isShowLastList; }
            set { Set(ref isShowLastList, value); }
        }
        private bool isShowLastList;

        /// <summary>
        /// 评论内容
        /// </summary>
        public string CommentContent
        {
            get { return commentContent; }
            set { Set(ref commentContent, value); }
        }
        private string commentContent;

        /// <summary>
        /// 是否显示评论区域
        /// </summary>
        public bool IsShowCommentArea
        {
            get { return isShowCommentArea; }
            set { Set(ref isShowCommentArea, value); }
        }
        private bool isShowCommentArea;

        /// <summary>
        /// 课程评论数据是否全部加载
        /// </summary>
        public bool IsAllCmtDataLoaded
        {
            get { return isAllCmtDataLoaded; }
            set { Set(ref isAllCmtDataLoaded, value); }
        }
        private bool isAllCmtDataLoaded;

        /// <summary>
        /// 是否课程评论数据已加载到末尾
        /// </summary>
        public bool IsCmtDataLoaded
        {
            get { return isCmtDataLoaded; }
            set { Set(ref isCmtDataLoaded, value); }
        }
        /// <summary>
        /// Set to true and straight back to false after each comment page loads, so the view gets a
        /// change notification for every load instead of a lasting state.
        /// </summary>
        private bool isCmtDataLoaded;

        /// <summary>
        /// 是否存在课程评论数据List
        /// </summary>
        public bool IsExistsCommentList
        {
            get { return isExistsCommentList; }
            set { Set(ref isExistsCommentList, value); }
        }
        private bool isExistsCommentList;

        /// <summary>
        /// 评论列表
        /// </summary>
        public BindableCollection<ProgramCommentInfoEx> CommentList
        {
            get { return commentList; }
            set { Set(ref commentList, value); }
        }
        private BindableCollection<ProgramCommentInfoEx> commentList;

        /// <summary>
        /// 期段列表
        /// </summary>
        public BindableCollection<ProgramSelectionsInfo> Selections
        {
            get { return selections; }
            set { Set(ref selections, value); }
        }
        private BindableCollection<ProgramSelectionsInfo> selections;

        /// <summary>
        /// 课程数据是否全部加载
        /// </summary>
        public bool IsAllDataLoaded
        {
            get { return isAllDataLoaded; }
            set { Set(ref isAllDataLoaded, value); }
        }
        private bool isAllDataLoaded;

        /// <summary>
        /// 是否课程数据已加载到末尾
        /// </summary>
        public bool IsDataLoaded
        {
            get { return isDataLoaded; }
            set { Set(ref isDataLoaded, value); }
        }
        /// <summary>
        /// Pulsed the same way by ListDataLoading after each item page loads.
        /// </summary>
        private bool isDataLoaded;

        /// <summary>
        /// 是否存在课程数据List
        /// </summary>
        public bool IsExistsItemList
        {
            get { return isExistsItemList; }
            set { Set(ref isExistsItemList, value); }
        }
        private bool isExistsItemList;

        /// <summary>
        /// 双向列表内容数据集合
        /// </summary>
        public BindableCollection<ProgramDetailDataInfo> DoubleItemList
        {
            get { return doubleItemList; }
            set { Set(ref doubleItemList, value); }
        }
        /// <summary>
        /// Filled only when IsDouble is set: each entry is a category with its own item collection.
        /// ItemList is used otherwise, and most commands branch on IsDouble to pick one of the two.
        /// </summary>
        private BindableCollection<ProgramDetailDataInfo> doubleItemList;

        /// <summary>
        /// 内容数据集合
        /// </summary>
        public BindableCollection<ProgramDetailItemInfo> ItemList
        {
            get { return itemList; }
            set { Set(ref itemList, value); }
        }
        private BindableCollection<ProgramDetailItemInfo> itemList;

        /// <summary>
        /// 是否显示操作栏
        /// </summary>
        public bool IsShowOperateBar
        {
            get { return isShowOperateBar; }
            set { Set(ref isShowOperateBar, value); }
        }
        private bool isShowOperateBar;

        /// <summary>
        /// 是否显示期段列表
        /// </summary>
        public bool IsShowSelections
        {
            get { return isShowSelections; }
            set { Set(ref isShowSelections, value); }
        }
        private bool isShowSelections;
        
        /// <summary>
        /// 是否存在下载数据
        /// </summary>
        public bool IsHasDownloadData
        {
            get { return isHasDownloadData; }
            set { Set(ref isHasDownloadData, value); }
        }
        /// <summary>
        /// Set only by SetDownloadTextInfo: true while at least one item is selected.
        /// </summary>
        private bool isHasDownloadData;

        /// <summary>
        /// 下载按钮文本
        /// </summary>
        public string DownloadButtonText
        {
            get { return downloadButtonText; }
            set { Set(ref downloadButtonText, value); }
        }
        private string downloadButtonText;

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsAllChecked
        {
            get { return isAllChecked; }
            set { Set(ref isAllChecked, value); }
        }
        private bool isAllChecked;

        /// <summary>
        /// 是否能够下载
        /// </summary>
        public bool IsEnableDownload
        {
            get { return isEnableDownload; }
            set { Set(ref isEnableDownload, value); }
        }
        /// <summary>
        /// True while download selection mode is on; newly loaded items copy it into
        /// IsShowCheckBox, and item clicks toggle selection instead of playing.
        /// </summary>
        private bool isEnableDownload;
        
        /// <summary>
        /// 是否需要付费
        /// </summary>
        public bool IsWantPay
        {
            get { return isWantPay; }
            set { Set(ref isWantPay, value); }
        }
        /// <summary>
        /// Set from the first page's price; when true, items not open for audition lead to the pay
        /// prompt, and StartEnableDownload asks for payment instead of entering selection mode.
        /// </summary>
        private bool isWantPay;

        /// <summary>
        /// 收藏按钮状态
        /// </summary>
        public bool IsSubscribe
        {
            get { return isSubscribe; }
            set { Set(ref isSubscribe, value); }
        }
        /// <summary>
        /// Loaded from the local program table on page 1 and flipped by CourseSubscribe before it
        /// saves.
        /// </summary>
        private bool isSubscribe;

        /// <summary>
        /// 是否存在收藏按钮
        /// </summary>
        public bool IsHasSubscribe
        {
            get { return isHasSubscribe; }
            set { Set(ref isHasSubscribe, value); }
        }
        private bool isHasSubscribe;

        /// <summary>
        /// 是否想要下载
        /// </summary>
        public bool IsHasAnthology
        {
            get { return isHasAnthology; }
            set { Set(ref isHasAnthology, value); }
        }
        /// <summary>
        /// Starts as !IsDouble, is cleared while download selection mode is on, and
        /// CancelDownloadClick restores it to !IsDouble.
        /// </summary>
        private bool isHasAnthology;

        /// <summary>
        /// 需要付费总额文本
        /// </summary>
        public string TotalPriceText
        {
            get { return totalPriceText; }
            set { Set(ref totalPriceText, value); }
        }
        /// <summary>
        /// Formatted with the "C" currency format from the first page's price.
        /// </summary>
        private string totalPriceText;

        /// <summary>
        /// 节目标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }
        private string title;

        /// <summary>
        /// 技能分类标题
        /// </summary>
        public string ProgramCategoryName
        {
            get { return programCategoryName; }
            set { Set(ref programCategoryName, value); }
        }
        private string programCategoryName;

        /// <summary>
        /// 文章统计
        /// </summary>
        public int ArticleTotalNum
        {
            get { return articleTotalNum; }
            set { Set(ref articleTotalNum, value); }
        }
        private int articleTotalNum;

        /// <summary>
        /// 收藏数
        /// </summary>
        public int SubscribeValue
        {
            get { return subscribeValue; }
            set { Set(ref subscribeValue, value); }
        }
        private int subscribeValue;

        /// <summary>
        /// 点击数
        /// </summary>
        public double HitsValue
        {
            get { return hitsValue; }
            set { Set(ref hitsValue, value); }
        }
        private double hitsValue;

        /// <summary>
        /// 文章数
        /// </summary>
        public int ArticleNum
        {
            get { return articleNum; }
            set { Set(ref articleNum, value); }
        }
        private int articleNum;
        
        /// <summary>
        /// 是否倒序
        /// </summary>
        public bool IsDesc
        {
            get { return isDesc; }
            set { Set(ref isDesc, value); }
        }
        /// <summary>
        /// Sent to the service as the list order ("inputtime desc" or "inputtime asc" for type 1, a
        /// flag for type 2); the subscribe record stores its inverse as ProgramIsBook.
        /// </summary>
        private bool isDesc;

        /// <summary>
        /// 是否双向模式
        /// </summary>
        public bool IsDouble
        {
            get { return isDouble; }
            set { Set(ref isDouble, value); }
        }
        /// <summary>
        /// Chooses between the grouped DoubleItemList and the flat ItemList. Type 2 passes it to
        /// the service, and the page-range selector is built only when it is false.
        /// </summary>
        private bool isDouble;

        /// <summary>
        /// 节目分类ID
        /// </summary>
        public int ProgramType
        {
            get { return programType; }
            set { Set(ref programType, value); }
        }
        private int programType;

        /// <summary>
        /// 节目价格
        /// </summary>
        public string ProgramPrice
        {
            get { return programPrice; }
            set { Set(ref programPrice, value); }
        }
        private string programPrice;

        /// <summary>
        /// 节目简介
        /// </summary>
        public string ProgramBrief
        {
            get { return programBrief; }
            set { Set(ref programBrief, value); }
        }
        private string programBrief;

        /// <summary>
        /// 节目标题
        /// </summary>
        public string ProTitle
        {
            get { return proTitle; }
            set { Set(ref proTitle, value); }
        }
        private string proTitle;
        /// <summary>
        /// 节目图片地址
        /// </summary>
        public string ProgramImage
        {
            get { return programImage; }
            set { Set(ref programImage, value); }
        }
        private string programImage;
        
        /// <summary>
        /// 是否展示中文精品课
        /// </summary>
        public bool IsShowBoutiqueProgram
        {
            get { return isShowBoutiqueProgram; }
            set { Set(ref isShowBoutiqueProgram, value); }
        }
        private bool isShowBoutiqueProgram;


        /// <summary>
        /// 是否展示普通专辑
        /// </summary>
        public bool IsShowGeneralProgram
        {
            get { return isShowGeneralProgram; }
            set { Set(ref isShowGeneralProgram, value); }
        }
        private bool isShowGeneralProgram;

        #endregion

        #region 绑定命令

        /// <summary>
        /// 进入动态空间
        /// </summary>
        public async Task EnterDynamicPlace()
        {
            // Opens the dynamic space in a separate window for this program, passing ProgramId as
            // its CategoryId; the window starts maximised only when the current window is wider
            // than 920 pixels.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new DynamicPlaceViewModel
                {
                    CategoryId = this.ProgramId,
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 打开客服中心
        /// </summary>
        public void OpenCallCenter()
        {
            // Asks explorer.exe to open the support page.
            Process.Start("explorer.exe", "https://support.example/about/kefu.html");
        }

        /// <summary>
        /// 点赞操作
        /// </summary>
        public async Task PraiseClick(MouseButtonEventArgs args, ProgramCommentInfoEx info)
        {
            if (args != null)
            {
                // Marks the mouse event handled so the routed click stops bubbling to the elements
                // that enclose the praise button.
                args.Handled = true;
            }
            if (info != null)
            {
                // Only a comment not yet praised sends a request; after a success IsPraise becomes
                // 1, so further clicks do nothing.
                if (info.CommentInfo.IsPraise == 0)
                {
                    LoadingOperate("正在处理...");
                    // ConfigureAwait(true) resumes on the UI thread, so the bound comment
                    // properties below are changed there.
                    var res = await CourseService.ServiceInstance.PointPraiseInfo(1, info.CommentInfo.CommentId).ConfigureAwait(true);
                    // The returned text is shown whether it reports success or not; an empty or
                    // null reply shows the local failure message instead.
                    this.NotifyInfo(string.IsNullOrEmpty(res) ? "点赞失败" : res);
                    // Success is detected by the message text; a null res counts as a failure.
                    if (res?.Contains("成功") == true)
                    {
                        info.CommentInfo.IsPraise = 1;
                        info.IsShowPraiseNum = true;
                        info.IsPraiseImgUrl = "/Images/praise.png";
                        info.PraiseNum += 1;
                    }
                    // Clears the busy overlay on every path that reached the request, including a
                    // failed praise.
                    LoadingOperate("");
                }
            }
        }

        /// <summary>
        /// 取消评论
        /// </summary>
        public void CancelComment()
        {
            // Also called after a comment is published; resetting replyId means the next text is
            // sent as a plain comment unless a comment is clicked again.
            IsShowCommentArea = false;
            CommentContent = "";
            this.replyId = 0;
        }

        /// <summary>
        /// 发布评论
        /// </summary>
        public async Task PublishComment()
        {
            if (string.IsNullOrEmpty(CommentContent)) { this.NotifyInfo("请输入评论信息"); return; }
            // A reply is recognised by the "回复name:" prefix that SelectedCommentInfo writes: the
            // text after the first colon goes as a reply to replyId. Other text goes out whole as
            // a plain comment.
            var strArr = CommentContent.Split(new[] { ':' }, 2);
            // Example: after clicking comment 42 by user X, CommentContent is "回复X:hi" and replyId
            // is 42, so strArr is ["回复X", "hi"] and only "hi" is sent as a reply. If the prefix is
            // deleted, the text has no colon and goes as a plain comment even though replyId is
            // still set.
            var isReply = strArr.Length > 1 && this.replyId != 0 && strArr[0].StartsWith("回复");
            if (strArr.Length == 0) { return; }

            LoadingOperate("正在发布...");
            // A reply is sent with CommentType 1 and the reply id as text; a plain comment with
            // CommentType 0 and an empty ReplyId.
            var req = await this.DataHandle(() => CourseService.ServiceInstance.WriteCommentContent(new ProgramCommentContentPara
            {
                ProgramId = this.ProgramId,
                CommentContent = isReply ? strArr[1] : CommentContent,
                ReplyId = isReply ? this.replyId.ToString() : "",
                CommentType = isReply ? 1 : 0,
                UserName = AppConfigDataInfo.UserName
            }), true).ConfigureAwait(true);
            // A null response leaves the comment area open with the typed text kept; any response
            // closes it and shows the server message, or its error when the message is empty.
            if (req is not null)
            {
                if (req.Data is not null)
                {
                    // The returned comment is shown at once; the comment page counters are not
                    // changed.
                    InsertCommentInfo(req.Data);
                }
                this.NotifyInfo(string.IsNullOrEmpty(req.Msg) ? req.Error : req.Msg);
                CancelComment();
            }
            LoadingOperate("");
        }
               

        /// <summary>
        /// 去评论
        /// </summary>
        public void ToComment()
        {
            IsShowCommentArea = true;
        }


        /// <summary>
        /// 点击评论信息
        /// </summary>
        public void SelectedCommentInfo(ProgramCommentInfoEx info)
        {
            if (info != null)
            {
                // Remembers the clicked comment and pre-fills the reply prefix that PublishComment
                // later splits on the first colon.
                this.replyId = info.CommentInfo.CommentId;
                CommentContent = "回复" + info.CommentInfo.UserName + ":";
                IsShowCommentArea = true;
            }
        }

        /// <summary>
        /// 课程评论数据加载
        /// </summary>
        public async Task CommentListDataLoading()
        {
            // The page number is raised before the load because LoadProgramCommentList requests
            // whatever cmtPageIndex holds.
            cmtPageIndex += 1;
            await LoadProgramCommentList();
            IsCmtDataLoaded = true;
            IsCmtDataLoaded = false;
            await Task.Delay(100);
            // Example: with cmtPageCount 3, the load of page 3 sets IsAllCmtDataLoaded.
            // cmtPageCount stays 0 when page 1 had no comments, so the first further load already
            // marks the end.
            if (cmtPageIndex >= cmtPageCount)
            {
                IsAllCmtDataLoaded = true;
            }
        }

        /// <summary>
        /// 排序切换
        /// </summary>
        public async Task SortSwitch()
        {
            // Flipping the order invalidates every loaded page, so paging restarts at 1 and the
            // page ranges are cleared; LoadContentItemList appends to Selections and would
            // otherwise repeat them.
            IsDesc = !IsDesc;
            pageIndex = 1;
            pageCount = 0;
            IsAllDataLoaded = false;
            Selections?.Clear();
            if (IsDouble)
            {
                DoubleItemList?.Clear();
            }
            else
            {
                ItemList?.Clear();
            }
            // LoadProgramDetail sees pageIndex 1, so it also reloads the header fields and, in
            // flat mode, rebuilds the page ranges.
            await LoadingDataOperateInfo(LoadProgramDetail(), "加载中");
        }

        /// <summary>
        /// 获取选择的期段信息
        /// </summary>
        public async Task SelectionInfo(ProgramSelectionsInfo info)
        {
            if (info != null)
            {
                // Jumps to one 20-item range: the flat list is emptied and reloaded with just that
                // page, and IsAllDataLoaded is reset so scrolling can go on. Example: choosing
                // "21-40" (SearchPage 2) shows items 21 to 40, and the next ListDataLoading call
                // fetches page 3.
                IsAllDataLoaded = false;
                IsShowSelections = false;
                ItemList?.Clear();
                pageIndex = info.SearchPage;
                await LoadingDataOperateInfo(LoadProgramDetail(), "加载中");
            }
        }

        /// <summary>
        /// 隐藏期段列表
        /// </summary>
        public void HideSelections(MouseButtonEventArgs args)
        {
            if (args != null)
            {
                args.Handled = true;
            }
            IsShowSelections = false;
        }

        /// <summary>
        /// 显示期段列表弹框
        /// </summary>
        public void ViewSelections()
        {
            IsShowSelections = true;
        }
        
        /// <summary>
        /// 所有内容选择
        /// </summary>
        public void AllSelectedClick()
        {
            // Applies the current IsAllChecked value to every item, but already downloaded items
            // are always left unselected; the number of selected items then updates the download
            // button.
            if (IsDouble)
            {
                DoubleItemList?.ForEach(p => p.ItemList?.ForEach(l =>
                {
                    l.IsSelected = !l.IsDownloaded && IsAllChecked;
                }));
                SetDownloadTextInfo(DoubleItemList?.Sum(p => p.ItemList?.Count(l => l.IsSelected) ?? 0) ?? 0);
            }
            else
            {
                ItemList?.ForEach(p =>
                {
                    p.IsSelected = !p.IsDownloaded && IsAllChecked;
                });
                SetDownloadTextInfo(ItemList?.Count(p => p.IsSelected) ?? 0);
            }
        }

        /// <summary>
        /// 取消下载操作
        /// </summary>
        public async Task CancelDownloadClick()
        {
            // Leaves selection mode: checkboxes are hidden and every selection cleared through
            // SetItemShowCheck(false), and the button count returns to zero.
            IsAllChecked = false;
            IsEnableDownload = false;
            IsHasAnthology = !IsDouble;
            await SetItemShowCheck(false);
            SetDownloadTextInfo(0);
        }


        /// <summary>
        /// 开始下载操作
        /// </summary>
        public async Task StartDownloadClick()
        {
            // Collects the items that are both shown with a checkbox and selected, from every
            // group in grouped mode or from ItemList otherwise; a null ItemList yields an empty
            // list and ends in the nothing-selected message.
            LoadingOperate("正在处理");
            List<ProgramDetailItemInfo> itList = new List<ProgramDetailItemInfo>();
            if (IsDouble)
            {
                foreach (var item in DoubleItemList)
                {
                    foreach (var subItem in item.ItemList)
                    {
                        if (subItem.IsShowCheckBox && subItem.IsSelected)
                        {
                            itList.Add(subItem);
                        }
                    }
                }
            }
            else
            {
                itList = ItemList?.Where(p => p.IsShowCheckBox && p.IsSelected)?.ToList() ?? new List<ProgramDetailItemInfo>();
            }
            if (itList.Count > 0)
            {
                // One unsupported item (type 6, no play URL, or a .swf URL) rejects the whole
                // batch: nothing is queued and selection mode is left.
                if (itList.Any(p => p.ItemType == 6 || string.IsNullOrEmpty(p.ItemPlayUrl) || p.ItemPlayUrl.Contains(".swf")))
                {
                    NotifyInfo("部分文章本PC端不支持下载，请到移动端进行下载学习！");
                    await CancelDownloadClick();
                    LoadingOperate("");
                    return;
                }
                int count = 0;
                Dictionary<int, ChapterDataInfo> cdList = new Dictionary<int, ChapterDataInfo>();
                List<UserAritcleTable> uatList = new List<UserAritcleTable>();
                List<Task> cDataTaskList = new List<Task>();
                // Chapter data for all selected items is fetched in parallel on pool threads; the
                // dictionary is keyed by ItemId and written under a lock because Dictionary does
                // not support concurrent writes. A null chapter is stored as well.
                itList.ForEach(p =>
                {
                    cDataTaskList.Add(Task.Run(async () =>
                    {
                        var chapter = await GetChapterDataInfo(ProgramDetailType, p.ItemId, this.ProgramId);
                        if (chapter is not null)
                        {
                            chapter.ResourceType = ProgramDetailType;
                        }
                        lock (cdList)
                        {
                            cdList.Add(p.ItemId, chapter);
                        }
                    }));
                });
                // All chapter fetches must finish before the loop below, which reads cdList to
                // fill each new article row's content.
                await Task.WhenAll(cDataTaskList);

                foreach (var item in itList)
                {
                    // New article rows are collected and added after the loop; an existing row is
                    // kept and only marked as downloading below.
                    var a = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == item.ItemId).ConfigureAwait(true);
                    // A new row starts with DownloadStatus 1 and content built from its cdList
                    // entry through ConvertToEncryString; an item with no cdList entry gets null
                    // content. Any nonzero DownloadStatus makes the item count as downloaded when
                    // checkboxes are next shown or the list is reloaded.
                    if (a is null)
                    {
                        uatList.Add(new UserAritcleTable
                        {
                            ArticleId = item.ItemId,
                            AritcleName = item.ItemTitle,
                            ArticleType = item.ItemType,
                            DownloadUrl = item.ItemDownloadUrl,
                            ArticleLevel = this.ProgramDetailType,
                            AritcleContent = cdList?.ContainsKey(item.ItemId) ?? false ? this.ConvertToEncryString(cdList[item.ItemId], true, true) : null,
                            ProgramId = this.ProgramId,
                            LastUpdateTime = DateTime.Now.DateTimeToUnixTime(),
                            DownloadStatus = 1
                        });
                    }
                    // The program row is looked up for every item but created only when the lookup
                    // finds none; its price is payInfo.TotalBeans, or 0 without payInfo.
                    var upt = await UserDBContext.Instance.GetEntityByWhere<UserProgramTable>(p => p.ProgramId == this.ProgramId).ConfigureAwait(true);
                    if (upt is null)
                    {
                        upt = new UserProgramTable
                        {
                            ProgramId = this.ProgramId,
                            ProgramName = this.ProTitle,
                            ProgramImage = this.ProgramImage,
                            ProgramPrice = this.payInfo?.TotalBeans ?? 0
                        };
                        await UserDBContext.Instance.AddEntity(upt).ConfigureAwait(true);
                    }
                    // Only items not already in the download manager's list are queued and
                    // counted. Types above 4 are queued as download type 2 into a Video folder,
                    // the rest as type 1 into Audio; for example, type 5 goes to Video and type 3
                    // to Audio.
                    if (DownloadFileManager.Manager.DownloadList?.SingleOrDefault(p => p.FileId == item.ItemId.ToString()) is null)
                    {
                        DownloadFileManager.Manager.DownloadList?.Add(new BackgroundFileItem
                        {
                            FileId = item.ItemId.ToString(),
                            DownloadUrl = item.ItemDownloadUrl,
                            DownloadType = item.ItemType > 4 ? 2 : 1,
                            DownloadDirectory = Path.Combine(AppConfigDataInfo.DownloadDirectory, item.ItemType > 4 ? "Video" : "Audio")
                        });
                        // An existing article row is marked as downloading.
                        if (a is not null)
                        {
                            a.DownloadStatus = 1;
                            await UserDBContext.Instance.UpdateEntity(a).ConfigureAwait(true);
                        }
                        count++;
                    }
                }
                // New article rows are inserted in one batch after the loop, once uatList is
                // complete.
                await UserDBContext.Instance.AddMultipleEntity(uatList).ConfigureAwait(true);
                // The download manager is started only when it is not already running.
                if (!DownloadFileManager.Manager.IsStarted)
                {
                    DownloadFileManager.Manager.PlayDownload("");
                }
                // count holds only newly queued items: with 5 selected, of which 2 were already in
                // the download list, the message reports 3.
                await CancelDownloadClick();
                NotifyInfo($"{count}个任务已加入离线下载队伍中");
            }
            else
            {
                NotifyInfo("未选取任何内容");
            }
            LoadingOperate("");
        }

        /// <summary>
        /// 启动下载可能性
        /// </summary>
        public async Task StartEnableDownload()
        {
            // For a program that still needs payment, the pay prompt replaces selection mode.
            if (IsWantPay)
            {
                PayCourse();
                return;
            }

            // When the program has no bean price and the user is not VIP, the VIP prompt is shown
            // instead and selection mode is not entered.
            if (payInfo.TotalBeans == 0 && !AppConfigDataInfo.UserIsVIP)
            {
                this.ShowVIPPrompt();
                return;
            }

            // Checkboxes are set up first, each item being checked against the local article
            // table; the download flags are switched on only after that finishes.
            await LoadingDataOperateInfo(SetItemShowCheck(true), "准备中...");
            IsEnableDownload = true;
            IsHasAnthology = false;
        }

        /// <summary>
        /// 收藏操作
        /// </summary>
        public async Task CourseSubscribe()
        {
            LoadingOperate("处理中");
            // The flag is flipped before saving, so the local row and the sync log both record the
            // new state.
            IsSubscribe = !IsSubscribe;
            // All program rows are read because the subscribed count used below comes from this
            // list, as it stood before this change.
            var list = await UserDBContext.Instance.GetAllEntity<ProgramInfoTable>().ConfigureAwait(true);
            ProgramInfoTable pt = list?.SingleOrDefault(p => p.ProgramId == this.ProgramId);
            // No local row yet: one is created with the current title, image, type, order and the
            // new subscribe state. ProgramDirType is 0 for detail type 1, otherwise 2 in grouped
            // mode and 1 in flat mode.
            if (pt is null)
            {
                await UserDBContext.Instance.AddEntity(new ProgramInfoTable
                {
                    ProgramId = this.ProgramId,
                    ProgramName = this.ProTitle,
                    ProgramImgUrl = this.programImage,
                    ProgramPubTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    ProgramType = this.ProgramType,
                    ProgramDirType = this.ProgramDetailType == 1 ? 0 : (IsDouble ? 2 : 1),
                    ProgramIsBook = !IsDesc,
                    ProgramSort = pt is not null ? (list?.Count(p => p.IsSubscribe) ?? 1) : 1,
                    IsSubscribe = this.IsSubscribe
                }).ConfigureAwait(true);
            }
            else
            {
                pt.IsSubscribe = IsSubscribe;
                pt.ProgramIsBook = !IsDesc;
                pt.ProgramDirType = ProgramDetailType == 1 ? 0 : (IsDouble ? 2 : 1);
                // A subscribed program gets the count of subscribed rows in the list read above as
                // its sort value (3 subscribed rows give 3); an unsubscribed one gets 0.
                pt.ProgramSort = IsSubscribe ? (list?.Count(p => p.IsSubscribe) ?? 1) : 0;
                await UserDBContext.Instance.UpdateEntity(pt).ConfigureAwait(true);
            }
            // The sync log is stored content under the key "ProgramSyncLog"; a missing log starts
            // empty.
            var contentLog = await this.GetContentInfo<List<ProgramSyncPara>>("ProgramSyncLog").ConfigureAwait(true);
            if (contentLog is null) { contentLog = new List<ProgramSyncPara>(); }
            // The sync log holds one entry per program; it records 0 for subscribe and 2 for
            // unsubscribe.
            if (contentLog.SingleOrDefault(p => p.ProgramId == ProgramId) is null)
            {
                contentLog.Add(new ProgramSyncPara
                {
                    ProgramId = ProgramId,
                    ProgramOpStatus = IsSubscribe ? 0 : 2,
                    ProgramSort = list?.Count(p => p.IsSubscribe) ?? 1
                });
            }
            else
            {
                // An existing entry only gets its new status; its stored ProgramSort is kept.
                contentLog.SingleOrDefault(p => p.ProgramId == ProgramId).ProgramOpStatus = IsSubscribe ? 0 : 2;
            }
            // The whole list is written back under the same key.
            await this.SaveContentInfo(contentLog, "ProgramSyncLog").ConfigureAwait(true);
            LoadingOperate("");
        }

        /// <summary>
        /// 设置下载文本信息
        /// </summary>
        public void ContentCheckClick()
        {
            // Recounts the selected items after a checkbox is toggled in the view; grouped mode
            // sums over all groups, and a missing list counts as 0.
            SetDownloadTextInfo(IsDouble ? DoubleItemList?.Sum(p => p.ItemList?.Count(l => l.IsSelected) ?? 0) ?? 0 : ItemList?.Count(p => p.IsSelected) ?? 0);
        }

        /// <summary>
        /// 选择的内容信息
        /// </summary>
        public async Task SelectedItemInfo(ProgramDetailItemInfo info)
        {
            if (info != null)
            {
                // In selection mode a click toggles the item's selection instead of playing it;
                // downloaded items ignore the click.
                if (IsEnableDownload)
                {
                    if (!info.IsDownloaded)
                    {
                        info.IsSelected = !info.IsSelected;
                        SetDownloadTextInfo(IsDouble ? DoubleItemList?.Sum(p => p.ItemList?.Count(l => l.IsSelected) ?? 0) ?? 0 : ItemList?.Count(p => p.IsSelected) ?? 0);
                    }
                }
                else
                {
                    // A program that needs payment plays only items open for audition; any other
                    // item opens the pay prompt.
                    if (IsWantPay && !info.IsEnableAudition)
                    {
                        PayCourse();
                    }
                    else
                    {
                        // Type 6 items, items without a play URL and .swf URLs cannot be played
                        // here.
                        if (info.ItemType == 6 || string.IsNullOrEmpty(info.ItemPlayUrl) || info.ItemPlayUrl.Contains(".swf"))
                        {
                            NotifyInfo("该节目本PC端不支持播放，请到移动端进行学习！");
                            return;
                        }

                        // The player gets the whole list as PlayList, not just the clicked item;
                        // in grouped mode the flat list is replaced by all groups' items in group
                        // order.
                        var pList = ItemList?.Select(cl => new PlayerListContentInfo
                        {
                            MediaId = cl.ItemId,
                            MediaName = cl.ItemTitle,
                            MediaPlayUrl = cl.ItemPlayUrl,
                            MediaType = cl.ItemType,
                            PlayNum = cl.ItemHits,
                            IsWantPay = cl.IsPay
                        })?.ToList();
                        if (IsDouble)
                        {
                            if (pList is null)
                            {
                                pList = new List<PlayerListContentInfo>();
                            }
                            pList?.Clear();
                            DoubleItemList?.ForEach(p =>
                            {
                                p.ItemList?.ForEach(l =>
                                {
                                    pList.Add(new PlayerListContentInfo
                                    {
                                        MediaId = l.ItemId,
                                        MediaName = l.ItemTitle,
                                        MediaPlayUrl = l.ItemPlayUrl,
                                        MediaType = l.ItemType,
                                        PlayNum = l.ItemHits,
                                        IsWantPay = l.IsPay
                                    });
                                });
                            });
                        }
                        // The notice timer is stopped before opening the player; OnReLoaded starts
                        // it again.
                        NoticeKeepTimer(true);
                        await NavigationToMediaView(new CourseMediaViewModel
                        {
                            MediaId = info.ItemId,
                            MediaName = info.ItemTitle,
                            PageMediaType = ProgramDetailType,
                            PlayList = pList?.ToBindableCollection(),
                            ProgramId = ProgramId,
                            ProgramName = ProTitle,
                            ProgramPrice = payInfo?.TotalBeans ?? 0,
                            IsNewWindow = true
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 列表数据加载
        /// </summary>
        public async Task ListDataLoading()
        {
            // Same pattern as CommentListDataLoading: the page is raised first because
            // LoadProgramDetail requests pageIndex. Example: with pageCount 5, IsAllDataLoaded is
            // set after page 5 loads.
            pageIndex += 1;
            await LoadProgramDetail();
            IsDataLoaded = true;
            IsDataLoaded = false;
            await Task.Delay(100);
            if (pageIndex >= pageCount)
            {
                IsAllDataLoaded = true;
            }
        }

        #endregion

        #region 重写操作

        /// <summary>
        /// 返回页操作
        /// </summary>
        /// <returns></returns>
        protected override Task BackPageOperate()
        {
            // The notice timer is stopped and dropped before leaving, so it no longer updates this
            // view.
            NoticeKeepTimer(true);
            return base.BackPageOperate();
        }

        /// <summary>
        /// 付费成功操作
        /// </summary>
        public override async void PaySuccessOperate()
        {
            // After a successful payment the page is re-initialised from the first page so the
            // price and lock state refresh.
            pageIndex = 1;
            cmtPageIndex = 1;
            IsAllDataLoaded = false;
            IsAllCmtDataLoaded = false;
            Selections?.Clear();
            CommentList?.Clear();
            // OnInitialize replaces ItemList, DoubleItemList and payInfo with new instances and
            // reloads page 1 of details and comments.
            await OnInitialize();
        }

        /// <summary>
        /// 下载完成操作
        /// </summary>
        public override void DownloadCompleted(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            // Only a finished download (100 percent or more) changes an item. FileId was set from
            // ItemId.ToString() when queued, so items are matched by that same string form.
            if (e.ProgressPercentage >= 100 && item is not null)
            {
                if (IsDouble)
                {
                    // In grouped mode the search stops at the first group holding the item.
                    foreach (var subInfo in DoubleItemList)
                    {
                        var d = subInfo.ItemList?.FirstOrDefault(p => p.ItemId.ToString() == item?.FileId);
                        if (d is not null)
                        {
                            d.IsShowCheckBox = false;
                            d.IsDownloaded = true;
                            break;
                        }
                    }
                }
                else
                {
                    var s = ItemList?.FirstOrDefault(p => p.ItemId.ToString() == item?.FileId);
                    if (s is not null)
                    {
                        s.IsShowCheckBox = false;
                        s.IsDownloaded = true;
                    }
                }
            }
        }

        /// <summary>
        /// 重写加载数据
        /// </summary>
        protected override void OnReLoaded()
        {
            // Restarts the notice rotation when the view is reloaded; NoticeKeepTimer does nothing
            // if a timer already runs or there is no notice text.
            NoticeKeepTimer(false);
        }

        /// <summary>
        /// 重写初始化加载
        /// </summary>
        protected override Task OnInitialize()
        {
            // ProgramId and ProgramDetailType must be set before this runs, since the loads below
            // read them.
            IsHasSubscribe = true;
            DownloadButtonText = "下载(0)";
            IsShowOperateBar = true;
            // Same value that CancelDownloadClick restores when selection mode ends.
            IsHasAnthology = !IsDouble;
            ItemList = new BindableCollection<ProgramDetailItemInfo>();
            DoubleItemList = new BindableCollection<ProgramDetailDataInfo>();
            // payInfo has to exist before the loads start, because LoadProgramDetail writes the
            // price, title and item count into it.
            payInfo = new PayContentInfo
            {
                PayTitle = "开通全套课程",
                PayId = this.ProgramId
            };

            // Details and comments are started together and awaited as one task; both continue on
            // the captured UI context.
            List<Task> ourTaskList = new List<Task>
            {
                LoadProgramDetail(),
                LoadProgramCommentList()
            };
            return LoadingDataOperateInfo(Task.WhenAll(ourTaskList), "加载中");
        }

        #endregion

        #region 订阅操作

        /// <summary>
        /// 消息处理处理
        /// </summary>
        public async Task HandleAsync(ProgramMessageTran message, System.Threading.CancellationToken cancellationToken)
        {
            // Only messages asking for payment are acted on, by opening the pay prompt; all others
            // are ignored.
            if (message?.IsWantPay ?? false)
            {
                PayCourse();
                await Task.Delay(1);
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 保持通知计时器
        /// </summary>
        private void NoticeKeepTimer(bool isStop)
        {
            if (isStop)
            {
                // The timer is stopped and the field cleared so a later start creates a fresh one.
                noticeTimer?.Stop();
                noticeTimer = null;
            }
            else
            {
                // At most one timer runs, and only when there is notice text to rotate.
                if (TextList?.Count > 0 && noticeTimer == null)
                {
                    noticeTimer = CommonHelper.CreateTimeKeeping(new Action(() =>
                    {
                        if (TextList?.Count > 0)
                        {
                            // Advances cyclically: with 3 notices the index goes 0, 1, 2, 0. The
                            // count is checked on each tick because LoadProgramDetail can replace
                            // TextList between ticks.
                            NoticeInfoIndex = NoticeInfoIndex >= TextList.Count - 1 ? 0 : NoticeInfoIndex + 1;
                        }
                    }), 3);
                }
            }
        }

        /// <summary>
        /// 设置选项显示状态
        /// </summary>
        private async Task SetItemShowCheck(bool isShow)
        {
            if (IsDouble)
            {
                foreach (var item in DoubleItemList)
                {
                    foreach (var subItem in item.ItemList)
                    {
                        // Showing checks each item against the local article table one at a time;
                        // items with a nonzero DownloadStatus are marked downloaded and their
                        // checkbox state is left as it is, the rest get an unchecked checkbox.
                        if (isShow)
                        {
                            var uat = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(d => d.ArticleId == subItem.ItemId).ConfigureAwait(true);
                            subItem.IsDownloaded = (uat?.DownloadStatus ?? 0) != 0;
                            if (!subItem.IsDownloaded)
                            {
                                subItem.IsSelected = false;
                                subItem.IsShowCheckBox = true;
                            }
                        }
                        else
                        {
                            // Hiding clears selection and checkbox on every item, whatever its
                            // download state.
                            subItem.IsSelected = false;
                            subItem.IsShowCheckBox = false;
                        }
                    }
                }
            }
            else
            {
                // Flat mode follows the same rules over ItemList.
                foreach (var item in ItemList)
                {
                    if (isShow)
                    {
                        var uat = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(d => d.ArticleId == item.ItemId).ConfigureAwait(true);
                        item.IsDownloaded = (uat?.DownloadStatus ?? 0) != 0;
                        if (!item.IsDownloaded)
                        {
                            item.IsSelected = false;
                            item.IsShowCheckBox = true;
                        }
                    }
                    else
                    {
                        item.IsSelected = false;
                        item.IsShowCheckBox = false;
                    }
                }
            }
        }

        /// <summary>
        /// 设置下载文本信息
        /// </summary>
        private void SetDownloadTextInfo(int count)
        {
            // Example: count 3 gives "下载(3)" and sets IsHasDownloadData; count 0 gives "下载(0)" and
            // clears it.
            DownloadButtonText = $"下载({count})";
            IsHasDownloadData = (count > 0);
        }

        /// <summary>
        /// 需要购买课程
        /// </summary>
        public void PayCourse()
        {
            // PayType is set to 1 on the shared payInfo before each prompt; payInfo comes from
            // OnInitialize and carries the price data filled in by LoadProgramDetail.
            payInfo.PayType = 1;
            this.ShowPayCoursePrompt(payInfo);
        }

        /// <summary>
        /// 加载课程内容列表
        /// </summary>
        private void LoadContentItemList()
        {
            // The page count falls back to the item total only when the service gave none, using
            // the same 20-item page size as the list requests. Example: Num 45 gives ceil(45 / 20)
            // = 3 pages.
            if (pageCount <= 0 && payInfo.Num > 0)
            {
                pageCount = (int)Math.Ceiling(payInfo.Num / 20d);
            }

            if (Selections is null)
            {
                Selections = new BindableCollection<ProgramSelectionsInfo>();
            }
            // One range per page, the last one capped at Num: with Num 45 the ranges are "1-20",
            // "21-40" and "41-45" with SearchPage 1, 2 and 3. Entries are appended, so SortSwitch
            // and PaySuccessOperate clear Selections before a reload rebuilds them.
            for (int i = 0; i < pageCount; i++)
            {
                var num = i + 1;
                var xNum = num * 20;
                Selections.Add(new ProgramSelectionsInfo
                {
                    Intervals = $"{i * 20 + 1}-{(xNum < payInfo.Num ? xNum : payInfo.Num)}",
                    SearchPage = num
                });
            }
        }

        /// <summary>
        /// The new comment is shown at the top without reloading the list; a programme that had
        /// no comments gets its list here.
        /// </summary>
        private void InsertCommentInfo(ProgramCommentInfo info)
        {
            // The praise icon is chosen as in LoadProgramCommentList: IsPraise 1 gives
            // /Images/praise.png, any other value /Images/unpraise.png.
            IsExistsCommentList = true;
            (this.CommentList ??= new BindableCollection<ProgramCommentInfoEx>()).Insert(0, new ProgramCommentInfoEx()
            {
                CommentInfo = info,
                CommentDate = info.CommentTime.ToCalculateTime(),
                CommentReplyDate = info.CommentReply?.CommentTime.ToCalculateTime(),
                IsPraiseImgUrl = "/Images/" + (info.IsPraise == 1 ? "" : "un") + "praise.png",
                IsExistsReply = info.CommentReply is not null,
                PraiseNum = info.PraiseCount,
                IsShowPraiseNum = info.PraiseCount > 0
            });
        }

        /// <summary>
        /// 加载课程评论列表
        /// </summary>
        private async Task LoadProgramCommentList()
        {
            // Requests page cmtPageIndex with 20 comments per page.
            var res = await this.DataHandle(() => CourseService.ServiceInstance.GetProgramCommentList(this.ProgramId, this.cmtPageIndex, 20), true).ConfigureAwait(true);
            // An empty or failed page leaves the list and flags unchanged.
            if (res?.Data?.Count > 0)
            {
                if (CommentList is null)
                {
                    CommentList = new BindableCollection<ProgramCommentInfoEx>();
                }
                // Each comment is wrapped with relative display times, the praise icon, and the
                // reply and praise-count visibility flags.
                CommentList.AddRange(res.Data?.Select(p => new ProgramCommentInfoEx
                {
                    CommentInfo = p,
                    CommentDate = p.CommentTime.ToCalculateTime(),
                    CommentReplyDate = p.CommentReply?.CommentTime.ToCalculateTime(),
                    IsPraiseImgUrl = "/Images/" + (p.IsPraise == 1 ? "" : "un") + "praise.png",
                    IsExistsReply = (p.CommentReply is not null),
                    IsShowPraiseNum = (p.PraiseCount > 0),
                    PraiseNum = p.PraiseCount
                })?.ToList());

                // Page count and the existence flag come only from page 1, so when page 1 is empty
                // IsExistsCommentList stays false and cmtPageCount keeps its previous value.
                if (this.cmtPageIndex == 1)
                {
                    if (CommentList?.Count > 0)
                    {
                        this.cmtPageCount = res.PageCount;
                        this.IsExistsCommentList = true;
                    }
                }
            }
        }

        /// <summary>
        /// 加载节目详细信息
        /// </summary>
        private async Task LoadProgramDetail()
        {
            // The detail type picks the service: 1 loads a resource list, 2 a lesson list that can
            // be grouped. Any other value loads nothing, but the page-1 check at the end still
            // runs.
            switch (ProgramDetailType)
            {
                case 1://通用课程
                    {
                        IsShowGeneralProgram = true;
                        // The sort goes as an order clause: IsDesc true gives "inputtime desc",
                        // false gives "inputtime asc".
                        var res = await this.DataHandle(() => CourseService.ServiceInstance.GetResourceDetailListInfo(this.ProgramId, $"inputtime {(IsDesc ? "desc" : "asc")}", pageIndex, 20), true).ConfigureAwait(true);
                        if (res?.Data is not null)
                        {
                            // Header fields and payInfo are filled only from page 1; later pages
                            // only add items.
                            if (pageIndex == 1)
                            {
                                this.pageCount = res.PageCount;
                                ProgramImage = res.Data.ProgramImgUrl;
                                payInfo.ProTitle = ProTitle = res.Data.ProgramTitle;
                                payInfo.TotalPrice = res.Data.ProgramPrice;
                                payInfo.TotalBeans = res.Data.ProgramScorePrice;
                                payInfo.Num = ArticleNum = res.Data.ArticleNum;
                                HitsValue = res.Data.Hits;
                                SubscribeValue = res.Data.SubscribeNum;
                                ProgramBrief = string.IsNullOrEmpty(res.Data.ProgramDesc) ? "暂无简介" : res.Data.ProgramDesc;
                                ProgramCategoryName = res.Data.ProgramCategoryName;
                                ArticleTotalNum = res.Data.ArticleTotalNum;
                                // The "C" format renders the price as currency in the current
                                // culture.
                                TotalPriceText = $"{res.Data.ProgramPrice:C}";
                                IsWantPay = res.Data.ProgramScorePrice > 0 && !AppConfigDataInfo.UserIsVIP;
                                // Each name from LastPeopleList becomes a notice line; the timer
                                // is then started, since NoticeKeepTimer needs a non-empty
                                // TextList.
                                TextList = res.Data.LastPeopleList?.Select(p => p + "发布新作品啦,点击围观")?.ToBindableCollection();
                                IsShowLastList = res.Data.LastPeopleList?.Count > 0;
                                NoticeKeepTimer(false);
                                IsWantPay = res.Data.ProgramScorePrice > 0;
                                // The subscribe button state comes from the local program table,
                                // not from the service.
                                var bb = await UserDBContext.Instance.IsContainsEntity<ProgramInfoTable>(p => p.ProgramId == ProgramId && p.IsSubscribe).ConfigureAwait(true);
                                IsSubscribe = bb;
                            }
                            // Relative play and download URLs are made absolute with the request
                            // host: a URL not starting with "http" loses its leading slashes and
                            // gets the host prepended, so "/a/b.mp3" becomes host + "a/b.mp3".
                            string PlayHost = CourseService.ServiceInstance.GetRequestHost().Item1;
                            if (res.Data.ArticleList?.Count > 0)
                            {
                                List<ProgramDetailItemInfo> list = new List<ProgramDetailItemInfo>();
                                foreach (var item in res.Data.ArticleList)
                                {
                                    if (item.PlayUrl is not null && !item.PlayUrl.StartsWith("http") && !item.PlayUrl.StartsWith("https"))
                                    {
                                        item.PlayUrl = PlayHost + item.PlayUrl?.TrimStart('/');
                                    }
                                    if (item.DownloadUrl is not null && !item.DownloadUrl.StartsWith("http") && !item.DownloadUrl.StartsWith("https"))
                                    {
                                        item.DownloadUrl = PlayHost + item.DownloadUrl?.TrimStart('/');
                                    }
                                    // Each article is checked against the local table one at a
                                    // time, so an item downloaded earlier shows as downloaded
                                    // after a reload.
                                    var uat = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(d => d.ArticleId == item.ArticleId).ConfigureAwait(true);
                                    // New items show checkboxes if selection mode is already on,
                                    // allow audition only when the program needs payment and the
                                    // article is marked free, and use NaN height (auto) when they
                                    // have no image, 92 otherwise.
                                    list.Add(new ProgramDetailItemInfo
                                    {
                                        ItemId = item.ArticleId,
                                        ItemTitle = item.ArticleTitle,
                                        ItemPlayUrl = item.PlayUrl,
                                        ItemDownloadUrl = item.DownloadUrl,
                                        ItemType = item.ArticleType,
                                        ItemImgUrl = item.ArticleImg,
                                        ItemHits = item.Hits,
                                        ItemDuration = item.AudioLen,
                                        UpdateTime = item.UpDatetime,
                                        IsPay = item.PlayScore > 0,
                                        IsShowDuration = (!string.IsNullOrEmpty(item.AudioLen) && item.AudioLen != "0"),
                                        IsShowHits = (item.Hits > 0),
                                        IsShowImage = (!string.IsNullOrEmpty(item.ArticleImg)),
                                        IsShowCheckBox = IsEnableDownload,
                                        IsEnableAudition = IsWantPay && item.IsFree == 1,
                                        IsDownloaded = (uat?.DownloadStatus ?? 0) != 0,
                                        ItemHeight = string.IsNullOrEmpty(item.ArticleImg) ? Double.NaN : 92
                                    });
                                };
                                // Items are appended, so each later page extends the list.
                                ItemList.AddRange(list);
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        string PlayHost;
                        IsShowBoutiqueProgram = true;
                        // Type 2 passes the order and grouping flags to the service itself, with
                        // 20 items per page.
                        var resD = await this.DataHandle(() => CourseService.ServiceInstance.GetSyncLessonDetailDataInfo(this.ProgramId, IsDesc, IsDouble, pageIndex, 20), true).ConfigureAwait(true);
                        if (resD.Data is not null)
                        {
                            if (pageIndex == 1)
                            {
                                this.pageCount = resD.PageCount;
                                ProgramImage = resD.Data.Videothumb;
                                payInfo.ProTitle = ProTitle = resD.Data.CatName;
                                payInfo.TotalPrice = resD.Data.Price;
                                payInfo.TotalBeans = resD.Data.PlayCost;
                                payInfo.Num = ArticleNum = resD.Data.Num;
                                // payInfo also gets the expected total issue count text and the
                                // finished flag, which type 1 does not set.
                                payInfo.ArticleTotalNumText = $"预计更新{resD.Data.Total}期";
                                payInfo.IsFinished = resD.Data.IsFinish == 1;
                                HitsValue = resD.Data.Hits;
                                ProgramBrief = string.IsNullOrEmpty(resD.Data.Intro) ? "暂无简介" : resD.Data.Intro;
                                // C2 always shows two decimals, while TotalPriceText uses the
                                // culture's default currency format.
                                ProgramPrice = $"{resD.Data.Price:C2}";
                                TotalPriceText = $"{resD.Data.Price:C}";
                                IsWantPay = resD.Data.PlayCost > 0 && !AppConfigDataInfo.UserIsVIP;
                                IsWantPay = resD.Data.PlayCost > 0;
                                var bb = await UserDBContext.Instance.IsContainsEntity<ProgramInfoTable>(p => p.ProgramId == ProgramId && p.IsSubscribe).ConfigureAwait(true);
                                IsSubscribe = bb;
                            }
                            PlayHost = CourseService.ServiceInstance.GetRequestHost().Item1;
                            // In grouped mode every category becomes one ProgramDetailDataInfo
                            // holding its own item collection; URL fixing and download state
                            // follow the same rules as type 1.
                            if (IsDouble)
                            {
                                if (resD.Data.DoubleContentList?.Count > 0)
                                {
                                    List<ProgramDetailDataInfo> doubleItemList = new List<ProgramDetailDataInfo>();
                                    foreach (var item in resD.Data.DoubleContentList)
                                    {
                                        List<ProgramDetailItemInfo> list = new List<ProgramDetailItemInfo>();
                                        foreach (var subItem in item.CourseContentList)
                                        {
                                            if (subItem.PlayUrl is not null && !subItem.PlayUrl.StartsWith("http") && !subItem.PlayUrl.StartsWith("https"))
                                            {
                                                subItem.PlayUrl = PlayHost + subItem.PlayUrl?.TrimStart('/');
                                            }
                                            if (subItem.Download is not null && !subItem.Download.StartsWith("http") && !subItem.Download.StartsWith("https"))
                                            {
                                                subItem.Download = PlayHost + subItem.Download?.TrimStart('/');
                                            }
                                            var uat = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(d => d.ArticleId == subItem.Id).ConfigureAwait(true);
                                            list.Add(new ProgramDetailItemInfo
                                            {
                                                ItemId = subItem.Id,
                                                ItemTitle = subItem.Title,
                                                ItemPlayUrl = subItem.PlayUrl,
                                                ItemDownloadUrl = subItem.Download,
                                                ItemType = subItem.Type,
                                                ItemHits = subItem.Hits,
                                                UpdateTime = subItem.UpdateTime,
                                                ItemDuration = subItem.DurationText,
                                                IsPay = subItem.PlayCost > 0,
                                                IsShowDuration = !string.IsNullOrEmpty(subItem.DurationText),
                                                IsShowHits = subItem.Hits > 0,
                                                IsShowCheckBox = IsEnableDownload,
                                                IsEnableAudition = IsWantPay && subItem.IsFree == 1,
                                                IsDownloaded = (uat?.DownloadStatus ?? 0) != 0
                                            });
                                        }
                                        // Group id and name come from the category, and its
                                        // converted items become a bindable collection.
                                        doubleItemList.Add(new ProgramDetailDataInfo
                                        {
                                            DataId = item.CategoryId,
                                            DataTitle = item.CategoryName,
                                            ItemList = list?.ToBindableCollection()
                                        });
                                    };
                                    // Groups are appended, so later pages add further groups.
                                    DoubleItemList.AddRange(doubleItemList);
                                }
                            }
                            else
                            {
                                if (resD.Data.ContentList?.Count > 0)
                                {
                                    List<ProgramDetailItemInfo> list = new List<ProgramDetailItemInfo>();
                                    foreach (var item in resD.Data.ContentList)
                                    {
                                        // In flat mode an .m3u8 mini play URL takes priority over
                                        // PlayUrl and is used as it is; otherwise a relative
                                        // PlayUrl is made absolute.
                                        if (!string.IsNullOrEmpty(item.MiNiPlayUrl) && item.MiNiPlayUrl.Contains(".m3u8"))
                                        {
                                            item.PlayUrl = item.MiNiPlayUrl;
                                        }
                                        else if (item.PlayUrl is not null && !item.PlayUrl.StartsWith("http") && !item.PlayUrl.StartsWith("https"))
                                        {
                                            item.PlayUrl = PlayHost + item.PlayUrl?.TrimStart('/');
                                        }
                                        if (item.Download is not null && !item.Download.StartsWith("http") && !item.Download.StartsWith("https"))
                                        {
                                            item.Download = PlayHost + item.Download?.TrimStart('/');
                                        }
                                        var uat = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(d => d.ArticleId == item.Id).ConfigureAwait(true);
                                        list.Add(new ProgramDetailItemInfo
                                        {
                                            ItemId = item.Id,
                                            ItemTitle = item.Title,
                                            ItemPlayUrl = item.PlayUrl,
                                            ItemDownloadUrl = item.Download,
                                            ItemType = item.Type,
                                            ItemHits = item.Hits,
                                            UpdateTime = item.UpdateTime,
                                            ItemDuration = item.DurationText,
                                            IsPay = item.PlayCost > 0,
                                            IsShowDuration = !string.IsNullOrEmpty(item.DurationText),
                                            IsShowHits = item.Hits > 0,
                                            IsShowCheckBox = IsEnableDownload,
                                            IsEnableAudition = IsWantPay && item.IsFree == 1,
                                            IsDownloaded = (uat?.DownloadStatus ?? 0) != 0
                                        });
                                    };
                                    ItemList.AddRange(list);
                                }
                            }
                        }
                    }
                    break;
            }

            // After page 1 of either type, the existence flag is set when any items arrived, and
            // the page-range selector is built in flat mode only.
            if (this.pageIndex == 1)
            {
                if (ItemList?.Count > 0 || DoubleItemList?.Count > 0)
                {
                    IsExistsItemList = true;
                    if (!IsDouble)
                    {
                        LoadContentItemList();
                    }
                }
            }
        }

        #endregion
    }
}
