/*
 * Drives a paged list of today's videos that stops after the service's last page or after page 5,
 * whichever comes first. LoadTodayVideoDataList fetches one page of 20, starting from the cached
 * first page and replacing it when the network answers with data. OnInitialize and
 * LoadMoreTodayVideoList append its results to TodayVideoList. Selecting an item opens it in a
 * media view with a one-item playlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace ZalriVik.ViewModels
{
    public class TodayVideoViewModel : ViewModelBase
    {
        /// <summary>
        /// One-based page number shared by the load methods, which read it to decide paging and
        /// caching.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Set only from a page 1 response that has data; if page 1 came only from cache it stays
        /// 0, and the first load-more ends the list.
        /// </summary>
        private int pageCount;
        private bool todayIsAllLoaded;

        public bool TodayIsAllLoaded
        {
            get => todayIsAllLoaded;
            set => Set(ref todayIsAllLoaded, value);
        }

        private bool isVideoLoadMore;

        public bool IsVideoLoadMore
        {
            get => isVideoLoadMore;
            set => Set(ref isVideoLoadMore, value);
        }

        private BindableCollection<ArticleItemInfo> todayVideoList;

        public BindableCollection<ArticleItemInfo> TodayVideoList
        {
            get => todayVideoList;
            set => Set(ref todayVideoList, value);
        }

        /// <summary>
        /// 点击详细信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedArticleInfo(ArticleItemInfo info)
        {
            if (info != null)
            {
                var pageInfo = new CourseMediaViewModel
                {
                    MediaId = info.ArticleId,
                    MediaName = info.ArticleTitle,
                    PageMediaType = info.DirType == 0 ? (info.ArticleType == 1 ? 3 : 1) : 2,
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
        }

        public async Task LoadMoreTodayVideoList()
        {
            IsVideoLoadMore = true;
            pageIndex++;
            // Ends the list when no page is left or once page 5 has loaded. With pageCount 10,
            // pages 2 to 5 load and then the list stops. With pageCount 3, the call that reaches
            // page 4 loads nothing and stops it.
            if (!await SetListData(TodayVideoList) || pageIndex == 5)
            {
                TodayIsAllLoaded = true;
            }
            IsVideoLoadMore = false;
        }

        protected override async Task OnInitialize()
        {
            TodayVideoList = new BindableCollection<ArticleItemInfo>();
            LoadingOperate("加载中");
            TodayVideoList.AddRange(await LoadTodayVideoDataList());
            // An empty first page marks the list fully loaded at once.
            if (!(TodayVideoList?.Count > 0)) TodayIsAllLoaded = true;
            LoadingOperate("");
        }

        private async Task<bool> SetListData(IList<ArticleItemInfo> list)
        {
            // Loads only while pageIndex is within pageCount, and reports whether it did.
            if (pageIndex <= pageCount)
            {
                list.AddRange(await LoadTodayVideoDataList());
                return true;
            }
            return false;
        }

        private async Task<List<ArticleItemInfo>> LoadTodayVideoDataList()
        {
            List<DefaultArticleItemInfoRes> vList;
            // Page 1 starts from the cached copy so items can still show when the request returns
            // nothing; later pages have no cache.
            if (pageIndex == 1)
                vList = await GetContentInfo<List<DefaultArticleItemInfoRes>>("TodayVideo");
            else vList = null;
            var data = await DataHandle(() => CourseService.ServiceInstance.GetTodayVideoDataItemList(pageIndex, 20), true);
            if (data?.Data?.Count > 0)
            {
                vList = data.Data;
                if(pageIndex == 1)
                {
                    pageCount = data.PageCount;
                    await SaveContentInfo(data.Data, "TodayVideo");
                }
            }
            // Returns an empty list, never null, when neither the cache nor the service gave
            // items.
            return vList?.Select(p => p.Parse()).ToList() ?? new List<ArticleItemInfo>();
        }
    }
}
