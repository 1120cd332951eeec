/*
 * Backs a paged article list that shows either today's updates or the newest additions, chosen by
 * IsTodayUpdate. IsTodayUpdate must be set before initialization, because OnInitialize uses it to
 * pick the title, the template name and which service query LoadTodayDataList sends.
 * Initialization fills catIdList from the local study category table and loads page 1, and
 * LoadMoreTodayList moves pageIndex forward and appends the next page to TodayList. Page 1 results
 * are cached under a key for each mode and read back when the service returns nothing.
 * SelectedTodayInfo opens the chosen item in a media view or a program detail window, again by
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.DataBase;

namespace ZalriVik.ViewModels
{
    public class TodayListenViewModel : ViewModelBase
    {
        /// <summary>
        /// One-based number of the last page requested; LoadMoreTodayList increments it before
        /// loading.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Total pages reported by the service; it is set only when page 1 returns data, so it
        /// stays 0 if page 1 came back empty or from cache.
        /// </summary>
        private int pageCount;
        /// <summary>
        /// Category ids sent with every list query; filled once from the local study category table
        /// when null or empty.
        /// </summary>
        private List<int> catIdList;

        private string listItemTemplateText;

        public string ListItemTemplateText
        {
            get => listItemTemplateText;
            set => Set(ref listItemTemplateText, value);
        }

        private bool isAllLoaded;

        public bool IsTodayUpdate { get; set; }

        public bool IsAllLoaded
        {
            get => isAllLoaded;
            set => Set(ref isAllLoaded, value);
        }

        private bool isLoadMore;

        public bool IsLoadMore
        {
            get => isLoadMore;
            set => Set(ref isLoadMore, value);
        }

        private BindableCollection<ArticleItemInfo> todayList;

        public BindableCollection<ArticleItemInfo> TodayList
        {
            get => todayList;
            set => Set(ref todayList, value);
        }

        private string title;

        public string Title
        {
            get => title;
            set => Set(ref title, value);
        }

        public async Task SelectedTodayInfo(ArticleItemInfo info)
        {
            if (info == null) return;
            // Today-update items open straight in a media player with a one-item playlist;
            // PageMediaType is 1 when DirType is 0 and 2 for any other DirType.
            if (IsTodayUpdate)
            {
                var pageInfo = new CourseMediaViewModel
                {
                    MediaId = info.ArticleId,
                    MediaName = info.ArticleTitle,
                    PageMediaType = info.DirType == 0 ? 1 : 2, 
                    PlayList = new BindableCollection<PlayerListContentInfo>
                {
                    new PlayerListContentInfo
                    {
                        MediaId = info.ArticleId,
                        MediaName = info.ArticleTitle,
                        MediaPlayUrl = info.ArticlePlayUrl,
                        MediaType = info.ArticleType,
                        PlayNum = info.ArticleHits
                    }
                },
                    ProgramId = info.ProgramId,
                    ProgramName = info.ProgramName,
                    IsNewWindow = true
                };
                await NavigationToMediaView(pageInfo);
            }
            else
            {
                // Other items open the program detail in a separate window; IsDesc is true when
                // ArticleSort is 0, IsDouble only when DirType is 2, and the window is maximized
                // when the window hosting CurrentView is wider than 920.
                var pageInfo = new OtherContentViewModel
                {ShowViewModel = new ProgramDetailViewModel
                {
                    ProgramId = info.ProgramId,
                    ProgramType = info.ArticleType,
                    ProgramDetailType = info.DirType == 0 ? 1 : 2,
                    IsDesc = info.ArticleSort == 0,
                    IsDouble = info.DirType == 2,
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920};
                await NavigationToWindow(pageInfo, true);
            }
        }

        public async Task LoadMoreTodayList()
        {
            pageIndex++;
            await LoadTodayDataList();
            // Setting IsLoadMore to true and straight back to false leaves it false after every
            // call.
            IsLoadMore = true;
            IsLoadMore = false;
            await Task.Delay(100);
            // With pageCount 3, for example, the second call reaches pageIndex 3 and marks the
            // list fully loaded; if page 1 never set pageCount, the first call does.
            if (pageIndex >= pageCount)
            {
                IsAllLoaded = true;
            }
        }

        protected override async Task OnInitialize()
        {
            Title = IsTodayUpdate ? "今日更新" : "最新上架";
            ListItemTemplateText = IsTodayUpdate ? "TodayUpdateArticleListItemTemplate" : "LastRackingArticleListItemTemplate";
            TodayList = new BindableCollection<ArticleItemInfo>();
            // Queries the local database only when no categories are held yet; a null result
            // leaves catIdList null.
            if (!(catIdList?.Count > 0))
            {
                catIdList = (await UserDBContext.Instance.GetAllEntity<UserStudyCategoryTable>())
                    ?.Select(p => p.CategoryId)
                    .ToList();
            }
            await LoadingDataOperateInfo(LoadTodayDataList(), "加载中");
        }

        private async Task LoadTodayDataList()
        {
            var list = new List<ArticleItemInfo>();
            if (IsTodayUpdate)
            {
                var tuList = new List<DefaultArticleItemInfoRes>();
                // The today-update query passes 0 as its mode argument and asks for 20 items per
                // page.
                var res = await DataHandle(() => CourseService.ServiceInstance.GetTodayDataItemList
                    <DefaultArticleItemInfoRes>(catIdList, 0, AppConfigDataInfo.UserGradeId, pageIndex, 20),true);
                if (res.Data?.Count > 0)
                {
                    // Only page 1 records pageCount and replaces the cache, so later pages never
                    // overwrite the cached first page.
                    if (pageIndex == 1)
                    {
                        pageCount = res.PageCount;
                        await SaveContentInfo(res.Data, "TodayUpdate");
                    }
                    tuList = res.Data;
                }
                else if (pageIndex == 1)
                {
                    // An empty page 1 falls back to the last cached first page; an empty later
                    // page adds nothing.
                    tuList = await GetContentInfo<List<DefaultArticleItemInfoRes>>("TodayUpdate");
                }
                list = tuList?.Select(p =>
                {
                    var info = p.Parse();
                    info.ArticleTemplateCategory = 1;
                    return info;
                }).ToList();
            }
            else
            {
                var caList = new List<CategoryArticleItemInfoRes>();
                // The newest-additions branch mirrors the one above with mode 1, a different
                // response type and its own cache key, and it parses items with Parse(false).
                var res = await DataHandle(() => CourseService.ServiceInstance.GetTodayDataItemList
                    <CategoryArticleItemInfoRes>(catIdList, 1, AppConfigDataInfo.UserGradeId, pageIndex, 20),true);
                if (res.Data?.Count > 0)
                {
                    if (pageIndex == 1)
                    {
                        pageCount = res.PageCount;
                        await SaveContentInfo(res.Data, "LastRacking");
                    }
                    caList = res.Data;
                }
                else if (pageIndex == 1)
                {
                    caList = await GetContentInfo<List<CategoryArticleItemInfoRes>>("LastRacking");
                }
                list = caList?.Select(p =>
                {
                    var info = p.Parse(false);
                    info.ArticleTemplateCategory = 1;
                    return info;
                }).ToList();
            }
            // Items are appended after a 200 ms pause, so TodayList only grows between pages and
            // is never reset here.
            await Task.Delay(200);
            EnumerableExtension.AddRange(TodayList, list);
        }
    }
}
