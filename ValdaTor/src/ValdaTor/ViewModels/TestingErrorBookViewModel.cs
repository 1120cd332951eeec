/*
 * Backs a wrong-answer book screen with two modes chosen by FilterText: a paged list of recent
 * wrong topics ("最新") and a list of wrong topics grouped by category. OnInitialize fills the
 * subject headers, sets the mode to "最新" and calls SelectedHeader, which clears both collections
 * and reloads the active mode; FilterTypeClick flips the mode and reloads through the same path.
 * The recent list is paged by LoadErrorNewstBookList over LoadErrorTopicList, sharing pageIndex
 * and pageCount with LastErrorListDataLoading. A TestingErrorTopicMessageTran with ListType 1 only
 * sets isRefresh, and the actual reload happens in OnReLoaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenraVex;
using QuaroDor;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 章节错题本
    /// </summary>
    public class TestingErrorBookViewModel : ViewModelBase, IHandle<TestingErrorTopicMessageTran>
    {
        /// <summary>
        /// One-based page of the recent list; SelectedHeader resets it to 1 and
        /// LastErrorListDataLoading increments it before each further fetch.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Total pages reported by the first page's response; 0 until that page arrives.
        /// </summary>
        private int pageCount;
        /// <summary>
        /// Set by HandleAsync and consumed and cleared by OnReLoaded.
        /// </summary>
        private bool isRefresh;

        /// <summary>
        /// 是否显示加载条
        /// </summary>
        private bool isShowLoadMask;
        public bool IsShowLoadMask {
            get => isShowLoadMask;
            set => Set(ref isShowLoadMask, value);
        }

        /// <summary>
        /// 是否有分类错题信息
        /// </summary>
        private bool isExistsErrorCatList;
        public bool IsExistsErrorCatList {
            get => isExistsErrorCatList;
            set => Set(ref isExistsErrorCatList, value);
        }

        /// <summary>
        /// 分类错题列表
        /// </summary>
        private BindableCollection<SynchroTestingErrorCategoryInfoEx>? categoryList;
        public BindableCollection<SynchroTestingErrorCategoryInfoEx>? CategoryList
        {
            get => categoryList;
            set => Set(ref categoryList, value);
        }

        /// <summary>
        /// 是否加载了全部错题
        /// </summary>
        private bool isAllDataLoaded;
        public bool IsAllDataLoaded {
            get => isAllDataLoaded;
            set => Set(ref isAllDataLoaded, value);
        }

        /// <summary>
        /// 是否加载完成
        /// </summary>
        private bool isDataLoaded;
        public bool IsDataLoaded {
            get => isDataLoaded;
            set => Set(ref isDataLoaded, value);
        }

        /// <summary>
        /// 是否有错题信息
        /// </summary>
        private bool isExistsErrorList;
        public bool IsExistsErrorList {
            get => isExistsErrorList;
            set => Set(ref isExistsErrorList, value);
        }

        /// <summary>
        /// 最新错题列表
        /// </summary>
        private BindableCollection<SynchroTestingErrorBookTopicInfoEx>? lastErrorTopicList;
        public BindableCollection<SynchroTestingErrorBookTopicInfoEx>? LastErrorTopicList {
            get => lastErrorTopicList;
            set => Set(ref lastErrorTopicList, value);
        }

        /// <summary>
        /// 是否显示分类列表
        /// </summary>
        private bool isShowCategoryList;
        public bool IsShowCategoryList 
        {
            get => isShowCategoryList;
            set => Set(ref isShowCategoryList, value);
        }

        /// <summary>
        /// 是否显示最新错题列表
        /// </summary>
        private bool isShowLastNewList;
        public bool IsShowLastNewList 
        {
            get => isShowLastNewList;
            set => Set(ref isShowLastNewList, value);
        }

        /// <summary>
        /// 选中的科目索引值
        /// </summary>
        private int selectedHeaderIndex;
        /// <summary>
        /// Zero-based position in HeaderList; every service call and child view model gets it plus
        /// one as the course type, so index 0 (英语) is course 1 and index 2 (数学) is course 3.
        /// </summary>
        public int SelectedHeaderIndex {
            get => selectedHeaderIndex;
            set => Set(ref selectedHeaderIndex, value);
        }

        /// <summary>
        /// 可选的授课类型列表
        /// </summary>
        private BindableCollection<HeaderInfo>? headerList;
        public BindableCollection<HeaderInfo>? HeaderList 
        {
            get => headerList;
            set => Set(ref headerList, value);
        }

        /// <summary>
        /// 筛选过滤的文本
        /// </summary>
        private string? filterText;
        public string? FilterText 
        {
            get => filterText;
            set => Set(ref filterText, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TestingErrorBookViewModel()
        {
            // Subscribing on the published thread means HandleAsync runs on whatever thread
            // publishes the message.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        /// <summary>
        /// 浏览具体的题型错题
        /// </summary>
        public async Task ViewErrorTopic(SynchroTestingErrorCategoryInfo? info, MouseButtonEventArgs e)
        {
            // Marks the routed mouse event handled so it is not routed on to parent elements.
            e.Handled = true;
            if (info != null)
            {
                // SearchType 2 is passed for a plain category; the new window opens maximized only
                // when the current window is wider than 920.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new TestingCategoryErrorTopicViewModel
                    {
                        CatId = info.Id,
                        SearchType = 2,
                        CourseType = SelectedHeaderIndex + 1,
                        Title = info.Name,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView!)!.ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 浏览章节错题
        /// </summary>
        public async Task ViewCatErrorTopic(SynchroTestingErrorCategoryInfoEx? info, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (info != null)
            {
                // Same as ViewErrorTopic but reads Id and Name from the wrapped CategoryInfo and
                // uses SearchType 1.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new TestingCategoryErrorTopicViewModel
                    {
                        CatId = info.CategoryInfo!.Id,
                        SearchType = 1,
                        CourseType = SelectedHeaderIndex + 1,
                        Title = info.CategoryInfo.Name,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView!)!.ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 展开或收起分类
        /// </summary>
        public void SelecetedTopicCategoryInfo(SynchroTestingErrorCategoryInfoEx? info)
        {
            if (info != null)
            {
                // Toggles expansion in place; a null item is ignored.
                info.IsExpand = !info.IsExpand;
            }
        }

        /// <summary>
        /// 选择了某道错题
        /// </summary>
        public async Task SelecetedTopicItemInfo(SynchroTestingErrorBookTopicInfoEx? info)
        {
            if (info != null)
            {
                // Topic types 1, 16 and 17 are refused with a notice; the same set is filtered out
                // of the list handed to the detail view, so that list contains none of them.
                if (new int[] { 1, 16, 17 }.Contains(info.ErrorTopicInfo!.TopicType))
                {
                    NotifyInfo("桌面客户端不支持查看该题，请使用移动客户端查看",false);
                }
                else
                {
                    // CategoryId -1 and SourceType 1 are passed for a topic opened from the recent
                    // list.
                    await NavigationToWindow(new OtherContentViewModel
                    {
                        ShowViewModel = new TestingErrorDetailViewModel
                        {
                            CategoryId = -1,
                            TopicId = info.ErrorTopicInfo.QuestionId,
                            ErrorTopicList = LastErrorTopicList?.Where(p => !new int[] { 1, 16, 17 }.Contains(p.ErrorTopicInfo!.TopicType)).ToList(),
                            SourceType = 1,
                            IsNewWindow = true
                        },
                        IsMaximize = Window.GetWindow(CurrentView!)!.ActualWidth > 920
                    }, true);
                }
            }
        }

        /// <summary>
        /// 上拉加载更多数据
        /// </summary>
        public async Task LastErrorListDataLoading()
        {
            // Only pages when items already exist, because the first page is loaded by
            // SelectedHeader.
            if (LastErrorTopicList?.Count > 0)
            {
                pageIndex++;
                await LoadErrorNewstBookList();
                // Setting IsDataLoaded true and straight back to false leaves it false but lets
                // bindings observe the transition after each page.
                IsDataLoaded = true;
                IsDataLoaded = false;
                await Task.Delay(100);
                // Example: with pageCount 3, loading page 3 leaves pageIndex 3 >= 3, so
                // IsAllDataLoaded becomes true.
                if (pageIndex >= pageCount)
                {
                    IsAllDataLoaded = true;
                }
            }
        }

        /// <summary>
        /// 选择了科目
        /// </summary>
        public async Task SelectedHeader()
        {
            // -1 means no subject is selected, and nothing is loaded.
            if (SelectedHeaderIndex > -1)
            {
                // Both lists are emptied first, since the recent-list loader appends rather than
                // replaces.
                LastErrorTopicList?.Clear();
                CategoryList?.Clear();
                IsShowLoadMask = true;
                // Exactly "最新" selects the recent list; any other value, including "知识点", shows
                // categories.
                if (FilterText == "最新")
                {
                    IsShowLastNewList = true;
                    IsShowCategoryList = false;
                    IsExistsErrorList = false;
                    IsAllDataLoaded = false;
                    // Resetting paging makes the next fetch count as page 1, which is where
                    // pageCount and IsExistsErrorList are set.
                    pageIndex = 1;
                    pageCount = 0;
                    await LoadErrorNewstBookList();
                }
                else
                {
                    IsShowCategoryList = true;
                    IsShowLastNewList = false;
                    IsExistsErrorCatList = false;
                    await LoadErrorCategoryList();
                }
                IsShowLoadMask = false;               
            }
        }

        /// <summary>
        /// 按知识点或最新进行筛选
        /// </summary>
        public async Task FilterTypeClick()
        {
            // Alternates between the two modes; a null FilterText becomes "最新".
            FilterText = FilterText == "最新" ? "知识点" : "最新";
            await SelectedHeader();
        }

        /// <summary>
        /// 重新加载窗口
        /// </summary>
        protected override async void OnReLoaded()
        {
            // Reloads only if a refresh message arrived since the last reload; the flag is cleared
            // first so one message causes one reload.
            if (isRefresh)
            {
                isRefresh = false;
                await SelectedHeader();
            }
        }

        /// <summary>
        /// 初始化窗口
        /// </summary>
        protected override Task OnInitialize()
        {
            // FilterText and the headers are set before SelectedHeader runs; SelectedHeaderIndex
            // is still 0 here, so the first subject loads.
            FilterText = "最新";
            LoadHeaderList();
            return SelectedHeader();
        }

        /// <summary>
        /// 收到错题刷新
        /// </summary>
        public Task HandleAsync(TestingErrorTopicMessageTran message, CancellationToken cancellationToken)
        {
            // Other list types, and a null message, leave the flag unchanged.
            if (message?.ListType == 1)
            {
                isRefresh = true;
            }
            return Task.Delay(1);
        }

        /// <summary>
        /// 加载错题分类列表
        /// </summary>
        private async Task LoadErrorCategoryList()
        {
            LoadingOperate("加载中");
            var result = await DataHandle(() => RaldaVel.CourseService.ServiceInstance.GetSynchroTestingErrorCategoryList(SelectedHeaderIndex + 1), true);
            if (result.Data?.Count > 0)
            {
                // Each category from the service is wrapped with a total and a bindable child
                // list.
                CategoryList = result.Data.Select((p) =>
                {
                    p.CategoryList?.ForEach((c, i) =>
                    {
                        // Marks only the final child of each group, e.g. three children get false,
                        // false, true.
                        c.IsLast = i == p.CategoryList.Count - 1;
                    });
                    // CategoryCount sums the children's Count, and is 0 when there is no child
                    // list.
                    return new SynchroTestingErrorCategoryInfoEx
                    {
                        CategoryInfo = p,
                        CategoryCount = p.CategoryList?.Sum(c => c.Count) ?? 0,
                        CategorySubList = p.CategoryList?.ToBindableCollection()
                    };
                }).ToBindableCollection();
                // Stays false, as SelectedHeader left it, when the service returns no categories.
                IsExistsErrorCatList = true;
            }
            LoadingOperate("");
        }

        /// <summary>
        /// 加载分页错题列表
        /// </summary>
        private async Task<(List<SynchroTestingErrorBookTopicInfoEx>?, int)> LoadErrorTopicList(int id, int type, int pIndex)
        {
            // Requests page pIndex with 20 items per page for the selected subject.
            var result = await DataHandle(() => RaldaVel.CourseService.ServiceInstance.GetSynchroTestingErrorTopicList(SelectedHeaderIndex + 1, id, type, pIndex, 20), true);
            if (result.Data?.Count > 0)
            {
                return (result.Data.Select(p =>
                {
                    // QuestionRead arrives either as a JSON array, parsed into ChapterExplainInfo
                    // items, or as plain text; any other shape sets neither field.
                    if (p.QuestionRead is JArray)
                    {
                        p.QuestionReadList = ((JArray)p.QuestionRead).ToObject<List<ChapterExplainInfo>>();
                    }
                    else if (p.QuestionRead is string)
                    {
                        p.QuestionReadText =((string)p.QuestionRead);
                    }
                    // ShowTitle prefers QuestionDesc; if that is empty it uses QuestionText,
                    // unless that is empty or starts with "http:", in which case QuestionReadText
                    // is used. TopicTime is a Unix time shown as yyyy-MM-dd.
                    return new SynchroTestingErrorBookTopicInfoEx
                    {
                        ErrorTopicInfo = p,
                        TopicCourse = SelectedHeaderIndex + 1,
                        ShowTitle = string.IsNullOrEmpty(p.QuestionDesc) ? (string.IsNullOrEmpty(p.QuestionText) || (p.QuestionText?.StartsWith("http:") ?? false) ? p.QuestionReadText : p.QuestionText) : p.QuestionDesc,
                        TopicTimeText = p.TopicTime.UnixTimeToDataTime(false).ToString("yyyy-MM-dd"),
                    };
                }).ToList(), result.PageCount);
            }
            // Empty or missing data yields (null, -1); callers only look at the list's count.
            return (null, -1);
        }

        /// <summary>
        /// 加载最新错题本列表
        /// </summary>
        private async Task LoadErrorNewstBookList()
        {
            // Created on first use so AddRange below has a target.
            LastErrorTopicList ??= new BindableCollection<SynchroTestingErrorBookTopicInfoEx>();
            LoadingOperate("加载中");
            // Id -1 with type 3 selects the recent list rather than a category.
            var result = await LoadErrorTopicList(-1, 3, pageIndex);
            if (result.Item1?.Count > 0)
            {
                // pageCount is read only from the first page; later pages keep that value.
                if (pageIndex == 1)
                {
                    pageCount = result.Item2;
                    IsExistsErrorList = true;
                    // Example: a single page in total marks everything loaded at once.
                    if (pageIndex >= pageCount)
                    {
                        IsAllDataLoaded = true;
                    }
                }
                // Appends, so earlier pages stay in the list while scrolling.
                LastErrorTopicList.AddRange(result.Item1);
            }
            LoadingOperate("");
        }

        /// <summary>
        /// 加载科目列表
        /// </summary>
        private void LoadHeaderList()
        {
            // Order fixes the course type passed to the service: 英语 1, 语文 2, 数学 3.
            var list = new BindableCollection<HeaderInfo>();
            list.Add(new HeaderInfo { Title = "英语", TitleMargin = "2,0,2,0" });
            list.Add(new HeaderInfo { Title = "语文", TitleMargin = "2,0,2,0" });
            list.Add(new HeaderInfo { Title = "数学", TitleMargin = "2,0,2,0" });
            HeaderList = list;
        }
    }
}
