/*
 * Shows a paged video list for one category and difficulty level, and marks which videos the user
 * has finished. OnInitialize builds the level list, reads cached progress logs into logList, and
 * applies the first level. Applying a level rebuilds the category list. SelectedCategoryInfo loads
 * page 1 for the chosen category, and ListDataLoading adds each later page. Both rely on the
 * shared pageIndex, pageCount and cId and on the level chosen in CurrentFilterText. Finished flags
 * come from logList when items are built, and from CoursesFinishedTran messages afterwards.
 */
using Caliburn.Micro;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    public class CourseVideoMoreViewModel : ViewModelBase, IHandle<CoursesFinishedTran>
    {
        /// <summary>
        /// pageIndex starts at 1, and pageCount is set only when page 1 returns data.
        /// </summary>
        int pageIndex = 1, pageCount;
        /// <summary>
        /// -1 matches the Id of the first category entry added in LoadCourseCatgeoryList, and is
        /// passed to the service as it is.
        /// </summary>
        int cId = -1;

        /// <summary>
        /// Cached progress logs, matched to videos by LogInfo.VideoId when list items are built.
        /// </summary>
        List<CourseVideoLogDataInfoEx> logList;

        bool isShowMask, isAllDataLoaded, isDataLoaded;
        public bool IsShowMask { get => isShowMask; set => Set(ref isShowMask, value); }
        public bool IsAllDataLoaded { get => isAllDataLoaded; set => Set(ref isAllDataLoaded, value); }
        public bool IsDataLoaded { get => isDataLoaded; set => Set(ref isDataLoaded, value); }

        BindableCollection<CourseVideoItemInfoEx> videoList;

        int selectedCatIndex;
        BindableCollection<CourseVideoCategoryInfo> categoryList;

        string currentFilterText;
        bool isShowLevelList;
        BindableCollection<string> levelList;

        string title;
        public BindableCollection<CourseVideoItemInfoEx> VideoList { get => videoList; set => Set(ref videoList, value); }
        public int SelectedCatIndex { get => selectedCatIndex; set => Set(ref selectedCatIndex, value); }
        public BindableCollection<CourseVideoCategoryInfo> CategoryList { get => categoryList; set => Set(ref categoryList, value); }
        public string CurrentFilterText { get => currentFilterText; set => Set(ref currentFilterText, value); }
        public bool IsShowLevelList { get => isShowLevelList; set => Set(ref isShowLevelList, value); }
        public BindableCollection<string> LevelList { get => levelList; set => Set(ref levelList, value); }
        public string Title { get => title; set => Set(ref title, value); }

        public CourseVideoMoreViewModel()
        {
            // Needed so HandleAsync receives CoursesFinishedTran messages and can update items
            // that are already shown.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        public async Task SelectedVideoItemInfo(CourseVideoItemInfoEx info)
        {
            if (info != null)
            {
                // Opens the detail view in a separate window, maximized when the host window is
                // wider than 920.
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new CourseVideoDetailViewModel()
                    {
                        VideoId = info.ItemInfo.Id,
                        IsNewWindow = true,
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920,
                }, true);
            }
        }
        /// <summary>
        /// Moves pageIndex forward before loading, so the next page is fetched. With pageCount 3,
        /// loading page 3 makes pageIndex 3 and sets IsAllDataLoaded. Setting IsDataLoaded to true
        /// and then false raises two change notifications and leaves the flag false.
        /// </summary>
        public async Task ListDataLoading()
        {
            pageIndex++;
            await LoadCourseVideoList();
            IsDataLoaded = true;
            IsDataLoaded = false;
            if (pageIndex >= pageCount) IsAllDataLoaded = true;
        }
        public async Task SelectedCategoryInfo()
        {
            // A negative index would throw when CategoryList is indexed below.
            if (SelectedCatIndex > -1)
            {
                pageIndex = 1;
                IsAllDataLoaded = false;
                // LoadCourseVideoList replaces VideoList only when page 1 returns data, so
                // clearing here stops old items staying visible for an empty category.
                VideoList?.Clear();
                cId = CategoryList[SelectedCatIndex].Id;
                await LoadingDataOperateInfo(LoadCourseVideoList(), "加载中");
            }
        }
        /// <summary>
        /// Sets the level and rebuilds the categories, which resets SelectedCatIndex to 0. It does
        /// not load videos itself.
        /// </summary>
        public async Task SelectedLevelInfo(string info)
        {
            if (!string.IsNullOrEmpty(info))
            {
                CurrentFilterText = info;
                MaskCloseClick();
                await LoadCourseCatgeoryList();
            }
        }
        public void MaskCloseClick()
        {
            IsShowMask = IsShowLevelList = false;
        }
        public void SelectedLevelFilter()
        {
            IsShowMask = IsShowLevelList = true;
        }
        /// <summary>
        /// Uses the same 920-wide breakpoint and sizes as LoadCourseVideoList, so a change to
        /// either place must be copied to the other. The width here comes from CurrentView.
        /// </summary>
        public void WindowSizeChanged(SizeChangedEventArgs args)
        {
            args.Handled = true;
            VideoList?.ForEach(p =>
            {
                p.FontSize = CurrentView.ActualWidth > 920 ? 18 : 16;
                p.SourceFontSize = CurrentView.ActualWidth > 920 ? 16 : 14;
                p.TimeFontSize = CurrentView.ActualWidth > 920 ? 14 : 12;
                p.FinishImageWidth = CurrentView.ActualWidth > 920 ? 24 : 16;
                p.ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160;
                p.ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89;
                p.ItemMargin = CurrentView.ActualWidth > 920 ? "11.5,12,11.5,0" : "8,12,8,0";
            });
        }

        protected override async Task OnInitialize()
        {
            LoadLevelList();
            CurrentFilterText = "难度";

            // Loads only cached entries whose CacheName starts with "VideoTopicLog_".
            var log = await GetContentInfo<CourseVideoLogDataInfoEx>(p => p.CacheName.StartsWith("VideoTopicLog_"));
            logList = log;

            // Applies the first level entry, which also loads the categories.
            await SelectedLevelInfo("全部");
        }
        public Task HandleAsync(CoursesFinishedTran message, CancellationToken cancellationToken)
        {
            if (message != null)
            {
                // SingleOrDefault allows at most one item per Id; a duplicate Id raises
                // InvalidOperationException.
                var item = VideoList?.SingleOrDefault(p => p.ItemInfo.Id == message.CourseId);
                if (item != null) item.IsFinished = message.IsFinished;
            }
            return Task.Delay(1);
        }

        /// <summary>
        /// Levels 1 to 5 return the same texts as LevelList entries 1 to 5, so a level number
        /// equals its index in that list. Any other value gives an empty text.
        /// </summary>
        string GetLevelText(int level)
        {
            switch (level)
            {
                case 1: return "容易";
                case 2: return "偏易";
                case 3: return "适中";
                case 4: return "偏难";
                case 5: return "困难";
                default: return string.Empty;
            }
        }
        async Task LoadCourseVideoList()
        {
            // The index of the chosen text in LevelList is sent as the level. The first entry
            // (index 0) and a text not in the list, such as the placeholder set in OnInitialize,
            // both send 0.
            var levId = LevelList.FindIndex(p => p == CurrentFilterText);

            // Requests pages of 20 items.
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseVideoMoreList(cId, levId > -1 ? levId : 0, pageIndex, 20), true);
            // A null or empty page leaves VideoList and pageCount unchanged.
            if (res.Data?.Count > 0)
            {
                if (pageIndex == 1)
                {
                    pageCount = res.PageCount;
                    VideoList = new BindableCollection<CourseVideoItemInfoEx>(); VideoList.Clear();
                }
                // IsVIP is true only when the raw value is 1. IsFinished is false when logList is
                // null or holds no log with this video's Id.
                EnumerableExtension.AddRange(VideoList, res.Data.Select(p =>
                {
                    var info = new CourseVideoItemInfoEx()
                    {
                        ItemInfo = p,
                        LevelText = GetLevelText(p.Level),
                        IsVIP = p.IsVIP == 1,
                        IsFinished = logList?.SingleOrDefault(l => l.LogInfo?.VideoId == p.Id)?.IsFinishedAllTopic ?? false,
                        FontSize = CurrentView.ActualWidth > 920 ? 18 : 16,
                        SourceFontSize = CurrentView.ActualWidth > 920 ? 16 : 14,
                        FinishImageWidth = CurrentView.ActualWidth > 920 ? 24 : 16,
                        TimeFontSize = CurrentView.ActualWidth > 920 ? 14 : 12,
                        ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160,
                        ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89,
                        ItemMargin = CurrentView.ActualWidth > 920 ? "11.5,12,11.5,0" : "8,12,8,0",
                    };
                    return info;
                }));
            }
        }
        /// <summary>
        /// If the service returns no categories, CategoryList and SelectedCatIndex keep their
        /// previous values.
        /// </summary>
        async Task LoadCourseCatgeoryList()
        {
            LoadingOperate("加载中");
            var res = await DataHandle(async () =>
            {
                return await CourseService.ServiceInstance.GetCourseCategoryList();
            }, true);
            LoadingOperate("");
            if (res?.Data?.Count > 0)
            {
                // Puts a first entry with Id -1 before the categories from the service.
                CategoryList = new BindableCollection<CourseVideoCategoryInfo>()
                {
                    new CourseVideoCategoryInfo(){Id=-1,TypeName="全部"}
                };
                CategoryList.AddRange(res.Data);
                SelectedCatIndex = 0;
            }
        }
        /// <summary>
        /// The order of this list must follow the level numbers used by GetLevelText and
        /// LoadCourseVideoList.
        /// </summary>
        void LoadLevelList()
        {
            LevelList = new BindableCollection<string>()
            {
                "全部","容易","偏易","适中","偏难","困难"
            };
        }
    }
}
