/*
 * Lists the wrong answers for one knowledge point or chapter in pages of 20 and opens a chosen one
 * in a detail window. Reload resets paging and fetches page one, whose response also fixes the
 * page count; ListDataLoading appends the following pages. A TestingErrorTopicMessageTran only
 * sets a flag, and the list is reloaded from page one the next time the page is shown again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Newtonsoft.Json.Linq;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 一个知识点（SearchType 2）或章节（SearchType 1）的错题
    /// </summary>
    public class TestingCategoryErrorTopicViewModel : ViewModelBase, IHandle<TestingErrorTopicMessageTran>
    {
        /// <summary>
        /// One-based page of the last request; Reload puts it back to 1.
        /// </summary>
        int pageIndex = 1;

        /// <summary>
        /// Page total taken from the first page's response; 0 until one arrives.
        /// </summary>
        int pageCount;

        /// <summary>
        /// Set by any non-null error-topic message and consumed by OnReLoaded, so a change made in
        /// the detail window reloads the list once on return.
        /// </summary>
        bool isRefresh;

        public TestingCategoryErrorTopicViewModel()
        {
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        #region 属性

        /// <summary>
        /// 知识点或章节Id
        /// </summary>
        public int CatId { get; set; }

        /// <summary>
        /// 查询类型（1 章节，2 知识点）
        /// </summary>
        public int SearchType { get; set; }

        /// <summary>
        /// 科目（1 英语，2 语文，3 数学）
        /// </summary>
        public int CourseType { get; set; }

        /// <summary>
        /// 标题（知识点或章节名称）
        /// </summary>
        private string title;
        public string Title
        {
            get => title;
            set => Set(ref title, value);
        }

        /// <summary>
        /// 是否有错题
        /// </summary>
        private bool isExistsErrorList;
        public bool IsExistsErrorList
        {
            get => isExistsErrorList;
            set => Set(ref isExistsErrorList, value);
        }

        /// <summary>
        /// 是否加载了全部错题
        /// </summary>
        private bool isAllDataLoaded;
        public bool IsAllDataLoaded
        {
            get => isAllDataLoaded;
            set => Set(ref isAllDataLoaded, value);
        }

        /// <summary>
        /// 是否加载完成
        /// </summary>
        private bool isDataLoaded;
        public bool IsDataLoaded
        {
            get => isDataLoaded;
            set => Set(ref isDataLoaded, value);
        }

        /// <summary>
        /// 错题列表
        /// </summary>
        private BindableCollection<SynchroTestingErrorBookTopicInfoEx> errorTopicList;
        public BindableCollection<SynchroTestingErrorBookTopicInfoEx> ErrorTopicList
        {
            get => errorTopicList;
            set => Set(ref errorTopicList, value);
        }

        #endregion

        #region 操作

        /// <summary>
        /// 查看一道错题（拼音类题型 1、16、17 桌面端不支持）
        /// </summary>
        public async Task SelectedTopicInfo(SynchroTestingErrorBookTopicInfoEx info)
        {
            if (info != null)
            {
                // Types 1, 16 and 17 only produce a notice. They are also filtered out of the list
                // handed to the detail page, so its previous and next buttons never reach them.
                if (new[] { 1, 16, 17 }.Contains(info.ErrorTopicInfo.TopicType))
                {
                    NotifyInfo("桌面客户端不支持查看该题，请使用移动客户端查看", false);
                    return;
                }
                // ToList builds a separate list, so removals made in the detail page leave
                // ErrorTopicList untouched until the reload its message triggers.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new TestingErrorDetailViewModel
                    {
                        CategoryId = CatId,
                        TopicId = info.ErrorTopicInfo.QuestionId,
                        ErrorTopicList = ErrorTopicList?.Where(p => !new[] { 1, 16, 17 }.Contains(p.ErrorTopicInfo.TopicType)).ToList(),
                        SourceType = 2,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView)?.ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 加载下一页
        /// </summary>
        public async Task ListDataLoading()
        {
            // Only pages after the first are requested here, and only once the first page produced
            // items.
            if (ErrorTopicList?.Count > 0)
            {
                pageIndex++;
                await LoadErrorTopicList();
                // True then false raises two change notifications, a pulse a bound view can react
                // to after each page; left true, the next true assignment would not be a change.
                IsDataLoaded = true;
                IsDataLoaded = false;
                // With pageCount 3, page one leaves IsAllDataLoaded false, and the call that loads
                // page 3 sets it.
                if (pageIndex >= pageCount)
                {
                    IsAllDataLoaded = true;
                }
            }
        }

        /// <summary>
        /// 错题有变动时，回到本页再刷新
        /// </summary>
        public Task HandleAsync(TestingErrorTopicMessageTran message, CancellationToken cancellationToken)
        {
            if (message != null)
            {
                isRefresh = true;
            }
            return Task.CompletedTask;
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(Reload(), "加载中");
        }

        /// <summary>
        /// Runs each time the page comes back but reloads only after a change message; the flag is
        /// cleared first, so one message causes one reload.
        /// </summary>
        protected override async void OnReLoaded()
        {
            if (isRefresh)
            {
                isRefresh = false;
                await LoadingDataOperateInfo(Reload(), "加载中");
            }
        }

        /// <summary>
        /// 从第一页重新加载
        /// </summary>
        async Task Reload()
        {
            pageIndex = 1;
            pageCount = 0;
            IsAllDataLoaded = false;
            IsExistsErrorList = false;
            // A new collection replaces the old one, and IsExistsErrorList stays false if page one
            // comes back empty.
            ErrorTopicList = new BindableCollection<SynchroTestingErrorBookTopicInfoEx>();
            await LoadErrorTopicList();
        }

        /// <summary>
        /// 加载一页错题
        /// </summary>
        async Task LoadErrorTopicList()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetSynchroTestingErrorTopicList(CourseType, CatId, SearchType, pageIndex, 20));
            if (res.Data?.Count > 0)
            {
                // The page count and the existence flag come only from the first page; later pages
                // only append.
                if (pageIndex == 1)
                {
                    pageCount = res.PageCount;
                    IsExistsErrorList = true;
                    IsAllDataLoaded = pageIndex >= pageCount;
                }
                ErrorTopicList.AddRange(res.Data.Select(p =>
                {
                    // The reading material is either explained sentences or plain text.
                    if (p.QuestionRead is JArray array)
                    {
                        p.QuestionReadList = array.ToObject<List<ChapterExplainInfo>>();
                    }
                    else if (p.QuestionRead is string text)
                    {
                        p.QuestionReadText = text;
                    }
                    // QuestionReadText is filled above because ShowTitle may fall back to it. The
                    // title is QuestionDesc when present, otherwise QuestionText, unless that is
                    // empty or starts with http:, as with an empty description and an http:
                    // question text. TopicTime is a Unix time shown as a yyyy-MM-dd date.
                    return new SynchroTestingErrorBookTopicInfoEx
                    {
                        ErrorTopicInfo = p,
                        TopicCourse = CourseType,
                        ShowTitle = string.IsNullOrEmpty(p.QuestionDesc) ? (string.IsNullOrEmpty(p.QuestionText) || p.QuestionText.StartsWith("http:") ? p.QuestionReadText : p.QuestionText) : p.QuestionDesc,
                        TopicTimeText = p.TopicTime.UnixTimeToDataTime(false).ToString("yyyy-MM-dd")
                    };
                }).ToList());
            }
        }

        #endregion
    }
}
