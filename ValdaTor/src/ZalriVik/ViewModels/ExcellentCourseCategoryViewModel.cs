using Caliburn.Micro;
using QuaroDor;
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
    /// 分类精品课程视图模型
    /// </summary>
    public class ExcellentCourseCategoryViewModel : ViewModelBase
    {
        #region 私有变量

        //当期页索引
        private int pageIndex = 1;

        //总页数
        private int pageCount;

        #endregion

        #region 绑定属性

        /// <summary>
        /// 类型Id
        /// </summary>
        public int CategoryId { get; set; }
       
        /// <summary>
        /// 是否专题
        /// </summary>
        public bool IsTopic { get; set; }

        /// <summary>
        /// 数据是否全部加载
        /// </summary>
        private bool isAllDataLoaded;
        /// <summary>
        /// 数据是否全部加载
        /// </summary>
        public bool IsAllDataLoaded
        {
            get { return isAllDataLoaded; }
            set { this.Set(ref isAllDataLoaded, value); }
        }

        /// <summary>
        /// 数据是否已加载
        /// </summary>
        private bool isDataLoaded;
        /// <summary>
        /// 数据是否已加载
        /// </summary>
        public bool IsDataLoaded
        {
            get { return isDataLoaded; }
            set { Set<bool>(ref isDataLoaded, value); }
        }

        /// <summary>
        /// 是否已加载专辑列表数据
        /// </summary>
        private bool isExistsCourseList;

        /// <summary>
        /// 是否已加载专辑列表数据
        /// </summary>
        public bool IsExistsCourseList
        {
            get { return isExistsCourseList; }
            set { this.Set(ref isExistsCourseList, value); }
        }

        /// <summary>
        /// 课程列表数据
        /// </summary>
        private BindableCollection<BoutiqueCourseItemInfoEx> courseList;

        /// <summary>
        /// 课程列表数据
        /// </summary>
        public BindableCollection<BoutiqueCourseItemInfoEx> CourseList
        {
            get { return courseList; }
            set { this.Set(ref courseList, value); }
        }

        /// <summary>
        /// 是否显示遮罩层
        /// </summary>
        private bool isShowMask;
        /// <summary>
        /// 是否显示遮罩层
        /// </summary>
        public bool IsShowMask
        {
            get { return isShowMask; }
            set { this.Set(ref isShowMask, value); }
        }

        /// <summary>
        /// 当前筛选条件
        /// </summary>
        private string currentFilter;
        /// <summary>
        /// 当前筛选条件
        /// </summary>
        public string CurrentFilter
        {
            get { return currentFilter; }
            set { this.Set(ref currentFilter, value); }
        }

        /// <summary>
        /// 筛选项分类项选中索引
        /// </summary>
        private int filterCategorySelectedIndex;

        /// <summary>
        /// 筛选项分类项选中索引
        /// </summary>
        public int FilterCategorySelectedIndex
        {
            get { return filterCategorySelectedIndex; }
            set { Set<int>(ref filterCategorySelectedIndex, value); }
        }

        /// <summary>
        /// 是否显示栏目列表
        /// </summary>
        private bool isShowCategoryList;
        /// <summary>
        /// 是否显示栏目列表
        /// </summary>
        public bool IsShowCategoryList
        {
            get { return isShowCategoryList; }
            set { this.Set(ref isShowCategoryList, value); }
        }

        /// <summary>
        /// 栏目筛选数据
        /// </summary>
        private BindableCollection<BoutiqueCourseCategoryFilterInfoEx> filterList;
        /// <summary>
        /// 栏目筛选数据
        /// </summary>
        public BindableCollection<BoutiqueCourseCategoryFilterInfoEx> FilterList
        {
            get { return filterList; }
            set { this.Set(ref filterList, value); }
        }

        /// <summary>
        /// 是否需要筛选
        /// </summary>
        private bool isWantFilter;

        /// <summary>
        /// 是否需要筛选
        /// </summary>
        public bool IsWantFilter
        {
            get { return isWantFilter; }
            set { Set<bool>(ref isWantFilter, value); }
        }

        /// <summary>
        /// 分类名称
        /// </summary>
        private string categoryName;

        /// <summary>
        /// 分类名称
        /// </summary>
        public string CategoryName
        {
            get { return categoryName; }
            set { Set<string>(ref categoryName, value); }
        }

        #endregion
        
        #region 事件

        /// <summary>
        /// 选中课程项信息
        /// </summary>
        /// <param name="info"></param>
        public async Task SelectedCourseInfo(BoutiqueCourseItemInfoEx info)
        {
            if (info != null)
            {
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new ProgramDetailViewModel()
                    {
                        ProgramId = info.CourseInfo.CatId,
                        ProgramType = info.CourseInfo.Type,
                        ProgramDetailType = info.CourseInfo.DirType == 0 ? 1 : 2,
                        IsDesc = info.CourseInfo.IsBook == 0,
                        IsDouble = info.CourseInfo.DirType == 2,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(this.CurrentView).ActualWidth > 920d
                }, true);
            }
        }

        /// <summary>
        /// 列表数据加载
        /// </summary>
        public async Task ListDataLoading()
        { 
            // The page index is advanced before the load, so the first call after the initial load
            // asks for page 2. The page size of 20 is fixed in both loaders.
            pageIndex += 1;
            // IsWantFilter picks the loader. A category response never clears it, so it stays as
            // the first load chose.
            if (IsWantFilter) await LoadCourseCategoryList();
            else await LoadTopicCourseList();
            IsDataLoaded = true;
            // Setting true then false in a row pulses a change notification, so a binding can
            // react to each finished page; the resting value stays false.
            IsDataLoaded = false;
            // pageCount is only set from a category response on page 1, so it is checked only on
            // the category path. The topic loader marks the end itself.
            if (IsWantFilter && pageIndex >= pageCount) this.IsAllDataLoaded = true;
        }

        /// <summary>
        /// 选中分类项信息
        /// </summary>
        /// <param name="info"></param>
        public async Task SelectedCategoryInfo(BoutiqueCourseCategoryFilterInfoEx info)
        {
            if (info != null)
            {
                // SingleOrDefault throws if more than one filter is marked selected. The code
                // keeps exactly one flag true by clearing all flags before setting one.
                var currentFilter = FilterList.SingleOrDefault(p => p.IsSelected);
                IsShowMask = IsShowCategoryList = false;
                // The panel is closed before this check, so choosing the filter that is already
                // active only closes the list and keeps the loaded pages.
                if (currentFilter?.FilterInfo?.Id == info.FilterInfo?.Id) return;
                else
                {
                    //更新栏目分类状态
                    FilterList.ForEach(p => p.IsSelected = false);
                    info.IsSelected = true;
                    FilterCategorySelectedIndex = FilterList.IndexOf(info);

                    //更新分类Id
                    this.CategoryId = info.FilterInfo.KindId;

                    //清除数据
                    this.CourseList?.Clear();
                    // Paging is reset so the next load starts from page 1. That load also
                    // refreshes pageCount and the filter list. IsAllDataLoaded is cleared so more
                    // pages can be requested.
                    pageIndex = 1;
                    pageCount = 0;
                    this.IsAllDataLoaded = false;

                    //加载数据
                    await LoadingDataOperateInfo(this.LoadCourseCategoryList(), "加载中");
                }
            }
        }

        /// <summary>
        /// 关闭栏目列表
        /// </summary>
        public void MaskCloseClick()
        {
            IsShowMask = IsShowCategoryList = false;
        }

        /// <summary>
        /// 选中类型筛选
        /// </summary>
        public void SelectedCategoryFilter()
        {
            IsShowMask = IsShowCategoryList = true;
        }

        /// <summary>
        /// 大小变化
        /// </summary>
        /// <param name="args"></param>
        public void WindowSizeChanged(SizeChangedEventArgs args)
        {
            // The event is marked handled so it does not bubble further once the cards are
            // resized.
            args.Handled = true;
            // Widths are 476 above 920 px and 412 at or below it. An 1000-wide window gives 476.
            // The loaders use the same rule, so new and existing cards match.
            this.CourseList?.ForEach(p => p.ItemWidth = args.NewSize.Width > 920d ? 476 : 412);
        }

        #endregion

        #region 基类重写

        protected override async Task OnInitialize()
        {
            // The collection must exist before either loader runs, because both append to it
            // without a null check.
            this.CourseList = new BindableCollection<BoutiqueCourseItemInfoEx>();
            if (this.IsWantFilter) await LoadingDataOperateInfo(this.LoadCourseCategoryList(), "加载中");
            else await LoadingDataOperateInfo(this.LoadTopicCourseList(), "加载中");
        }

        #endregion

        #region 业务处理

        /// <summary>
        /// 加载专题列表
        /// </summary>
        /// <returns></returns>
        private async Task LoadTopicCourseList()
        { 
            var topicList = await this.DataHandle(() => CourseService.ServiceInstance.GetBoutiqueTopicCourseList(this.CategoryId, pageIndex, 20), true);
            // The topic path never sets pageCount or the filter list. A page shorter than 20 marks
            // the end; an empty or null page adds nothing.
            if (topicList?.Data?.Count < 20) this.IsAllDataLoaded = true;
            if (topicList?.Data?.Count > 0) this.CourseList.AddRange(topicList.Data.Select(p => new BoutiqueCourseItemInfoEx()
            {
                CourseInfo = p,
                PayShowText = $"{p.Price:C2}",
                UpdateText = p.IsFinish == 1 ? $"共{p.Num}期" : $"已更新{p.Num}期",
                ItemWidth = CurrentView.ActualWidth > 920d ? 476 : 412
            }));
        }

        /// <summary>
        /// 加载课程筛选列表
        /// </summary>
        /// <returns></returns>
        private async Task LoadCourseCategoryList()
        {
            var dataResponse = await this.DataHandle(() => CourseService.ServiceInstance.GetBoutiqueCategoryCourseList(this.CategoryId, pageIndex, 20), true);
            if (dataResponse?.Data != null)
            {
                // Page count and filter list are read only from the first page, so later pages
                // cannot reset the filter selection.
                if (dataResponse.PageIndex == 1)
                {
                    pageCount = dataResponse.PageCount;
                    if (dataResponse.Data.FilterList?.Count > 0)
                    {
                        FilterList = dataResponse.Data.FilterList?.Select((p, i) => new BoutiqueCourseCategoryFilterInfoEx() { FilterInfo = p, IsSelected = i == FilterCategorySelectedIndex }).ToBindableCollection();
                        if (FilterList?.Count > 0)
                        {
                            // FilterCategorySelectedIndex is not range-checked here. It must be
                            // below the FilterList count or the indexer throws. The IsSelected
                            // flags mark the item at this index.
                            CurrentFilter = FilterList[FilterCategorySelectedIndex].FilterInfo.KindName;
                            // This overwrites CategoryId with the selected filter's KindId. Later
                            // pages then request that kind, not the id the screen was opened with.
                            CategoryId = FilterList[FilterCategorySelectedIndex].FilterInfo.KindId;
                        }
                    }
                    // With an empty filter list on a fresh first page, FilterList keeps any
                    // earlier value. IsWantFilter stays set, so later pages keep this loader.
                    IsWantFilter = IsWantFilter || FilterList?.Count > 0;
                }
                // A response with Data but no CourseList passes null to AddRange.
                CourseList.AddRange(dataResponse?.Data?.CourseList?.Select(p => new BoutiqueCourseItemInfoEx()
                {
                    CourseInfo = p,
                    PayShowText = $"{p.Price:C2}",
                    UpdateText = p.IsFinish == 1 ? $"共{p.Num}期" : $"已更新{p.Num}期",
                    ItemWidth = CurrentView.ActualWidth > 920d ? 476 : 412
                }));
            }
        }

        #endregion
    }
}
