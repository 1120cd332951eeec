/*
 * Shows the articles of one category as a paged list that grows on demand, and opens a chosen
 * article's detail in a new window. OnInitialize loads page 1, and LoadMoreDataList loads each
 * later page through SetListData, which stops once the known page count is passed. Both reach
 * LoadCategoryDataList, which asks the course service for one page. The fields pageIndex and
 * pageCount carry paging state between calls, and pageCount is learned only from the first page's
 * response. Page 1 is also read from and saved to a local cache keyed by the category id, so
 * cached items stand in when the request brings back nothing.
 */
using Caliburn.Micro;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 分类详情数据视图模型
    /// </summary>
    public class CategoryDetailViewModel : ViewModelBase
    {
        #region 页面属性
        /// <summary>
        /// Must be set before initialization, because it keys both the service request and the
        /// page-1 cache.
        /// </summary>
        public int CategoryId { get; set; }


        /// <summary>
        /// The last page requested; it starts at 1 for the first load and is pre-incremented by
        /// LoadMoreDataList.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Total pages reported with page 1; while it stays 0, SetListData requests any page
        /// without a bound.
        /// </summary>
        private int pageCount = 0;
        private bool isDataAllLoaded = false;
        public bool IsDataAllLoaded
        {
            get { return isDataAllLoaded; }
            set { Set(ref isDataAllLoaded, value); }
        }

        private bool isDataLoadMore = false;
        public bool IsDataLoadMore
        {
            get { return isDataLoadMore; }
            set { Set(ref isDataLoadMore, value); }
        }


        private BindableCollection<ArticleItemInfo> programDataList;

        /// <summary>
        /// 课程列表
        /// </summary>
        public BindableCollection<ArticleItemInfo> ProgramDataList
        {
            get { return programDataList; }
            set { Set(ref programDataList, value); }
        }

        private string categoryName;

        /// <summary>
        /// 分类名
        /// </summary>
        public string CategoryName
        {
            get { return categoryName; }
            set { Set(ref categoryName, value); }
        }

        #endregion

        #region 页面数据事件
        /// <summary>
        /// 选中课程事件
        /// </summary>
        /// <param name="info">课程</param>
        public async Task SelectedCategoryInfo(ArticleItemInfo info)
        {
            if(info!=null)
            {
                // DirType 0 maps to detail type 1 and any other value to 2, DirType 2 also sets
                // IsDouble, and ArticleSort 0 sets IsDesc; the new window is maximized when the
                // current one is wider than 920.
                var vm = new OtherContentViewModel()
                {
                    ShowViewModel = new ProgramDetailViewModel()
                    {
                        ProgramId = info.ProgramId,
                        ProgramType = info.ArticleType,
                        ProgramDetailType = info.DirType==0? 1:2,
                        IsDesc = info.ArticleSort == 0,
                        IsDouble = info.DirType == 2,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                };
                await NavigationToWindow(vm, true);
            }
        }

        #endregion

        #region 查看更多数据
        public async Task LoadMoreDataList()
        {
            // The pre-increment moves to the next page before the request, so after the first load
            // this asks for page 2.
            bool isEnd = await SetListData(ProgramDataList, ++pageIndex, 20, 1, pageCount, "sort desc");
            // Setting true then false at once raises two change notifications, giving the view a
            // signal each time a page is appended.
            IsDataLoadMore = true;
            IsDataLoadMore = false;
            // The flag is true while more pages remain, so false means the list is complete; with
            // 3 pages, loading page 3 returns PageIndex 3, which is not below 3, and marks
            // everything loaded.
            if (!isEnd)
            {
                IsDataAllLoaded = true;
            }
        }
        #endregion

        #region 页面加载
        protected async override Task OnInitialize()
        {
            ProgramDataList = new BindableCollection<ArticleItemInfo>();

            #region 加载课程列表

            LoadingOperate("加载中");
            // Only the items are used here; the has-more flag of page 1 is ignored, so the end is
            // found on a later load.
            ProgramDataList.AddRange((await LoadCategoryDataList("sort desc", pageIndex, 20, 1)).Item1);
            if (ProgramDataList?.Count <= 0)
            {
                IsDataAllLoaded = true;
            }
            LoadingOperate("");
            #endregion
        }

        private async Task<bool> SetListData(IList<ArticleItemInfo> list, int pIndex, int pSize, int type, int pageCount, string sort)
        {
            // Loads when the page is within the known count or no count is known yet; a page past
            // the count returns false without a request, which LoadMoreDataList treats as the end.
            if (pIndex <= pageCount || pageCount == 0)
            {
                IList<ArticleItemInfo> transList;
                bool isEnd;
                (transList, isEnd) = await LoadCategoryDataList(sort, pIndex, pSize, type);
                list.AddRange(transList);
                return isEnd;
            }
            return false;
        }

        private async Task<(IList<ArticleItemInfo>, bool)> LoadCategoryDataList(string sortProp, int pageIndex, int pageSize, int type)
        {
            List<CategoryArticleItemInfoRes> list = null;
            if(pageIndex==1)
            {
                // Page 1 starts from the cached copy, so something can show even if the request
                // fails.
                list = await GetContentInfo<List<CategoryArticleItemInfoRes>>($"Cat{CategoryId}");
            }

            //加载课程列表应该根据后端请求是否还有数据进行数据拿取控制
            var res = await DataHandle<List<CategoryArticleItemInfoRes>>(() => CourseService.ServiceInstance.GetCategoryDataItemList(new ProgramDataItemPara()
            {
                CatId = CategoryId,
                Sort = sortProp,
                PageIndex = pageIndex,
                PageSize = pageSize,
            }), true);
            //加载成功进行数据的存储
            if (res?.Data?.Count > 0)
            {
                // A non-empty response replaces the cached items; an empty or failed one leaves
                // the cache result for page 1 or null for later pages.
                list = res.Data;
                if (pageIndex == 1)
                {
                    pageCount = res.PageCount;
                    await SaveContentInfo(res.Data, $"Cat{CategoryId}");
                }
            }
            // Items of ArticleType 6 are dropped before Parse, so a page can hold fewer than
            // pageSize items, and a null list becomes an empty one. The flag is true when the
            // server reports 0 pages or a page below the last, such as PageIndex 2 of 3; with no
            // response, both comparisons are against null and yield false.
            return (list?.Where(p => p.ArticleType != 6).Select(p => p.Parse())?.ToList() ?? new List<ArticleItemInfo>(), res?.PageCount==0|| res?.PageIndex<res?.PageCount);
        }
        #endregion
    }
}
